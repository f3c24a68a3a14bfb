/*
 * Represents one plate entry in a JSON plate list. The creation time and start date are stamped
 * from the local clock when the object is built. Json.NET finds the ShouldSerialize methods by
 * name and uses them to drop any optional string that is null, empty or whitespace.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.LicensePlate
{
    public class LicensePlateList
    {
        #region Atributos
        [JsonProperty("createTime")]
        public string CreationTime { get; set; } = DateTime.Now.ToString("s");

        [JsonProperty("effectiveStartDate")]
        public string EffectiveStartDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd");

        /// <summary>
        /// Written under effectiveTime, not under a key named after the property.
        /// </summary>
        [JsonProperty("effectiveTime")]
        public string EffectiveEndTime { get; set; }

        /// <summary>
        /// Has no ShouldSerialize method, so id is always written, as null when unset.
        /// </summary>
        [JsonProperty("id")]
        public string LicensePlateId { get; set; }

        [JsonProperty("listType")]
        public string ListType { get; set; }

        /// <summary>
        /// Has no attribute and no ShouldSerialize method, so it is written under the key
        /// LicensePlate even when null.
        /// </summary>
        public string LicensePlate { get; set; }

        [JsonProperty("cardNo")]
        public string CardNo { get; set; }

        [JsonProperty("cardID")]
        public string CardID { get; set; }

        [JsonProperty("operation")]
        public string Operation { get; set; }
        #endregion

        #region Metodos
        /// <summary>
        /// Because createTime and effectiveStartDate get default values, the only way to drop them
        /// is to assign null, an empty string or whitespace.
        /// </summary>
        public bool ShouldSerializeCreationTime() => !string.IsNullOrWhiteSpace(CreationTime);
        public bool ShouldSerializeEffectiveStartDate() => !string.IsNullOrWhiteSpace(EffectiveStartDate);
        public bool ShouldSerializeEffectiveEndTime() => !string.IsNullOrWhiteSpace(EffectiveEndTime);
        public bool ShouldSerializeListType() => !string.IsNullOrWhiteSpace(ListType);
        public bool ShouldSerializeCardNo() => !string.IsNullOrWhiteSpace(CardNo);
        public bool ShouldSerializeCardID() => !string.IsNullOrWhiteSpace(CardID);
        public bool ShouldSerializeOperation() => !string.IsNullOrWhiteSpace(Operation);
        #endregion
    }
}
