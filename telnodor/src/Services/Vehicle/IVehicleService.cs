/*
 * Returns a possibly null license plate list for a device, given an optional plate.
 */
using telnodor.src.DTO.Responses;
using common_gear_lib_api.src.DTO;

namespace telnodor.src.Services.Vehicle
{
    public interface IVehicleService
    {
        Task<List<LicensePlateApi>?> GetLicensePlatesAsync(DeviceCommon device, string? licensePlate = null);
    }
}
