/*
 * Queries the API health endpoint through IServiceApi. A null response becomes an exception, so
 * callers get either a HealthResponse or a throw.
 */
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Responses;
using security_gear_lib_api.src.Helpers;
using System.Net.Http;

namespace security_gear_lib_api.src.Service.Health;

public class ApiHealthService
{
  private readonly IServiceApi ServiceApi;

  public ApiHealthService(IServiceApi serviceApi) => ServiceApi = serviceApi;

  public async Task<HealthResponse?> GetHealthAsync()
  {
    var responseApi = await ServiceApi.SendAsync<HealthResponse?>(HttpMethod.Get, "/v1/health");
    return responseApi ?? throw new Exception("Resposta inválida da API referente a requisição \"/v1/health\"");
  }
}
