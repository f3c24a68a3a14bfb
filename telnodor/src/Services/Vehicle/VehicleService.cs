/*
 * Fetches the license plates registered for one device from /v1/veiculo, optionally narrowed to a
 * single plate, and returns the Data list of the ApiResponse.
 */
using telnodor.src.DTO.Responses;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Routes;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;
using System.Net.Http;

namespace telnodor.src.Services.Vehicle;

public class VehicleService : IVehicleService
{
    private readonly IServiceApi _serviceApi;

    public VehicleService(IServiceApi serviceApi) => _serviceApi = serviceApi;

    public async Task<List<LicensePlateApi>> GetLicensePlatesAsync(DeviceCommon device, string? licensePlate = null)
    {
        Dictionary<string, object> parameters = new()
        {
            { "codRelogio", device.Id }
        };

        // The placa parameter is added only for a non-empty plate, so both null and an empty
        // string fetch every plate for the device.
        if (!string.IsNullOrEmpty(licensePlate))
            parameters.Add("placa", licensePlate);

        string endpoint = EndpointBuilder.Build("/v1/veiculo", parameters);
        ApiResponse<LicensePlateApi>? responseApi = await _serviceApi.SendAsync<ApiResponse<LicensePlateApi>>(HttpMethod.Get, endpoint);
        // Throws when either the response or its Data is null, and puts the built endpoint in the
        // message.
        return responseApi?.Data ?? throw new Exception($"Resposta inválida da API referente a requisição \"{endpoint}\"");
    }
}
