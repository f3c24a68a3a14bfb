using telnodor.src.Controllers;
using telnodor.src.Services.Access;
using telnodor.src.Services.AccessValidation;
using telnodor.src.Services.ChangeArea;
using telnodor.src.Services.Vehicle;
using telnodor.src.Services.VehicleAccess;
using telnodor.src.ServiceManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace telnodor.src.HostBuilder;

public static class ServiceHostBuilderExtensions
{
    /// <summary>
    /// Registers the hosted service, the API services and the controller, runs the host as a
    /// Windows service and adds console logging.
    /// </summary>
    public static IHostBuilder PelneniaLibInjections(this IHostBuilder hostBuilder) => hostBuilder
        .ConfigureServices((context, services) =>
        {
            // Registra o serviço hospedado da aplicação
            services.AddHostedService<ServiceHandler>();

            // Registra o serviço de Acesso a Pessoa
            services.AddScoped<IPersonAccessService, PersonAccessService>();
            // Registra o serviço de validação de acesso
            services.AddScoped<IAccessValidationApiService, AccessValidationApiService>();
            // Registra o serviço de mudança de área
            services.AddScoped<IChangeAreaService, ChangeAreaService>();
            // Registra os serviços de veículo
            services.AddScoped<IVehicleService, VehicleService>();
            // Services are scoped, so each scope gets its own instance; resolving them from the
            // root provider outside a scope fails when scope validation is on.
            services.AddScoped<IVehicleAccessService, VehicleAccessService>();
            // Registra os controladores de evento de acesso
            services.AddScoped<AccessEventController>();
        })
        .UseWindowsService()
        .ConfigureLogging((context, logging) =>
        {
            // Console output only shows when the process runs interactively; under the service
            // control manager nothing reads it.
            logging.AddConsole();
        });
}
