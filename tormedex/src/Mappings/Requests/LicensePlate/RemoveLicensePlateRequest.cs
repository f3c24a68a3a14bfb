/*
 * Builds a JSON body with a deleteAllEnabled flag, false unless set, and an id array of plate ids
 * that is null until assigned.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.LicensePlate
{
    public class RemoveLicensePlateRequest
    {
        #region Atributos
        [JsonProperty("deleteAllEnabled")]
        public bool DeleteAllLicensePlates { get; set; }

        [JsonProperty("id")]
        public List<string> IdLicensePlates { get; set; }
        #endregion
    }
}
