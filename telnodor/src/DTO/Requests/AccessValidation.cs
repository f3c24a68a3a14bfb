/*
 * Request body for an access validation call, sent with Portuguese JSON keys; CardCode and
 * AccessDateTime are plain strings, so the caller sets their format.
 */
using Newtonsoft.Json;

namespace telnodor.src.DTO.Requests;

public class AccessValidation
{
    [JsonProperty("codRelogio")] public int DeviceId { get; set; }
    [JsonProperty("dataHoraAcesso")] public string AccessDateTime { get; set; }
    [JsonProperty("sequencia")] public int Sequence { get; set; }
    [JsonProperty("tipoAcesso")] public string AccessType { get; set; }
    [JsonProperty("codCartao")] public string CardCode { get; set; }
}
