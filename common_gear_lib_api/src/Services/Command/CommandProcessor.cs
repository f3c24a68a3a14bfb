/*
 * Checks a device command and hands it to the handler chosen for it, or returns a failed result.
 * The context sent to the handler factory pairs the configured system module with the command's
 * code, so the same code can map to different handlers per module. A missing handler fails at
 * once. Otherwise ParameterValidator checks the Parameter string. If the check fails, it writes
 * CompletedError and an error description onto the command, and the command never reaches the
 * handler. Any exception in validation or handling becomes a failed result carrying its message
 * and stack trace.
 */
using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Factory.Command;
using common_gear_lib_api.src.Models;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using System.Globalization;

namespace common_gear_lib_api.src.Services.Command;

public class CommandProcessor(ICommandHandlerFactory handlerFactory)
{
    private const string ClassName = "CommandProcessor";

    public async Task<CommandProcessingResult?> ProcessCommandAsync(DTO.Command command, DeviceCommon device, CancellationToken cancellationToken)
    {
        var context = new CommandContext
        {
            Module = AppConfig.Instance.SystemModule,
            CommandCode = command.DeviceCommandType
        };

        var handler = handlerFactory.GetHandler(context);

        if (handler == null)
        {
            // No handler means no validation runs, so the command keeps its incoming status and no
            // error description.
            return CommandProcessingResult.Fail($"Comando {context.CommandCode} não implementado para o módulo {context.Module}!");
        }

        try
        {
            // ParameterValidator returns the command's current status when the check passes.
            // Comparing only against CompletedError lets any other status proceed to the handler.
            if (ParameterValidator(command) != CommandStatus.CompletedError) return await handler.HandleCommandAsync(command, device, cancellationToken);

            return CommandProcessingResult.Fail($"O parâmetro {command.Parameter} é inválido para o comando {command.DeviceCommandType}");
        }
        catch (Exception ex)
        {
            return CommandProcessingResult.Fail(ex.Message, ex.StackTrace);
        }
    }

    /// <summary>
    /// Returns the command's own status on success. On failure it logs the message, sets Status to
    /// CompletedError and fills ErrorDescription, so it changes the command it is given.
    /// </summary>
    private static CommandStatus ParameterValidator(DTO.Command command)
    {
        var message = "Parâmetro nulo ou inválido! ";

        // Codes outside the listed cases, including values with no enum name, fall to the default
        // branch and pass unchecked.
        switch ((DeviceCommandType)command.DeviceCommandType)
        {
            case DeviceCommandType.DeleteUserOnTerminal:
            case DeviceCommandType.DeleteTheAllowedTimeOfTheUser:
            case DeviceCommandType.DeleteUserSingleDevice:
            case DeviceCommandType.DeletePersonPhotoOnTerminal:
            case DeviceCommandType.DeletePersonPhotoOnContingencyDevice:
            case DeviceCommandType.DeletePersonFingerOnContingencyDevice:
            case DeviceCommandType.DeletePersonTagOnContingencyDevice:
                // The parameter must be a positive integer. For example "42" passes, while "0",
                // "-3", "abc" or an empty string fail.
                var personId = 0;

                if (string.IsNullOrEmpty(command.Parameter) || !int.TryParse(command.Parameter, out personId) || personId <= 0)
                {
                    message += "O parâmetro deve ser o código da pessoa!";
                }
                else return command.Status;

                break;
            case DeviceCommandType.SendPersonPhotoTakeFromBase64:
            case DeviceCommandType.SendPersonPhotoTakeFromUrl:
            case DeviceCommandType.SendTheTimeToTheUser:
            case DeviceCommandType.ChangeAdministratorPassword:
            case DeviceCommandType.ChangeSupervisorPassword:
            case DeviceCommandType.ChangeMenuPasswordOnYourDevice:
            case DeviceCommandType.ChangeMenuUserOnYourDevice:
            case DeviceCommandType.ManageFreeAccessLiberations:
            case DeviceCommandType.ManageAssociationOfPassesWithPeople:
            case DeviceCommandType.ChangeContingencyDevicesAdministratorPassword:
            case DeviceCommandType.ManageLiberationsRestrictedByInterval:

                // Unlike the previous group, an empty parameter is accepted here. A non-empty one
                // must still be a positive integer.
                if (string.IsNullOrEmpty(command.Parameter))
                    return command.Status;

                if (!int.TryParse(command.Parameter, out personId) || personId <= 0)
                {
                    message += "Parâmetro inválido! Deve ser o código da pessoa (Akita) ou funcionário (Ponto)!";
                }
                else return command.Status;

                break;
            case DeviceCommandType.SetInitialSyncDate:
            case DeviceCommandType.SyncDataBasedOnStartDate:

                DateTime date;

                // The match is exact and culture-invariant, so a day or month without its leading
                // zero, or a dash separator, fails.
                if (string.IsNullOrEmpty(command.Parameter) ||
                    !DateTime.TryParseExact(command.Parameter, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    message += "O parâmetro deve ser uma data no formato dd/MM/yyyy";
                }
                else return command.Status;

                break;
            default:
                return command.Status;
        }

        // Only failing cases reach this point, since every passing branch returns early.
        AppLogger.SendLog(ClassName, message, LogType.ERROR);

        command.Status = CommandStatus.CompletedError;
        command.ErrorDescription = message;

        return command.Status;
    }
}
