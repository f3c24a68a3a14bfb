/*
 * Holds two configuration flags, read from JSON by Newtonsoft.Json property names, behind one
 * shared instance that UpdateSettings replaces as a whole.
 */
using Newtonsoft.Json;

namespace tormedex.src.Config;

/// <summary>
/// Required data for configuration.
/// </summary>
public class AppConfig
{
   private static AppConfig? _instance;
   private static readonly object _lock = new();

   /// <summary>
   /// Reads skip the lock; the first read creates a default with both flags false.
   /// </summary>
   public static AppConfig Instance => _instance ??= new AppConfig();

   [JsonProperty("useAllDigitsMifare")]
   public bool UseAllDigitsMifare { get; set; }
   
   [JsonProperty("usePersonIdPassword")]
   public bool UsePersonIdPassword { get; set; }

   public static void UpdateSettings(AppConfig newSettings)
   {
      lock (_lock)
      {
         _instance = newSettings;
      }
   }
}
