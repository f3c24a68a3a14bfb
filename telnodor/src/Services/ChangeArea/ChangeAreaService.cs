/*
 * Posts an area-change event to /v1/atualizaArea and returns the response deserialized into the
 * same ChangeArea type.
 */
using security_gear_lib_api.src.Api;
using System.Net.Http;

namespace telnodor.src.Services.ChangeArea;

public class ChangeAreaService : IChangeAreaService
{
    private readonly IServiceApi _serviceApi;

    public ChangeAreaService(IServiceApi serviceApi) => _serviceApi = serviceApi;

    /// <summary>
    /// Full qualification is needed because inside this namespace the bare name ChangeArea refers
    /// to the namespace; a null response throws.
    /// </summary>
    public async Task<telnodor.src.DTO.ChangeArea> PostChangeAreaAsync(telnodor.src.DTO.ChangeArea changeArea)
    {
        telnodor.src.DTO.ChangeArea? responseApi = await _serviceApi.SendAsync<telnodor.src.DTO.ChangeArea>(HttpMethod.Post, "/v1/atualizaArea", changeArea);
        return responseApi ?? throw new Exception("Não foi possível sincronizar o evento na API! A resposta é nula ou inválida!");
    }
}
