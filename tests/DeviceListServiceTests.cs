using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Services.CacheService.Device;
using Newtonsoft.Json.Linq;
using tormedex.src.Services.CacheService.Device;
using Xunit;

namespace tests;

public class DeviceListServiceTests
{
    /// <summary>
    /// Hands DeviceListService the device list as the server sends it, past the licence check.
    /// </summary>
    private class ServerDeviceList(string json) : IDeviceCacheService
    {
        /// <summary>
        /// Returns the parsed JSON as the server would send it, with no licence check in between.
        /// </summary>
        public Task<object?> GetDevices() => Task.FromResult<object?>(JObject.Parse(json));
    }

    [Fact]
    public void The_server_list_is_normalised_and_devices_without_ip_are_dropped()
    {
        // Device 1's address has leading zeros, device 3 has an unknown type and device 4 an empty
        // address.
        var service = new DeviceListService(new ServerDeviceList("""
            {"success":true,"status":200,"data":[
              {"codRelogio":1,"hikEndIp":"0127.000.000.010","hikModoOperacao":"L","tipoRelogio":"1"},
              {"codRelogio":2,"hikEndIp":"127.0.0.11","hikModoOperacao":"C","tipoRelogio":"8"},
              {"codRelogio":3,"hikEndIp":"127.0.0.12","hikModoOperacao":"V","tipoRelogio":"x"},
              {"codRelogio":4,"hikEndIp":"","hikModoOperacao":"C","tipoRelogio":"1"}]}
            """));

        var devices = service.GetDevices();

        Assert.Equal([1, 2, 3], devices.Select(d => d.Id));
        Assert.Equal("127.0.0.10", devices[0].IPAddress);
        Assert.Equal([DeviceOperationType.Reader, DeviceOperationType.AccessController, DeviceOperationType.LprVehicle], devices.Select(d => d.DeviceOperationMode));
        // The unknown type "x" maps to None, yet the device is kept.
        Assert.Equal([DeviceType.Access, DeviceType.Vehicle, DeviceType.None], devices.Select(d => d.DeviceTypeEnum));
    }
}
