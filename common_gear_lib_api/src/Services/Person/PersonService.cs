/*
 * Fetches people for a device and maps them to a common PersonData list. With personId at 0 or
 * below, the codPessoa filter is omitted and the whole device list is requested. With a positive
 * id, only that person is requested. The response type depends on the configured module.
 */
using System.Net.Http;
using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.DTO.Responses;
using common_gear_lib_api.src.Helpers;
using common_gear_lib_api.src.Routes;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;
using security_gear_lib_api.src.Enumerators;

namespace common_gear_lib_api.src.Services.Person;

public class PersonService(IServiceApi serviceApi) : IPersonService
{
    public async Task<List<PersonData>> GetPersonAsync(int deviceId, int personId = 0)
    {
        var parameters = new Dictionary<string, object>
        {
            { "codRelogio", deviceId }
        };

        if (personId > 0)
            parameters.Add("codPessoa", personId);

        var endpoint = EndpointBuilder.Build("/v1/pessoa", parameters);

        // The dynamic variable lets either response type reach the mapper. The
        // ConvertToPersonDataList call is bound at runtime against the actual Data type.
        dynamic responseApi = AppConfig.Instance.SystemModule == SystemModule.AkitaSoft
            ? await serviceApi.SendAsync<ApiResponse<PersonResponse>>(HttpMethod.Get, endpoint)
            : await serviceApi.SendAsync<ApiResponse<EmployeeResponse>>(HttpMethod.Get, endpoint);

        // A null response is not rejected here. A null Data value is passed on to the mapper.
        return PersonDataMapper.ConvertToPersonDataList(responseApi?.Data);
    }
}
