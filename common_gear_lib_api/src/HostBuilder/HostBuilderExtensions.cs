/*
 * Registers the library's services on a generic host and adds console logging. The services are
 * database access, Dapper column mappings, repositories, the command channel, controllers, domain
 * services and the command handler pipeline. Nothing is built until the host invokes the
 * ConfigureServices callback, which happens during host build. Most types are scoped, so each DI
 * scope gets its own instance. The connection factory, database initializer and CommandManager are
 * singletons shared by the whole host.
 */
using common_gear_lib_api.src.Channels;
using common_gear_lib_api.src.Controllers;
using common_gear_lib_api.src.Factory.Command;
using common_gear_lib_api.src.Infrastructure.Data;
using common_gear_lib_api.src.Infrastructure.Data.Repositories;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.BiometricCommand;
using common_gear_lib_api.src.Services.CacheService;
using common_gear_lib_api.src.Services.CacheService.Device;
using common_gear_lib_api.src.Services.Command;
using common_gear_lib_api.src.Services.Configuration;
using common_gear_lib_api.src.Services.Device;
using common_gear_lib_api.src.Services.License;
using common_gear_lib_api.src.Services.ListPeopleDevice;
using common_gear_lib_api.src.Services.Person;
using common_gear_lib_api.src.Services.Server;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace common_gear_lib_api.src.HostBuilder
{
    public static class HostBuilderExtensions
    {
        public static IHostBuilder CommonLibInjections(this IHostBuilder hostBuilder) => hostBuilder
           .ConfigureServices((context, services) =>
           {
               #region Managers

               services.AddScoped<ConfigService>();
               services.AddSingleton<DatabaseConnectionFactory>();
               // Transient, so each resolution calls CreateConnection and gets its own freshly
               // opened SQLite connection. The container disposes that connection with the scope
               // that resolved it.
               services.AddTransient(provider => provider.GetRequiredService<DatabaseConnectionFactory>().CreateConnection());

               #endregion

               #region Mappings and Initializers

               // These calls set process-wide Dapper state, so they must run before any repository
               // query. Without them, snake_case columns such as cod_pessoa would not fill the
               // model properties.
               RegistrationEventDapperMappings.Configure();
               PeopleDapperMappings.Configure();
               services.AddSingleton<DatabaseInitializer>();

               #endregion

               #region Repositories

               services.AddScoped<IRepository<RegistrationEvent>, RegistrationEventRepository>();
               services.AddScoped<IRepository<People>, PeopleRepository>();

               #endregion

               #region Channel

               services.AddSingleton<CommandManager>();

               #endregion

               #region Controllers

               services.AddScoped<RegistrationEventDatabaseController>();
               services.AddScoped<PeopleController>();

               #endregion

               #region Services

               services.AddScoped<ICommandService, CommandService>();
               services.AddScoped<IBiometryService, BiometryService>();
               services.AddScoped<IDeviceCacheService, DeviceCacheService>();
               services.AddScoped<IDeviceService, DeviceService>();
               services.AddScoped<ILicenseService, LicenseService>();
               services.AddScoped<IPersonService, PersonService>();
               services.AddScoped<IListPeopleDeviceService, ListPeopleDeviceService>();
               services.AddScoped<IServerService, ServerService>();

               #endregion

               #region Handlers

               services.AddScoped<ICommandHandlerFactory, DictionaryBasedHandlerFactory>();
               services.AddScoped<CommandProcessor>();

               #endregion
           })
           .ConfigureLogging((context, logging) =>
           {
               logging.AddConsole();
           });
    }
}
