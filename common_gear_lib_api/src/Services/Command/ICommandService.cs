/*
 * Lists, creates and updates device commands, and defines the handler contract that runs one
 * command on a device.
 */
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Models;

namespace common_gear_lib_api.src.Services.Command;

public interface ICommandService
{
    /// <summary>
    /// commandStatus is a CommandStatus cast to int, as the command poller passes it.
    /// </summary>
    Task<List<DTO.Command>> GetDeviceCommandAsync(int deviceId, int commandStatus);
    Task<List<DTO.Command>> PostDeviceCommandAsync(DTO.Command deviceCommand);
    Task<List<DTO.Command>> PutDeviceCommandAsync(DTO.Command deviceCommand);
}

public interface ICommandHandler
{
    Task<CommandProcessingResult?> HandleCommandAsync(DTO.Command command, DeviceCommon device, CancellationToken cancellationToken);
}
