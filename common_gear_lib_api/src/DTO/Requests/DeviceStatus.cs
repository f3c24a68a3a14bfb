using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Requests;

// -> Atualiza o status do relógio de ponto
public class DeviceStatus
{
    [JsonProperty("codRelogio")] public int DeviceId { get; set; } // -> Código do relógio no sistema de origem

    /// <summary>
    /// Serialized as "online", so true means online whatever the property name suggests.
    /// </summary>
    [JsonProperty("online")] public bool Status { get; set; } // -> Status do relógio, true = online, false = offline
}
