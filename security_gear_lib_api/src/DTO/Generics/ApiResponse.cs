using Newtonsoft.Json;

namespace security_gear_lib_api.src.DTO.Generics
{
    /// <summary>
    /// Classe base para qualquer resposta da API, contendo metadados comuns e a propriedade Data genérica
    /// </summary>
    /// <typeparam name="T">O tipo de dado que será retornado na resposta</typeparam>
    public class ApiResponse<T> : IApiResponse
    {
        /// <summary>
        /// Número total de itens disponíveis
        /// </summary>
        [JsonProperty("total")]
        public int Total { get; set; }

        /// <summary>
        /// Mensagem de retorno da API, referente à resposta processada
        /// </summary>
        [JsonProperty("message")]
        public string? Message { get; set; }

        /// <summary>
        /// Dados retornados pela API, sendo um objeto genérico da resposta processada
        /// </summary>
        [JsonProperty("data")]
        public List<T>? Data { get; set; }

        /// <summary>
        /// Indica se a operação foi bem-sucedida
        /// </summary>
        [JsonProperty("success")]
        public bool Success { get; set; }

        /// <summary>
        /// Caminho do erro, caso tenha ocorrido na requisição
        /// </summary>
        [JsonProperty("path")]
        public string? ErrorPath { get; set; }

        /// <summary>
        /// Lista de erros retornados pela API
        /// </summary>
        [JsonProperty("errors")]
        public List<ApiResponseError>? Errors { get; set; }

        /// <summary>
        /// Data e hora da exceção retornada, caso tenha ocorrido na requisição
        /// </summary>
        [JsonProperty("timestamp")]
        public string? DateTimeException { get; set; }

        /// <summary>
        /// Status HTTP da resposta
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
    }

    /// <summary>
    /// Classe que representa um erro retornado pela API
    /// </summary>
    public class ApiResponseError
    {
        /// <summary>
        /// Argumentos adicionais sobre o erro
        /// </summary>
        [JsonProperty("args")]
        public List<string>? Args { get; set; }

        /// <summary>
        /// Campo relacionado ao erro
        /// </summary>
        [JsonProperty("field")]
        public string? Field { get; set; }

        /// <summary>
        /// Mensagem descrevendo o erro
        /// </summary>
        [JsonProperty("message")]
        public string? Message { get; set; }
    }
}
