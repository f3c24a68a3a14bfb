/*
 * Maps a biometric command payload whose person and biometric type arrive as nested objects
 * (PersonControl, BiometricsTypeAccess). Up to three templates and a face image are kept as raw
 * strings, and both dates stay unparsed.
 */
using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Responses.BiometricCommand;

public class GetBiometricCommand
{
    [JsonProperty("nroBiometria")]
    public int BiometricsNumber { get; set; }

    /// <summary>
    /// Null when the payload has no nested person object.
    /// </summary>
    [JsonProperty("controlePessoa")]
    public PersonControl? PersonControl { get; set; }

    [JsonProperty("tipoBiometriaAcesso")]
    public BiometricsTypeAccess? BiometricsType { get; set; }

    [JsonProperty("dataVigencia")]
    public string? EffectiveDate { get; set; }

    [JsonProperty("dataFimVigencia")]
    public string? ExpirationDate { get; set; }

    /// <summary>
    /// Three separate keys rather than an array, so another template slot would need a new
    /// property.
    /// </summary>
    [JsonProperty("template1")]
    public string? Biometrics1 { get; set; }

    [JsonProperty("template2")]
    public string? Biometrics2 { get; set; }

    [JsonProperty("template3")]
    public string? Biometrics3 { get; set; }

    [JsonProperty("imagemFace")]
    public string? FaceBase64 { get; set; }

}

public class PersonControl
{
    [JsonProperty("id")]
    public int PersonId { get; set; }

    [JsonProperty("nomePessoa")]
    public string? PersonName { get; set; }
}

public class BiometricsTypeAccess
{
    [JsonProperty("id")]
    public string? BiometricsTypeId { get; set; }

    [JsonProperty("descr")]
    public string? BiometricsDescription { get; set; }

    [JsonProperty("tecnologiaBiometria")]
    public string? BiometricTechnology { get; set; }

}
