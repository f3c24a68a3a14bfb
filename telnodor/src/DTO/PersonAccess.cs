/*
 * Holds one person access event sent as JSON, with each serialized property renamed by
 * JsonProperty; Cpf, Name and UtcOffset are JsonIgnore, so they carry local data that is never
 * written to or read from the JSON.
 */
using Newtonsoft.Json;

namespace telnodor.src.DTO;

#region DTO's
/// <summary>
/// Represents the person access data transfer object.
/// </summary>
public class PersonAccess
{
    [JsonProperty("dataAcesso")] public string AccessDateTime { get; set; }
    [JsonProperty("sequencia")] public int Sequence { get; set; }
    [JsonProperty("codServidor")] public int ServerId { get; set; }
    [JsonProperty("codRelogio")] public int DeviceId { get; set; }
    /// <summary>
    /// CardCode is a long here, while ChangeArea and AccessValidation carry the card code as a
    /// string.
    /// </summary>
    [JsonProperty("codCartao")] public long CardCode { get; set; }
    [JsonProperty("codSetorAcesso")] public int AccessSector { get; set; }
    [JsonProperty("tipoAcesso")] public string AccessType { get; set; }
    [JsonProperty("statusAcesso")] public string AccessStatus { get; set; }
    [JsonProperty("observacao")] public string? Observation { get; set; }
    [JsonProperty("registroOnline")] public string IsOnlineRegister { get; set; }
    [JsonProperty("mascara")] public string UseFacialMask { get; set; }
    /// <summary>
    /// The nullable ints let an absent or null JSON value stay null instead of becoming 0, unlike
    /// DeviceId, Temperature and the other plain numbers.
    /// </summary>
    [JsonProperty("tipoFuncao")] public int? FunctionType { get; set; }
    [JsonProperty("qtdFuncao")] public int? QuantityFunction { get; set; }
    [JsonProperty("temperatura")] public double Temperature { get; set; }
    [JsonProperty("imagemFacial")] public string FacialImage { get; set; }
    [JsonProperty("imagemTermica")] public string FacialThermographicImage { get; set; }
    [JsonProperty("codPessoa")] public int PersonId { get; set; }

    [JsonIgnore] public long Cpf { get; set; }
    [JsonIgnore] public string? Name { get; set; }
    [JsonIgnore] public int UtcOffset { get; set; }
}
#endregion
