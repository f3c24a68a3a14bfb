using Microsoft.Extensions.Hosting;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace telnodor.src.ServiceManager;

public class ServiceHandler : IHostedService
{
    private const string ClassName = nameof(ServiceHandler);

    public Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            // The logging task is discarded, not awaited, so startup never waits on it and
            // failures inside that task are not caught here.
            _ = AppLogger.SendLog(ClassName, "Aplicação inicializada!", LogType.system);
        }
        catch (Exception handleEx)
        {
            _ = AppLogger.SendLog(ClassName, $"Exceção na inicialização da aplicação. {handleEx}", LogType.error);
            // Rethrowing makes the host stop startup instead of running without the hosted
            // service.
            throw;
        }

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Like startup, the stop log is fire-and-forget and may not finish before the process
            // exits.
            _ = AppLogger.SendLog(ClassName, "Aplicação finalizada!", LogType.system);
        }
        catch (Exception handleEx)
        {
            _ = AppLogger.SendLog(ClassName, $"Exceção na finalização da aplicação. {handleEx}", LogType.error);
            throw;
        }

        return Task.CompletedTask;
    }
}
