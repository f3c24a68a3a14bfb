/*
 * Posts a vehicle access event to /v1/veiculo/inserirAcesso through the injected IServiceApi and
 * returns the ApiResponse wrapping VehicleAccessApi.
 */
using telnodor.src.DTO.Requests;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;
using System.Net.Http;

namespace telnodor.src.Services.VehicleAccess;

public class VehicleAccessService : IVehicleAccessService
{
    private readonly IServiceApi _serviceApi;

    public VehicleAccessService(IServiceApi serviceApi) => _serviceApi = serviceApi;

    public async Task<ApiResponse<VehicleAccessApi>> PostVehicleAccessAsync(VehicleAccessApi vehicleAccess)
    {
        ApiResponse<VehicleAccessApi>? responseApi = await _serviceApi.SendAsync<ApiResponse<VehicleAccessApi>>(HttpMethod.Post, "/v1/veiculo/inserirAcesso", vehicleAccess);
        // A null response becomes an Exception here, so callers never receive null and must handle
        // the throw instead.
        return responseApi ?? throw new Exception("Não foi possível sincronizar o evento na API! A resposta da API é inválida!");
    }
}
