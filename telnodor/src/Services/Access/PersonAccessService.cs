/*
 * Posts a person access event to /v1/acessoPessoa through the injected IServiceApi and returns the
 * ApiResponse wrapping PersonAccess.
 */
using telnodor.src.DTO;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;
using System.Net.Http;

namespace telnodor.src.Services.Access;

public class PersonAccessService : IPersonAccessService
{
    private readonly IServiceApi _serviceApi;

    public PersonAccessService(IServiceApi serviceApi) => _serviceApi = serviceApi;

    public async Task<ApiResponse<PersonAccess>> PostPersonAccessAsync(PersonAccess personAccess)
    {
        ApiResponse<PersonAccess>? responseApi = await _serviceApi.SendAsync<ApiResponse<PersonAccess>>(HttpMethod.Post, "/v1/acessoPessoa", personAccess);
        // A null result from SendAsync becomes an Exception, so callers get either a response
        // object or a throw, never null.
        return responseApi ?? throw new Exception("Não foi possível sincronizar o evento na API! A resposta é nula ou inválida!");
    }
}
