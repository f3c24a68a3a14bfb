/*
 * Gives Json.NET the shape of a fingerprint search result. FingerPrintInfo holds the
 * SearchEntitiesJson fields and a FingerPrintList. Each entry gives a reader number, a fingerprint
 * number, a finger type, template text and a leaderFP array. The cardReaderNo and fingerPrintID
 * keys match those GetFingerprintRequest sends.
 */
using tormedex.src.Mappings.Generics;
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Responses.Fingerprint
{
    public class GetFingerprintResponse
    {
        #region Atributos
        [JsonProperty("FingerPrintInfo")]
        public FingerprintResponse GetFingerprint { get; set; }
        #endregion

        #region Classes
        public class FingerprintResponse : SearchEntitiesJson
        {
            #region Atributos
            [JsonProperty("FingerPrintList")]
            public List<FingerprintList> FingerPrintList { get; set; }
            #endregion

            #region Classes
            public class FingerprintList
            {
                #region Atributos
                /// <summary>
                /// Integer keys that are missing from the JSON leave 0.
                /// </summary>
                [JsonProperty("cardReaderNo")]
                public int ReaderId { get; set; }

                [JsonProperty("fingerPrintID")]
                public int FingerprintId { get; set; }

                [JsonProperty("fingerType")]
                public string FingerType { get; set; }

                [JsonProperty("fingerData")]
                public string FingerprintTemplate { get; set; }

                /// <summary>
                /// Typed as object, so Json.NET turns JSON objects and arrays into JObject or
                /// JArray, and scalars into boxed values such as long, string or bool.
                /// </summary>
                [JsonProperty("leaderFP")]
                public List<object> LeaderFingerprint { get; set; }
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
