/*
 * Builds a JSON body whose LicensePlateInfoList array holds LicensePlateList entries. The list
 * starts empty, so callers can add to it directly, and an untouched request writes an empty array.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.LicensePlate
{
    public class AddLicensePlateRequest
    {
        #region Atributos
        [JsonProperty("LicensePlateInfoList")]
        public List<LicensePlateList> LicensePlates { get; set; } = new List<LicensePlateList>();
        #endregion
    }
}
