/*
 * Registers the employee and register services, the employee load manager and processor, and the
 * register event controller for dependency injection, all as scoped. It also adds console logging.
 * Callers chain it onto an IHostBuilder before building the host.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using britero.src.Channels;
using britero.src.Controllers;
using britero.src.Services.Employee;
using britero.src.Services.Register;

namespace britero.src.HostBuilder
{
    public static class HostBuilderExtensions
    {
        public static IHostBuilder PontoLibInjections(this IHostBuilder hostBuilder)
        {
            hostBuilder.ConfigureServices((context, services) =>
            {
                // Scoped lifetime gives each DI scope its own instance of every registered type.
                services.AddScoped<IEmployeeService, EmployeeService>();
                services.AddScoped<IRegisterService, RegisterService>();
                services.AddScoped<EmployeeLoadManager>();
                services.AddScoped<EmployeeLoadProcessor>();
                services.AddScoped<RegisterEventController>();
            })
            .ConfigureLogging((context, logging) =>
            {
                logging.AddConsole();
            });

            // Returns the same builder so that further configuration calls can chain.
            return hostBuilder;
        }
    }
}
