/*
 * Persists clock events in EVENTOS through Dapper on one injected connection, with synchronization
 * statuses stored as integers. AddAsync skips an event that is already stored. GetPendingAsync
 * hands out small oldest-first batches for a given status, and UpdateAsync writes a whole row back
 * by its cod_evento. DeleteSynchronizedRecords selects events that reached a final status more
 * than 60 days ago, removes them through DeleteAsync and logs their ids.
 */
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Models;
using Dapper;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using System.Data;

namespace common_gear_lib_api.src.Infrastructure.Data.Repositories
{
    /// <summary>
    /// Stores and cleans up clock events in EVENTOS.
    /// </summary>
    public class RegistrationEventRepository(IDbConnection dbConnection) : IRepository<RegistrationEvent>
    {
        private IDbConnection DbConnection { get; } = dbConnection;
        private const string ClassName = nameof(RegistrationEventRepository);

        #region Métodos públicos

        public async Task AddAsync(RegistrationEvent entity)
        {
            // SQL "IS" also matches two NULLs (such as a missing plate or person), so such events
            // are found too.
            RegistrationEvent? existingEvent = await DbConnection.QueryFirstOrDefaultAsync<RegistrationEvent>(
          @"SELECT * FROM Eventos 
          WHERE cod_evento_equipamento IS @DeviceEventId 
          AND cod_relogio = @DeviceId 
          AND cod_pessoa IS @PersonId 
          AND placa IS @LicensePlate 
          AND hora_evento = @EventDateTime", entity);

            // A row counts as already stored when the device event id, device, person, plate and
            // exact event time all match. Id is not compared, so an existing copy blocks the
            // insert whatever its cod_evento.
            if (existingEvent == null)
            {
                // cod_evento is left out so the database assigns it through AUTOINCREMENT; the
                // entity's Id is not used here.
                string sql = @"INSERT INTO Eventos 
                    (cod_evento_equipamento, cod_relogio, cod_pessoa, nome_pessoa, cpf, hora_evento, cod_cartao, 
                    placa, foto, tipo_acesso, tipo_funcao, status_acesso, cod_setor_acesso, fuso_horario, 
                    hora_sincronizacao, status_sincronizacao, descr_erro) 
                    VALUES 
                    (@DeviceEventId, @DeviceId, @PersonId, @Name, @Cpf, @EventDateTime, @CardCode, @LicensePlate, 
                    @EventPicturePath, @AccessType, @FunctionType, @AccessStatusType, @AccessSectorId, 
                    @UtcOffset, @SynchronizationDateTime, @SynchronizationStatus, @ErrorDescription)";
                await DbConnection.ExecuteAsync(sql, entity);
            }
        }

        public async Task DeleteAsync(IEnumerable<RegistrationEvent> recordsToDelete)
        {
            // Dapper expands @Ids into one parameter per id; an empty list matches no rows.
            string sql = @"DELETE FROM Eventos WHERE cod_evento IN @Ids";
            // The ids come from each record's Id, which corresponds to cod_evento. The array is
            // built once, before the statement runs.
            await DbConnection.ExecuteAsync(sql, new { Ids = recordsToDelete.Select(rec => rec.Id).ToArray() });
        }

        public async Task DeleteSynchronizedRecords()
        {
            // This statement only selects; the rows are removed afterwards by DeleteAsync. A row
            // qualifies when its sync time is at or before the current local time minus 60 days
            // and its status is one of the four listed. Rows whose hora_sincronizacao is NULL
            // never match, because the comparison yields NULL. For example, a Processed event
            // synchronized 61 days ago is selected, while one synchronized 59 days ago is kept.
            string deleteInstruction = @"SELECT * FROM Eventos
          WHERE hora_sincronizacao <= DATETIME('NOW', '-60 DAYS', 'LOCALTIME')
          AND status_sincronizacao IN (@Processed, @InvalidData, @AlreadySynchronized, @PersonApiNotFound);";

            // Each status is cast to int to match the INTEGER column. Events in any status not
            // listed here are kept, however old they are.
            var parameters = new
            {
                Processed = (int)EventSynchronizationStatus.Processed,
                InvalidData = (int)EventSynchronizationStatus.InvalidData,
                AlreadySynchronized = (int)EventSynchronizationStatus.AlreadySynchronized,
                PersonApiNotFound = (int)EventSynchronizationStatus.PersonApiNotFound
            };

            IEnumerable<RegistrationEvent> recordsToDelete = await DbConnection.QueryAsync<RegistrationEvent>(deleteInstruction, parameters);
            // When nothing qualifies, the method logs and returns before DeleteAsync, so no DELETE
            // statement is issued.
            if (recordsToDelete == null || !recordsToDelete.Any())
            {
                AppLogger.SendLog(ClassName, "Nenhum registro para excluir.", LogType.INFORMATION);
                return;
            }

            // Deletion and the log reuse the same query result; the enumerable is re-iterated
            // rather than re-queried.
            await DeleteAsync(recordsToDelete);

            // The logged ids are the selected ones, not a count of rows the DELETE actually
            // removed.
            string deletedRecordsIds = string.Join(", ", recordsToDelete.Select(rec => rec.Id));
            AppLogger.SendLog(ClassName, $"Foi excluída a lista de registros sincronizados há mais de 60 dias: [{deletedRecordsIds}]", LogType.WARNING);
        }

        public async Task UpdateAsync(RegistrationEvent entity)
        {
            // Overwrites every column of the row with the given Id; an unknown Id updates nothing
            // and raises no error.
            string sql = @"UPDATE Eventos SET 
                    cod_evento_equipamento = @DeviceEventId,
                    cod_pessoa = @PersonId, 
                    nome_pessoa = @Name, 
                    cpf = @Cpf, 
                    hora_evento = @EventDateTime, 
                    cod_cartao = @CardCode, 
                    placa = @LicensePlate, 
                    foto = @EventPicturePath, 
                    tipo_acesso = @AccessType, 
                    status_acesso = @AccessStatusType, 
                    tipo_funcao = @FunctionType, 
                    cod_relogio = @DeviceId, 
                    cod_setor_acesso = @AccessSectorId, 
                    fuso_horario = @UtcOffset, 
                    hora_sincronizacao = @SynchronizationDateTime, 
                    status_sincronizacao = @SynchronizationStatus, 
                    descr_erro = @ErrorDescription 
                WHERE cod_evento = @Id";

            await DbConnection.ExecuteAsync(sql, entity);
        }

        /// <summary>
        /// There is no ORDER BY, so the order of the returned rows is whatever the database
        /// produces.
        /// </summary>
        public async Task<IEnumerable<RegistrationEvent>> GetAllAsync()
        {
            string sql = @"SELECT * FROM Eventos";
            return await DbConnection.QueryAsync<RegistrationEvent>(sql);
        }

        public async Task<IEnumerable<RegistrationEvent>> GetPendingAsync(EventSynchronizationStatus accessStatus)
        {
            // Returns at most 30 events, oldest first, with cod_evento breaking ties for events at
            // the same time.
            string sql = @"SELECT * FROM Eventos 
                  WHERE status_sincronizacao = @accessStatus
                  ORDER BY hora_evento, cod_evento
                  LIMIT 30";

            // The enum is cast to int to match the stored column. A caller that moves each
            // returned event to another status through UpdateAsync receives the next 30 on its
            // following call.
            return await DbConnection.QueryAsync<RegistrationEvent>(sql, new { accessStatus = (int)accessStatus });
        }

        public async Task<RegistrationEvent> GetByIdAsync(int id)
        {
            string sql = @"SELECT * FROM Eventos WHERE cod_evento = @Id";

            // Throws when the event is absent instead of returning null.
            return await DbConnection.QueryFirstOrDefaultAsync<RegistrationEvent>(sql, new { Id = id })
                ?? throw new Exception($"Registro de evento {id} não encontrado!");
        }

        #endregion
    }
}
