/*
 * Bridges the shared command interface to DeviceController.TimeSync: the incoming device is cast
 * to the local Device type and the controller's result is returned as is, with nothing read from
 * the command. Exceptions, an invalid cast included, are logged at error level and returned as a
 * failed result with the fixed message and the exception text.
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
    public class DeviceFacade(DeviceController deviceController) : ICommandHandler
    {
        private readonly DeviceController deviceController = deviceController;
        private const string ClassName = nameof(DeviceFacade);

        public async Task<CommandProcessingResult> HandleCommandAsync(Command command, DeviceCommon device, CancellationToken cancellationToken)
        {
            try
            {
                return await deviceController.TimeSync((Device)device);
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
