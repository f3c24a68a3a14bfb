/*
 * Sends a ListPeople body to the "/v1/listaPessoaRelogio" route, by POST to create or PUT to
 * update. Each call unwraps the People list from ApiResponse.Data and throws when the response or
 * its Data is null.
 */
using System.Net.Http;
using common_gear_lib_api.src.DTO;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;

namespace common_gear_lib_api.src.Services.ListPeopleDevice;

public class ListPeopleDeviceService(IServiceApi serviceApi) : IListPeopleDeviceService
{
    public async Task<List<People>> PostListPeopleAsync(ListPeople listPeople)
    {
        var responseApi = await serviceApi.SendAsync<ApiResponse<People>>(
            HttpMethod.Post,
            "/v1/listaPessoaRelogio",
            listPeople
        );

        return responseApi?.Data ??
               throw new Exception("Não foi possível enviar os dados da pessoa para a API! A resposta é nula ou inválida!");
    }

    public async Task<List<People>> PutListPeopleAsync(ListPeople listPeople)
    {
        var responseApi = await serviceApi.SendAsync<ApiResponse<People>>(
            HttpMethod.Put,
            "/v1/listaPessoaRelogio",
            listPeople
        );

        return responseApi?.Data ??
               throw new Exception("Não foi possível enviar os dados das pessoas para a API! A resposta é nula ou inválida!");
    }
}
