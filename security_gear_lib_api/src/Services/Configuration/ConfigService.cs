/*
 * Loads the application settings file into AppConfig and keeps it in step with the file. Start
 * reads the file once, throwing if it is missing or unreadable, then starts a background loop that
 * rereads it every 20 minutes until Stop cancels it. UpdateConfigFile writes a new config both to
 * disk and into AppConfig. A ReaderWriterLockSlim lets reads run together while a write excludes
 * them, within this instance only.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using security_gear_lib_api.src.Config;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using System.Reflection;

namespace security_gear_lib_api.src.Services.Configuration;

public class ConfigService
{
  private readonly TimeSpan Interval = TimeSpan.FromMinutes(20);
  private const string ClassName = "ConfigService";
  private readonly ReaderWriterLockSlim FileLock = new();
  private CancellationTokenSource? CancellationTokenSource;
  private readonly string AppName = Assembly.GetExecutingAssembly().GetName().Name ?? "security-gear";
  
  public ConfigService()
  {

  }

  public void Start()
  {
    try
    {
      LoadSettingsFromFile();

      CancellationTokenSource = new();
      // The loop runs fire-and-forget. Its first pass rereads the file at once, and a cancel
      // surfaces from Task.Delay and ends the task.
      _ = Task.Run(async () => await SettingsFileMonitorAsync(CancellationTokenSource.Token));
    }
    catch (Exception ex)
    {
      throw new Exception($"Exceção ao iniciar monitoramento/sincronizar as configurações em tempo de execução. {ex}");
    }
  }

  public void Stop()
  {
    try
    {
      CancellationTokenSource?.Cancel();
    }
    catch (Exception ex)
    {
      AppLogger.SendLog(ClassName, "Exceção ao parar monitoramento das configurações: " + ex.Message, LogType.ERROR);
    }
  }

  private void LoadSettingsFromFile()
  {
    // The existence check runs outside the lock. A missing file is logged as FATAL before the
    // exception is thrown.
    if (!File.Exists(AppProperties.PathProvider.ConfigFilePath))
    {
      string error = $"Não foi possível localizar o arquivo de configurações do {AppName}";
      AppLogger.SendLog(ClassName, error, LogType.FATAL);
      throw new Exception($"Erro ao carregar configurações iniciais: {error}");
    }

    try
    {
      FileLock.EnterReadLock();
      try
      {
        string configJson = File.ReadAllText(AppProperties.PathProvider.ConfigFilePath);
        AppLogger.SendLog(ClassName, "Conteúdo carregado de configurações: " + configJson, LogType.DEV);
        var settings = JsonConvert.DeserializeObject<AppConfig>(configJson);
        // If the JSON deserializes to null, the current settings stay unchanged and no error is
        // raised.
        if (settings != null)
        {
          AppConfig.UpdateSettings(settings);
          AppLogger.SendLog(ClassName, "[Inicial] Configurações carregadas: " + settings.ApiUrl, LogType.DEV);
        }
      }
      finally
      {
        FileLock.ExitReadLock();
      }
    }
    catch (Exception ex)
    {
      throw new Exception($"Erro ao carregar configurações iniciais: {ex.Message}");
    }
  }


  internal void UpdateConfigFile(AppConfig newConfig)
  {
    if (newConfig == null)
      throw new ArgumentNullException(nameof(newConfig));

    // The JSON goes to a temporary file first, so the write lock is held only for the copy over
    // the real file.
    string tempFilePath = Path.GetTempFileName();

    try
    {
      // Enums are written by name and the output is indented; the loader's plain DeserializeObject
      // reads enum names back.
      string updatedConfig = JsonConvert.SerializeObject(
        newConfig,
        new JsonSerializerSettings
        {
          Formatting = Formatting.Indented,
          Converters = { new StringEnumConverter() }
        }
      );

      File.WriteAllText(tempFilePath, updatedConfig);

      FileLock.EnterWriteLock();
      try
      {
        File.Copy(tempFilePath, AppProperties.PathProvider.ConfigFilePath, overwrite: true);
      }
      finally
      {
        FileLock.ExitWriteLock();
      }

      // The in-memory settings change only after the copy succeeds. Any failure is logged and
      // rethrown with its stack.
      AppConfig.UpdateSettings(newConfig);
    }
    catch (Exception ex)
    {
      AppLogger.SendLog(ClassName, "Erro ao atualizar arquivo de configurações: " + ex.Message, LogType.ERROR);
      throw;
    }
    finally
    {
      // The temp file is removed on every path, and errors while deleting it are ignored.
      if (File.Exists(tempFilePath))
      {
        try { File.Delete(tempFilePath); } catch { /* Ignora erros de limpeza */ }
      }
    }
  }


  private async Task SettingsFileMonitorAsync(CancellationToken cancellationToken)
  {
    while (!cancellationToken.IsCancellationRequested)
    {
      try
      {
        AppLogger.SendLog(ClassName, $"Iniciando o processo de atualização das configurações do {AppName} em 'runtime'.", LogType.DEBUG);

        LoadSettingsFromFile();
      }
      catch (Exception ex)
      {
        AppLogger.SendLog(ClassName, $"Exceção ao atualizar as configurações do {AppName}: " + ex.Message, LogType.ERROR);
      }
      await Task.Delay(Interval, cancellationToken);
    }
  }
}
