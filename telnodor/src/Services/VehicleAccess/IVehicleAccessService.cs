/*
 * Posts a vehicle access event; if the call throws, the controller marks the event InvalidData for
 * retry.
 */
using telnodor.src.DTO.Requests;
using security_gear_lib_api.src.DTO.Generics;

namespace telnodor.src.Services.VehicleAccess
{
    public interface IVehicleAccessService
    {
        Task<ApiResponse<VehicleAccessApi>> PostVehicleAccessAsync(VehicleAccessApi vehicleAccess);
    }
}
