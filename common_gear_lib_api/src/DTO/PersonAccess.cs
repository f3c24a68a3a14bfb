/*
 * Records one access event in JSON form, with date and flag fields kept as plain strings. Cpf,
 * Name and UtcOffset are JsonIgnore, so they are left out of serialization and stay at their
 * defaults unless code sets them.
 */
using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO;

public class PersonAccess
{
    [JsonProperty("dataAcesso")]
    public string? AccessDateTime { get; set; }

    [JsonProperty("sequencia")]
    public int Sequence { get; set; }

    [JsonProperty("codServidor")]
    public int ServerId { get; set; }

    [JsonProperty("codRelogio")]
    public int DeviceId { get; set; }

    [JsonProperty("codCartao")]
    public long CardCode { get; set; }

    [JsonProperty("codSetorAcesso")]
    public int AccessSector { get; set; }

    [JsonProperty("tipoAcesso")]
    public string? AccessType { get; set; }

    [JsonProperty("statusAcesso")]
    public string? AccessStatus { get; set; }

    [JsonProperty("observacao")]
    public string? Observation { get; set; }

    [JsonProperty("registroOnline")]
    public string? IsOnlineRegister { get; set; }

    [JsonProperty("mascara")]
    public string? UseFacialMask { get; set; }

    /// <summary>
    /// Nullable ints: absent keys read as null, unlike Sequence or DeviceId, which fall back to 0.
    /// </summary>
    [JsonProperty("tipoFuncao")]
    public int? FunctionType { get; set; }

    [JsonProperty("qtdFuncao")]
    public int? QuantityFunction { get; set; }

    /// <summary>
    /// Non-nullable double, so a missing key reads as 0 rather than null.
    /// </summary>
    [JsonProperty("temperatura")]
    public double Temperature { get; set; }

    [JsonProperty("imagemFacial")]
    public string? FacialImage { get; set; }

    [JsonProperty("imagemTermica")]
    public string? FacialThermographicImage { get; set; }

    [JsonProperty("codPessoa")]
    public int PersonId { get; set; }

    [JsonIgnore]
    public long Cpf { get; set; }

    [JsonIgnore]
    public string? Name { get; set; }

    [JsonIgnore]    
    public int UtcOffset { get; set; }

}
