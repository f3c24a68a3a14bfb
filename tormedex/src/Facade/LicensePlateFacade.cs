/*
 * Handles the add and remove license plate commands for a device by keeping the device's plate
 * list in line with the plates returned by the vehicle web service. HandleCommandAsync reads the
 * optional plate from the command parameter and sends an add command to synchronization and a
 * remove command to direct removal. Synchronization cleans and dedupes the service plates, reads
 * the device's current plates, diffs the two by plate and tag, and then removes and adds through
 * the controller. Failures are gathered into a CommandProcessingResult, and exceptions are
 * returned as failures rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using telnodor.src.DTO.Responses;
using telnodor.src.Services.Vehicle;

using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.Command;
using common_gear_lib_api.src.Templates;

using tormedex.src.Controllers;
using tormedex.src.DTO;

using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace tormedex.src.Facade
{
    public class LicensePlateFacade : ICommandHandler
    {
        /// <summary>
        /// Source of the plates that should be on the device; only read during synchronization.
        /// </summary>
        private readonly IVehicleService _vehicleService;
        /// <summary>
        /// Reads, removes and adds the plates stored on the device itself.
        /// </summary>
        private readonly LicensePlateController _licensePlateController;

        private const string ClassName = "LicensePlateFacade";

        public LicensePlateFacade(IVehicleService vehicleService, LicensePlateController licensePlateController)
        {
            _vehicleService = vehicleService;
            _licensePlateController = licensePlateController;
        }

        /// <summary>
        /// Without a plate, the whole list is synchronized; with one, that plate is passed to both
        /// the service and the device lookup.
        /// </summary>
        private async Task<CommandProcessingResult> SynchronizeLicensePlates(Device device, string? licensePlate = null)
        {
            // Collects the PersonId of each failed remove or add, for the summary at the end.
            var errors = new List<int>();
            var licensePlateApi = new List<LicensePlateApi>();

            try
            {
                //##### Carrega as placas do webservice #####//
                licensePlateApi = await _vehicleService.GetLicensePlatesAsync(device, licensePlate);

                // Iterates over a copy because entries are removed from licensePlateApi inside the
                // loop, and List.ForEach throws if its own list changes while it runs.
                licensePlateApi.ToList().ForEach(plate =>
                {
                    // FormD splits accented letters into base letter plus combining mark, so the
                    // regex below drops the mark and keeps the letter: "ÁBC-1234" becomes
                    // "ABC1234".
                    var licensePlateNormalized = plate.LicensePlate.Normalize(System.Text.NormalizationForm.FormD);
                    string cleanedLicensePlate = System.Text.RegularExpressions.Regex.Replace(licensePlateNormalized, @"[^a-zA-Z0-9 ]", "");
                    plate.LicensePlate = cleanedLicensePlate;

                    // Entries already visited hold cleaned plates, while later entries still hold
                    // their raw text when compared here.
                    var sameLicensePlate = licensePlateApi.FindAll(p => p.LicensePlate.Equals(cleanedLicensePlate));
                    if (sameLicensePlate != null && sameLicensePlate.Count > 1)
                    {
                        //Código abaixo exclui uma placa caso tenha duas ou mais placas com o mesmo número
                        var removeItem = sameLicensePlate.LastOrDefault() ?? sameLicensePlate.FirstOrDefault();
                        // Only that one entry is removed, so one copy of the plate stays in the
                        // list even when the copies share the same tag.
                        licensePlateApi.Remove(removeItem);
                        // The log names the cleaned plate, not the entry that was removed.
                        AppLogger.SendLog(ClassName, "A placa " + cleanedLicensePlate + " será removida da lista pois há dois ou mais cadastro para a mesma placa!", LogType.WARNING, device.Id);

                        sameLicensePlate.Clear();
                    }

                    // A missing tag becomes an empty string before the tags are compared with the
                    // device's.
                    if (plate.Tag == null)
                        plate.Tag = string.Empty;
                });

                //##### Carrega as placas do dispositivo #####//
                List<LicensePlateApi> licensePlatesFromDevice = await _licensePlateController.GetLicensePlate(device, licensePlate);

                //##### Pega apenas as placas diferentes do webservice -> Placas a serem removidas #####//
                Dictionary<string, string> apiPlateTags = licensePlateApi.ToDictionary(plateApi => plateApi.LicensePlate, plateApi => plateApi.Tag);
                // ToDictionary throws on a repeated plate; the catch below turns that into a Fail
                // result. A device plate is removed if the service lacks it or gives it another
                // tag, e.g. device ABC1234:"B" against service ABC1234:"A".
                List<LicensePlateApi> licensePlatesToRemove = licensePlatesFromDevice
                                                             .Where(plateDevice => !apiPlateTags.ContainsKey(plateDevice.LicensePlate) || apiPlateTags[plateDevice.LicensePlate] != plateDevice.Tag)
                                                             .ToList();

                //##### Pega apenas as placas diferentes do dispositivo -> Placas a serem cadastradas #####//
                Dictionary<string, string> devicePlateTags = licensePlatesFromDevice.ToDictionary(plateDevice => plateDevice.LicensePlate, plateDevice => plateDevice.Tag);
                // The mirror of the removal list, so a plate whose tag changed appears in both
                // lists: the old entry is removed and the new one added.
                List<LicensePlateApi> newLicensePlates = licensePlateApi
                                                        .Where(plateApi => !devicePlateTags.ContainsKey(plateApi.LicensePlate) || devicePlateTags[plateApi.LicensePlate] != plateApi.Tag)
                                                        .ToList();

                // Removal runs before addition, so a retagged plate leaves the device before its
                // new entry goes in.
                if (licensePlatesToRemove.Count > 0)
                {
                    // The false flag keeps removal limited to the listed plates instead of
                    // clearing the device.
                    List<ErrorCommandItem>? removeErrors = await _licensePlateController.RemoveLicensePlate(device, licensePlatesToRemove, false);
                    // Removal may return null, which counts as no errors.
                    if (removeErrors != null && removeErrors.Count > 0)
                    {
                        removeErrors.ForEach(error =>
                        {
                            AppLogger.SendLog(ClassName, $"{error.ErrorMessageCode} - {error.ExceptionMessage} - Pessoa: {error.PersonId}", LogType.ERROR, device.Id);
                            errors.Add(error.PersonId);
                        });
                    }
                }

                if (newLicensePlates.Count > 0)
                {
                    var addErrors = await _licensePlateController.AddLicensePlate(device, newLicensePlates);
                    addErrors.ForEach(error =>
                    {
                        AppLogger.SendLog(ClassName, $"{error.ErrorMessageCode} - {error.ExceptionMessage} - Pessoa: {error.PersonId}", LogType.ERROR, device.Id);
                        errors.Add(error.PersonId);
                    });
                }
            }
            catch (Exception ex)
            {
                // An exception discards any errors already gathered and returns only the exception
                // text.
                return CommandProcessingResult.Fail("Exceção durante a sincronização da(s) placa(s)!", ex.ToString());
            }

            //##### Mensagens de Erro #####//
            if (errors.Count > 0)
            {
                var errorIds = string.Join(", ", errors.Select(x => x));
                var summaryMessage = "Erro durante a sincronização das placas no dispositivo!";
                // Partial when fewer errors than deduped service plates, e.g. 10 plates and 3
                // errors gives "parcial"; 3 plates and 3 errors gives "total".
                var description = $"Falha {(licensePlateApi.Count > errors.Count ? "parcial" : "total")} sincronização das placas no dispositivo! Placas: [{errorIds}]";
                // This summary is logged with 0 as the device id, unlike the per-error logs above.
                AppLogger.SendLog(ClassName, summaryMessage + " - " + description, LogType.ERROR, 0);
                return CommandProcessingResult.Fail(summaryMessage, description);
            }
            return CommandProcessingResult.Ok();
        }

        /// <summary>
        /// A blank plate removes every plate on the device; otherwise only that plate, taken as
        /// given without the cleaning done during synchronization.
        /// </summary>
        private async Task<CommandProcessingResult> RemoveLicensePlates(Device device, string? licensePlate = null)
        {
            try
            {
                var isRemoveAll = string.IsNullOrWhiteSpace(licensePlate);
                // The single entry carries only the plate number, with no tag.
                List<LicensePlateApi>? licensePlateList = isRemoveAll ? null : new List<LicensePlateApi>(1) { new LicensePlateApi { LicensePlate = licensePlate ?? string.Empty } };

                List<ErrorCommandItem>? errors = await _licensePlateController.RemoveLicensePlate(device, licensePlateList, isRemoveAll);

                if (errors == null || errors.Count == 0)
                    return CommandProcessingResult.Ok();

                var errorIds = string.Join(", ", errors.Select(plate => plate.PersonId));
                string errorsResult = string.Empty;
                // Messages are appended with no separator between errors.
                errors.ForEach(plate => errorsResult = errorsResult + plate.ErrorMessageCode + " - " + plate.ExceptionMessage);

                // The summary is empty when only one error returns. If the joined ids are exactly
                // "0", a single error with PersonId 0, the description drops the "Placas:" prefix
                // and keeps just the messages.
                return CommandProcessingResult.Fail(errors.Count > 1 ? "Erro ao excluir as placas informadas!" : "",
                                                   !errorIds.Equals("0") ? "Placas: " + errorIds + " - " + errorsResult : errorsResult);
            }
            catch (Exception ex)
            {
                return CommandProcessingResult.Fail("Exceção durante a exclusão da(s) placa(s)!", ex.ToString());
            }
        }

        public async Task<CommandProcessingResult> HandleCommandAsync(Command command, DeviceCommon device, CancellationToken cancellationToken)
        {
            try
            {
                // A blank parameter is turned into null so both paths treat it as "all plates".
                string? licensePlate = !string.IsNullOrWhiteSpace(command.Parameter) ? command.Parameter : null;
                // The cast throws if the device is not a Device, and the catch below reports that
                // as a failure.
                Device dev = (Device)device;

                return (DeviceCommandType)command.DeviceCommandType switch
                {
                    DeviceCommandType.AddLicensePlates => await SynchronizeLicensePlates(dev, licensePlate),
                    DeviceCommandType.RemoveLicensePlates => await RemoveLicensePlates(dev, licensePlate),
                    _ => CommandProcessingResult.Fail($"Comando {command.DeviceCommandType} inválido no contexto de gerenciamento de veículos")
                };
            }
            catch (Exception ex)
            {
                // Unlike the inner handlers, this failure carries the exception message in the
                // summary and the stack trace as the description.
                return CommandProcessingResult.Fail($"Erro ao processar comando {command.DeviceCommandType}: {ex.Message}", ex.StackTrace);
            }
        }
    }
}
