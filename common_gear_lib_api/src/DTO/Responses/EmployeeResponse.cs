/*
 * Maps an employee payload, including its credentials as nested Card objects; PersonDataMapper
 * turns it into PersonData.
 */
using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Responses;

public class EmployeeResponse
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("cpf")]
    public long Cpf { get; set; }

    [JsonProperty("nome")]
    public string? Name { get; set; } = null!;

    [JsonProperty("codPessoa")]
    public int PersonId { get; set; }

    [JsonProperty("biometriaFacial")]
    public string? HasFacialBiometry { get; set; }

    [JsonProperty("biometriaDigital")]
    public string? HasFingerprintBiometry { get; set; }

    [JsonProperty("adminUsuarios")]
    public bool IsAdmin { get; set; }

    /// <summary>
    /// ToPersonData keys a dictionary by CardCode, so a repeated code in this list makes that
    /// mapping throw.
    /// </summary>
    [JsonProperty("credenciais")]
    public List<Card>? CardList { get; set; }

    public class Card
    {
        [JsonProperty("credencial")]
        public long CardCode { get; set; }

        [JsonProperty("origemCartao")]
        public string? CardOrigin { get; set; }
    }


}
