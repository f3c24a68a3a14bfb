using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.Service.Health;
using security_gear_lib_api.src.Services.ApiInfo;
using security_gear_lib_api.src.Services.Authentication;
using security_gear_lib_api.src.Services.Configuration;
using security_gear_lib_api.src.Tasks;

namespace security_gear_lib_api.src.DependencyInjection
{
    /// <summary>
    /// Classe responsável por gerenciar e registrar Services contidos na dll Security.Gear.Lib.API
    /// </summary>
    public static class ServiceHostBuilderExtensions
    {
        /// <summary>
        /// Método que adiciona Services contidos na dll Security.Gear.Lib.API, e injeta via Scope ou Singleton nos contexto
        /// </summary>
        public static IHostBuilder SecurityLibInjections(this IHostBuilder hostBuilder)
        {
            // Registrations run when the host builds its provider, so their order here does not
            // matter for resolution.
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.AddScoped<ConfigService>();
                services.AddHttpClient();

                // The singleton takes the singleton AuthenticationService, so every request shares
                // its token.
                services.AddSingleton<IServiceApi>(provider =>
                {
                    var factory = provider.GetRequiredService<IHttpClientFactory>();
                    // The client is created once and kept inside the singleton rather than taken
                    // from the factory per call.
                    var httpClient = factory.CreateClient();
                    var authenticationApi = provider.GetRequiredService<AuthenticationService>();

                    return new ServiceApi(authenticationApi, httpClient);
                });

                services.AddSingleton<AuthenticationService>();
                services.AddScoped<ApiInfoService>();
                services.AddScoped<ApiHealthService>();
                services.AddScoped<DailyRoutineTask>();

            })
            .ConfigureLogging((context, logging) =>
            {
                // Adds console output only; the file log paths live elsewhere.
                logging.AddConsole();
            });
        }
    }
}
