/*
 * Prepares the directories the application needs before it runs. ManagesResources ensures the log
 * directory exists through CreateDirectoryIfNotExists. On failure it logs an ERROR through
 * AppLogger and rethrows to the caller.
 */
using security_gear_lib_api.src.AppProperties;
using security_gear_lib_api.src.Config;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace security_gear_lib_api.src.Helpers;

public class IOProvider
{
    private const string ClassName = "IOProvider";
    static void CreateDirectoryIfNotExists(string path)
    {
        try
        {
            // Creation is skipped when the directory already exists. On failure the error is
            // printed to the console, and a new exception carrying only the original message is
            // thrown.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Exceção lançada ao tentar criar o diretório {path}!{Environment.NewLine}{ex}");
            throw new Exception(ex.Message);
        }
    }

    public static void ManagesResources()
    {
      try
      {
        CreateDirectoryIfNotExists(PathProvider.LogDirectoryPath);  // Diretório de logs

        // Arquivo de configuração da aplicação é gerenciado na classe "ConfigService"
      }
      catch (Exception ex)
      {
        string error = $"Ocorreu uma exceção genérica ao gerenciar os recursos de diretórios e arquivos da aplicação.{Environment.NewLine}{ex}";
        AppLogger.SendLog(ClassName, error, LogType.ERROR);

        // Redireciona a exceção gerada para a aplicação chamadora
        throw new Exception(error, ex);
      }
    }
}
