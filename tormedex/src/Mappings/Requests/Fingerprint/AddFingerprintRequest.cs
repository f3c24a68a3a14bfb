/*
 * Builds a JSON body that wraps one fingerprint record under FingerPrintCfg. The nested
 * AddFingerprint carries the employee number, the reader list, the fingerprint number, the finger
 * type and the template text.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Fingerprint
{
    public class AddFingerprintRequest
    {
        #region Atributos
        /// <summary>
        /// Null until assigned; with Json.NET's default settings FingerPrintCfg is then written as
        /// null.
        /// </summary>
        [JsonProperty("FingerPrintCfg")]
        public AddFingerprint Fingerprint { get; set; }
        #endregion

        #region Classes
        public class AddFingerprint
        {
            [JsonProperty("employeeNo")]
            public string PersonId { get; set; }

            /// <summary>
            /// Written as a JSON array of integers, such as [1, 2]; a null list is written as null.
            /// </summary>
            [JsonProperty("enableCardReader")]
            public List<int> ReaderId { get; set; }

            [JsonProperty("fingerPrintID")]
            public int FingerPrintId { get; set; }

            [JsonProperty("fingerType")]
            public string FingerType { get; set; }

            [JsonProperty("fingerData")]
            public string FingerprintTemplate { get; set; }
        }
        #endregion
    }
}
