/*
 * Fetches the configured server record from the API. A zero ServerId is rejected before any
 * request is made. Only the first element of the returned list is used, and a null response or an
 * empty list throws with the requested endpoint in the message.
 */
using System.Net.Http;
using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.DTO.Responses;
using common_gear_lib_api.src.Routes;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;

namespace common_gear_lib_api.src.Services.Server;

public class ServerService(IServiceApi serviceApi) : IServerService
{
    public async Task<ServerResponse> GetServerAsync()
    {
        if (AppConfig.Instance.ServerId == 0)
            throw new Exception("O código do servidor é inválido!");

        var endpoint = EndpointBuilder.Build("/v1/servidor", new Dictionary<string, object>
        {
            { "codServidor", AppConfig.Instance.ServerId },
        });

        var responseApi = await serviceApi.SendAsync<ApiResponse<ServerResponse>>(HttpMethod.Get, endpoint);
        return responseApi?.Data?.FirstOrDefault() ??
               throw new Exception($"Resposta inválida da API referente a requisição \"{endpoint}\"");
    }
}
