/*
 * Startup-related checks against the shared fixture. One confirms the daily routine copies the
 * server's API name and version into the settings file. One confirms a revoked token is renewed
 * and the call repeated. One confirms the whole service graph resolves with scope validation. One
 * confirms the device list call fails while the licence is invalid.
 */
using common_gear_lib_api.src.Exceptions;
using common_gear_lib_api.src.Services.Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using security_gear_lib_api.src.DependencyInjection;
using common_gear_lib_api.src.HostBuilder;
using telnodor.src.HostBuilder;
using britero.src.HostBuilder;
using security_gear_lib_api.src.Services.ApiInfo;
using security_gear_lib_api.src.Tasks;
using Xunit;

namespace tests;

[Collection("program")]
public class StartupTests(ProgramFixture program)
{
    [Fact]
    public async Task The_daily_routine_writes_the_server_api_name_and_version_into_the_settings()
    {
        // A fresh GUID version lets the wait tell this run's write apart from any earlier value in
        // the file.
        program.Store.ApiInfo = new("CentralServer", $"v{Guid.NewGuid():N}");
        var settings = Path.Combine(AppContext.BaseDirectory, "security-gear-lib-apiConfig", "application.json");

        // The task is not awaited. The file is polled instead until the new version shows up.
        _ = program.Services.GetRequiredService<DailyRoutineTask>().ExecuteAsync();

        await ProgramFixture.WaitFor(() => File.ReadAllText(settings).Contains(program.Store.ApiInfo.Version));
        Assert.Contains("\"apiName\": \"CentralServer\"", File.ReadAllText(settings));
    }

    [Fact]
    public async Task A_refused_token_is_renewed_and_the_request_resent()
    {
        var info = program.Services.GetRequiredService<ApiInfoService>();
        // This first call makes sure a token has been issued before counting.
        await info.GetApiInfoAsync();
        int tokens = program.Store.IssuedTokens.Count;

        // The program's background loops call the server too and may renew the token as well.
        program.Store.RevokeTokens();
        // The revoked token makes this call fail first, so it succeeds only after a renewal.
        var answer = await info.GetApiInfoAsync();

        Assert.Equal(program.Store.ApiInfo.Nome, answer!.ApiName);
        // Only growth is checked, since background loops may also have fetched tokens.
        Assert.True(program.Store.IssuedTokens.Count > tokens);
    }

    [Fact]
    public void The_program_services_resolve_with_scope_validation_on()
    {
        // A separate host is built with ValidateScopes on, so resolving a service that captures a
        // scoped dependency wrongly throws here.
        using var host = tormedex.src.StartApp.DependencyInjector.CreateHostBuilder()
            .SecurityLibInjections().CommonLibInjections().PelneniaLibInjections().PontoLibInjections()
            .UseDefaultServiceProvider(options => options.ValidateScopes = true)
            .Build();
        using var scope = host.Services.CreateScope();

        Assert.NotNull(scope.ServiceProvider.GetRequiredService<common_gear_lib_api.src.Services.Command.CommandProcessor>());
    }

    [Fact]
    public async Task The_device_list_is_refused_while_the_licence_is_not_valid()
    {
        var devices = program.Services.GetRequiredService<IDeviceService>();

        // The fixture feeds the program its device list through its own cache service. The
        // licensed list call itself is expected to throw.
        await Assert.ThrowsAsync<InvalidLicenseException>(() => devices.GetDevicesAsync<object>());
    }
}
