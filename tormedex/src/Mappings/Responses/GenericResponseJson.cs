using Newtonsoft.Json;
using tormedex.src.Mappings.Generics;

namespace tormedex.src.Mappings.Responses
{
    /// <summary>
    /// The common JSON reply to PUT and POST commands. It also carries the search fields from
    /// SearchEntitiesJson, so a single type fits both kinds of reply.
    /// </summary>
    public class GenericResponseJson : SearchEntitiesJson
    {
        /// <summary>
        /// código de status.
        /// OBS: para cadastro de ID de pessoa e impressões digitais, verifique a tabela de códigos de erro. Você pode definir um valor personalizado para essas informações para facilitar o processamento.
        /// Ponto de atenção quando inserir pessoa (/ISAPI/AccessControl/UserInfo/Setup?format = json) e status (7: retornando falha). Validação do equipamento, data de expiração ou validade menor que a data atual.
        /// </summary>
        [JsonProperty("statusCode")]
        public int Status { get; set; }

        /// <summary>
        /// Descrição do código de resposta.
        /// </summary>
        [JsonProperty("statusString")]
        public string StatusMessage { get; set; } = string.Empty;

        /// <summary>
        /// Código de resposta detalhado.
        /// </summary>
        [JsonProperty("subStatusCode")]
        public string? SubStatusMessage { get; set; }

        /// <summary>
        /// código de retorno de erro (caso ocorra algum erro).
        /// </summary>
        [JsonProperty("errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Mensagem de erro (caso ocorra algum erro).
        /// </summary>
        [JsonProperty("errorMsg")]
        public string? ErrorMessage { get; set; }
    }
}
