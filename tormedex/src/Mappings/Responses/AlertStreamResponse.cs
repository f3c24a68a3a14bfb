using Newtonsoft.Json;

namespace tormedex.src.Mappings.Responses
{
    /// <summary>
    /// A status reply on the alert stream. It has the same fields as GenericResponseJson but does
    /// not derive from SearchEntitiesJson.
    /// </summary>
    public class AlertStreamResponse
    {
        /// <summary>
        /// código de status.
        /// </summary>
        [JsonProperty("statusCode")]
        public int Status { get; set; }

        /// <summary>
        /// Mensagem de resposta do equipamento.
        /// </summary>
        [JsonProperty("statusString")]
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Sub mensagem de status.
        /// </summary>
        [JsonProperty("subStatusCode")]
        public string SubMessage { get; set; } = string.Empty;

        /// <summary>
        /// código de retorno de erro (caso ocorra algum erro).
        /// </summary>
        [JsonProperty("errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Mensagem de erro (caso ocorra algum erro).
        /// </summary>
        [JsonProperty("errorMsg")]
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
