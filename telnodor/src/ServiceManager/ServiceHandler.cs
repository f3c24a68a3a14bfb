/*
 * Writes one information log entry when the generic host starts this hosted service and one when
 * it stops it. Neither method does other work, so both return an already completed task.
 */
using Microsoft.Extensions.Hosting;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace telnodor.src.ServiceManager;

public class ServiceHandler : IHostedService
{
    /// <summary>
    /// Source tag passed with every log entry from this type.
    /// </summary>
    private const string ClassName = nameof(ServiceHandler);

    public Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            AppLogger.SendLog(ClassName, "Aplicação inicializada!", LogType.INFORMATION);
        }
        catch (Exception handleEx)
        {
            AppLogger.SendLog(ClassName, $"Exceção na inicialização da aplicação. {handleEx}", LogType.ERROR);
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
            AppLogger.SendLog(ClassName, "Aplicação finalizada!", LogType.INFORMATION);
        }
        catch (Exception handleEx)
        {
            AppLogger.SendLog(ClassName, $"Exceção na finalização da aplicação. {handleEx}", LogType.ERROR);
            // Rethrowing passes the failure on to the host's shutdown instead of hiding it.
            throw;
        }

        return Task.CompletedTask;
    }
}
