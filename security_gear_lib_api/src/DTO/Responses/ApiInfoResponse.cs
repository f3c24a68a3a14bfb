/*
 * Holds the API name and version read from JSON keys "nome" and "version".
 */
using Newtonsoft.Json;

namespace security_gear_lib_api.src.DTO.Responses
{
    public class ApiInfoResponse
    {
        [JsonProperty("nome")]
        public string? ApiName { get; set; }

        [JsonProperty("version")]
        public string? ApiVersion { get; set; }
    }
}
