/*
 * Builds a JSON body that pairs an FPID with its modelData text. faceLibType defaults to blackFD
 * and FDID to 1, so callers only need to set PersonId and FaceData.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Face
{
    public class UpdateFaceRequest
    {
        #region Atributos
        [JsonProperty("FPID")]
        public string PersonId { get; set; }

        [JsonProperty("faceLibType")]
        public string FaceLibType { get; set; } = "blackFD";

        [JsonProperty("FDID")]
        public string FDID { get; set; } = "1";

        [JsonProperty("modelData")]
        public string FaceData { get; set; }
        #endregion
    }
}
