/*
 * Asks the API whether the license is valid. A null response throws, so callers never receive null
 * despite the nullable return type.
 */
using System.Net.Http;
using security_gear_lib_api.src.Api;

namespace common_gear_lib_api.src.Services.License;

public class LicenseService(IServiceApi serviceApi) : ILicenseService
{
    public async Task<dynamic?> GetCheckLicenseAsync()
    {
        dynamic? responseApi = await serviceApi.SendAsync<dynamic>(HttpMethod.Get, "/v1/equipamentos/conferirLicenca");

        return responseApi ??
               throw new Exception("Resposta inválida da API referente a requisição \"/v1/equipamentos/conferirLicenca\"");
    }
}
