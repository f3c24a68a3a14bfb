/*
 * Carries a device area-change event; JsonProperty maps each property to its Portuguese JSON key,
 * so Newtonsoft reads and writes those names.
 */
using Newtonsoft.Json;

namespace telnodor.src.DTO;

public class ChangeArea
{
    [JsonProperty("codRelogio")] public int DeviceId { get; set; }
    [JsonProperty("dataHoraAcesso")] public string AccessDateTime { get; set; }
    [JsonProperty("tipoAcesso")] public string AccessType { get; set; }
    [JsonProperty("codCartao")] public string CardCode { get; set; }
    [JsonProperty("tipoCartao")] public string CardType { get; set; }
}
