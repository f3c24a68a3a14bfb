/*
 * Maps a health reply: an overall status and a list of named checks, each with its own status.
 */
using Newtonsoft.Json;

namespace security_gear_lib_api.src.DTO.Responses
{
    public class HealthResponse
    {
        /// <summary>
        /// Null if "checks" is absent.
        /// </summary>
        [JsonProperty("checks")]
        public List<Check>? CheckList { get; set; }

        [JsonProperty("status")]
        public string? Status { get; set; }

        public class Check
        {
            [JsonProperty("name")]
            public string? Name { get; set; }

            [JsonProperty("status")]
            public string? Status { get; set; }
        }
    }
}
