/*
 * Routes facial-biometric commands for a device to one of four workflows and reports each outcome
 * as a CommandProcessingResult. HandleCommandAsync casts the common device to Device, checks that
 * the device allows facial commands, and then switches on the command type. One workflow reads
 * faces from the device and posts each one to the biometry service. Another fetches faces from the
 * service and passes them to the controller for the device. The others remove faces, or capture
 * one face remotely and post it for a person. The entry point turns exceptions into failed
 * results.
 */
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.BiometricCommand;
using common_gear_lib_api.src.Services.Command;
using tormedex.src.Controllers;
using tormedex.src.DTO;
using tormedex.src.Exceptions;
using security_gear_lib_api.src.Compatibility;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace tormedex.src.Facade
{
    /// <summary>
    /// The class keeps no mutable state; its three collaborators are injected once and only read.
    /// </summary>
    public class FacialBiometricsFacade : ICommandHandler
    {
        private readonly IBiometryService _biometryService;
        private readonly FacialBiometricController _biometricController;
        private readonly PersonController _personController;

        private const string ClassName = nameof(FacialBiometricsFacade);

        public FacialBiometricsFacade(IBiometryService biometricsService, FacialBiometricController biometricController, PersonController personController)
        {
            _biometryService = biometricsService;
            _biometricController = biometricController;
            _personController = personController;
        }

        /// <summary>
        /// Reads the device's faces, keyed by person id, and posts each one to the API, recording
        /// the people whose post fails. For example, if faces come back for persons 5 and 9 and the
        /// post for 9 returns null, the result is Fail and the detail ends in "[9]". The parameter
        /// goes unchanged to GetFacesAsync.
        /// </summary>
        private async Task<CommandProcessingResult> GetFaceDevice(Device device, string? parameter = null)
        {
            // The empty errorMessage and stackTrace defaults matter: the success check at the end
            // needs both to stay empty.
            Dictionary<int, string>? peopleFaces = null;
            string errorMessage = string.Empty;
            string stackTrace = string.Empty;

            try
            {
                peopleFaces = await _biometricController.GetFacesAsync(device, parameter);
            }
            catch (Exception ex)
            {
                errorMessage = $"Exceção ao obter as imagens facias das pessoas do dispositivo!";
                stackTrace = ex.ToString();
            }

            List<int> peopleWithError = new();

            if (peopleFaces != null && peopleFaces.Count > 0)
            {
                // BiometricsNumber is 0 when the configured module uses the new face-save mode,
                // and 1 otherwise.
                int biometricNumber = ApiCompatibilityManager.IsNewModeSaveFace(common_gear_lib_api.src.Config.AppConfig.Instance.SystemModule.ToString()) ? 0 : 1;
                List<int> keys = peopleFaces.Keys.ToList();

                foreach (int person in keys)
                {
                    if (peopleFaces.TryGetValue(person, out string? value))
                    {
                        common_gear_lib_api.src.DTO.Requests.BiometricsCommand postBiometric = new()
                        {
                            BiometricsNumber = biometricNumber,
                            PersonId = person,
                            ServerId = 1,
                            BiometricsType = "Hikvision",
                            EffectiveDate = DateTime.Now.ToString("s"),
                            FaceImage = value
                        };

                        try
                        {
                            var postBiometricReq = await _biometryService.PostBiometricsCommandAsync(postBiometric);

                            // A null response counts as a rejection, so that person is added to
                            // the error list, the same as when an exception is thrown.
                            if (postBiometricReq != null)
                            {
                                AppLogger.SendLog(ClassName, $"Face da pessoa {person} copiada com sucesso para o sistema!", LogType.INFORMATION);
                            }
                            else
                            {
                                AppLogger.SendLog(ClassName, $"A API rejeitou o envio da face da pessoa {person}!", LogType.ERROR);

                                peopleWithError.Add(person);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catching here means one failed post does not stop the loop; the
                            // remaining people are still sent.
                            peopleWithError.Add(person);

                            AppLogger.SendLog(ClassName, $"Exceção ao enviar a face da pessoa {person} para API! {ex}", LogType.FATAL);
                        }
                    }
                }
            }
            else if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = $"Nenhuma face encontrada no dispositivo!";
            }

            // Success needs three things: no per-person failures, no exception while reading, and
            // at least one face read.
            if (peopleWithError.Count == 0 && string.IsNullOrEmpty(stackTrace) && string.IsNullOrEmpty(errorMessage))
            {
                return CommandProcessingResult.Ok();
            }
            else
            {
                // With no per-person failures, the message names the raw parameter instead; a null
                // parameter gives "[]".
                string? persons = peopleWithError.Count > 0 ? string.Join(", ", peopleWithError.Select(x => x)) : parameter;

                stackTrace += "Não foi possível coletar as faces das seguintes pessoas para a API: " + $"[{persons}].";

                AppLogger.SendLog(ClassName, stackTrace, LogType.FATAL);

                return CommandProcessingResult.Fail(errorMessage, stackTrace);
            }
        }

        /// <summary>
        /// Captures one face image through the device and posts it as the remotely captured face of
        /// the person whose id is in the parameter.
        /// </summary>
        private async Task<CommandProcessingResult> GetFaceRemotelyDevice(Device device, string parameter)
        {
            try
            {
                // A non-numeric parameter or zero is rejected before the device is contacted.
                if (!int.TryParse(parameter, out int personId) || personId == 0)
                    return CommandProcessingResult.Fail($"Parâmetro da pessoa ({parameter}) é inválido!");

                string faceImageBase64 = await _biometricController.GetFaceRemotelyAsync(device);

                var remotelyFace = await _biometryService.PostRemotelyCapturedFaceAsync(new common_gear_lib_api.src.DTO.Requests.RemotelyCapturedFace
                {
                    PersonId = personId,
                    EffectiveDate = DateTime.Now.ToString("s"),
                    FaceImageBase64 = faceImageBase64
                });

                // A null response, a null success flag and a false success flag all count as
                // rejection; the API's message, if any, becomes the failure detail.
                if (remotelyFace == null || remotelyFace?.success == null || remotelyFace?.success == false)
                {
                    return CommandProcessingResult.Fail($"A API rejeitou a face da pessoa {personId} capturada remotamente.", remotelyFace?.message != null ? remotelyFace.message : "");
                }

                AppLogger.SendLog(ClassName, $"Face da pessoa {personId} capturada remotamente com sucesso!", LogType.INFORMATION, device.Id);

                return CommandProcessingResult.Ok();
            }
            catch (DeviceConnectionException ex)
            {
                AppLogger.SendLog(ClassName, $"Exceção de conectividade com o dispositivo capturada! {ex}", LogType.ERROR, device.Id);

                // Connection failures return an extra object with Timeout = true, which lets them
                // be told apart from other failures.
                return CommandProcessingResult.Fail("Falha na captura remota da face!", "O dispositivo não possui conectividade com o serviço ou excedeu o tempo limite de resposta!", new { Timeout = true });
            }
            catch (Exception ex)
            {
                return CommandProcessingResult.Fail("Exceção ao capturar remotamente no dispositivo a imagem da face da pessoa.", ex.ToString());
            }
        }

        /// <summary>
        /// Fetches the Hikvision biometric commands from the API, filtered by the person in the
        /// parameter, and passes the whole list to the controller, whose result is returned as is.
        /// </summary>
        private async Task<CommandProcessingResult> AddFaceDevice(Device device, string parameter)
        {
            try
            {
                var person = new common_gear_lib_api.src.DTO.PersonData
                {
                    BiometricsType = common_gear_lib_api.src.Enumerators.BiometricsType.Hikvision
                };

                // Only a parsed value sets PersonId: "42" gives 42 and "-3" gives 0. A non-numeric
                // parameter leaves PersonId at its default.
                if (int.TryParse(parameter, out int personId))
                {
                    person.PersonId = personId > 0 ? personId : 0;
                }

                var list = await _biometryService.GetBiometricCommandAsync(person);

                // An empty or null list fails before anything is sent to the device.
                if (list == null || list.Count == 0)
                {
                    return CommandProcessingResult.Fail("Nenhuma face recebida da API para enviar ao dispositivo");
                }

                return await _biometricController.AddFacesAsync(device, list);
            }
            catch (Exception ex)
            {
                return CommandProcessingResult.Fail($"Exceção ao obter faces da API ou ao enviá-las para o dispositivo!", ex.ToString());
            }
        }
        /// <summary>
        /// Works out which people's faces to remove and passes that list to the controller.
        /// </summary>
        private async Task<CommandProcessingResult> RemoveFaceDevice(Device device, string parameter)
        {
            try
            {
                List<tormedex.src.Mappings.Generics.UserData.GetPersonDetail>? persons;

                // A blank parameter means every person that the device reports through the
                // PersonController, queried with a null filter.
                if (string.IsNullOrWhiteSpace(parameter))
                {
                    persons = await _personController.GetPerson(device, null);
                }
                else
                {
                    // Otherwise the list holds one entry whose PersonId is the raw parameter
                    // string, which is not checked as a number.
                    persons = new(1)
                    {
                        new tormedex.src.Mappings.Generics.UserData.GetPersonDetail
                        {
                            PersonId = parameter
                        }
                    };
                }

                if (persons == null || persons.Count == 0)
                {
                    return CommandProcessingResult.Fail("Nenhuma face será excluída!", "Nenhum pessoa foi retornado pela API para basear a exclusão de faces");
                }

                return await _biometricController.RemoveFacesAsync(device, persons);
            }
            catch (Exception ex)
            {
                return CommandProcessingResult.Fail($"Exceção ao obter faces do dispositivo a serem excluídas ou no processo de exclusão!", ex.ToString());
            }
        }

        /// <summary>
        /// The entry point for the command pipeline. If the device is not a Device, the cast throws
        /// and the outer catch turns that into a failure. A null device passes the cast and is
        /// caught by the null check below.
        /// </summary>
        public async Task<CommandProcessingResult> HandleCommandAsync(common_gear_lib_api.src.DTO.Command command, common_gear_lib_api.src.DTO.DeviceCommon device, CancellationToken cancellationToken)
        {
            try
            {
                var hikDevice = (Device)device;

                if (hikDevice == null)
                {
                    string message = "A referência do dispositivo é inválida!";

                    AppLogger.SendLog(ClassName, message, LogType.ERROR);

                    return CommandProcessingResult.Fail(message);
                }
                else if (hikDevice.CanHandleFacialCommands != "S")
                {
                    string message = "O dispositivo não permite processar comandos biométricos faciais";
                    string detail = @$"O cadastro do dispositivo 
               {device?.DeviceDetails?.Model} - {device?.DeviceDetails?.FirmwareVersion} - {device?.DeviceDetails?.BuildVersion} não permite manipulações em comandos de biometrias faciais.";

                    AppLogger.SendLog(ClassName, message + " - " + detail, LogType.ERROR);

                    return CommandProcessingResult.Fail(message, detail);
                }

                // Each arm accepts a literal code as well as the enum member, and both route to
                // the same workflow.
                return command.DeviceCommandType switch
                {
                    130 or (int)DeviceCommandType.GetFaceDevice => await GetFaceDevice(hikDevice, command.Parameter),
                    108 or 131 or (int)DeviceCommandType.SynchronizePerson or (int)DeviceCommandType.AddFaceDevice => await AddFaceDevice(hikDevice, command.Parameter),
                    132 or (int)DeviceCommandType.RemoveFaceDevice => await RemoveFaceDevice(hikDevice, command.Parameter),
                    133 or (int)DeviceCommandType.CaptureFaceRemotely => await GetFaceRemotelyDevice(hikDevice, command.Parameter),
                    _ => CommandProcessingResult.Fail($"Comando {command.DeviceCommandType} inválido no contexto de gerenciamento de biometria facial"),
                };
            }
            catch (Exception ex)
            {
                // This outer catch records only the exception message and stack trace, unlike the
                // workflows above, which keep the full ex.ToString().
                return CommandProcessingResult.Fail($"Erro ao processar comando de pessoa: {ex.Message}", ex.StackTrace);
            }
        }
    }
}
