using common_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Enumerators;
using Microsoft.Extensions.DependencyInjection;
using tormedex.src.Controllers;
using Xunit;
using AppConfig = common_gear_lib_api.src.Config.AppConfig;

namespace tests;

[Collection("program")]
public class DeviceTests(ProgramFixture program)
{
    [Fact]
    public async Task A_device_is_logged_into_configured_kept_in_time_and_reported()
    {
        // This waits for the login before reading the state the program configured on the device.
        await ProgramFixture.WaitFor(() => program.ProgramDevice(1).ConnectionStatus == ConnectionDeviceStatus.Online);
        var device = program.Device(1);

        Assert.True(device.AcsCfg["remoteCheckDoorEnabled"]!.GetValue<bool>());
        // The event receiver the program registered on the device.
        Assert.Equal(("/eventRegistration", "127.0.0.1", 8888), (device.EventReceiver!.Url, device.EventReceiver.IpAddress, device.EventReceiver.PortNo));
        Assert.True(device.AlertStreamOpened);
        await ProgramFixture.WaitFor(() => device.LocalTime != null);
        // The status report may take up to 60 to arrive.
        await ProgramFixture.WaitFor(() => program.Store.DeviceStatuses.Any(s => s.CodRelogio == 1 && s.Online), 60);

        // RecurrentDeviceTasks reports the details of devices that are online; its first pass may
        // come before the login, and the next one 5 minutes later, so it is run here once more.
        typeof(DeviceController).GetMethod("RecurrentDeviceTasks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .Invoke(program.Services.GetRequiredService<DeviceController>(), [new List<tormedex.src.DTO.Device> { program.ProgramDevice(1) }]);
        // The model string is the one the device reports.
        await ProgramFixture.WaitFor(() => program.Store.DeviceInfos.Any(i => i.CodRelogio == 1 && i.HikInfoModelo == "DS-K1T671 - V3.2.30 - build 230101"));
    }

    [Fact]
    public async Task A_device_refusing_the_password_is_not_online_and_one_without_address_is_dropped()
    {
        // Device 3's failed login shows in the log, so the asserts below wait for it.
        await ProgramFixture.WaitFor(() => ProgramFixture.Log().Split('\n').Any(line => line.Contains("[0003]") && line.Contains("login no")));

        Assert.NotEqual(ConnectionDeviceStatus.Online, program.ProgramDevice(3).ConnectionStatus);
        Assert.Null(program.Device(3).EventReceiver);
        // Device 4 has no address and is dropped from the list, as the log line below records.
        Assert.DoesNotContain(program.Services.GetRequiredService<tormedex.src.Services.CacheService.Device.IDeviceListService>().GetDevices(), d => d.Id == 4);
        Assert.Contains("[0004] -  O endereço IP informado para formatação é inválido!", ProgramFixture.Log());
    }

    [Fact]
    public async Task In_PontoSoft_the_device_gets_one_attendance_key_per_function()
    {
        await ProgramFixture.WaitFor(() => program.ProgramDevice(1).ConnectionStatus == ConnectionDeviceStatus.Online);
        // The module is global, and it is set back to AkitaSoft in finally for the rest of the
        // collection.
        AppConfig.Instance.SystemModule = SystemModule.PontoSoft;
        try
        {
            // A device that is not online is logged into and configured again by the routine.
            program.ProgramDevice(1).ConnectionStatus = ConnectionDeviceStatus.Offline;
            // Under PontoSoft the reconfigured device ends with 6 attendance keys.
            await ProgramFixture.WaitFor(() => program.Device(1).AttendanceKeys.Count == 6, 60);
        }
        finally
        {
            AppConfig.Instance.SystemModule = SystemModule.AkitaSoft;
        }

        var keys = program.Device(1).AttendanceKeys;
        // Keys 1 to 3 carry these labels and are enabled, while key 5 stays disabled.
        Assert.Equal(["Entrada", "Saída", "Intervalo"], Enumerable.Range(1, 3).Select(k => keys[k]["label"]!.GetValue<string>()));
        Assert.All(Enumerable.Range(1, 3), k => Assert.True(keys[k]["enable"]!.GetValue<bool>()));
        Assert.False(keys[5]["enable"]!.GetValue<bool>());
        Assert.Equal("auto", program.Device(1).AttendanceMode!["mode"]!.GetValue<string>());
    }
}
