/*
 * Builds a JSON body whose FPID key is an array of objects, each holding one person id under a
 * value key.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Face
{
    public class RemoveFaceRequest
    {
        #region Atributos
        /// <summary>
        /// Null until the caller assigns a list; each PersonInfo added becomes one item of the FPID
        /// array.
        /// </summary>
        [JsonProperty("FPID")]
        public List<PersonInfo> ListIdPerson { get; set; }
        #endregion

        #region Classes
        public class PersonInfo
        {
            [JsonProperty("value")]
            public string PersonId { get; set; }
        }
        #endregion
    }
}
