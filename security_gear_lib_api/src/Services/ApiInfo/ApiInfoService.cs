/*
 * Fetches API name and version data from /v1/apiInfo through IServiceApi. A null response raises
 * an exception, so a returned value is never null.
 */
using Newtonsoft.Json;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Responses;
using System.Net.Http;

namespace security_gear_lib_api.src.Services.ApiInfo;

public class ApiInfoService
{
  private readonly IServiceApi ServiceApi;
  public ApiInfoService(IServiceApi serviceApi)
  {
    ServiceApi = serviceApi;
  }

  public async Task<ApiInfoResponse?> GetApiInfoAsync()
  {
    var responseApi = await ServiceApi.SendAsync<ApiInfoResponse?>(httpMethod: HttpMethod.Get, endpoint: "/v1/apiInfo");
    return responseApi ?? throw new Exception("Resposta inválida da API referente a requisição \"/v1/apiInfo\"");
  }

}
