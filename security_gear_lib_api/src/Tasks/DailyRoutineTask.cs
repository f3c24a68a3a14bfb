/*
 * Runs a twelve-hour maintenance loop. Each pass deletes log files older than AppConfig's
 * ValidityLogFiles days, then copies the API name and version from /v1/apiInfo into the config
 * file through ConfigService. ExecuteAsync runs one pass at once, then another after every delay,
 * until Stop cancels it.
 */
using security_gear_lib_api.src.Helpers;
using security_gear_lib_api.src.Logging;
using security_gear_lib_api.src.Services.ApiInfo;
using security_gear_lib_api.src.Services.Configuration;

namespace security_gear_lib_api.src.Tasks;

public class DailyRoutineTask
{
  private readonly ApiInfoService ApiInfoService;
  private readonly ConfigService ConfigService;
  private const string ClassName = "DailyRoutineTask";
  private CancellationTokenSource? CancellationTokenSource;
  private readonly TimeSpan Interval;

  public DailyRoutineTask(ApiInfoService apiInfoService, ConfigService configService)
  {
    ApiInfoService = apiInfoService;
    ConfigService = configService;
    Interval = TimeSpan.FromHours(12);
  }

  public async Task ExecuteAsync()
  {
    // Ao iniciar a task, é realizado primeiro uma verificação
    // de informações de configuração diárias, para que caso haja divergência com o servidor,
    // a função responsável possa ser invocada
    CleanOldLogs();
    await UpdateApiInfoAsync();

    // The token source exists only from this point on, so Stop called during the first pass does
    // nothing. A cancel during the delay makes Task.Delay throw, which ends ExecuteAsync as
    // canceled.
    CancellationTokenSource = new CancellationTokenSource();
    while (!CancellationTokenSource.IsCancellationRequested)
    {
      await Task.Delay(Interval, CancellationTokenSource.Token);
      CleanOldLogs();
      await UpdateApiInfoAsync();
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
      AppLogger.SendLog(ClassName, "Exceção ao parar a rotina de tarefas diárias: " + ex.Message, Enumerators.LogType.ERROR);
    }
  }

  private async Task UpdateApiInfoAsync()
  {
    try
    {
      var apiInfo = await ApiInfoService.GetApiInfoAsync();

      // A null response makes GetApiInfoAsync throw, which lands in the catch below. An answer
      // without a name or version only logs a warning and leaves the config untouched.
      if (apiInfo == null || string.IsNullOrEmpty(apiInfo.ApiName) || string.IsNullOrEmpty(apiInfo.ApiVersion))
      {
        AppLogger.SendLog(ClassName, "Os detalhes da API são inválidos e não será possível atualizar a config!", Enumerators.LogType.WARNING);
        return;
      }

      // The shared AppConfig instance is changed in place before being saved, so the new values
      // stay in memory even if the file write then fails.
      var config = Config.AppConfig.Instance;
      config.ApiName = apiInfo.ApiName;
      config.ApiVersion = apiInfo.ApiVersion;

      ConfigService.UpdateConfigFile(config);
    }
    catch (Exception ex)
    {
      AppLogger.SendLog(ClassName, $"Erro ao atualizar informações da API: {ex}", Enumerators.LogType.ERROR);
    }
  }

  private static void CleanOldLogs()
  {
    string logDirectory = AppProperties.PathProvider.LogDirectoryPath;
    if (!Directory.Exists(logDirectory))
    {
      AppLogger.SendLog(ClassName, "Diretório de logs não encontrado.", Enumerators.LogType.ERROR);
      Console.WriteLine("Diretório de logs não encontrado.");
      return;
    }

    // Every file in the directory is considered, whatever its name.
    string[] logFiles = Directory.GetFiles(logDirectory);
    DateTime currentDate = DateTime.Now;

    AppLogger.SendLog(ClassName, $"Verificando se existe arquivos de log mais antigos que {Config.AppConfig.Instance.ValidityLogFiles} dias para excluir", Enumerators.LogType.DEBUG);
    foreach (string logFile in logFiles)
    {
      DateTime lastWriteTime = File.GetLastWriteTime(logFile);
      // Example: with ValidityLogFiles 7 and the current time at noon on day 10, the cutoff is
      // noon on day 3. Files last written at or before that are deleted. A failed delete is logged
      // and the loop moves on.
      if (lastWriteTime <= currentDate.AddDays(-Config.AppConfig.Instance.ValidityLogFiles))
      {
        try
        {
          File.Delete(logFile);
          AppLogger.SendLog(ClassName, "Arquivo de log excluído: " + logFile, Enumerators.LogType.INFORMATION);
        }
        catch (Exception ex)
        {
          AppLogger.SendLog(ClassName, $"Erro ao excluir o arquivo: {logFile}. {ex}", Enumerators.LogType.FATAL);
          Console.WriteLine("Erro ao excluir o arquivo " + logFile + ": " + ex.Message);
        }
      }
    }
  }
}
