/*
 * Gives Json.NET the shape of a face search result: the inherited SearchEntitiesJson fields plus a
 * MatchList whose items pair an FPID with a face image URL and modelData text.
 */
using tormedex.src.Mappings.Generics;
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Responses.Face
{
    public class GetFaceResponse : SearchEntitiesJson
    {
        #region Atributos
        /// <summary>
        /// Null when the JSON has no MatchList key, so callers must handle null as well as an empty
        /// list.
        /// </summary>
        [JsonProperty("MatchList")]
        public List<ListFaceItem> ListFace { get; set; }
        #endregion

        #region Classes
        public class ListFaceItem
        {
            [JsonProperty("FPID")]
            public string PersonId { get; set; }

            [JsonProperty("faceURL")]
            public string UrlFaceImage { get; set; }

            [JsonProperty("modelData")]
            public string FacialBiometricTemplate { get; set; }
        }
        #endregion
    }
}
