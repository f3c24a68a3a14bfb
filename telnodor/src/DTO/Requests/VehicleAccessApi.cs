/*
 * Body for posting one vehicle access event, serialized with Portuguese JSON keys.
 */
using Newtonsoft.Json;

namespace telnodor.src.DTO.Requests;

public class VehicleAccessApi
{
    [JsonProperty("codServidor")] public int ServerId { get; set; }
    [JsonProperty("codRelogio")] public int DeviceId { get; set; }
    [JsonProperty("placaVeiculo")] public string LicensePlate { get; set; }
    [JsonProperty("dataAcesso")] public string AccessDateTime { get; set; }
    /// <summary>
    /// Tag is a nullable object, so whatever value is assigned is serialized as it is.
    /// </summary>
    [JsonProperty("tag")] public object? Tag { get; set; }
    [JsonProperty("tipoAcesso")] public string AccessType { get; set; }
    [JsonProperty("statusAcesso")] public int AccessStatus { get; set; }
}
