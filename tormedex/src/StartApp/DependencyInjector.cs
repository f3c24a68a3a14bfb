/*
 * Builds the application's generic host on default settings and registers its services,
 * controllers and facades as scoped, so one resolution scope shares one instance of each. Four
 * facades are also registered as command handlers. A per-scope dictionary maps the registry's
 * (module, code) keys to handler instances resolved from that same scope, so command processing
 * can find a handler by module and numeric code.
 */
using telnodor.src.HostBuilder;
using security_gear_lib_api.src.Enumerators;
using britero.src.HostBuilder;
using common_gear_lib_api.src.HostBuilder;
using tormedex.src.Controllers;
using tormedex.src.Services.LicensePlate;
using tormedex.src.Facade;
using tormedex.src.Services.AccessEvent;
using tormedex.src.Services.CacheService.Device;
using tormedex.src.Services.Card;
using tormedex.src.Services.Configuration;
using tormedex.src.Services.Device;
using tormedex.src.Services.FacialBiometrics;
using tormedex.src.Services.FingerprintBiometrics;
using tormedex.src.Services.ISAPI;
using tormedex.src.Services.Person;
using tormedex.src.Mappings.Registry;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using security_gear_lib_api.src.DependencyInjection;

namespace tormedex.src.StartApp {
    public static class DependencyInjector {
        /// <summary>
        /// Returns an unbuilt builder so callers can chain further library registrations before
        /// Build; a null args is passed straight to CreateDefaultBuilder.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[]? args = null) {
            return Host.CreateDefaultBuilder(args)
                .ConfigureServices((context, services) =>
                {
                    services.AddScoped<ConfigService>();

                    // IsapiService holds only constants, so its lifetime affects nothing; each
                    // device call creates and disposes its own HTTP client.
                    services.AddScoped<IIsapiService, IsapiService>();
                    services.AddScoped<IAccessEventService, AccessEventService>();

                    services.AddScoped<EventController> ();
                    services.AddScoped<AccessEventFacade> ();
                    
                    services.AddScoped<IDeviceListService, DeviceListService>();
                    services.AddScoped<IHikvisionService, HikvisionService>();

                    services.AddScoped<DeviceController>();
                    services.AddScoped<DeviceFacade>();

                    services.AddScoped<IPersonService, PersonService>();

                    services.AddScoped<PersonController>();
                    services.AddScoped<PersonFacade>();

                    services.AddScoped<IFacialBiometricsService, FacialBiometricsService>();
                    services.AddScoped<FacialBiometricController>();
                    services.AddScoped<FacialBiometricsFacade>();

                    services.AddScoped<IFingerprintBiometricsService, FingerprintBiometricsService>();
                    services.AddScoped<FingerprintBiometricController>();
                    services.AddScoped<FingerprintBiometricsFacade>();

                    services.AddScoped<ICardService, CardService>();
                    services.AddScoped<CardController>();

                    services.AddScoped<ILicensePlateService, LicensePlateService>();
                    services.AddScoped<LicensePlateController>();
                    services.AddScoped<LicensePlateFacade>();

                    // Registering PersonFacade under an interface gives an instance separate from
                    // the one registered as PersonFacade itself, since each registration owns its
                    // own scoped instance.
                    services.AddScoped<britero.src.Services.Employee.IEmployeeLoadHandler, PersonFacade>();

                    // There are four ICommandHandler registrations: resolving IEnumerable of the
                    // interface returns all four in this order, while resolving a single handler
                    // returns the last one, AccessEventFacade.
                    services.AddScoped<common_gear_lib_api.src.Services.Command.ICommandHandler, PersonFacade>();
                    services.AddScoped<common_gear_lib_api.src.Services.Command.ICommandHandler, FacialBiometricsFacade>();
                    services.AddScoped<common_gear_lib_api.src.Services.Command.ICommandHandler, DeviceFacade>();
                    services.AddScoped<common_gear_lib_api.src.Services.Command.ICommandHandler, AccessEventFacade>();

                    // Built once per scope, from that scope's handler instances, so it has the
                    // same lifetime as the scoped facades it holds.
                    services.AddScoped<Dictionary<(SystemModule, int), common_gear_lib_api.src.Services.Command.ICommandHandler>>(provider =>
                    {
                        // The registry's values are types resolved from this scope; a type
                        // registered as itself, such as PersonFacade, yields that registration's
                        // instance rather than the ICommandHandler one.
                        var mappings = CommandHandlerRegistry.GetMappings();
                        var result = new Dictionary<(SystemModule, int), common_gear_lib_api.src.Services.Command.ICommandHandler>();

                        foreach (var kvp in mappings){
                            // GetService returns null for an unregistered type, and the pattern
                            // check also drops any resolved object that isn't a handler, so such
                            // mappings are left out instead of failing.
                            if (provider.GetService(kvp.Value) is common_gear_lib_api.src.Services.Command.ICommandHandler instance){
                                // Add throws if the same key appears twice.
                                result.Add(kvp.Key, instance);
                            }
                        }

                        return result;
                    });

                    services.AddScoped<CommandController>();
                });
        }
    }
}
