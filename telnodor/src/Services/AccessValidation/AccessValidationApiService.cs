/*
 * Sends an access validation request to /v1/validacao through the injected IServiceApi and returns
 * the deserialized result, throwing instead of returning null.
 */
using telnodor.src.DTO.Responses;
using security_gear_lib_api.src.Api;
using System.Net.Http;

namespace telnodor.src.Services.AccessValidation;

public class AccessValidationApiService : IAccessValidationApiService
{
    private readonly IServiceApi _serviceApi;

    public AccessValidationApiService(IServiceApi serviceApi) => _serviceApi = serviceApi;

    /// <summary>
    /// The request type is fully qualified because inside this namespace the bare name
    /// AccessValidation would resolve to the namespace itself, not the DTO.
    /// </summary>
    public async Task<AccessValidationApiResponse> PostAccessValidationAsync(telnodor.src.DTO.Requests.AccessValidation accessValidation)
    {
        AccessValidationApiResponse? responseApi = await _serviceApi.SendAsync<AccessValidationApiResponse>(HttpMethod.Post, "/v1/validacao", accessValidation);
        return responseApi ?? throw new Exception("Não foi possível validar o acesso na API. A resposta é nula ou inválida!");
    }
}
