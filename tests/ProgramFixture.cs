using common_gear_lib_api.src.HostBuilder;
using common_gear_lib_api.src.Infrastructure.Data;
using common_gear_lib_api.src.Services.CacheService.Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using security_gear_lib_api.src.DependencyInjection;
using security_gear_lib_api.src.Logging;
using stubs.CentralServer;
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
        Services.GetRequiredService<DatabaseInitializer>().EnsureCreated();
    }

    public async Task DisposeAsync()
    {
        host.Dispose();
        await Server.StopAsync();
    }

    /// <summary>
    /// Waits until the condition holds, or fails after the timeout.
    /// </summary>
    public static async Task WaitFor(Func<bool> condition, int seconds = 30)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); !condition(); await Task.Delay(200))
            if (DateTime.Now > end) Assert.Fail($"Condição não atingida em {seconds} s");
    }
}
