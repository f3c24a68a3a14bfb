/*
 * Builds the config file location from the application's base directory.
 */
namespace tormedex.src.AppProperties;

internal class PathProvider
{
   private static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
   public static readonly string ConfigFileDirectory = Path.Combine(BaseDirectory, "mirorex-hikvision-serviceConfig");
   /// <summary>
   /// Both paths are fixed at type load from a subfolder and application.json.
   /// </summary>
   public static readonly string ConfigFilePath = Path.Combine(ConfigFileDirectory, "application.json");
}
