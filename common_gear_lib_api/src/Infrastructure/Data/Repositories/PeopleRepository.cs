/*
 * Reads and inserts rows of the local PESSOAS table through Dapper on one injected connection,
 * identifying each person by cod_pessoa. AddAsync inserts a person only when no row already holds
 * that id. GetByIdAsync looks a person up by the same key.
 */
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Models;
using Dapper;
using System.Data;

namespace common_gear_lib_api.src.Infrastructure.Data.Repositories
{
    /// <summary>
    /// Each instance uses the injected connection for its lifetime.
    /// </summary>
    public class PeopleRepository(IDbConnection dbConnection) : IRepository<People>
    {
        private IDbConnection DbConnection { get; } = dbConnection;

        #region Métodos públicos

        public async Task AddAsync(People entity)
        {
            // Duplicate check matches the id, the primary key: a stored person is kept as it is.
            People? existingPerson = await DbConnection.QueryFirstOrDefaultAsync<People>(
                @"SELECT * FROM Pessoas   
         WHERE cod_pessoa = @PersonId", entity);

            // A null result means no row has this id. Otherwise the method returns without writing
            // or signalling, so repeated calls for the same person insert it only once.
            if (existingPerson == null)
            {
                // Dapper binds these parameters by name from the entity's PersonId, EmployeeId,
                // Name and Cpf properties. The id is written explicitly because the key is not
                // generated by the database.
                string sql = @"INSERT INTO Pessoas   
                   (cod_pessoa, cod_funcionario, nome_pessoa, cpf)   
                   VALUES   
                   (@PersonId, @EmployeeId, @Name, @Cpf)";
                await DbConnection.ExecuteAsync(sql, entity);
            }
        }

        public Task DeleteAsync(IEnumerable<People> recordsToDelete)
        {
            throw new NotImplementedException();
        }

        public Task DeleteSynchronizedRecords()
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<People>> GetAllAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws when the person is absent instead of returning null.
        /// </summary>
        public async Task<People> GetByIdAsync(int id)
        {
            // @Id is bound from the anonymous object. QueryFirstOrDefaultAsync yields null when no
            // row matches, and the ?? below turns that null into an exception.
            string sql = @"SELECT * FROM Pessoas WHERE cod_pessoa = @Id";

            return await DbConnection.QueryFirstOrDefaultAsync<People>(sql, new { Id = id })
                ?? throw new Exception($"Pessoa {id} não encontrada no banco de dados local!");
        }

        public Task<IEnumerable<People>> GetPendingAsync(EventSynchronizationStatus accessStatus)
        {
            throw new NotImplementedException();
        }

        public Task UpdateAsync(People entity)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
