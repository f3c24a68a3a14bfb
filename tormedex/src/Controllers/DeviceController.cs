/*
 * Keeps a set of access-control and vehicle devices connected and configured, and runs an HTTP
 * event server that receives what they report. ExecuteDeviceOperations starts three background
 * tasks: a five-minute clock and details sync, the event server, and a 40-second loop. That loop
 * logs in to each device that is not Online, configures access control, attendance and where it
 * should send events, opens its alert stream, and reports Online devices to the central API.
 * Devices post multipart bodies to /eventRegistration, where the body is split by content type.
 * Images are saved to disk, and JSON or XML events are matched to a managed device by IP and
 * handed to EventController. The devices field, replaced on each pass of the 40-second loop, is
 * the only lookup the event path uses, so a device's events go unmatched until that loop has
 * loaded it.
 */
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.DTO.Responses;
using common_gear_lib_api.src.Models;
using tormedex.src.DTO;
using tormedex.src.Enumerators;
using tormedex.src.Helper;
using tormedex.src.Helper.ObjectSerialization;
using tormedex.src.Mappings.Generics;
using tormedex.src.Mappings.Requests;
using tormedex.src.Mappings.Requests.ConfigureEventServer;
using tormedex.src.Mappings.Responses;
using tormedex.src.Mappings.Responses.DSTCG405E;
using tormedex.src.Mappings.Responses.IDS2CD7A46G0PIZHS;
using tormedex.src.Services.CacheService.Device;
using tormedex.src.Services.Device;
using tormedex.src.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
// ReSharper disable ALL

using AppConfig = common_gear_lib_api.src.Config.AppConfig;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Services.Device;
using common_gear_lib_api.src.Services.Server;

namespace tormedex.src.Controllers;

/// <summary>
/// The devices field and each Device's ConnectionStatus are written by the 40-second loop and read
/// at the same time by the five-minute loop and by event-processing tasks on other threads.
/// </summary>
public class DeviceController
{
    /// <summary>
    /// Client for the devices' own HTTP API. Login, device info, access-control, attendance,
    /// event-server and time calls all go through it.
    /// </summary>
    private IHikvisionService _HikvisionService;
    /// <summary>
    /// Source of the managed device list. It is read again on every 40-second pass, so changes
    /// there take effect without a restart.
    /// </summary>
    private IDeviceListService _deviceCache;
    /// <summary>
    /// Used to push the Online heartbeat and the device details to the central API.
    /// </summary>
    private IDeviceService? _deviceService;
    /// <summary>
    /// Used only by StartServer when no event-server address is configured, to compare the
    /// registered server IP with the local one.
    /// </summary>
    private IServerService? _serverApi;
    /// <summary>
    /// Receives parsed events: SaveEventRegistration records them and ValidatesAccessApi handles
    /// remote-check decisions.
    /// </summary>
    private EventController _eventController;
    private const string ClassName = nameof(DeviceController);
    /// <summary>
    /// Last list loaded by the 40-second loop, and null until its first pass. Event processing
    /// finds the sending device here, so events from a device are handled only after the loop has
    /// loaded it.
    /// </summary>
    private List<Device>? devices;

    /// <summary>
    /// Process-wide configuration read for the event-server address, port and timeout, the system
    /// module and the deployment cutoff date.
    /// </summary>
    private static AppConfig AppConfig = AppConfig.Instance;

    /// <summary>
    /// Only stores the dependencies; no work starts until ExecuteDeviceOperations is called.
    /// </summary>
    public DeviceController(IHikvisionService hikvisionService, IDeviceListService deviceCache, IDeviceService? deviceService, IServerService serverApi, EventController eventController)
    {
        _HikvisionService = hikvisionService;
        _deviceCache = deviceCache;
        _deviceService = deviceService;
        _serverApi = serverApi;
        _eventController = eventController;
    }

    /// <summary>
    /// Returns as soon as its background tasks are started. None of them is awaited, so failures
    /// never reach the caller and are only logged inside each task.
    /// </summary>
    public void ExecuteDeviceOperations()
    {
        // Shared by every device and every pass, not kept per device. It starts at MinValue so the
        // first 30-second heartbeat check passes, and it is reset whenever any device finishes
        // event-server setup.
        var lastOnlineTime = DateTime.MinValue;
        // RecurrentDeviceTasks keeps this first read for its whole life, while the loop below
        // reads the cache again on every pass.
        var listDevice = _deviceCache.GetDevices();

        /*
         * Tarefas recorrentes de sincronização de hora e envio da versão do Hikvision depois de X minutos
         */
        RecurrentDeviceTasks(listDevice);

        /*
         *  Start EventServer
         */
        _ = Task.Run(StartServer);
        /*
         * Tarefas
         */
        _ = Task.Run(async () =>
        {
            // Anything that escapes the per-device catch below, such as an exception from
            // GetDevices, lands in this outer catch and ends the while loop.
            try
            {
                while (true)
                {
                    // Carregar lista de dispositivos da API
                    listDevice = _deviceCache.GetDevices();
                    // Publishing the list here is what lets the event server match incoming events
                    // to devices.
                    devices = listDevice;

                    // A null or empty list goes straight to the 40-second wait.
                    if (listDevice is { Count: > 0 })
                    {
                        // Itera sobre os dispositivos da lista
                        foreach (var device in listDevice.ToList())
                        {
                            // Each device has its own catch, so a failing device is logged and the
                            // rest of the pass goes on.
                            try
                            {
                                //Sanitização
                                if (string.IsNullOrWhiteSpace(device.IPAddress) || string.IsNullOrWhiteSpace(device.Login) || string.IsNullOrWhiteSpace(device.Password))
                                {
                                    // The log shows only whether a password exists, masked as
                                    // asterisks, never its value.
                                    AppLogger.SendLog(ClassName, $"O dispositivo {device.Id} será removido da lista de gerenciamento pois algum dado cadastral [IP: {device.IPAddress}|Login:{device.Login}|Senha:{(string.IsNullOrWhiteSpace(device.Password) ? "" : "***")}] está nulo ou incorreto!", LogType.FATAL, device.Id);
                                    // The foreach runs over a ToList copy, so removing from
                                    // listDevice here does not break the iteration. The devices
                                    // field points to the same list object, so the removed device
                                    // also stops matching incoming events.
                                    listDevice.Remove(device);
                                    continue;
                                }

                                // Autenticação, obter informações e configurar o dispositivo (Também faz a verificação contínua se está conectado)
                                if (device.ConnectionStatus != ConnectionDeviceStatus.Online)
                                {
                                    // Only devices that are not Online are logged in and
                                    // configured; an Online device goes straight to the heartbeat
                                    // check. A failed login leaves the status as it was, so the
                                    // device is tried again on the next pass.
                                    var autenticacaoOk = await Authentication(device);
                                    if (autenticacaoOk)
                                    {
                                        // 🔹 Agora o dispositivo está conectado ao servidor
                                        device.ConnectionStatus = ConnectionDeviceStatus.Online;
                                        
                                        //🔹 Obtém informações do dispositivo hikvision fisico
                                        await GetDeviceDetails(device);

                                        //🔹 Envia o status do equipamento para o log no servidor
                                        AppLogger.SendLog(ClassName, $"Status do dispositivo - {device.ConnectionStatus}", LogType.INFORMATION, device.Id);
                                        
                                        //🔹 Configura o equipamento
                                        ConnectionDeviceStatus deviceStatus = ConnectionDeviceStatus.Offline;

                                        // Vehicle-mode devices skip access control, capabilities
                                        // and attendance, and go straight to event-server setup.
                                        if (device.DeviceOperationMode != DeviceOperationType.LprVehicle) // Veicular não envia eventos dos sensores (IO)
                                        {
                                            // Configura o dispositivo para o remote_check (RC)
                                            await ConfigureAccessControl(device);
                                            
                                            // Obtém as capabilities como tipo de usuário e suas descrições
                                            await GetDeviceCapabilities(device);
                                            
                                            // Configurar os modos Attendance
                                            if (AppConfig.SystemModule == SystemModule.PontoSoft)
                                            {
                                                try
                                                {
                                                    // Runs only when SystemModule has the value checked
                                                    // above. Unlike the other configuration steps it has
                                                    // no catch of its own, so its exceptions reach the
                                                    // handler here.
                                                    await ConfigureDeviceAttendance(device);
                                                }
                                                catch
                                                {
                                                    // A failed attendance setup leaves the device Offline, so the next pass logs
                                                    // in and configures it again.
                                                    device.ConnectionStatus = ConnectionDeviceStatus.Offline;
                                                    // Rethrowing skips the event-server setup and the
                                                    // status assignment below, and the per-device catch
                                                    // logs the exception.
                                                    throw;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // In vehicle mode, remote check, capabilities and
                                            // attendance are all left as the device already has
                                            // them.
                                            AppLogger.SendLog(ClassName, $"O atributo hikModoOperacao é inválido ou equipamento é Veicular => ({device.OperationMode} - {device.DeviceOperationMode}). Não vai configurar \"RemoteCheck\"!", LogType.INFORMATION, device.Id);
                                        }
                                        
                                        // Configurar o Event Server nos equipamentos
                                        if (await ConfigureEventServer(device))
                                        {
                                            // Resetting the shared time makes the 30-second check
                                            // below fail for this device and, unless the pass runs
                                            // long, for the devices after it in this pass.
                                            lastOnlineTime = DateTime.Now;
                                            // The AlertStream result becomes the device status,
                                            // and only Online keeps the device out of the login
                                            // branch on the next pass.
                                            deviceStatus = await AlertStream(device);
                                            if (deviceStatus != ConnectionDeviceStatus.Online)
                                            {
                                                AppLogger.SendLog(ClassName, $"Status do dispositivo: {deviceStatus}", LogType.INFORMATION, device.Id);
                                            }
                                        }

                                        // deviceStatus is still Offline here when the event server
                                        // could not be configured, so the device is logged in and
                                        // configured again 40 seconds later.
                                        device.ConnectionStatus = deviceStatus;
                                    }
                                }

                                // Se estiver online atualiza o status do equipamento na API
                                if(device.ConnectionStatus == ConnectionDeviceStatus.Online)
                                {
                                    // Example: a device finishes setup at second 0, so this check
                                    // sees 0 seconds and skips. On the next pass, 40 seconds
                                    // later, 40 >= 30 and the status is sent. Nothing else moves
                                    // lastOnlineTime, so from then on every Online device is
                                    // reported on every pass until another device completes setup.
                                    if((DateTime.Now - lastOnlineTime).TotalSeconds >= 30) // A cada 30 segundos
                                    {
                                        var deviceStatus = new common_gear_lib_api.src.DTO.Requests.DeviceStatus()
                                        {
                                            DeviceId =  device.Id,
                                            Status = true
                                        };
                                        AppLogger.SendLog(ClassName, $"Rotina de atualização do status do equipamento ({device.ConnectionStatus})", LogType.INFORMATION, device.Id);
                                        
                                        // Only Status true is reported; nothing in this loop tells
                                        // the API that a device went offline.
                                        await _deviceService.PutDeviceStatusAsync(deviceStatus);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                AppLogger.SendLog(ClassName, $"An exception an occurred in DeviceOperation routine! Exception: {ex}", LogType.ERROR, device.Id);
                            }
                        }
                    }

                    // Aguarda 40 segundos antes de reexecutar o loop
                    await Task.Delay(TimeSpan.FromSeconds(40));
                }
            }
            catch (Exception e)
            {
                AppLogger.SendLog(ClassName, $"Ocorreu uma exceção na rotina de controle do dispositivo! {e}", LogType.ERROR);
            }
        });
    }

    /// <summary>
    /// Returns true only for a StatusCode of 200. A null response, any other code or an exception
    /// is logged and returns false.
    /// </summary>
    private async Task<bool> Authentication(Device device)
    {
        try
        {
            var response = await _HikvisionService.LoginAsync(device);
            if (response?.StatusCode == 200)
            {
                AppLogger.SendLog(ClassName, "Login realizado com sucesso no equipamento.", LogType.INFORMATION, device.Id);
                return true;
            }
            else
            {
                AppLogger.SendLog(ClassName, "Falha ao realizar o login no equipamento.", LogType.WARNING, device.Id);
            }
        }
        catch (Exception ex)
        {
            AppLogger.SendLog(ClassName, $"Ocorreu uma exceção ao fazer login no dispositivo. {ex}", LogType.ERROR, device.Id);
        }

        return false;
    }

    /// <summary>
    /// Replaces DeviceDetails only when both Model and FirmwareVersion came back non-empty;
    /// otherwise the earlier DeviceDetails stays, and it may still be null. Exceptions are logged
    /// and not rethrown, so callers carry on either way.
    /// </summary>
    private async Task GetDeviceDetails(Device device)
    {
        try
        {
            var deviceInfo = await _HikvisionService.DeviceInfoAsync(device);

            AccessConfiguration? accessConfig = null;
            // Vehicle-mode devices are not asked for access-control settings, so their
            // SaveRegistrationImage always ends up false below.
            if (device.DeviceOperationMode != DeviceOperationType.LprVehicle)
            {
                accessConfig = await _HikvisionService.GetAccessControlSettingsAsync(device);
            }

            if (deviceInfo != null && !string.IsNullOrEmpty(deviceInfo.Model) && !string.IsNullOrEmpty(deviceInfo.FirmwareVersion))
            {
                AppLogger.SendLog(ClassName, $"As informações do equipamento foram obtidas com sucesso! " +
                                          $"Modelo: {deviceInfo.Model} | " +
                                          $"Firmware: {deviceInfo.FirmwareVersion} | " +
                                          $"Build: {deviceInfo.BuildVersion} | " +
                                          $"Salva Imagem Real Cadastro: {accessConfig?.AccessConfig?.SaveRegistrationImage}", LogType.INFORMATION, device.Id);

                // The Model stored here later chooses the event parser in ProcessResponseAsync,
                // and PutDeviceInfoApiAsync reads this object to build the API record.
                device.DeviceDetails = new common_gear_lib_api.src.DTO.Responses.DeviceDetails()
                {
                    FirmwareVersion = deviceInfo.FirmwareVersion,
                    MacAddress = deviceInfo.MacAddress,
                    BuildVersion = deviceInfo.BuildVersion,
                    Model = deviceInfo.Model,
                    SerialNumber = deviceInfo.SerialNumber,
                    SaveRegistrationImage = accessConfig?.AccessConfig?.SaveRegistrationImage ?? false
                };
            }
            else
            {
                AppLogger.SendLog(ClassName, $"Não foi possível obter as informações/configurações do dispositivo, para enviar à API! " +
                                          $"Modelo: {deviceInfo?.Model} | Firmware: {deviceInfo?.FirmwareVersion} | Salva Imagem Real Cadastro: {accessConfig?.AccessConfig?.SaveRegistrationImage}", LogType.WARNING, device.Id);
            }
        }
        catch (Exception e)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao obter do dispositivo ou enviar para a API os dados do dispositivo. {e}", LogType.ERROR, device.Id);
        }
    }

    /// <summary>
    /// Leaves Capabilities unchanged unless the device returned a non-empty user-type option. A
    /// missing endpoint, caught by the inner block, is treated like an empty answer.
    /// </summary>
    private async Task GetDeviceCapabilities(Device device)
    {
        try
        {
            GetPeopleCapabilities? userCapabilities = null;
            try
            {
                userCapabilities = await _HikvisionService.GetPeopleCapabilitiesAsync(device);
            }
            catch
            {
                // Ignorar, pois nem todos equipamentos tem esse endpoint disponível
            }

            if (userCapabilities != null && userCapabilities.UserInfo != null && !string.IsNullOrEmpty(userCapabilities.UserInfo.userType.Opt))
            {
                AppLogger.SendLog(ClassName, $"As capacidades de pessoas do equipamento foram obtidas com sucesso! UserType: {userCapabilities.UserInfo.userType.Opt}", LogType.INFORMATION, device.Id);
                device.Capabilities = new DeviceHikvisionCapabilities()
                {
                    UserTypeCapability = userCapabilities.UserInfo.userType.Opt
                };
            }
            else
            {
                AppLogger.SendLog(ClassName, $"Não foi possível obter as capacidades de pessoas do dispositivo! UserType: {userCapabilities?.UserInfo?.userType?.Opt}", LogType.WARNING, device.Id);
            }
        }
        catch (Exception e)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao obter as capacidades de pessoas do dispositivo! {e}", LogType.ERROR, device.Id);
        }
    }

    /*
     * Envia para a API, pode ser invocado quando precisar reenviar
     */
    private async Task PutDeviceInfoApiAsync(Device device)
    {
        try
        {
            
            // Needs GetDeviceDetails to have run first; RecurrentDeviceTasks calls the two in that
            // order.
            if (device.DeviceDetails != null)
            {
                // Truncar o ModelAndFirmware para no máximo 47 caracteres
                string modelAndFirmware = $"{device.DeviceDetails.Model} - {device.DeviceDetails.FirmwareVersion} - {device.DeviceDetails.BuildVersion}";
                // Example: a 60-character string keeps its first 47 characters and gains "...", so
                // 50 characters are sent. A string of 47 characters or fewer is sent unchanged.
                if (modelAndFirmware.Length > 47)
                {
                    modelAndFirmware = modelAndFirmware.Substring(0, 47) + "...";
                }
                // The image-saving flag goes to the API as "S" or "N", not as a boolean.
                var deviceInfo = new common_gear_lib_api.src.DTO.Requests.DeviceInfo()
                {
                    DeviceId = device.Id,
                    ModelAndFirmware = modelAndFirmware,
                    DeviceSaveRegistrationImage = device.DeviceDetails.SaveRegistrationImage ? "S" : "N"
                };

                var configDevice = await _deviceService.PutDeviceInfoAsync(deviceInfo);
                // Counts as success only when success is exactly true. A null reply, or a success
                // field that is null or false, takes the warning branch.
                if (configDevice != null && configDevice?.success != null && configDevice?.success == true)
                {
                    AppLogger.SendLog(ClassName, $"Sucesso no envio das informações do equipamento para a API! Retorno API: {configDevice?.message}", LogType.INFORMATION, device.Id);
                }
                else
                {
                    AppLogger.SendLog(ClassName, $"Retorno inválido da API após envio das informações do equipamento!", LogType.WARNING, device.Id);
                }
            }
            else
            {
                AppLogger.SendLog(ClassName, $"Não foi possível obter as informações/configurações do dispositivo, para enviar à API! " +
                                          $"Modelo: {device.DeviceDetails?.Model} | Firmware: {device.DeviceDetails?.FirmwareVersion} | " +
                                          $"Salva Imagem Real Cadastro: {device.DeviceDetails?.SaveRegistrationImage}", LogType.WARNING, device.Id);
            }
        }
        catch (Exception ex)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao obter do dispositivo ou enviar para a API os dados do dispositivo. {ex}", LogType.ERROR, device.Id);
        }
    }

    /// <summary>
    /// Tells the device where to post its event notifications, pointing them at this service's
    /// event server. Returns true only when the device answers with Status OK. A blank address, a
    /// rejected request or an exception returns false, and the 40-second loop then leaves the
    /// device Offline.
    /// </summary>
    private async Task<bool> ConfigureEventServer(Device device)
    {
        // StartServer can work out a local IP when this is blank, but this method cannot. With a
        // blank address no device is ever told where to send events, so every device stays in the
        // login-and-configure retry.
        if (string.IsNullOrWhiteSpace(AppConfig.EventServerAddress))
        {
            AppLogger.SendLog(ClassName, $"Não foi possível configurar o servidor de eventos no dispositivo pois o IP local desse host não está configurado corretamente no \"AppConfig.xml\"", LogType.WARNING, device.Id);
            return false;
        }

        try
        {
            var configRequest = new ConfigureEventServerRequest
            {
                Notifications = new List<ConfigureEventServerRequest.HttpHostNotification>
                {
                    new ConfigureEventServerRequest.HttpHostNotification
                    {
                        // The URL below must equal the route mapped by MapPost in StartServer, and
                        // the JSON format matches the application/json sections that
                        // ProcessPayload parses.
                        Id = 1,
                        Url = "/eventRegistration",
                        ProtocolType =  "HTTP",
                        ParameterFormatType = "JSON",
                        AddressingFormatType = "ipaddress",   // Pode ser "ipaddress" ou "hostname"
                        IpAddress = AppConfig.EventServerAddress,
                        Port = AppConfig.EventServerPort,
                        HttpAuthenticationMethod = "none" // Pode ser Digest (ISAPI 2.6) ou none
                    }
                }
            };

            var response = await _HikvisionService.ConfigureEventServerAsync(device, configRequest);

            if (response is { Status: (int)RequestStatus.OK }) return true;
        }
        catch (Exception ex)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao configurar o servidor de gerenciamento dos eventos do dispositivo! {ex}", LogType.ERROR, device.Id);
        }
        return false;
    }

    /// <summary>
    /// Turns on auto attendance when the device has at least one function type and disables it
    /// otherwise; a null FunctionTypeList counts as none. Returns true whenever the device accepts
    /// the request, so for a disabled mode ConfigureDeviceAttendance still writes the settings and
    /// plans, all turned off.
    /// </summary>
    private async Task<bool> ConfigureAttendanceMode(Device device)
    {
        bool enable = device.FunctionTypeList?.Count > 0;

        var requestMode = new AttendanceMode
        {
            AttendanceModeItem = new AttendanceMode.Attendance
            {
                Mode = enable ? "auto" : "disable",
                AttendanceStatus = enable,
                AttendanceTime = 20
            }
        };
        // This log is written before the request is sent and depends only on the mode chosen.
        if (requestMode.AttendanceModeItem.Mode != "disable")
        {
            AppLogger.SendLog(ClassName, "Attendance habilitado com sucesso!", LogType.INFORMATION);
        }

        var response = await _HikvisionService.PutAttendanceModeAsync(device, requestMode);

        // All three must hold: a response exists, Status is OK, and the sub-status is "ok" in any
        // letter case.
        if (response == null || response.Status != (int)RequestStatus.OK || !response.SubStatusMessage.Equals("ok", StringComparison.OrdinalIgnoreCase))
        {
            AppLogger.SendLog(ClassName, $"Falha ao habilitar Attendance. Status: {response?.Status}|subStatus: {response?.SubStatusMessage}|", LogType.WARNING);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes all six attendance slots on every call, so slots left over from a longer list are
    /// switched off. Slot n takes its status name from AttendanceTypes cast from n, and its label
    /// from the n-th function, or "x" when the slot is disabled. Only the first six functions are
    /// used.
    /// </summary>
    private async Task ConfigureAttendanceSettings(Device device)
    {
        var functions = device.FunctionTypeList ?? [];
        int count = functions.Count;

        // Example with three functions: slots 1 to 3 are enabled with their descriptions, and
        // slots 4 to 6 are sent disabled with the label "x".
        for (int functionId = 1; functionId <= 6; functionId++)
        {
            AttendanceSettings settings = new AttendanceSettings
            {
                AttendanceItem = new AttendanceSettings.Attendance
                {
                    Enable = functionId <= count, 
                    AttendanceStatus = ((AttendanceTypes)functionId).ToString(),
                    Label = functionId <= count ? functions[functionId - 1].FunctionDescription : "x"
                }
            };
            await _HikvisionService.PutAttendanceSettingsAsync(device, functionId, settings);
        }

        // Caso extra: número ímpar de funções (True|False) – ativa last + 1 como False
        if (count % 2 != 0 && count < 6)
        {
            AttendanceSettings lastSetting = new AttendanceSettings
            {
                AttendanceItem = new AttendanceSettings.Attendance
                {
                    Enable = true, 
                    AttendanceStatus = ((AttendanceTypes)(count + 1)).ToString(),
                    Label = functions[count - 1].FunctionDescription
                }
            };
            await _HikvisionService.PutAttendanceSettingsAsync(device, count + 1, lastSetting);
        }
    }

    /// <summary>
    /// Template i, counted from zero, is enabled only when count is greater than 2 × (i + 1). So
    /// check needs more than 2 functions, break more than 4 and overtime more than 6. Example: a
    /// count of 5 enables check and break and disables overtime. Each template is written before
    /// its week plan, and every week plan is sent with an empty schedule.
    /// </summary>
    private async Task ConfigureAttendancePlans(Device device, int count)
    {
        var templates = new List<(string property, string templateName, int weekPlan)>
        {
            ("check", "template1", 1),
            ("break", "template2", 2),
            ("overtime", "template3", 3)
        };

        for (int i = 0; i < templates.Count; i++)
        {
            bool active = count > (i + 1) * 2;
            var (property, templateName, weekPlan) = templates[i];

            await _HikvisionService.PutAttendancePlanTemplateAsync(device, weekPlan, new AttendancePlanTemplate
            {
                AttendancePlanItem = new AttendancePlanTemplate.AttendancePlan
                {
                    Enable = active,
                    Property = property,
                    TemplateName = templateName,
                    WeekPlanNo = weekPlan
                }
            });

            await _HikvisionService.PutAttendanceWeekPlanAsync(device, weekPlan, new AttendanceWeekPlan
            {
                AttendanceWeekPlanItem = new AttendanceWeekPlan.AttendanceWeek
                {
                    Enable = active,
                    WeekPlanCfg = []
                }
            });
        }
    }

    /// <summary>
    /// Runs the mode, then the settings, then the plans, and stops after the mode step if the
    /// device rejects it. No exception is caught here; when one escapes, the 40-second loop marks
    /// the device Offline and rethrows.
    /// </summary>
    public async Task ConfigureDeviceAttendance(Device device)
    {
        if (!await ConfigureAttendanceMode(device)) return;

        await ConfigureAttendanceSettings(device);
        // Passes 0 for a null list, which matches the disabled mode chosen in
        // ConfigureAttendanceMode.
        await ConfigureAttendancePlans(device, device.FunctionTypeList?.Count ?? 0);
    }

    /// <summary>
    /// Reads the device's current access-control settings, changes only RemoteCheckEnabled and
    /// writes the whole object back, so every other setting is sent back as it was read. The
    /// remote-check timeout is set only after a successful write that enabled the check; disabling
    /// leaves it untouched.
    /// </summary>
    private async Task ConfigureAccessControl(Device device)
    {
        try
        {
            // Remote check is on only when OperationMode is non-empty and not "L", and
            // RemoteValidation is non-empty and not "N". Example: "L" with any RemoteValidation
            // gives false, while a non-empty mode other than "L" together with "S" gives true.
            bool remoteCheck = (string.IsNullOrEmpty(device.OperationMode) || device.OperationMode.Equals("L") || string.IsNullOrEmpty(device.RemoteValidation) || device.RemoteValidation.Equals("N")) ? false : true;

            AppLogger.SendLog(ClassName, $"Vai {(remoteCheck ? "ativar" : "desativar")} a Validação Remota no dispositivo.", LogType.INFORMATION, device.Id);
            AccessConfiguration? accessConfig = await _HikvisionService.GetAccessControlSettingsAsync(device);

            // Remote Check
            accessConfig.AccessConfig.RemoteCheckEnabled = remoteCheck;

            var result = await _HikvisionService.PutAccessControlSettingsAsync(device, accessConfig);
            if (result is { Status: (int)RequestStatus.OK })
            {
                AppLogger.SendLog(ClassName, $"A Validação Remota foi {(remoteCheck ? "ativada" : "desativada")} com sucesso no dispositivo", LogType.INFORMATION, device.Id);

                // Configura o timeout de validação no equipamento caso habilitado o RemoteCheck
                if (remoteCheck)
                {
                    await ConfigureRemoteCheck(device);
                }
            }
            else
            {
                AppLogger.SendLog(ClassName, $"Resposta inválida do dispositivo ao atualizar as configurações de controle de acesso! Status: {result?.Status}|Message: {result?.SubStatusMessage}|StatusMessage: {result?.StatusMessage}", LogType.WARNING, device.Id);
            }
        }
        catch (Exception e)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao configurar o comportamento do controle de acesso (Validação Remota) no dispositivo {e}", LogType.ERROR, device.Id);
        }
    }

    /// <summary>
    /// Sets the device's remote-check answer timeout to AppConfig.EventServerTimeout, with user
    /// type "normal" and pass mode "pass". A failure is only logged; the remote check stays
    /// enabled, as ConfigureAccessControl set it.
    /// </summary>
    private async Task ConfigureRemoteCheck(Device device)
    {
        var remoteCheckSettings = new RemoteCheckSettings()
        {
            ConfigureRemoteCheck = new RemoteCheckSettings.RemoteCheck()
            {
                UserType = "normal",
                Passmode = "pass",
                AccessValidationTimeout = AppConfig.EventServerTimeout
            }
        };
        try
        {
            var resultRemoteCheck = await _HikvisionService.PutRemoteCheckSettingsAsync(device, remoteCheckSettings);
            if (resultRemoteCheck != null && resultRemoteCheck.Status == (int)RequestStatus.OK)
            {
                AppLogger.SendLog(ClassName, $"A Validação Remota foi ativada com sucesso no dispositivo, com timeout de validação de {AppConfig.EventServerTimeout}", LogType.INFORMATION, device.Id);
            }
            else
            {
                AppLogger.SendLog(ClassName, $"O equipamento rejeitou as configurações do RemoteCheck ou a resposta é inválida! " +
                                             $"ErrorMessage: {resultRemoteCheck?.ErrorMessage} |ErrorCode: {resultRemoteCheck?.ErrorCode} |" +
                                             $"ResponseStatus: {resultRemoteCheck?.ResponseStatus} |SubStatusMessage: {resultRemoteCheck?.SubStatusMessage} |" +
                                             $"Status: {resultRemoteCheck?.Status}", LogType.WARNING, device.Id);
            }
        }
        catch (Exception e)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao ativar a Validação Remota no dispositivo! {e}", LogType.ERROR, device.Id);
        }
    }

    /// <summary>
    /// An HTTP 200 reply means Online. A "deployExceedMax" reply means Offline, any other non-200
    /// reply means Online too, and exceptions mean TurnedOff.
    /// </summary>
    private async Task<ConnectionDeviceStatus> AlertStream(Device device)
    {
        try
        {
            // Built directly from the device's IP and port over plain HTTP, without going through
            // the device client used elsewhere.
            string logUrl = $"http://{device.IPAddress}:{device.Port}/ISAPI/Event/notification/alertStream";

            // The Digest credential is registered for this URI, so the handler can answer the
            // device's Digest challenge on this request.
            var credentialCache = new CredentialCache
            {
                { new Uri(logUrl), "Digest", new NetworkCredential(device.Login, device.Password) }
            };

            var httpClient = new HttpClient(new HttpClientHandler { Credentials = credentialCache });

            var request = new HttpRequestMessage(HttpMethod.Get, logUrl);
            // ResponseHeadersRead makes SendAsync return as soon as the headers arrive, without
            // buffering the body. On a 200 reply the body is not read here.
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            AppLogger.SendLog(ClassName, $"Enviando a requisição GET - {logUrl}", LogType.INFORMATION, device.Id);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                // The body is read only for non-200 replies, to look for a sub-message. JSON that
                // fails to parse throws, and the catch then returns TurnedOff.
                var responseContent = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrWhiteSpace(responseContent))
                {
                    var message = JsonConvert.DeserializeObject<AlertStreamResponse?>(responseContent);
                    if (message != null && !string.IsNullOrEmpty(message.SubMessage))
                    {
                        if (message.SubMessage.Equals("deployExceedMax", StringComparison.OrdinalIgnoreCase))
                        {
                            AppLogger.SendLog(ClassName, $"O recebimento de eventos do dispositivo já está ativo em outro software/serviço ou está travado no dispositivo! " +
                                                      $"Desative todos os demais softwares de comunicação com o dispositivo e tente novamente. Caso o problema persistir, reinicie o dispositivo!", LogType.FATAL, device.Id);

                            // Offline sends the device back through login and configuration on the
                            // next 40-second pass.
                            return ConnectionDeviceStatus.Offline;
                        }
                    }
                }
            }
            else
            {
                return ConnectionDeviceStatus.Online;
            }

            return ConnectionDeviceStatus.Online;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Exceção no AlertStream: {ex}");
            AppLogger.SendLog(ClassName, $"Exceção no AlertStream: {ex}", LogType.ERROR, device.Id);
        }

        // Reached only from the catch. TurnedOff, like Offline, sends the device back through
        // login on the next pass.
        return ConnectionDeviceStatus.TurnedOff;
    }

    /// <summary>
    /// Sets the device clock to this host's local time in "s" format, which carries no UTC offset.
    /// Returns Ok on Status OK and Fail with a message and detail otherwise; only success and
    /// exceptions are logged here. RecurrentDeviceTasks discards the result.
    /// </summary>
    public async Task<CommandProcessingResult> TimeSync(Device device)
    {
        var requestBody = new UpdateDateTimeRequest
        {
            TimeMode = "manual",
            DateTimeSet = DateTime.Now.ToString("s"),
        };

        string message;
        string detail;
        try
        {
            var response = await _HikvisionService.TimeSyncAsync(device, requestBody);
            if (response is { Status: (int)RequestStatus.OK })
            {
                AppLogger.SendLog(ClassName, $"Data/hora atualizados com sucesso!", LogType.INFORMATION, device.Id);
                return CommandProcessingResult.Ok();
            }
            else
            {
                message = "Falha ao atualizar a data/hora do equipamento!";
                detail = $"A resposta do equipamento está nula ou inválida! {response?.Status} | {response?.StatusMessage} | {response?.SubStatusMessage} | {response?.ErrorCode} | {response?.ErrorMessage}";
            }
        }
        catch (Exception ex)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao tentar atualiza a data/hora do dispositivo! {ex}", LogType.ERROR);
            return CommandProcessingResult.Fail("Exceção ao tentar atualizar a data/hora!", ex.Message);
        }

        return CommandProcessingResult.Fail(message, detail);
    }

    /// <summary>
    /// Hosts the event receiver until the host shuts down, so the task started by
    /// ExecuteDeviceOperations normally never completes. With a configured address it listens there
    /// directly. With a blank one it picks a local IPv4 address and starts only if the central
    /// API's registered server has that same IP.
    /// </summary>
    public async Task StartServer()
    {
        var config = AppConfig.Instance;
        string? localIPAddress = config.EventServerAddress; //if empty, auto capture IP based on the host address
        int port = config.EventServerPort;

        if (string.IsNullOrWhiteSpace(localIPAddress))
        {
            try
            {
                // Takes the first IPv4 address the host name resolves to, so on a host with
                // several interfaces that order decides which address is compared and listened on.
                var host = await Dns.GetHostEntryAsync(Dns.GetHostName());
                localIPAddress = host.AddressList
                    .Where(ip => ip.AddressFamily == AddressFamily.InterNetwork)
                    .Select(ip => ip.ToString())
                    .FirstOrDefault();

                var server = await _serverApi.GetServerAsync();

                // A mismatch, a missing server record or no IPv4 address stops here, and no event
                // server runs for this process.
                if (server == null || localIPAddress == null || !localIPAddress.Equals(server.IpAddress))
                {
                    AppLogger.SendLog(ClassName, $"Não foi possível configurar o servidor de eventos no dispositivo pois o IP ({server?.IpAddress}) do servidor cadastrado no {config.SystemModule} não coincide com o IP local desse host ({localIPAddress})", LogType.WARNING);
                    return;
                }
            }
            catch (Exception ex)
            {
                AppLogger.SendLog(ClassName, $"Exceção ao obter os dados do servidor na API e fazer o match com o IP local desse host, ou falha ao ler/gravar dados no \"AppConfig.xml\". {ex}", LogType.ERROR);
                return;
            }
        }

        try
        {
            AppLogger.SendLog(ClassName, $"Iniciando o servidor de eventos no endereço: [{localIPAddress}:{port}]", LogType.INFORMATION);

            // RunAsync awaits for the life of the host. An address that IPAddress.Parse rejects,
            // or a port that cannot be bound, fails when the host starts and is logged by the
            // outer catch.
            await Host.CreateDefaultBuilder()
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.ConfigureKestrel(configKestrel =>
                    {
                        configKestrel.Listen(IPAddress.Parse(localIPAddress), port);
                    });
                    webBuilder.ConfigureServices(services =>
                    {
                        services.AddRouting();
                        services.AddCors();
                    });
                    webBuilder.Configure(app =>
                    {
                        app.UseRouting();
                        app.UseCors(builder => { builder.AllowAnyOrigin(); });

                        app.UseEndpoints(endpoints =>
                        {
                            
                            // Every POST gets this literal text as its body with status 200,
                            // written in the finally block.
                            string response = $"HTTP/1.1 200 "; // Response bugadão sem o Reason Phrase na versão 2
                            // The device is answered before its events are processed. The body is
                            // buffered, processing is queued on a background task, and the finally
                            // block responds at once, even when buffering threw.
                            endpoints.MapPost("/eventRegistration", async context =>
                            {
                                try
                                {
                                    var contentType = context.Request.ContentType;

                                    // A request with no Content-Type is acknowledged and dropped.
                                    if (!string.IsNullOrWhiteSpace(contentType))
                                    {
                                        var memoryStream = new MemoryStream();
                                        // The body must be copied before the handler returns,
                                        // because the request stream can no longer be read once
                                        // the response has been sent.
                                        await context.Request.Body.CopyToAsync(memoryStream);
                                        memoryStream.Seek(0, SeekOrigin.Begin);
                                        // The text copy is used only for the timestamp filter. The
                                        // StreamReader is not disposed, which keeps memoryStream
                                        // open, and the stream is rewound so ProcessPayload parses
                                        // from the first byte.
                                        string payload = await new StreamReader(memoryStream).ReadToEndAsync();
                                        memoryStream.Seek(0, SeekOrigin.Begin);
                                        // Read now, while the connection is still available, so
                                        // IsSentFrom can later compare it with the device's IP.
                                        IPAddress? senderAddress = context.Connection.RemoteIpAddress;
                                        
                                        _ = Task.Run(async () =>
                                        {
                                            // Without a multipart boundary in the Content-Type,
                                            // the body is not parsed at all.
                                            string? boundary = MultipartDataHelper.GetBoundary(contentType);
                                            if (!string.IsNullOrWhiteSpace(boundary))
                                            {
                                                // Filtro que ignora eventos anteriores à data de implantação do serviço
                                                var timestampPattern = @"(\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}([+-]\d{2}:\d{2})?)";
                                                // Only the first timestamp-shaped text in the whole
                                                // body is checked, wherever it appears.
                                                var timeMatch = System.Text.RegularExpressions.Regex.Match(payload, timestampPattern);

                                                if (timeMatch.Success && DateTimeOffset.TryParse(timeMatch.Groups[1].Value, out var eventTime))
                                                {
                                                    // If either the event time or
                                                    // AppConfig.DeploymentMode fails to parse, the event
                                                    // is processed.
                                                    if (DateTimeOffset.TryParse(AppConfig.DeploymentMode, out var deploymentTime))
                                                    {
                                                        // The comparison uses only the wall-clock parts and
                                                        // ignores both offsets. Example: an event at
                                                        // 08:00:00-03:00 against a cutoff of 09:00:00
                                                        // compares 08:00 with 09:00, so the event is dropped
                                                        // whatever the offsets.
                                                        if (eventTime.DateTime < deploymentTime.DateTime)
                                                        {
                                                            AppLogger.SendLog(ClassName, "Ignorando evento anterior à data de implantação!", LogType.INFORMATION);
                                                            return;
                                                        }
                                                    }
                                                }

                                                await ProcessPayload(memoryStream, boundary, senderAddress);
                                            }
                                        });
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AppLogger.SendLog(ClassName, $"Exceção capturada na rotina de recebimento dos eventos dos dispositivos. {ex}", LogType.ERROR);
                                }
                                finally
                                {
                                    context.Response.StatusCode = 200;
                                    await context.Response.WriteAsync(response);
                                }
                            });
                        });
                    });
                })
                .Build()
                .RunAsync();
        }
        catch (Exception e)
        {
            AppLogger.SendLog(ClassName, $"Exceção capturada na inicialização do servidor de eventos. {e}", LogType.ERROR);
        }
    }

    /// <summary>
    /// Passes no sender address, so IsSentFrom accepts any origin and devices are matched only by
    /// the IP field inside the event.
    /// </summary>
    public async Task ProcessPayload(Stream requestBody, string boundary)
    {
        await ProcessPayload(requestBody, boundary, null);
    }

    /// <summary>
    /// Sorts each multipart section by its Content-Type into JSON text, XML text with namespaces
    /// removed, or an image stream. It then hands the grouped sections to ProcessResponseAsync
    /// without awaiting it. A section that fails is logged and the next one is read; a failure of
    /// the stream itself ends reading, and whatever was collected by then is still processed.
    /// </summary>
    private async Task ProcessPayload(Stream requestBody, string boundary, IPAddress? senderAddress)
    {
        // Lives only for this request and is filled in section order.
        Dictionary<PayloadType, List<object>>? formattedPayload = new();

        var partReader = new MultipartReader(boundary, requestBody);
        try
        {
            MultipartSection section;
            while ((section = await partReader.ReadNextSectionAsync()) != null)
            {
                try
                {
                    //**********************************//
                    // Verifica tipo do conteúdo = JSON //
                    //**********************************//
                    var contentType = section.ContentType;
                    if (contentType == null)
                    {
                        AppLogger.SendLog(ClassName, "Content Type is null!");
                    }
                    else if (contentType.Contains("application/json"))
                    {
                        using var reader = new StreamReader(section.Body);
                        string payload = await reader.ReadToEndAsync();

                        if (!string.IsNullOrWhiteSpace(payload) && RequestPayloadType.IsJson(payload))
                        {
                            // GetListFromDictionary adds into formattedPayload and returns that
                            // same object, so this assignment keeps the same reference.
                            var newList = GetListFromDictionary(formattedPayload, PayloadType.JSON, payload);
                            if (newList?.Count > 0) formattedPayload = newList;
                        }
                    }
                    //*********************************//
                    // Verifica tipo do conteúdo = XML //
                    //*********************************//
                    else if (contentType.Contains("application/xml") || contentType.Contains("text/xml"))
                    {
                        using var reader = new StreamReader(section.Body);
                        string payload = await reader.ReadToEndAsync();

                        if (!string.IsNullOrWhiteSpace(payload) && RequestPayloadType.IsXml(payload))
                        {
                            // Removendo todos namespaces da mensagem pois na classe de mapeamento o XSGenerator não reproduz o sample XML corretamente
                            var newList = GetListFromDictionary(formattedPayload, PayloadType.XML, XmlSerializerPattern.RemoveNamespaces(payload));
                            if (newList?.Count > 0) formattedPayload = newList;
                        }
                    }
                    //********************************//
                    // Verifica tipo do conteúdo = IMG//
                    //********************************//
                    else if (contentType.Contains("image"))
                    {
                        // The section body is copied into memory so it is still available after
                        // the reader moves to the next section.
                        var img = new MemoryStream();
                        await section.Body.CopyToAsync(img);

                        if (RequestPayloadType.IsImage(img))
                        {
                            // Rewound so the later CopyTo in ProcessResponseAsync writes the
                            // picture from its first byte.
                            if (img.CanSeek) img.Seek(0, SeekOrigin.Begin);
                            AppLogger.SendLog(ClassName, "O payload é IMAGEM!");

                            if (img.Length > 0)
                            {
                                var newList = GetListFromDictionary(formattedPayload, PayloadType.Image, img);
                                if (newList?.Count > 0) formattedPayload = newList;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AppLogger.SendLog(ClassName, $"Exceção no parser do payload de eventos! {e}", LogType.FATAL);
                }
            }
        }
        catch (Microsoft.AspNetCore.Http.BadHttpRequestException e)
        {
            // Either kind of read failure falls through to the processing below, so sections
            // already collected are still handled.
            AppLogger.SendLog(ClassName, $"Exceção na leitura do Stream dos eventos! {e}", LogType.INFORMATION);
        }
        catch (Exception e)
        {
            AppLogger.SendLog(ClassName, $"Exceção na leitura do Stream dos eventos! {e}", LogType.FATAL);
        }

        // ProcessResponseAsync is not awaited, so this catch only sees an exception thrown before
        // its first await; the method catches its own errors inside.
        try
        {
            // Processa o payload
            _ = ProcessResponseAsync(formattedPayload, senderAddress);
        }
        catch (Exception e)
        {
            AppLogger.SendLog(ClassName, $"Exceção no processamento do evento! {e}", LogType.FATAL);
        }
    }

    /// <summary>
    /// Retorna uma Lista a partir do dicionário passado por parâmetro. Usado para serializar o processamento do payload de eventos recebido
    /// </summary>
    /// <param name="dictionary">Dicionário onde será alocado esse set da remessa</param>
    /// <param name="filter">Set de remessa a ser tratado</param>
    /// <param name="addItem">Conteúdo a ser adicionado na lista</param>
    /// <returns></returns>
    private static Dictionary<PayloadType, List<object>>? GetListFromDictionary(Dictionary<PayloadType, List<object>>? dictionary, PayloadType filter, object addItem)
    {
        // A null dictionary returns null, and callers then keep their current dictionary. Example:
        // two JSON sections produce one JSON key whose list holds both payloads, in order.
        if (dictionary == null) return null;

        // Obtém a lista correspondente à chave 'filter' do dicionário, ou cria uma nova se a chave não existir
        if (!dictionary.ContainsKey(filter))
        {
            dictionary.TryAdd(filter, [addItem]);
        }
        else
        {
            if (dictionary.TryGetValue(filter, out var list) && list != null) list.Add(addItem);
        }

        return dictionary;
    }

    /// <summary>
    /// Processa o conteúdo recebido pela requisição HTTP POST enviada pelos dispositivos ao servidor de eventos
    /// </summary>
    /// <param name="payload"></param>
    /// <returns></returns>
    private async Task ProcessResponseAsync(Dictionary<PayloadType, List<object>> payload)
    {
        // With no sender address, IsSentFrom lets any origin through.
        await ProcessResponseAsync(payload, null);
    }

    /// <summary>
    /// Returns true when there is no sender to check, and false when the device's stored address is
    /// not an IP literal. Otherwise it compares the two after converting IPv4-mapped IPv6 addresses
    /// to IPv4, so a dual-stack socket that reports ::ffff:a.b.c.d still matches a device stored as
    /// a.b.c.d.
    /// </summary>
    private static bool IsSentFrom(string? deviceAddress, IPAddress? senderAddress)
    {
        if (senderAddress == null) return true;
        if (!IPAddress.TryParse(deviceAddress, out var address)) return false;
        if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
        if (senderAddress.IsIPv4MappedToIPv6) senderAddress = senderAddress.MapToIPv4();
        return address.Equals(senderAddress);
    }

    /// <summary>
    /// Saves every image first, then handles each JSON and XML event. For each one it finds the
    /// managed device by the event's ipAddress plus the sender check, picks a parser by operation
    /// mode and model, and passes the result to EventController. Picture paths from the whole
    /// request are attached to each access-control or plate event saved from it. A
    /// JsonReaderException or malformed XML ends processing of the remaining contents.
    /// </summary>
    private async Task ProcessResponseAsync(Dictionary<PayloadType, List<object>> payload, IPAddress? senderAddress)
    {
        try
        {
            List<string> eventPicturesPath = new List<string>();

            payload.Where(img => img.Key == PayloadType.Image).Select(img => img.Value).ToList().ForEach(imgList =>
            {
                // One timestamp for each image group, with the colons replaced so it is valid in a
                // file name.
                string dateNowForPictureName = DateTime.Now.ToString("s").Replace(":", "_");
                // Each image is copied before the next, so eventPicturesPath is complete when it
                // is joined into an event below.
                imgList.ForEach(image =>
                {
                    // Disposing here releases each image stream once it has been written, so the
                    // streams in the dictionary cannot be read again afterwards.
                    using (var img = (MemoryStream)image)
                    {
                        //🔹 Salva a foto real do evento no diretório de imagens dos eventos
                        string dateNow = DateTime.Now.ToString("FFFFFF"); // 6 dígitos de milissegundos
                        var fullFileName = Path.Combine(britero.src.AppProperties.GlobalProperties.EventPicturesPath, $"picture_{dateNowForPictureName}_{dateNow}.jpg");
                        // Written into the GlobalProperties.EventPicturesPath directory, and the
                        // full path is recorded for the events below.
                        using (FileStream capturedVehicle = new FileStream(fullFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)) //This will create file if not created and open at the same time
                        {
                            img.CopyTo(capturedVehicle);
                            eventPicturesPath.Add(fullFileName);
                        }
                    }
                });
            });

            foreach (var p in payload)
            {
                // *********************************************** //
                // *			          JSON TYPE			        * //
                // *********************************************** //
                if (p.Key == PayloadType.JSON)
                {
                    foreach (string content in p.Value)
                    {
                        // Transforma o JSON com a informação do evento para uma linguagem JSON programavel
                        dynamic payloadJson = JsonConvert.DeserializeObject(content);

                        // Verifica se é JSON diferente de nulo
                        if (payloadJson != null && payloadJson?.ipAddress != null)
                        {
                            // Obtém o Equipamento que gerou o evento e se é atualmente gerenciado por este serviço
                            string? ipAddress = payloadJson?.ipAddress?.ToString();
                            // The lookup is an exact string match between the event's ipAddress
                            // and the device's stored IPAddress, plus the sender check.
                            Device? device = devices?.Find(d => d.IPAddress == ipAddress && IsSentFrom(d.IPAddress, senderAddress));

                            // Verifica se o dispositivo emissor da mensagem está na lista local de dispositivos sendo gerenciados deste serviço
                            if (device != null)
                            {
                                try
                                {
                                    // Two model strings choose the vehicle parser, and only when
                                    // the device is also in vehicle mode.
                                    bool isDSTCG405Eevent = device.DeviceDetails?.Model == "DS-TCG405-E" || device.DeviceDetails?.Model == "DS-TCG406-E";

                                    // Serialização após o evento ser recebido no Event Server, não será necessário atualizar a cada Sync. Informações provenientes dos modelos serializados:
                                    // Para o evento dos modelos => DS-TCG405-E / DS-TCG406-E (VehicleAccessEventResponse)
                                    // Para o evento dos demais modelos (AccessControlEventResponse)
                                    if (device.DeviceOperationMode == DeviceOperationType.LprVehicle && isDSTCG405Eevent)
                                    {
                                        // Vehicle events are saved without the picture paths
                                        // collected above.
                                        VehicleAccessEventResponse? vehicularEvent = JsonConvert.DeserializeObject<VehicleAccessEventResponse>(content);
                                        if (vehicularEvent != null)
                                        {
                                            await _eventController.SaveEventRegistration(device, vehicularEvent);
                                        }
                                    }
                                    else
                                    {
                                        AccessControlEventResponse? accessControlEvent = JsonConvert.DeserializeObject<AccessControlEventResponse>(content);
                                        if (accessControlEvent != null && accessControlEvent.AccessController != null)
                                        {
                                            // Verifica se realmente é o evento de acesso e se está com os dados corretos
                                            if (ISAPIEventTransaction.IsAccessEvent(accessControlEvent.AccessController.MinorEventType) && string.IsNullOrEmpty(accessControlEvent.AccessController.CardCode) && string.IsNullOrEmpty(accessControlEvent.AccessController.PersonId))
                                            {
                                                AppLogger.SendLog(ClassName, $"O evento {accessControlEvent.AccessController.EventId} | {accessControlEvent.AccessController.PersonId} - parece não ser evento de acesso ou não possui as informações (crachá, cód. pessoa, etc) necessárias para validação do acesso!", LogType.INFORMATION);
                                                continue;
                                            }

                                            //🔹Verifica se o modo de operação é RemoteCheck
                                            if (AppConfig.SystemModule == SystemModule.AkitaSoft && accessControlEvent.AccessController.RemoteCheckEnable && device.RemoteValidation == "S" && device.DeviceOperationMode == DeviceOperationType.AccessController)
                                            {
                                                await _eventController.ValidatesAccessApi(device, accessControlEvent);
                                            }
                                            //🔹 Caso não seja, somente registra o evento, pois dessa forma a validação das regras será feita on-line pelo Gear-Process
                                            else
                                            {
                                                // Event types outside IsImplementedEvents are
                                                // dropped without a log.
                                                if (ISAPIEventTransaction.IsImplementedEvents(accessControlEvent.AccessController.MinorEventType))
                                                {
                                                    // The picture paths are joined one per line.
                                                    accessControlEvent.EventPicturesPath = string.Join(Environment.NewLine, eventPicturesPath);
                                                    await _eventController.SaveEventRegistration(device, accessControlEvent);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception innerException)
                                {
                                    AppLogger.SendLog(ClassName, $"Exceção capturada no tratamento do evento recebido do dispositivo! {innerException}", LogType.ERROR, device.Id);
                                }
                            }
                            else
                            {
                                AppLogger.SendLog(ClassName, $"O dispositivo de IP {ipAddress} que gerou eventos nesse servidor não foi encontrado na lista de dispositivos desse serviço!", LogType.WARNING);
                            }
                        }
                        else
                        {
                            AppLogger.SendLog(ClassName, $"JSON inválido ou incompleto.", LogType.INFORMATION);
                        }
                    }
                }

                // *********************************************** //
                // *			          XML TYPE			        * //
                // *********************************************** //
                else if (p.Key == PayloadType.XML)
                {
                    foreach (string content in p.Value)
                    {
                        var xmlDoc = new System.Xml.XmlDocument();
                        // A malformed document throws here, outside the inner try, and ends
                        // processing of this request's remaining contents.
                        xmlDoc.LoadXml(content);
                        // Takes the first ipAddress element at any depth in the XML, which has had
                        // its namespaces removed.
                        var ipAddressNode = xmlDoc.SelectSingleNode("//ipAddress");
                        string? ipAddress = ipAddressNode?.InnerText;

                        Device? device = devices?.Find(d => d.IPAddress == ipAddress && IsSentFrom(d.IPAddress, senderAddress));
                        // Verifica se o dispositivo emissor da mensagem está na lista local de dispositivos sendo gerenciados deste serviço
                        if (device != null)
                        {
                            // Serialização após o evento ser recebido no Event Server, não será necessário atualizar a cada Sync. Informações provenientes dos modelos serializados:
                            // Para o evento do modelo => iDS-2CD7A46G0/P-IZHS
                            if (device.DeviceOperationMode == DeviceOperationType.LprVehicle)
                            {
                                // Only this one model string gets XML parsing; any other XML event
                                // falls through to the log below.
                                if (device.DeviceDetails?.Model == "iDS-2CD7A46G0/P-IZHS")
                                {
                                    XmlSerializer serializer = new XmlSerializer(typeof(AccessEventANPRResponse));
                                    using (StringReader reader = new StringReader(content))
                                    {
                                        try
                                        {
                                            AccessEventANPRResponse? anprEvent = (AccessEventANPRResponse?)serializer.Deserialize(reader);
                                            if (anprEvent != null)
                                            {
                                                anprEvent.EventPicturesPath = string.Join(Environment.NewLine, eventPicturesPath);
                                                // An event without AccessDateTime or a plate is
                                                // dropped, and continue moves on to the next XML
                                                // content.
                                                if (string.IsNullOrEmpty(anprEvent.AccessDateTime) || string.IsNullOrEmpty(anprEvent.ANPR?.LicensePlate))
                                                {
                                                    AppLogger.SendLog(ClassName, $"O evento recebido ({anprEvent.ANPR?.LicensePlate}) - parece não ser evento de acesso ou não possui as informações (data/hora, placa, etc) necessárias para validação do acesso!", LogType.INFORMATION);
                                                    continue;
                                                }

                                                await _eventController.SaveEventRegistration(device, anprEvent);
                                            }
                                        }
                                        catch (Exception innerException)
                                        {
                                            AppLogger.SendLog(ClassName, $"Exceção capturada no tratamento do evento recebido do dispositivo! {innerException}", LogType.ERROR, device.Id);
                                        }
                                    }
                                    // Skips the log below once the plate-camera branch has handled
                                    // the content.
                                    continue;
                                }
                            }

                            AppLogger.SendLog(ClassName, "Não é evento de equipamento veicular!", LogType.INFORMATION, device.Id);
                        }
                        else
                        {
                            AppLogger.SendLog(ClassName, "O dispositivo de IP " + ipAddress + " que gerou eventos nesse servidor não foi encontrado na lista de dispositivos desse serviço!", LogType.WARNING);
                        }
                    }
                }
            }
        }
        catch (JsonReaderException e)
        {
            // A JSON parse error in any content stops the rest of this request's contents.
            AppLogger.SendLog(ClassName, $"Exceção ao ler o conteúdo JSON: {e}", LogType.ERROR);
        }
        catch (Exception e)
        {
            AppLogger.SendLog(ClassName, $"Exceção no processamento da mensagem {e}", LogType.ERROR);
        }
    }
    
    /// <summary>
    /// The loop runs every 5 minutes on the list passed in at startup. It syncs the clock on every
    /// device, but re-reads and pushes details only for devices that are Online.
    /// </summary>
    private void RecurrentDeviceTasks(List<Device>? devices)
    {
        // The parameter has the same name as the devices field and hides it, so this loop keeps
        // the list it was given at startup even after the 40-second loop publishes new ones.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                try
                {
                    // The try wraps the whole foreach, so an exception on one device leaves the
                    // rest of this pass unprocessed.
                    if (devices is { Count: > 0 })
                    {
                        // Itera sobre os dispositivos da lista
                        foreach (var device in devices.ToList())
                        {
                            // 🔹 Sincroniza a data/hora com o servidor central - TimeSync
                            await TimeSync(device);

                            // Reading the details before pushing them means a changed firmware or
                            // image-saving flag reaches the API within one pass, with no restart.
                            if (device.ConnectionStatus == ConnectionDeviceStatus.Online)
                            {
                                /*
                                 * Informações do dispositivo enviar para API caso tenha algo alterado de Firmware, Build ou Salva Cadastro Real, sem a necessidade de reiniciar o serviço
                                 */
                                // 🔹 Obtém informações do dispositivo + modelo do invés de montar no próprio código
                                await GetDeviceDetails(device);
                                // 🔹 Envia informações para a API
                                await PutDeviceInfoApiAsync(device);
                            }
                        }
                    }

                    // The wait comes after the pass, so passes start five minutes plus the length
                    // of the pass apart.
                    await Task.Delay(TimeSpan.FromMinutes(5));
                }
                catch (Exception ex)
                {
                    AppLogger.SendLog(ClassName, $"Exceção na execução das tarefas recorrentes dos dispositivos! {ex}", LogType.ERROR);
                }
            }
        });
    }
}
