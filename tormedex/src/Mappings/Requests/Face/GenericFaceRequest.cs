/*
 * Adds three JSON keys, faceLibType, FDID and FPID, to the search fields inherited from
 * SearchEntitiesJson. Json.NET writes the FPID key from PersonId.
 */
using tormedex.src.Mappings.Generics;
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Face
{
    public class GenericFaceRequest : SearchEntitiesJson
    {
        #region Atributos
        [JsonProperty("faceLibType")]
        public string FaceLibType { get; set; }

        [JsonProperty("FDID")]
        public string FDID { get; set; }

        [JsonProperty("FPID")]
        public string PersonId { get; set; }
        #endregion
    }
}
