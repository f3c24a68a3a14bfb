using security_gear_lib_api.src.Logging;
using security_gear_lib_api.src.Enumerators;

using common_gear_lib_api.src.AppProperties;

namespace common_gear_lib_api.src.Helpers;

/// <summary>
/// Classe responsável por gerenciar os recursos de diretórios e arquivos da aplicação.
/// </summary>
public class IOProvider
{


    #region Private Consts
    /// <summary>
    /// Used as the log source name.
    /// </summary>
    private const string ClassName = nameof(IOProvider);
    #endregion

    #region Private Methods

    /// <summary>
    /// Cria um diretório caso ele não exista.
    /// </summary>
    /// <param name="path">O caminho do diretório.</param>
    /// <exception cref="IOException">Se ocorrer um erro ao criar o diretório.</exception>
    /// <exception cref="Exception">Se ocorrer uma exceção genérica ao criar o diretório.</exception>
    private static void CreateDirectoryIfNotExists(string path)
    {
        try
        {
            // The check is only a shortcut; CreateDirectoryIfNotExists also succeeds when the
            // folder already exists.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Exceção lançada ao tentar criar o diretório {path}!{Environment.NewLine}{ex}");
            // The rethrow keeps only the message, so the original type and stack reach the console
            // only.
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Cria um arquivo caso ele não exista.
    /// </summary>
    /// <param name="path">O caminho do arquivo.</param>
    /// <exception cref="IOException">Se ocorrer um erro ao criar o arquivo.</exception>
    /// <exception cref="Exception">Se ocorrer uma exceção genérica ao criar o arquivo.</exception>
    public static void CreateFileIfNotExists(string path)
    {
        try
        {
            if (!File.Exists(path))
                File.Create(path).Close();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Exceção lançada ao tentar criar o arquivo {path}!{Environment.NewLine}{ex}");
            throw new Exception(ex.Message);
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Gerencia os recursos de diretórios e arquivos da aplicação.
    /// </summary>
    /// <exception cref="Exception">Se ocorrer uma exceção genérica ao gerenciar os recursos e arquivos.</exception>
    public static void ManagesResources()
    {
        try
        {
            // The folders are created before the database file, which needs its directory to
            // exist.
            CreateDirectoryIfNotExists(PathProvider.DatabaseDirectoryPath);
            CreateDirectoryIfNotExists(PathProvider.EventPicturesPath);
            CreateFileIfNotExists(PathProvider.DatabaseFilePath);
        }
        catch (Exception ex)
        {
            // Logged with the full exception, then rethrown with it as the inner exception, so
            // startup fails when storage cannot be prepared.
            string message = $"Ocorreu uma exceção genérica ao gerenciar os recursos de diretórios e arquivos da aplicação.{Environment.NewLine}{ex}";
            AppLogger.SendLog(ClassName, message, LogType.ERROR);
            throw new Exception(message, ex);
        }
    }

    #endregion


}
