using security_gear_lib_api.src.Logging;
using security_gear_lib_api.src.Tasks;
using security_gear_lib_api.src.Enumerators;
using telnodor.src.HostBuilder;
using britero.src.HostBuilder;
using common_gear_lib_api.src.HostBuilder;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using tormedex.src.Services.Configuration;
using security_gear_lib_api.src.DependencyInjection;
using security_gear_lib_api.src.Helpers;
using security_gear_lib_api.src.Services.Configuration;
using common_gear_lib_api.src.Helpers;
using common_gear_lib_api.src.Services.Configuration;
using common_gear_lib_api.src.Infrastructure.Data;
using telnodor.src.Controllers;
using britero.src.Controllers;
using tormedex.src.Controllers;
using common_gear_lib_api.src.Config;


namespace tormedex.src.StartApp {

    /// <summary>
    /// Classe responsável por criar e gerenciar as rotinas de inicialização do serviço de integração com as catracas
    /// </summary>
    public class StartupRoutine {
        private const string ClassName = "StartupRoutine";
        private IHost AppHost;

        /// <summary>
        /// Método responsável pelas rotinas de inicialização/criação do serviço
        /// </summary>
        public void Initialize() {
            try {
                // The resource folders and files are prepared before the logger is configured. A
                // failure here only reaches the console, and startup goes on to build the host.
                security_gear_lib_api.src.Helpers.IOProvider.ManagesResources();
                common_gear_lib_api.src.Helpers.IOProvider.ManagesResources();
                AppLogger.ConfigureLogger();
            } catch (Exception ex) {
                Console.WriteLine($"Uma exceção foi lançada ao tentar mapear/criar arquivos e pastas do serviço, bem como a configuração do logger da aplicação! {ex}");
            }

            // Faz a Injeção de Dependências e contrução do Host em memória
            IHost host = DependencyInjector.CreateHostBuilder()
            .SecurityLibInjections()
            .CommonLibInjections()
            .PelneniaLibInjections()
            .PontoLibInjections()
            .Build();

            // The chained library injections must all be applied before Build, because the
            // container can't be changed afterwards.
            AppHost = host;

            Start();
        }

        /// <summary>
        /// Método responsável pelo gerenciamento de criação das rotinas do aplicativo
        /// </summary>
        public void Start() {
            try {
                // Covers Start being called directly before Initialize has set AppHost. Build
                // itself returns a host or throws.
                if (AppHost == null) {
                    string message = "Não foi possível construir/injetar as dependências do serviço! A aplicação será encerrada!";
                    AppLogger.SendLog(ClassName, message);
                    Console.WriteLine(message);

                    return;
                }

                // One scope serves every startup routine, so the scoped services resolved here
                // share instances and stay alive while the host runs.
                var serviceProvider = AppHost.Services.CreateScope().ServiceProvider;

                // This service's configuration starts first, then the library configurations. The
                // database is ensured before commands and device operations begin.
                serviceProvider.GetRequiredService<tormedex.src.Services.Configuration.ConfigService>().Start();
                serviceProvider.GetRequiredService<security_gear_lib_api.src.Services.Configuration.ConfigService>().Start();
                // ExecuteAsync is not awaited. The daily routine runs on while startup continues,
                // and its later exceptions don't reach the catch below.
                serviceProvider.GetRequiredService<DailyRoutineTask>().ExecuteAsync();
                serviceProvider.GetRequiredService<common_gear_lib_api.src.Services.Configuration.ConfigService>().Start();
                serviceProvider.GetRequiredService<DatabaseInitializer>().EnsureCreated();

                serviceProvider.GetRequiredService<CommandController>().Start();
                serviceProvider.GetRequiredService<DeviceController>().ExecuteDeviceOperations();

                // Only one synchronisation routine starts, chosen by the configured module: access
                // events for AkitaSoft, register events for any other value.
                if (AppConfig.Instance.SystemModule == SystemModule.AkitaSoft)
                    serviceProvider.GetRequiredService<AccessEventController>().TaskSynchronizeRegisters();
                else
                    serviceProvider.GetRequiredService<RegisterEventController>().TaskSynchronizeRegisters();

                // Blocks until the host shuts down, so Initialize, and Main's loop after it, wait
                // here. Any exception above is logged with its message only, and Start returns.
                AppHost.Run();
            } catch (Exception e) {
                Console.WriteLine($"Ocorreu uma exceção na inicialização das rotinas principais: {e.Message}");
                AppLogger.SendLog(ClassName, $"Ocorreu uma exceção na inicialização das rotinas principais: {e.Message}");
            }
        }
    }
}
