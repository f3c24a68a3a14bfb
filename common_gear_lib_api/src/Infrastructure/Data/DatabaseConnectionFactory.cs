/*
 * Hands out open SQLite connections to the file at PathProvider.DatabaseFilePath, creating an
 * empty file first when none exists. The caller owns each returned connection and must dispose it.
 */
using common_gear_lib_api.src.AppProperties;
using Microsoft.Data.Sqlite;
using System.Data;

namespace common_gear_lib_api.src.Infrastructure.Data
{
    public class DatabaseConnectionFactory
    {
        /// <summary>
        /// Creates the database file and establishes a connection to the SQLite database
        /// </summary>
        public IDbConnection CreateConnection()
        {
            var databasePath = PathProvider.DatabaseFilePath;
            if (!File.Exists(databasePath))
            {
                Console.WriteLine("Arquivo do banco de dados não encontrado. Criando: " + databasePath);
                // Dispose closes the handle that File.Create returns, so the new file is not left
                // held open when SQLite opens it.
                File.Create(databasePath).Dispose();
            }

            SqliteConnection dbConnection = new($"Data Source={databasePath};");
            dbConnection.Open();
            
            return dbConnection;
        }
    }
}
