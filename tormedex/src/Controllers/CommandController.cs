/*
 * Connects the per-device command queue and the employee-load queue to their processors. Start
 * reads the device list from the cache and attaches an async handler to the command manager's
 * event. Only when the configured system module is PontoSoft does it also attach one to the load
 * manager's event, and it starts each manager with the same devices. Each handler walks the items
 * it receives, stamps them Processing, sends that state to its service, runs the processor and
 * reports success or failure to its manager. Items for offline devices are unbound instead. Stop
 * cancels the token shared by every processor call.
 */
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.Services.Command;
using tormedex.src.DTO;
using tormedex.src.Services.CacheService.Device;
using britero.src.Services.Employee;
using common_gear_lib_api.src.Channels;
using britero.src.Channels;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Models;
using britero.src.DTO;
using britero.src.Enumerators;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace tormedex.src.Controllers;

public class CommandController(ICommandService commandService, IEmployeeService employeeService, IDeviceListService deviceCache,
    CommandManager commandManager, EmployeeLoadManager loadManager, common_gear_lib_api.src.Services.Command.CommandProcessor
        commandProcessor, britero.src.Services.Employee.EmployeeLoadProcessor loadProcessor)
{
    private const string ClassName = "CommandController";
    /// <summary>
    /// One token source feeds every processor call; once Stop cancels it, any later Start hands the
    /// processors an already cancelled token.
    /// </summary>
    private readonly CancellationTokenSource CancellationTokenSource = new();

    /// <summary>
    ///  Inicia o programa.
    /// </summary>
    public void Start()
    {
        var devices = new List<Device>();
        try
        {
            devices = deviceCache.GetDevices();

            // The hooks run here, so an exception while starting them reaches the catch below;
            // they return after subscribing, and the running handlers observe cancellation
            // through the processor calls.
            CommandHook(devices);
            
            // Employee loads are hooked only for the PontoSoft module; any other module handles
            // commands alone.
            if (AppConfig.Instance.SystemModule == SystemModule.PontoSoft)
            {
                EmployeeLoadHook(devices);
            }
        }
        catch (Exception exception)
        {
            AppLogger.SendLog(ClassName,
                $"Exceção na rotina de inicialização dos gerenciadores de comandos e cargas! {exception}", LogType.ERROR, 0);
        }
    }

    /// <summary>
    /// Para a execução do programa.
    /// </summary>
    public void Stop()
    {
        // This only signals the token; the handlers stay subscribed and the managers are not
        // stopped here.
        CancellationTokenSource.Cancel();
    }
    
    private void CommandHook(List<Device> devices)
    {
        // The manager receives the devices as DeviceCommon, while the handler keeps the original
        // Device list for lookups so the processor gets the full Device.
        var listDevices = devices.Cast<DeviceCommon>().ToList();
        
        // The async lambda runs as a fire-and-forget event handler, outside Start's try/catch, so
        // the per-command try/catch is what keeps one bad command from stopping the rest of the
        // batch.
        commandManager.OnNewCommandAvailable += async (deviceId, commands) =>
        {
            
            if (commands == null)
            {
                AppLogger.SendLog(ClassName, "Dados do comando são inválidos!",LogType.WARNING, deviceId);
                return;
            }

            foreach (var command in commands)
            {
                try
                {
                    // The lookup uses the list obtained at Start; an unknown id throws, and the
                    // catch below confirms the command as failed.
                    var device = devices.FirstOrDefault(x => x.Id == deviceId) ?? throw new Exception("Dispositivo não encontrado na lista de processamento");

                    if (device is { ConnectionStatus: ConnectionDeviceStatus.Online })
                    {
                        // The "s" format gives a sortable local time without an offset.
                        command.StatusDate = DateTime.Now.ToString("s");
                        command.Status = CommandStatus.Processing;
                        
                        await commandService.PutDeviceCommandAsync(command);
                        
                        var commandResult = await commandProcessor.ProcessCommandAsync(command, device, CancellationTokenSource.Token);
                        
                        command.ErrorDescription = commandResult.ErrorMessage;
                        command.ReturnDescription = commandResult.StackTrace;
                        
                        if (!commandResult.Success)
                        {                        
                            // Only a timeout changes the status before confirming; other failures
                            // reach ConfirmCommandFailedAsync with the status still Processing.
                            if (commandResult.Options?.Timeout != null && commandResult.Options?.Timeout == true)
                            {
                                command.Status = CommandStatus.Timeout;
                            }
                            
                            await commandManager.ConfirmCommandFailedAsync(deviceId, command);
                            continue;
                        }
                        
                        await commandManager.ConfirmCommandProcessedAsync(deviceId, command);
                        continue;
                    }
                    
                    AppLogger.SendLog(ClassName, $"O dispositivo está Offline! Comando {command.Id} ignorado nesse ciclo", LogType.ERROR, device.Id);
                    
                    // An offline device's command is neither processed nor confirmed, only
                    // unbound, so it is not reported as failed in this cycle.
                    commandManager.UnbindCommandDeviceOffline(deviceId, command);
                }
                catch (Exception e)
                {
                    AppLogger.SendLog(ClassName, $"Erro ao processar comando {command.Id} do dispositivo {deviceId}: {e.Message}", LogType.FATAL, 0);

                    // The += keeps any text already set from the processor result; a null field
                    // simply becomes the appended text.
                    command.ErrorDescription += "Exceção ao processar o comando!";
                    command.ReturnDescription += e.Message;

                    await commandManager.ConfirmCommandFailedAsync(deviceId, command);
                }
            }
        };

        // The handler is subscribed before the manager starts, so the first commands it raises
        // already have a handler.
        commandManager.Start(listDevices);
    }

    private void EmployeeLoadHook(List<Device> devices)
    {
        var listDevices = devices.Cast<DeviceCommon>().ToList();

        loadManager.OnNewLoadAvailable += async (deviceId, employees) =>
        {
            if (employees == null)
            {
                AppLogger.SendLog(ClassName, "Dados da carga de colaborador são inválidos!",LogType.WARNING, deviceId);
                return;
            }

            foreach (var employee in employees)
            {
                try
                {
                    var device = devices.FirstOrDefault(x => x.Id == deviceId) ?? throw new Exception("Dispositivo não encontrado na lista de processamento");

                    if (device is { ConnectionStatus: ConnectionDeviceStatus.Online })
                    {
                        employee.StatusDate = DateTime.Now.ToString("s");
                        employee.Status = EmployeeLoadStatus.Processing;
                        
                        await employeeService.PutEmployeeLoadAsync(employee);

                        var itemResult = await loadProcessor.ProcessEmployeeLoadAsync(employee, device, CancellationTokenSource.Token);

                        // This is set even on success; when both parts are null the description
                        // becomes " - ".
                        employee.ReturnDescription = itemResult.ErrorMessage + " - " + itemResult.StackTrace;
                        
                        if (!itemResult.Success)
                        {
                            // Unlike commands, a failed load gets no timeout status; it is
                            // confirmed as failed with the status still Processing.
                            await loadManager.ConfirmEmployeeLoadFailedAsync(deviceId, employee);
                            continue;
                        }
                        
                        await loadManager.ConfirmEmployeeLoadProcessedAsync(deviceId, employee);
                        continue;
                    }
                    
                    AppLogger.SendLog(ClassName, $"O dispositivo está Offline! Carga {employee.Sequence} ignorada nesse ciclo", LogType.ERROR, device.Id);

                    // As with commands, an offline device's load is unbound rather than failed, so
                    // it is not reported as failed in this cycle.
                    loadManager.UnbindLoadDeviceOffline(deviceId, employee);
                }
                catch (Exception e)
                {
                    AppLogger.SendLog(ClassName, $"Erro ao processar comando {employee.Sequence} do dispositivo {deviceId}: {e.Message}", LogType.FATAL, 0);

                    employee.ReturnDescription += "Exceção ao processar a carga do colaborador - " + e.Message;

                    await loadManager.ConfirmEmployeeLoadFailedAsync(deviceId, employee);
                }
            }
        };

        // Started after subscribing, for the same reason as the command manager.
        loadManager.Start(listDevices);
    }
}
