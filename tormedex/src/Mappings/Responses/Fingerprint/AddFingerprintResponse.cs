/*
 * Extends GenericResponseJson with a FingerPrintStatus object. Its StatusList gives, for each
 * item, an id, an integer cardReaderRecvStatus and an errorMsg text.
 */
using tormedex.src.Mappings.Responses;
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Responses.Fingerprint
{
    public class AddFingerprintResponse : GenericResponseJson
    {
        #region Atributos
        [JsonProperty("FingerPrintStatus")]
        public FingerprintStatus Fingerprint { get; set; }
        #endregion

        #region Classes
        public class FingerprintStatus
        {
            /// <summary>
            /// Null when the key is absent, so check it before iterating.
            /// </summary>
            [JsonProperty("StatusList")]
            public List<ItemListStatus> StatusList { get; set; }
        }

        public class ItemListStatus
        {
            [JsonProperty("id")]
            public int FingerprintId { get; set; }

            /// <summary>
            /// Kept as the raw integer; this type attaches no meaning to its values.
            /// </summary>
            [JsonProperty("cardReaderRecvStatus")]
            public int ReaderStatus { get; set; }

            [JsonProperty("errorMsg")]
            public string ErrorMessage { get; set; }
        }
        #endregion
    }
}
