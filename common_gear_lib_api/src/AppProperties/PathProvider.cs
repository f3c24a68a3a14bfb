/*
 * Builds fixed paths under the application's base directory for the JSON config file, the SQLite
 * database file and its event pictures folder. Each path is computed once, when the class is first
 * used, and never changes afterwards.
 */
namespace common_gear_lib_api.src.AppProperties;

internal class PathProvider
{
    private static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
    public static readonly string ConfigFileDirectory = Path.Combine(BaseDirectory, "common-gear-lib-apiConfig");
    public static readonly string ConfigFilePath = Path.Combine(ConfigFileDirectory, "application.json");
    public static readonly string DatabaseDirectoryPath = Path.Combine(BaseDirectory, "resources", "database");
    public static readonly string EventPicturesPath = Path.Combine(DatabaseDirectoryPath, "event_pictures");
    public static readonly string DatabaseFilePath = Path.Combine(DatabaseDirectoryPath, "HikvisionServiceDb.sqlite");
}
