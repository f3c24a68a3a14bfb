using Newtonsoft.Json;
using security_gear_lib_api.src.Enumerators;

namespace common_gear_lib_api.src.Config;

public class AppConfig
{
    /// <summary>
    /// Guards only the swap in UpdateSettings; reads of Instance take no lock.
    /// </summary>
    private static readonly object _lock = new ();

    [JsonProperty("systemModule")]
    public SystemModule SystemModule { get; set; }

    [JsonProperty("serverId")] 
    public int ServerId { get; set; }

    [JsonProperty("deviceModelType")]
    public string DeviceModelType { get; set; }

    [JsonProperty("eventServerPort")]
    public int EventServerPort { get; set; } = 8888;

    [JsonProperty("eventServerAddress")]
    public string EventServerAddress { get; set; }

    /// <summary>
    /// Seconds; the default of 3 applies when the JSON omits the key.
    /// </summary>
    [JsonProperty("eventValidationTimeout")]
    public int EventServerTimeout { get; set; } = 3;

    /// <summary>
    /// Seconds between polls per device; CommandManager raises values below 5 to 5.
    /// </summary>
    [JsonProperty("commandProcessingDelay")]
    public int CommandProcessingDelay { get; set; } = 5;
    
    [JsonProperty("deploymentMode")]
    public string DeploymentMode { get; set; }

    // -> Variável estática privada que mantém a única instância da classe
    private static AppConfig? _instance = null;

    // -> Propriedade pública para acessar a instância única
    public static AppConfig Instance
    {
        get { lock (_lock) return _instance ??= new AppConfig(); }
    }

    /// <summary>
    /// Atualiza as configurações da aplicação com os novos valores atualizados.
    /// </summary>
    /// <param name="newSettings">Configurações atualizadas.</param>
    public static void UpdateSettings(AppConfig newSettings)
    {
        lock (_lock)
        {
            // Swaps the whole object; anyone holding the old instance keeps reading the old
            // values.
            _instance = newSettings;
        }
    }
}
