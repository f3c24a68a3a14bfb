/*
 * Builds a JSON body under FingerPrintDelete: a mode, byEmployeeNo by default, and an
 * EmployeeNoDetail holding an employee number and a list of fingerprint numbers.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Fingerprint
{
    public class RemoveFingerprintRequest
    {
        #region Atributos
        [JsonProperty("FingerPrintDelete")]
        public RemoveFingerprint Fingerprint { get; set; } = new RemoveFingerprint();
        #endregion

        #region Classes
        public class RemoveFingerprint
        {
            [JsonProperty("mode")]
            public string Mode { get; set; } = "byEmployeeNo";

            [JsonProperty("EmployeeNoDetail")]
            public PersonInfo PersonInfo { get; set; } = new PersonInfo();
        }

        public class PersonInfo
        {
            [JsonProperty("employeeNo")]
            public string PersonId { get; set; }

            /// <summary>
            /// Has no default; if left unset it is written as null.
            /// </summary>
            [JsonProperty("fingerPrintID")]
            public List<int> ListFingerprintIds { get; set; }
        }
        #endregion
    }
}
