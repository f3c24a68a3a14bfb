/*
 * Builds the connection string for the .sqlite database file under resources/database in the
 * application's base directory, creating that folder when it is missing. Only the folder is
 * created; whether the file exists is not checked.
 */
namespace tormedex.src.Helper;

public class DatabaseHelper
{
    public static string CheckDatabaseFile()
    {
        try
        {
            var resourceDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "database");
            if (!Directory.Exists(resourceDir))
            {
                Directory.CreateDirectory(resourceDir);
            }

            var databaseFile = Path.Combine(resourceDir, "HikvisionServiceDb.sqlite");

            return $"Data Source={databaseFile};";
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }

        // Reached only after a step above threw; that exception's message has already gone to the
        // console.
        throw new Exception("Banco de dados não encontrado nos recursos da aplicação!");
    }
}
