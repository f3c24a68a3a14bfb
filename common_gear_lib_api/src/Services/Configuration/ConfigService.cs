/*
 * Loads the application settings from the config file into AppConfig and reloads them in the
 * background every 20 minutes. Start reads the file first, so a missing or unreadable file throws
 * from Start before any monitoring begins. It then launches the reload loop on a discarded task
 * tied to a new CancellationTokenSource. Stop cancels that token. Inside the loop a failed reload
 * is only logged, and the settings already in AppConfig stay in force.
 */
using common_gear_lib_api.src.AppProperties;
using common_gear_lib_api.src.Config;
using Newtonsoft.Json;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using System.Reflection;

namespace common_gear_lib_api.src.Services.Configuration;

public class ConfigService
{
    private const string ClassName = "ConfigService";
    /// <summary>
    /// The pause between the end of one reload and the start of the next.
    /// </summary>
    private readonly TimeSpan Interval = TimeSpan.FromMinutes(20);

    private readonly string
        AppName = Assembly.GetExecutingAssembly().GetName().Name ?? "common-gear";

    /// <summary>
    /// Set in Start. Stop does nothing before Start has run.
    /// </summary>
    private CancellationTokenSource CancellationTokenSource;

    public void Start()
    {
        try
        {
            LoadSettingsFromFile();

            CancellationTokenSource = new CancellationTokenSource();

            // The loop reloads at once on its first pass, so the file is read twice in a row at
            // startup.
            _ = Task.Run(async () => await SettingsFileMonitorAsync(CancellationTokenSource.Token));
        }
        catch (Exception ex)
        {
            throw new Exception($"Exceção ao iniciar monitoramento/renovar as configurações em tempo de execução do plugin {AppName}. {ex}");
        }
    }

    public void Stop()
    {
        CancellationTokenSource?.Cancel();
    }

    private void LoadSettingsFromFile()
    {
        if (File.Exists(PathProvider.ConfigFilePath))
        {
            try
            {
                var fileContent = File.ReadAllText(PathProvider.ConfigFilePath);

                // The whole file content is written to the log on every load, initial and
                // periodic.
                AppLogger.SendLog(ClassName, $"Conteúdo carregado de configurações: {fileContent}", LogType.WARNING);

                var settings = JsonConvert.DeserializeObject<AppConfig>(fileContent);

                // JSON that deserializes to null leaves the current settings untouched without
                // raising an error.
                if (settings != null)
                {
                    AppConfig.UpdateSettings(settings);

                    AppLogger.SendLog(ClassName, "[Inicial] Configurações carregadas", LogType.WARNING);
                }
            }
            catch (Exception ex)
            {
                // Only the inner message is kept. During monitoring the loop's catch logs it.
                throw new Exception($"Erro ao carregar configurações iniciais: {ex.Message}");
            }
        }
        else
        {
            var message = $"Não foi possível localizar o arquivo de configurações do {AppName}";

            AppLogger.SendLog(ClassName, message, LogType.FATAL);

            throw new Exception($"Erro ao carregar configurações iniciais: {message}");
        }
    }

    private async Task SettingsFileMonitorAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                AppLogger.SendLog(ClassName, $"Iniciando o processo de atualização das configurações do {AppName} em 'runtime'.", LogType.INFORMATION);

                LoadSettingsFromFile();
            }
            catch (Exception ex)
            {
                // A failed reload is logged and tried again at the next interval.
                AppLogger.SendLog(ClassName, $"Exceção ao atualizar as configurações do \"{AppName}\": {ex.Message}", LogType.ERROR);
            }

            // Cancelling during the wait throws OperationCanceledException out of the loop, and
            // that ends the background task.
            await Task.Delay(Interval, cancellationToken);
        }
    }
}
