/*
 * Creates the local database tables used by the repositories: EVENTOS holds device events and
 * their synchronization state, and PESSOAS holds people. Both statements run through Dapper on the
 * injected connection. A successful run is logged as information, and any failure is logged and
 * rethrown.
 */
using Dapper;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using System.Data;

namespace common_gear_lib_api.src.Infrastructure.Data
{
    public class DatabaseInitializer(IDbConnection dbConnection)
    {
        private IDbConnection DbConnection { get; } = dbConnection;
        private const string ClassName = nameof(DatabaseInitializer);

        /// <summary>
        /// Safe to call on every start, since both statements use IF NOT EXISTS and never alter
        /// existing tables.
        /// </summary>
        public void EnsureCreated()
        {
            try
            {
                // cod_evento is the AUTOINCREMENT key that the repositories read and write as Id.
                // Besides it, only cod_relogio, hora_evento and status_sincronizacao are NOT NULL,
                // so every insert must supply those three.
                string createRegistrationEventsTable =
                    @"CREATE TABLE IF NOT EXISTS EVENTOS (
          cod_evento INTEGER NOT NULL CONSTRAINT PK_Eventos PRIMARY KEY AUTOINCREMENT,
          cod_evento_equipamento INTEGER NULL,
          cod_pessoa INTEGER NULL,
          nome_pessoa TEXT NULL,
          cpf BIGINT NULL,
          hora_evento DATETIME NOT NULL,
          cod_cartao BIGINT NULL,
          placa TEXT NULL,
          foto TEXT NULL,
          tipo_acesso TEXT NULL,
          status_acesso TEXT NULL,
          tipo_funcao TEXT NULL,
          cod_relogio INTEGER NOT NULL,
          cod_setor_acesso INTEGER NULL,
          fuso_horario INTEGER NULL,
          hora_sincronizacao DATETIME NULL,
          status_sincronizacao INTEGER NOT NULL,
          descr_erro TEXT NULL)";

                // cod_pessoa is a primary key without AUTOINCREMENT, so the caller must supply the
                // id, as PeopleRepository.AddAsync does with PersonId.
                string createPeopleTable =
                    @"CREATE TABLE IF NOT EXISTS PESSOAS (
          cod_pessoa INTEGER NOT NULL CONSTRAINT PK_Pessoas PRIMARY KEY,
          cod_funcionario INTEGER NULL,
          nome_pessoa TEXT NULL,
          cpf BIGINT NULL)";

                // The events table is created first; if that statement throws, the people table is
                // not attempted and the catch block logs and rethrows.
                DbConnection.Execute(createRegistrationEventsTable);
                DbConnection.Execute(createPeopleTable);

                AppLogger.SendLog(ClassName, "Banco de dados e tabelas verificadas/criadas com sucesso.", LogType.INFORMATION);
            }
            catch (Exception ex)
            {
                string errorMessage = $"Erro ao criar o arquivo do banco de dados, ou o banco de dados ou as tabelas: {ex.Message}";

                AppLogger.SendLog(ClassName, errorMessage, LogType.ERROR);
                // Rethrows with the message only, so the original exception type and stack trace
                // are lost.
                throw new(errorMessage);
            }
        }
    }
}
