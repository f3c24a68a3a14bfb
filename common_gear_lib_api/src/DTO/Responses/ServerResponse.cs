/*
 * Maps a server payload into plain values, with restart timestamps kept as strings and two
 * indicator fields left untyped.
 */
using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Responses
{
    public class ServerResponse
    {
        [JsonProperty("codServidor")]
        public int Id { get; set; }

        [JsonProperty("dataHoraReiniciado")]
        public string? RestartedDateTime { get; set; }

        [JsonProperty("dataHoraReinicializa")]
        public string? DateTimeRestart { get; set; }

        [JsonProperty("descr")]
        public string? Description { get; set; }

        [JsonProperty("descrRetornoReiniciado")]
        public string? RestartDescription { get; set; }

        [JsonProperty("enderecoIp")]
        public string? IpAddress { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft keeps whatever token arrives (a primitive or a JToken),
        /// and callers must check its type before using it.
        /// </summary>
        [JsonProperty("indicadorReinicializa")]
        public object? RestartIndicator { get; set; }

        [JsonProperty("usuarioReinicializa")]
        public object? UserRestart { get; set; }

        [JsonProperty("uuidApiKey")]
        public string? Uuid { get; set; }

    }
}
