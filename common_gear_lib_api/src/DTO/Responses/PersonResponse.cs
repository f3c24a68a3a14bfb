/*
 * Maps a person payload with a list of per-card ranges. PersonDataMapper picks one range per card
 * and one active range from this list to derive card info, group and end date.
 */
using Newtonsoft.Json;
namespace common_gear_lib_api.src.DTO.Responses;

public class PersonResponse
{
    /// <summary>
    /// One entry per card range. Blocked, QRCode and CardType are string flags that the mapper
    /// compares with the literals "0", "S" and "T".
    /// </summary>
    public class Lanes
    {
        [JsonProperty("codCartao")]
        public long CardCode { get; set; }

        [JsonProperty("codGrupo")]
        public int GroupId { get; set; }

        [JsonProperty("cartaoQRCode")]
        public string? QRCode { get; set; }

        [JsonProperty("dataAfastIni")]
        public string? StartDateAbsence { get; set; }

        [JsonProperty("dataAfastFin")]
        public string? EndDateAbsence { get; set; }

        [JsonProperty("dataFimVigencia")]
        public string? ExpirationDate { get; set; }

        [JsonProperty("bloqueado")]
        public string? Blocked { get; set; }

        [JsonProperty("setorAcesso")]
        public int AccessSector { get; set; }

        [JsonProperty("tipoCartao")]
        public string? CardType { get; set; }
    }

    [JsonProperty("codPessoa")]
    public int Id { get; set; }

    [JsonProperty("nomePessoa")]
    public string? Name { get; set; } = null!;

    [JsonProperty("biometriaFacial")]
    public string? HasFacialBiometry { get; set; }

    [JsonProperty("biometriaDigital")]
    public string? HasFingerprintBiometry { get; set; }

    [JsonProperty("adminUsuarios")]
    public bool IsAdmin { get; set; }


    [JsonProperty("faixas")]
    public List<Lanes>? TimeRanges { get; set; }

    
}
