/*
 * Builds a JSON search body that nests SearchFingerprint under FingerPrintCond. SearchFingerprint
 * holds the shared search fields plus employeeNo, and optionally a fingerprint number and a reader
 * number.
 */
using tormedex.src.Mappings.Generics;
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Fingerprint
{
    public class GetFingerprintRequest
    {
        #region Atributos
        [JsonProperty("FingerPrintCond")]
        public SearchFingerprint GetFingerprint { get; set; }
        #endregion

        #region Classes
        public class SearchFingerprint : SearchEntitiesJson
        {
            #region Atributos
            [JsonProperty("fingerPrintID")]
            public int FingerprintId { get; set; }

            [JsonProperty("employeeNo")]
            public string PersonId { get; set; }

            [JsonProperty("cardReaderNo")]
            public int ReaderId { get; set; }
            #endregion

            #region Metodos
            /// <summary>
            /// Json.NET finds these ShouldSerialize methods by name. Any value of 0 or below drops
            /// the key, so FingerprintId 0 sends no fingerPrintID while 3 sends 3. PersonId has no
            /// such check and is always written.
            /// </summary>
            public bool ShouldSerializeFingerprintId() => FingerprintId > 0;
            public bool ShouldSerializeReaderId() => ReaderId > 0;
            #endregion
        }
        #endregion
    }
}
