using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using security_gear_lib_api.src.DTO.Generics;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Helpers;
using security_gear_lib_api.src.Logging;
using security_gear_lib_api.src.Services.Authentication;

namespace security_gear_lib_api.src.Api
{
    /// <summary>
    /// Retry counting is static, so it is shared by all instances and concurrent calls.
    /// </summary>
    public class ServiceApi : IServiceApi
    {
        #region Properties
        /// <summary>
        /// Service de autenticação responsável por obter o token.
        /// </summary>
        private readonly AuthenticationService _authenticationApi;

        /// <summary>
        /// HttpClient utilizado para realizar requisições HTTP.
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Constante de nome da class para logs
        /// </summary>
        private const string ClassName = "ServiceApi";

        /// <summary>
        /// Variável que faz o controle de tentativas de requisição à aplicação
        /// </summary>
        private static int RecursiveRetries = 0;
        #endregion Properties

        /// <summary>
        /// Construtor que inicializa o service com as dependências injetadas.
        /// </summary>
        /// <param name="authenticationApi">Service de autenticação responsável por obter o token</param>
        /// <param name="httpClient">HttpClient usado para realizar requisições HTTP</param>
        public ServiceApi(AuthenticationService authenticationApi, HttpClient httpClient)
        {
            _authenticationApi = authenticationApi;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Método genérico que redireciona a requisição de acordo com o HttpMethod passado como parâmetro.
        /// </summary>
        /// <typeparam name="T">O tipo de dado que será retornado na resposta</typeparam>
        /// <param name="httpMethod">Método HTTP (GET, POST, PUT ou DELETE)</param>
        /// <param name="endpoint">O endpoint para o qual a requisição será feita</param>
        /// <param name="requestBody">Corpo da requisição (opcional, apenas para POST e PUT)</param>
        /// <returns>Uma tarefa assíncrona que resolve para um objeto do tipo T</returns>
        public async Task<T> SendAsync<T>(HttpMethod httpMethod, string endpoint, object? requestBody = null)
        {
            string genericMessage = $"Erro ao obter a resposta da API, referente ao endpoint {endpoint}";
            // No query parameters are passed, so the endpoint must already carry any query string.
            string completeEndpoint = UrlMaker.BuildUrl(endpoint);

            // Any method other than GET or DELETE requires a body; it is rejected before anything
            // is sent.
            if (requestBody == null && httpMethod != HttpMethod.Get && httpMethod != HttpMethod.Delete)
            {
                string message = $"O corpo da requisição {completeEndpoint} está vazio! Não será possível concluir a requisição.";
                throw new Exception(message);
            }

            // Null properties are left out of the sent body; the same settings are reused to read
            // the reply.
            var serializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new DefaultContractResolver(),
                Formatting = Formatting.Indented,
            };

            HttpContent? httpContent = null;

            // Serializa o corpo apenas se não for GET nem DELETE
            if (httpMethod != HttpMethod.Get && httpMethod != HttpMethod.Delete)
            {
                var serializedRequest = JsonConvert.SerializeObject(requestBody, serializerSettings);
                httpContent = new StringContent(serializedRequest);
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }

            var httpRequest = new HttpRequestMessage
            {
                Method = httpMethod,
                RequestUri = new Uri(completeEndpoint),
                Content = httpContent
            };

            // Adiciona o token no header apenas para endpoints que requerem autenticação
            if (!completeEndpoint.Contains("/v1/autenticacao"))
                httpRequest.Headers.Add("Authorization", _authenticationApi.ApiToken);

            // Enviando a requisição para a API
            var responseApi = await _httpClient.SendAsync(httpRequest) ?? throw new Exception(genericMessage);
            var responseJson = await responseApi.Content.ReadAsStringAsync();

            // An empty body is an error even when the status code is a success; a 401 is still
            // renewed below.
            if (string.IsNullOrEmpty(responseJson) && responseApi.StatusCode != HttpStatusCode.Unauthorized)
                throw new Exception(genericMessage);

            // Any reply other than 401 clears the shared count, so only consecutive refusals add
            // up.
            if (responseApi.StatusCode != HttpStatusCode.Unauthorized && RecursiveRetries > 0)
                RecursiveRetries = 0;

            // Caso tenha retornado código 401 (Unauthorized) vai tentar renovar o token da aplicação e refazer a requisição
            if (responseApi.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Allows a count of 0 through 3, which is four renewals and resends before giving
                // up.
                if (RecursiveRetries <= 3)
                {
                    // Fluxo que renova o token da aplicação
                    _authenticationApi.RenewToken();
                    // The resend is recursive and reuses the same body object, which is serialized
                    // again.
                    RecursiveRetries++;

                    // Refazendo a requisição que retornou o código 401 (UNAUTHORIZED)
                    return await SendAsync<T>(httpMethod, endpoint, requestBody);
                }
                else
                {
                    // Reached after repeated 401 replies; the count starts again, so a later call
                    // renews the token once more.
                    RecursiveRetries = 0;
                    throw new Exception("Foram realizadas várias tentativas de autenticação na API mas sem sucesso! Verifique as credenciais da API (Login e senha da API) e tente novamente mais tarde!");
                }
            }

            // Desserializa a resposta corretamente, dependendo do tipo esperado
            T deserializedResponse = DeserializeAnyObject<T>(responseJson, serializerSettings);

            // Se T for ApiResponse<> aplica o método de tratamento genérico da resposta
            if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(ApiResponse<>))
                return HandleResponse(deserializedResponse);

            // Caso contrário, retorna a resposta diretamente
            return deserializedResponse;
        }

        /// <summary>
        /// Método que desserializa qualquer objeto baseado em T
        /// </summary>
        private static T DeserializeAnyObject<T>(string json, JsonSerializerSettings settings)
        {
            var type = typeof(T);
            // ApiResponse types are deserialized without the fallback, so their JSON errors
            // propagate to the caller.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ApiResponse<>))
                return JsonConvert.DeserializeObject<T>(json, settings);

            try
            {
                // Tenta desserializar diretamente para o tipo esperado
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (JsonSerializationException)
            {
                // Caso falhe trabalha com a desserialização em um tipo genérico (object) e converte para T
                object genericResponse = JsonConvert.DeserializeObject<object>(json, settings);
                // This cast fails unless T is compatible with what Newtonsoft returns for object,
                // such as a JObject or a primitive.
                return (T)genericResponse;
            }
        }

        /// <summary>
        /// Método que verifica a resposta passada retornada de acordo com a chamada de endpoint na API Security.Gear
        /// </summary>
        private static T HandleResponse<T>(T response)
        {
            if (response == null)
            {
                throw new Exception("A resposta da API foi nula ou inválida.");
            }

            // Caso exista algum problema na requisição retorna a exception de retorno da API
            if (response is IApiResponse apiResponse)
            {
                // Unsuccessful replies are logged and returned, not thrown; callers must check
                // Success themselves.
                if (!apiResponse.Success)
                {
                    var errorBuilder = new StringBuilder();

                    errorBuilder.AppendLine($"Erro na resposta da API (Status: {apiResponse.Status}):");
                    errorBuilder.AppendLine($"Mensagem: {apiResponse.Message}");

                    if (apiResponse.Errors != null && apiResponse.Errors.Any())
                    {
                        foreach (var error in apiResponse.Errors)
                        {
                            errorBuilder.AppendLine($"- Campo: {error.Field}, Erro: {error.Message}");
                        }
                    }

                    if (!string.IsNullOrEmpty(apiResponse.ErrorPath))
                        errorBuilder.AppendLine($"Path: {apiResponse.ErrorPath}");

                    AppLogger.SendLog(ClassName, errorBuilder.ToString(), LogType.ERROR);
                    return response;
                }

                // Acessa o campo Data de forma dinâmica e valida
                dynamic wrappedResponse = response;
                // Only successful replies must carry Data; a null Data list throws, but an empty
                // list passes.
                if (wrappedResponse.Data == null)
                {
                    throw new Exception("A resposta da API não contém dados.");
                }
            }

            return response;
        }
    }
}
