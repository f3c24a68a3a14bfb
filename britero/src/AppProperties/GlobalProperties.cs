/*
 * Holds the API constants and the file-system layout the service relies on. Every path is built
 * from the application base directory: logs, the database folder with its event pictures
 * subfolder, the XML config file, and the batch scripts that install or uninstall the service.
 */
namespace britero.src.AppProperties;

using System.Diagnostics;

public class GlobalProperties
{
    private const string ClassName = nameof(GlobalProperties);
    
    public const string UrlApi = "";
    public const string Login  = "";
    public const string Password = "";
    
    /// <summary>
    /// If the main module's file name is already a rooted path, Path.Combine returns it unchanged.
    /// The base directory is only prefixed to the fixed fallback name, which is used when the
    /// process or its module is null.
    /// </summary>
    public static readonly string ThisAppFile = Path.Combine(AppContext.BaseDirectory, Process.GetCurrentProcess()?.MainModule?.FileName ?? "mirorex-hikvision-service.exe");
    public static string ServiceDescription = "Serviço de comunicação de equipamentos.";
    
    public static readonly string LogDirectoryPath = Path.Combine(AppContext.BaseDirectory, "logs");
    public static readonly string LogFile = Path.Combine(LogDirectoryPath, "AppLog_.log");
    
    public static readonly string DatabaseDirectoryPath = Path.Combine(AppContext.BaseDirectory, "resources", "database");
    public static readonly string EventPicturesPath = Path.Combine(DatabaseDirectoryPath, "event_pictures");
    
    public static readonly string AppSettingsFilePath = Path.Combine(AppContext.BaseDirectory, "AppConfig.xml");
    public static readonly string BatchFileDirectory = Path.Combine(AppContext.BaseDirectory, "services"); 
    public static readonly string InstallerServiceFile = Path.Combine(BatchFileDirectory, "InstallService.bat");
    public static readonly string UninstallerServiceFile = Path.Combine(BatchFileDirectory, "UninstallService.bat");
}
