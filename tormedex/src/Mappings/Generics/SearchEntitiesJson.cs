using Newtonsoft.Json;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// Search fields shared by the device's JSON search requests and replies. Fields left unset
    /// (null or 0) are not serialized, so bodies that are not searches carry none of them.
    /// </summary>
    public abstract class SearchEntitiesJson
    {
        #region Atributos
        [JsonProperty("searchID", NullValueHandling = NullValueHandling.Ignore)]
        public string? SearchId { get; set; }

        [JsonProperty("searchResultPosition", NullValueHandling = NullValueHandling.Ignore)]
        public int? PaginationIndex { get; set; }

        [JsonProperty("maxResults", NullValueHandling = NullValueHandling.Ignore)]
        public int? MaxItemsBySearch { get; set; }

        [JsonProperty("numOfMatches", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int AmountResults { get; set; }

        [JsonProperty("totalMatches", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int TotalResults { get; set; }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string? Status { get; set; }

        [JsonProperty("responseStatusStrg", NullValueHandling = NullValueHandling.Ignore)]
        public string? ResponseStatus { get; set; }
        #endregion
    }
}
