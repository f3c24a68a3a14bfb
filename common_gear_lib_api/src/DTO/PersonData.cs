/*
 * Holds a person in the form used after mapping, built by PersonDataMapper from either a
 * PersonResponse or an EmployeeResponse. It carries no JSON attributes.
 */
using Newtonsoft.Json;

using common_gear_lib_api.src.Enumerators;

namespace common_gear_lib_api.src.DTO;
public class PersonData
{
    public class CardInfo
    {
        public string Type { get; set; } = "";
        public bool IsQrCode { get; set; }

    }

    public string? Name { get; set; }
    public long Cpf { get; set; }
    public int PersonId { get; set; }
    public int EmployeeId { get; set; }
    public string? Password { get; set; }
    public string? HasFacialBiometry { get; set; }
    public string? HasFingerprintBiometry { get; set; }
    public bool IsAdmin { get; set; }
    public BiometricsType BiometricsType { get; set; }
    public bool ExistsOnDevice { get; set; }
    /// <summary>
    /// Keyed by card code, so each code appears once; null when the source had no card list.
    /// </summary>
    public Dictionary<long, CardInfo>? CardList { get; set; }
    public DateTime BeginTime { get; set; }
    public DateTime EndTime { get; set; }
    public int GroupId { get; set; }

}
