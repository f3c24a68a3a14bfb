/*
 * Fetches devices as a caller-chosen type and updates device info and online status.
 */
using common_gear_lib_api.src.DTO.Requests;

namespace common_gear_lib_api.src.Services.Device;

public interface IDeviceService
{
    Task<T?> GetDevicesAsync<T>();
    Task<dynamic> PutDeviceInfoAsync(DeviceInfo deviceInfo);
    Task<dynamic> PutDeviceStatusAsync(DeviceStatus deviceStatus);
}
