/*
 * Bridges the shared command interface to event collection: HandleCommandAsync casts the incoming
 * device to the local Device type and forwards it, with the command's Parameter, to
 * EventController.GetEventsAsync, returning that result unchanged. Any exception, an invalid cast
 * included, is logged at error level and returned as a failed result carrying the message and the
 * full exception text.
 */
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.Command;
using tormedex.src.Controllers;
using tormedex.src.DTO;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace tormedex.src.Facade
{
    public class AccessEventFacade(EventController eventController) : ICommandHandler
    {
        private readonly EventController eventController = eventController;
        private const string ClassName = nameof(AccessEventFacade);

        public async Task<CommandProcessingResult> HandleCommandAsync(Command command, DeviceCommon device, CancellationToken cancellationToken)
        {

            try
            {
                return await eventController.GetEventsAsync((Device)device, command.Parameter);
            }
            catch (Exception ex)
            {
                string message = "Exceção genérica na coleta de eventos de backup.";
                AppLogger.SendLog(ClassName, $"{message} {ex}", LogType.ERROR, 0);
                return CommandProcessingResult.Fail(message, ex.ToString());
            }
        }
    }
}
