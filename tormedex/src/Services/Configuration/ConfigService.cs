/*
 * Loads the app settings from the JSON file at PathProvider.ConfigFilePath into AppConfig and
 * keeps reloading them while the process runs. Start reads the file once synchronously, so a
 * missing or unreadable file makes Start throw before any monitor exists. Only after that load
 * does it create the cancellation source and launch the background loop. The loop reloads and then
 * waits, until Stop cancels the source. Each successful load hands a whole new object to
 * AppConfig.UpdateSettings.
 */
using System.Reflection;
using tormedex.src.AppProperties;
using tormedex.src.Config;
using security_gear_lib_api.src.Logging;
using security_gear_lib_api.src.Enumerators;
using Newtonsoft.Json;
using System.Threading.Channels;

namespace tormedex.src.Services.Configuration
{
    public class ConfigService
    {
        private const string ClassName = "ConfigService";
        /// <summary>
        /// Falls back to a fixed name when the assembly name is null; it is used only in log and
        /// exception text.
        /// </summary>
        private readonly string AppName = Assembly.GetExecutingAssembly().GetName().Name ?? "mirorex-hikvision";


        private readonly TimeSpan Interval = TimeSpan.FromMinutes(20);
        /// <summary>
        /// Stays null until Start runs, which is why Stop uses a null-conditional call.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource;

        public void Start()
        {
            try
            {
                LoadSettingsFromFile();
                CancellationTokenSource = new CancellationTokenSource();

                // The loop runs unawaited; a failed reload is logged inside it and does not reach
                // Start.
                Task.Run(async () => await SettingsFileMonitorAsync(CancellationTokenSource.Token));
            }
            catch (Exception ex)
            {
                throw new Exception($"Exceção ao iniciar monitoramento/renovar as configurações em tempo de execução do plugin {AppName}. {ex.ToString()}");
            }
        }

        public void Stop()
        {
            // Cancelling ends the loop either at the while check or by making the awaited
            // Task.Delay throw, which the loop's try block does not cover.
            CancellationTokenSource?.Cancel();
        }

        private void LoadSettingsFromFile()
        {
            if (File.Exists(PathProvider.ConfigFilePath))
            {
                try
                {
                    string jsonContent = File.ReadAllText(PathProvider.ConfigFilePath);
                    AppLogger.SendLog(ClassName, $"Conteúdo carregado de configurações: {jsonContent}", LogType.INFORMATION);
                    AppConfig? config = JsonConvert.DeserializeObject<AppConfig>(jsonContent);
                    // A file holding the JSON literal null deserializes to null, so the current
                    // settings are kept and no load message is logged.
                    if (config != null)
                    {
                        AppConfig.UpdateSettings(config);
                        AppLogger.SendLog(ClassName, "[Inicial] Configurações carregadas", LogType.INFORMATION);
                    }
                }
                catch (Exception ex)
                {
                    // Only the inner message is kept, so the original exception type and stack
                    // trace do not reach the caller.
                    throw new Exception($"Erro ao carregar configurações iniciais: {ex.Message}");
                }
            }
            else
            {
                string message =  $"Não foi possível localizar o arquivo de configurações do {AppName}";
                AppLogger.SendLog(ClassName, message, LogType.WARNING);
                throw new Exception($"Erro ao carregar configurações iniciais: {message}");
            }
        }

        private async Task SettingsFileMonitorAsync(CancellationToken cancellationToken)
        {
            // Summary:
            // Lê as configurações do arquivo e atualiza as configurações atuais.

            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    AppLogger.SendLog(ClassName, $"Iniciando o processo de atualização das configurações do {AppName} em 'runtime'.", LogType.DEBUG);
                    // The first pass runs at once, so the file is read a second time right after
                    // Start's own load.
                    LoadSettingsFromFile();
                }
                catch (Exception ex)
                {
                    // A failed reload is logged and the loop goes on, so the next reload can succeed.
                    AppLogger.SendLog(ClassName, $"Exceção ao atualizar as configurações do \"{AppName}\": {ex.Message}", LogType.ERROR);
                }

                // Aguarda 20 minutos antes da próxima execução.
                await Task.Delay(Interval, cancellationToken);
            }
        }
    }
}
