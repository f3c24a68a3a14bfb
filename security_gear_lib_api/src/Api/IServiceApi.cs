namespace security_gear_lib_api.src.Api
{
    /// <summary>
    /// Interface que representa um serviço abstrato para realizar requisições.
    /// A implementação concreta pode usar diferentes bibliotecas HTTP (HttpClient, RestSharp, etc.)
    /// </summary>
    public interface IServiceApi
    {
        /// <summary>
        /// Método genérico que redireciona a requisição de acordo com o HttpMethod passado como parâmetro.
        /// </summary>
        /// <typeparam name="T">O tipo de dado que será retornado na resposta</typeparam>
        /// <param name="httpMethod">Método HTTP (GET, POST, PUT ou DELETE)</param>
        /// <param name="endpoint">O endpoint para o qual a requisição será feita</param>
        /// <param name="requestBody">Corpo da requisição (opcional, apenas para POST e PUT)</param>
        /// <returns>Uma tarefa assíncrona que resolve para um objeto do tipo T</returns>
        Task<T> SendAsync<T>(HttpMethod httpMethod, string endpoint, object? requestBody = null);
    }
}
