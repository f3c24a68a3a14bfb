/*
 * Sends log messages to Serilog and configures its sinks. SendLog prefixes each message with the
 * class name and an optional device tag, and picks the Serilog level from LogType. It filters
 * DEBUG and DEV entries against AppConfig.Instance.LogType. ConfigureLogger sets the global
 * Serilog logger that these calls write to; until it runs, Serilog's default logger discards the
 * messages.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;
using security_gear_lib_api.src.AppProperties;
using security_gear_lib_api.src.Config;
using security_gear_lib_api.src.Enumerators;

namespace security_gear_lib_api.src.Logging;

public class AppLogger
{
  private const string ClassName = "AppLogger";
  public static void SendLog(string className, string logMessage, LogType typeLog = LogType.INFORMATION, int deviceCode = 0)
  {
    // Converts deviceCode to string and left-pads it with zeros to 4 digits
    string deviceIdInfo = deviceCode > 0 ? $"[{deviceCode.ToString().PadLeft(4, '0')}] - " : string.Empty;
    // For the tag above, deviceCode 7 gives "[0007] - " and 12345 gives "[12345] - ", since
    // padding never truncates. A deviceCode of 0 or below gives no tag.
    var configuredLogType = AppConfig.Instance.LogType;

    switch (typeLog)
    {
      // DEBUG entries are written only when the configured type is DEBUG, and DEV entries only
      // when it is DEV, at Debug level. Every other type is always passed on, subject to the
      // minimum level set in ConfigureLogger.
      case LogType.DEBUG:
        if( configuredLogType == LogType.DEBUG)
          Log.Debug($"{className} - {deviceIdInfo} {logMessage}");
        break;

      case LogType.INFORMATION:
        Log.Information($"{className} - {deviceIdInfo} {logMessage}");
        break;

      case LogType.WARNING:
        Log.Warning($"{className} - {deviceIdInfo} {logMessage}");
        break;

      case LogType.ERROR:
        Log.Error($"{className} -  {deviceIdInfo}  {logMessage}");
        break;

      case LogType.FATAL:
        Log.Fatal($"{className} -  {deviceIdInfo}  {logMessage}");
        break;
      case LogType.DEV:
        if( configuredLogType == LogType.DEV)
          Log.Debug($"{className} - Uso exclusivo do Desenvolvedor - {deviceIdInfo} {logMessage}");
        break;

      default:
        Log.Verbose($"{className} - [DefaultType] - {deviceIdInfo} {logMessage}");
        break;
    }

  }

  public static void ConfigureLogger()
  {
    try
    {
      // With INFORMATION configured, Verbose entries from the default branch are dropped.
      var logMinimumLevel = new LoggingLevelSwitch(LogEventLevel.Information)
      {
        // Verbose unless INFORMATION is configured, so DEBUG logs can be written
        MinimumLevel = AppConfig.Instance.LogType == LogType.INFORMATION ? LogEventLevel.Information : LogEventLevel.Verbose
      };

      Serilog.Log.Logger = new LoggerConfiguration()
        .MinimumLevel
        .ControlledBy(logMinimumLevel)
        .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
        .WriteTo.File(
        path: AppProperties.PathProvider.LogFile,
        fileSizeLimitBytes: 30 * 1024 * 1024, // ~30MB
        retainedFileCountLimit: 20,
        rollingInterval: RollingInterval.Day,
        rollOnFileSizeLimit: true,
        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss} [{Level:u3}] {Message:lj}{NewLine}{Exception}"
      )
      .CreateLogger();
    }
    catch(Exception ex)
    {
      // Failures are only printed to the console and not rethrown, so startup continues with
      // whatever logger was set before.
      string error = $"Exceção na configuração do logger da aplicação! {ex}";
      Console.WriteLine(error);
    }
  }
}
