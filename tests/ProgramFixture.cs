using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.HostBuilder;
using common_gear_lib_api.src.Services.Command;
using security_gear_lib_api.src.Enumerators;
using AppConfig = common_gear_lib_api.src.Config.AppConfig;
using common_gear_lib_api.src.Infrastructure.Data;
using common_gear_lib_api.src.Services.CacheService.Device;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using security_gear_lib_api.src.DependencyInjection;
using security_gear_lib_api.src.Logging;
using stubs.CentralServer;
using stubs.Device;
using tormedex.src.Controllers;
using telnodor.src.HostBuilder;
using britero.src.HostBuilder;
using tormedex.src.StartApp;
using Xunit;

namespace tests;

[CollectionDefinition("program")]
public class ProgramCollection : ICollectionFixture<ProgramFixture>;

/// <summary>
/// The program's host built as StartupRoutine builds it, with the settings it ships, against the
/// central server stand-in on 127.0.0.1:5080. The only change: the device list comes from the
/// stand-in's data, since the server refuses the licence.
/// </summary>
public sealed class ProgramFixture : IAsyncLifetime
{
    public WebApplication Server { get; private set; } = null!;
    public ServerStore Store => Server.Services.GetRequiredService<ServerStore>();
    public IServiceProvider Services { get; private set; } = null!;
    private IHost host = null!;

    /// <summary>
    /// The device stand-ins by device code: 1 (face terminal) and 2 (DS-TCG405-E) as the server's
    /// data names them, 3 answering another password than the list gives, 5 an iDS-2CD7A46G0/P-IZHS.
    /// </summary>
    public Dictionary<int, WebApplication> Devices { get; } = new();
    /// <summary>The employee loads of the server's data, handed to the server by the tests that use them.</summary>
    public List<stubs.CentralServer.EmployeeLoad> Loads { get; } = new();
    public DeviceState Device(int id) => Devices[id].Services.GetRequiredService<DeviceState>();
    public tormedex.src.DTO.Device ProgramDevice(int id) => Services.GetRequiredService<tormedex.src.Services.CacheService.Device.IDeviceListService>().GetDevices().First(d => d.Id == id);

    /// <summary>
    /// Hands the program the devices of the stand-in's data as the server would send them.
    /// </summary>
    private class ServerDataDeviceList(ServerStore store) : IDeviceCacheService
    {
        public Task<object?> GetDevices() => Task.FromResult<object?>(new JObject
        {
            ["success"] = true,
            ["data"] = JArray.Parse(System.Text.Json.JsonSerializer.Serialize(store.Devices, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web)))
        });
    }

    public async Task InitializeAsync()
    {
        Server = CentralServerApp.Build([]);
        await Server.StartAsync();

        // Test devices beside those of the data file: a wrong password, an empty address, a second plate layout.
        var device = Store.Devices[0];
        Store.Devices.Add(Copy(device, 3, "127.0.0.4", "8083", "SenhaErrada"));
        Store.Devices.Add(Copy(device, 4, "", "8084", device.HikSenha));
        Store.Devices.Add(Copy(Store.Devices[1], 5, "127.0.0.5", "8085", device.HikSenha));
        foreach (var (id, args) in new Dictionary<int, string[]>
                 {
                     [1] = ["--address", "127.0.0.2", "--port", "8081"],
                     [2] = ["--address", "127.0.0.3", "--port", "8082", "--model", "DS-TCG405-E"],
                     [3] = ["--address", "127.0.0.4", "--port", "8083"],
                     [5] = ["--address", "127.0.0.5", "--port", "8085", "--model", "iDS-2CD7A46G0/P-IZHS"],
                 })
        {
            Devices[id] = DeviceApp.Build(args);
            await Devices[id].StartAsync();
        }

        // A new install: no database or event pictures left by an earlier run.
        var resources = Path.Combine(AppContext.BaseDirectory, "resources");
        if (Directory.Exists(resources)) Directory.Delete(resources, true);
        security_gear_lib_api.src.Helpers.IOProvider.ManagesResources();
        common_gear_lib_api.src.Helpers.IOProvider.ManagesResources();
        AppLogger.ConfigureLogger();

        host = DependencyInjector.CreateHostBuilder()
            .SecurityLibInjections()
            .CommonLibInjections()
            .PelneniaLibInjections()
            .PontoLibInjections()
            .ConfigureServices(services => services.AddScoped<IDeviceCacheService>(_ => new ServerDataDeviceList(Store)))
            .Build();

        Services = host.Services.CreateScope().ServiceProvider;
        Services.GetRequiredService<tormedex.src.Services.Configuration.ConfigService>().Start();
        Services.GetRequiredService<security_gear_lib_api.src.Services.Configuration.ConfigService>().Start();
        Services.GetRequiredService<common_gear_lib_api.src.Services.Configuration.ConfigService>().Start();
        // Its monitor loads the file once more at once and swaps the settings object: the tests
        // change the module on the object the program then reads.
        var loaded = AppConfig.Instance;
        for (int i = 0; i < 30 && AppConfig.Instance == loaded; i++) await Task.Delay(100);
        Services.GetRequiredService<DatabaseInitializer>().EnsureCreated();

        // As StartupRoutine.Start goes on: commands, then the device routine and its event server.
        // The commands start as in PontoSoft, so that the employee-load hook is attached too; the
        // tests switch the module where a job needs it, and bring their own loads.
        Loads.AddRange(Store.EmployeeLoads);
        Store.EmployeeLoads.Clear();
        AppConfig.Instance.SystemModule = SystemModule.PontoSoft;
        Services.GetRequiredService<CommandController>().Start();
        AppConfig.Instance.SystemModule = SystemModule.AkitaSoft;
        Services.GetRequiredService<DeviceController>().ExecuteDeviceOperations();
        await WaitFor(() => ProgramDevice(1).ConnectionStatus == ConnectionDeviceStatus.Online);
    }

    private static stubs.CentralServer.Device Copy(stubs.CentralServer.Device device, int id, string ip, string port, string password)
    {
        var copy = System.Text.Json.JsonSerializer.Deserialize<stubs.CentralServer.Device>(System.Text.Json.JsonSerializer.Serialize(device))!;
        copy.CodRelogio = id;
        copy.HikEndIp = ip;
        copy.HikPortaIp = port;
        copy.HikSenha = password;
        return copy;
    }

    public async Task DisposeAsync()
    {
        host.Dispose();
        foreach (var device in Devices.Values) await device.StopAsync();
        await Server.StopAsync();
    }

    /// <summary>
    /// Queues a command on the server, as a user does, in the given module, and waits until the
    /// program has ended it (Processed or CompletedError) on the server.
    /// </summary>
    public async Task<stubs.CentralServer.Command> Run(int device, int code, string? parameter = null, SystemModule module = SystemModule.AkitaSoft, int seconds = 90)
    {
        await Gate.WaitAsync();
        AppConfig.Instance.SystemModule = module;
        try
        {
            var queued = await Services.GetRequiredService<ICommandService>().PostDeviceCommandAsync(new common_gear_lib_api.src.DTO.Command
            {
                DeviceId = device, DeviceCommandType = code, Parameter = parameter, Status = CommandStatus.Pending
            });
            var command = Store.Commands.First(c => c.Id == queued[0].Id);
            await WaitFor(() => command.StatusEnvio is 3 or 9, seconds);
            return command;
        }
        finally
        {
            AppConfig.Instance.SystemModule = SystemModule.AkitaSoft;
            Gate.Release();
        }
    }

    private static readonly SemaphoreSlim Gate = new(1);

    /// <summary>Makes the device stand-in post an event to the program's event server, from its own address.</summary>
    public async Task<int> Post(int device, object trigger)
    {
        using var http = new HttpClient();
        var answer = await http.PostAsJsonAsync(Devices[device].Urls.First() + "/stub/events", trigger);
        Assert.Equal(200, (int)answer.StatusCode);
        return (await answer.Content.ReadFromJsonAsync<System.Text.Json.Nodes.JsonObject>())!["serialNo"]!.GetValue<int>();
    }

    /// <summary>
    /// What the program has logged so far (its log files, as the logger writes them).
    /// </summary>
    public static string Log() => string.Concat(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "logs")).Select(file =>
        new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)).ReadToEnd()));

    /// <summary>
    /// Waits until the condition holds, or fails after the timeout.
    /// </summary>
    public static async Task WaitFor(Func<bool> condition, int seconds = 30)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); !condition(); await Task.Delay(200))
            if (DateTime.Now > end) Assert.Fail($"Condição não atingida em {seconds} s");
    }
}
