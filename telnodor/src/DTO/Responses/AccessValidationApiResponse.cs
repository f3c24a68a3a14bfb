/*
 * Result of the access validation endpoint, filled by Newtonsoft from Portuguese JSON keys; a key
 * missing from the response leaves its property at the default, 0 for ints and null for strings.
 */
using Newtonsoft.Json;

namespace telnodor.src.DTO.Responses;

public class AccessValidationApiResponse
{
    [JsonProperty("tipoPessoa")] public string PersonType { get; set; }
    [JsonProperty("statusAcesso")] public int AccessStatus { get; set; }
    [JsonProperty("mensagem")] public string Message { get; set; }
    [JsonProperty("tipoBip")] public int BeepType { get; set; }
    [JsonProperty("codRelogio")] public int DeviceId { get; set; }
    [JsonProperty("liberacaoCatraca")] public int TurnstileRelease { get; set; }
    [JsonProperty("nivelAtual")] public int CurrentLevel { get; set; }
    [JsonProperty("registro")] public string Register { get; set; }
}
