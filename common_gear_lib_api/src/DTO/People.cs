/*
 * Describes one person's biometric flags and update result, with error causes as a list of Errors
 * objects; the biometric flags are strings, not booleans.
 */
using Newtonsoft.Json;
namespace common_gear_lib_api.src.DTO;

public class People
{
    [JsonProperty("codPessoa")]
    public int PersonId { get; set; }

    [JsonProperty("biometriaFacial")]
    public string? HasFacialBiometrics { get; set; }

    [JsonProperty("biometriaDigital")]
    public string? HasFingerprintBiometrics { get; set; }

    [JsonProperty("updated")]
    public bool Updated { get; set; }

    [JsonProperty("errors")]
    public List<Errors>? Errors { get; set; }

}
public class Errors
{
    [JsonProperty("cause")]
    public string? Cause { get; set; }
}
