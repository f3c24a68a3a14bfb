using System.Net.Http;
using System.Threading.Tasks;
using tormedex.src.DTO;

namespace tormedex.src.Services.ISAPI;

using Device = tormedex.src.DTO.Device;

/// <summary>
/// The single generic entry point for raw ISAPI calls. The endpoint is a path relative to the
/// device, and the response is deserialized into T. The request body is optional.
/// </summary>
public interface IIsapiService
{
   /// <summary>
   /// Sincroniza uma solicitação genérica ao dispositivo usando o endpoint da API especificado.
   /// </summary>
   /// <typeparam name="T">O tipo da resposta esperada da API.</typeparam>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="httpMethod">Método HTTP a ser usado para a solicitação.</param>
   /// <param name="endpoint">Endpoint da API a ser chamado. Ex: /ISAPI/Streaming/channels.</param>
   /// <param name="requestBody">Conteúdo da requisição a ser enviado ao dispositivo.</param>
   /// <returns>A resposta deserializada do tipo T.</returns>
   Task<T> SendAsync<T>(Device device, HttpMethod httpMethod, string endpoint, object? requestBody = null);
}
