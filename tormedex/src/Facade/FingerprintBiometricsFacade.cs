/*
 * Routes fingerprint commands for one device to four operations. The first reads each person's
 * templates from the device and posts them to the biometrics API. The second pulls templates from
 * the API and writes them to the device. The third removes templates from the device, and the
 * fourth captures a new finger on the device and then posts the person's full set.
 * HandleCommandAsync is the entry point: it casts the device, checks that fingerprint commands are
 * enabled and dispatches on DeviceCommandType. The read, add and remove operations keep going past
 * a failing person, collecting failed ids and reporting a partial or total failure by comparing
 * them with the number of persons handled.
 */
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.DTO.Requests;
using common_gear_lib_api.src.DTO.Responses.BiometricCommand;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.BiometricCommand;
using common_gear_lib_api.src.Services.Command;
using common_gear_lib_api.src.Services.Person;
using common_gear_lib_api.src.Templates;
using tormedex.src.Controllers;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using DTODevice = tormedex.src.DTO.Device; // alias

namespace tormedex.src.Facade
{
    /// <summary>
    /// Device I/O goes through FingerprintBiometricController, API calls through IBiometryService,
    /// and person lists come from IPersonService or PersonController. The class keeps no
    /// per-command state in fields, so each call builds its own error list.
    /// </summary>
    public class FingerprintBiometricsFacade : ICommandHandler
    {
        private IBiometryService _biometricsService;
        private FingerprintBiometricController _biometricController;
        private PersonController _personController;
        private IPersonService _personService;
        /// <summary>
        /// Passed as the source of every log entry written here.
        /// </summary>
        private const string ClassName = "FingerprintBiometricsFacade";

        public FingerprintBiometricsFacade(IBiometryService biometricsService,
            FingerprintBiometricController biometricController,
            PersonController personController,
            IPersonService personService)
        {
            _biometricsService = biometricsService;
            _biometricController = biometricController;
            _personController = personController;
            _personService = personService;
        }

        /// <summary>
        /// An empty parameter means all persons the service lists for the device; a numeric
        /// non-zero parameter means that single person. Each person's device templates are sent to
        /// the API as one batch, and the method returns Ok only if every person succeeded.
        /// </summary>
        private async Task<CommandProcessingResult> GetFingerprintDevice(DTODevice device, string parameter)
        {
            var errors = new List<int>();

            List<PersonData> listPerson;
            try
            {
                int targetPersonId = 0;

                // A negative number passes this check, but only ids above zero select a single
                // person, so "-5" falls through to the full list.
                if (!String.IsNullOrEmpty(parameter))
                {
                    if (!Int32.TryParse(parameter, out targetPersonId) || targetPersonId == 0)
                    {
                        return CommandProcessingResult.Fail("O parâmetro fornecido não é um identificador de pessoa válido ou é zero!");
                    }
                }

                listPerson = (targetPersonId > 0)
                    ? [new PersonData { PersonId = targetPersonId }]
                    : await _personService.GetPersonAsync(device.Id);
            }
            catch (Exception ex)
            {
                // A failure here ends the whole command before any person is processed.
                return CommandProcessingResult.Fail("Exceção ao obter a(s) digital(ais) do dispositivo!", ex.ToString());
            }

            // Each person is handled on their own, so an exception for one adds their id and the
            // loop moves on to the next.
            foreach (var person in listPerson)
            {
                try
                {
                    var fingerprintsDevice = await _biometricController
                        .GetFingerprintsAsync(device, person.PersonId.ToString());

                    // A null or empty dictionary still counts as a failure for that person, so a
                    // person with no fingerprints on the device makes the result non-Ok, without a
                    // log entry.
                    if (fingerprintsDevice?.Count > 0)
                    {
                        // Keys are the device's finger slots; they become BiometricsNumber so the
                        // API stores each template under the same slot.
                        var fingerprintIds = fingerprintsDevice.Keys.ToList();

                        try
                        {
                            // EffectiveDate uses the sortable "s" format, which is local time with
                            // no offset.
                            var postData = new BiometricsCommandBatch
                            {
                                BiometricsType = "HikvisionD",
                                EffectiveDate = DateTime.Now.ToString("s"),
                                PersonId = person.PersonId,
                                Templates = []
                            };

                            foreach (var fingerprintId in fingerprintIds)
                            {
                                // Blank templates are skipped. If all of them are blank, the batch
                                // is still posted with an empty Templates list.
                                if (fingerprintsDevice.TryGetValue(fingerprintId, out var template) &&
                                    !String.IsNullOrWhiteSpace(template))
                                {
                                    var templateData = new BiometricsCommandBatch.Template
                                    {
                                        BiometricsNumber = fingerprintId,
                                        Biometrics1 = template
                                    };
                                    postData.Templates.Add(templateData);
                                }
                            }

                            // The result is read through dynamic binding, so any exception while
                            // reading success or message lands in the catch below and counts as a
                            // failure for this person.
                            dynamic result = await _biometricsService.PostBiometricsCommandBatchAsync(postData);

                            // A null result, a missing success value and an explicit false are all
                            // treated as rejection.
                            if (result == null || result?.success == null || result?.success == false)
                            {
                                errors.Add(person.PersonId);
                                AppLogger.SendLog(ClassName, $"Resposta inválida da API ao salvar a biometria digital! {result?.message}", LogType.ERROR, device.Id);
                            }
                        }
                        catch (Exception ex)
                        {
                            errors.Add(person.PersonId);
                            AppLogger.SendLog(ClassName, $"Exceção ao enviar a biometria digital para a API! {ex}", LogType.FATAL, device.Id);
                        }
                    }
                    else
                    {
                        errors.Add(person.PersonId);
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(person.PersonId);
                    AppLogger.SendLog(ClassName, $"Exceção ao obter as biometrias digitais do dispositivo! {ex}", LogType.FATAL, device.Id);
                }
            }

            if (errors.Count == 0)
            {
                return CommandProcessingResult.Ok();
            }

            // Failed ids in loop order, e.g. errors [3, 7] gives "3, 7".
            string ids = String.Join(", ", errors.Select(x => x));
            string generalMessage = "Erro ao processar o envio de biometrias digitais para a API!";
            // With 5 persons and 2 failures the text says "parcial"; with 5 failures it says
            // "total". An empty person list never reaches here, because errors stays empty and Ok
            // is returned.
            string message = $"Falha {(listPerson.Count > errors.Count ? "parcial" : "total")} no envio das digitais para a API das pessoas: [{ids}]";
            // The summary is logged with device id 0, unlike the per-person entries above.
            AppLogger.SendLog(ClassName, generalMessage + " - " + message, LogType.ERROR, 0);
            return CommandProcessingResult.Fail(generalMessage, message);
        }

        /// <summary>
        /// A positive id in the parameter selects one person. Anything else, including empty, zero
        /// or non-numeric text, selects all persons for the device; here that is not an error,
        /// unlike in GetFingerprintDevice.
        /// </summary>
        private async Task<CommandProcessingResult> AddFingerprintDevice(DTODevice device, Command command)
        {
            var errors = new List<int>();
            List<PersonData> persons;
            try
            {
                if (Int32.TryParse(command.Parameter, out int targetPersonId) && targetPersonId > 0)
                {
                    persons =
                    [
                        new PersonData {
                            // The single-person path sets the fingerprint type directly, matching
                            // what the else branch does for every listed person.
                            PersonId = targetPersonId,
                            BiometricsType = BiometricsType.HikvisionD
                        }
                    ];
                }
                else
                {
                    persons = await _personService.GetPersonAsync(device.Id);
                    // The server is asked for each person's fingerprints, not for the default type (faces).
                    persons.ForEach(person => person.BiometricsType = BiometricsType.HikvisionD);
                }
            }
            catch (Exception ex)
            {
                return CommandProcessingResult.Fail("Exceção ao adicionar a(s) digital(ais) no dispositivo!", ex.ToString());
            }

            foreach (var person in persons)
            {
                try
                {
                    // The person's BiometricsType decides which templates the service returns.
                    var fingerprintsApi = await _biometricsService.GetBiometricCommandAsync(person);

                    if (fingerprintsApi != null && fingerprintsApi.Count > 0)
                    {
                        // A null dictionary here makes the next line throw, which the outer catch
                        // records as a failure for this person.
                        var fingerprintsDevice = await _biometricController
                            .GetFingerprintsAsync(device, person.PersonId.ToString());

                        var templates = fingerprintsDevice.Values.ToList();
                        var fingerprintIds = fingerprintsDevice.Keys.ToList();
                        var errorsCommand = new List<ErrorCommandItem>();

                        // Synchronisation mode writes the whole API set, with the flag set to
                        // true, but only when the API holds more templates than the device. For
                        // example, API 3 and device 3 is skipped with an information log and adds
                        // no error, so it counts as success.
                        if (command.DeviceCommandType == 108 || command.DeviceCommandType == (int)DeviceCommandType.SynchronizePerson)
                        {
                            if (fingerprintsApi.Count > fingerprintsDevice.Count)
                            {
                                errorsCommand = await _biometricController.AddFingerprintsAsync(device, fingerprintsApi, true);
                            }
                            else
                            {
                                AppLogger.SendLog(ClassName, "Não enviará biometrias da API para o dispositivo pois há mais digitais no dispositivo do que na API.", LogType.INFORMATION);
                            }
                        }
                        else
                        {
                            // Other add commands first drop any API template whose content already
                            // exists on the device, in any slot.
                            fingerprintsApi.RemoveAll(fingerprint =>
                                templates.Any(template => template.Equals(fingerprint.Biometrics1)));

                            // Slots 0 to 9 (the keys of GetFingerprintsAsync) not yet used on the
                            // device. With keys {0, 2}, freePositions is [1, 3, 4, 5, 6, 7, 8, 9].
                            var freePositions = Enumerable.Range(0, 10).Except(fingerprintIds).ToList();
                            // Then drop templates whose slot is already taken. With device keys
                            // {0, 2} and API slots 1, 2 and 5, slots 1 and 5 remain.
                            var fingerprintApiFiltered = fingerprintsApi.Where(f => !fingerprintIds.Contains(f.BiometricsNumber)).ToList();

                            // Extra templates are cut in list order so that no more are sent than
                            // there are free slots.
                            if (fingerprintApiFiltered.Count > freePositions.Count)
                            {
                                fingerprintApiFiltered = fingerprintApiFiltered.Take(freePositions.Count).ToList();
                            }

                            errorsCommand = await _biometricController.AddFingerprintsAsync(device, fingerprintApiFiltered, false);
                        }
                        // The controller reports failures per template with a person id, so the
                        // same person can be added to errors more than once.
                        if (errorsCommand != null && errorsCommand.Count > 0)
                        {
                            errorsCommand.ForEach(err =>
                            {
                                AppLogger.SendLog(ClassName, $"{err.ErrorMessageCode} - {err.ExceptionMessage} - Código da Pessoa: {err.PersonId}", LogType.ERROR, device.Id);
                                errors.Add(err.PersonId);
                                return;
                            });
                        }
                    }
                    else
                    {
                        // No templates in the API for the person counts as a failure, the same as
                        // a null response.
                        AppLogger.SendLog(ClassName, $"Resposta inválida ou não há digitais no banco de dados para a pessoa {person.PersonId}", LogType.ERROR, device.Id);
                        errors.Add(person.PersonId);
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(person.PersonId);
                    AppLogger.SendLog(ClassName, $"Exceção ao obter as biometrias digitais da API ou ao enviá-las para o dispositivo! {ex}", LogType.ERROR, device.Id);
                }
            }

            if (errors.Count == 0)
            {
                return CommandProcessingResult.Ok();
            }

            // The id list keeps duplicates, so a person with two rejected templates appears twice.
            string ids = String.Join(", ", errors.Select(x => x));
            string generalMessage = "Erro ao processar o envio de biometrias digitais para o dispositivo!";
            // A person can appear once per rejected template, so each person is counted once.
            string message = $"Falha {(persons.Count > errors.Distinct().Count() ? "parcial" : "total")} no envio das digitais para o dispositivo, das pessoas: [{ids}]";
            AppLogger.SendLog(ClassName, generalMessage + " - " + message, LogType.ERROR, 0);
            return CommandProcessingResult.Fail(generalMessage, message);
        }

        /// <summary>
        /// A blank personId means every person the device itself reports through PersonController;
        /// otherwise only the given id is used, passed on as text without parsing. All persons go
        /// to the controller in one call, which returns the per-person failures.
        /// </summary>
        private async Task<CommandProcessingResult> RemoveFingerprintDevice(DTODevice device, string? personId = null)
        {
            var personErrors = new List<int>();

            List<Mappings.Generics.UserData.GetPersonDetail> listPeople;
            try
            {
                listPeople = String.IsNullOrWhiteSpace(personId)
                    ? await _personController.GetPerson(device, null)
                    : [new() { PersonId = personId }];

                // Any exception here or while listing people aborts with a single failure and no
                // per-person detail.
                var errors = await _biometricController.RemoveFingerprintsAsync(device, listPeople);

                if (errors != null && errors.Count > 0)
                {
                    errors.ForEach(error =>
                    {
                        AppLogger.SendLog(ClassName, $"{error.ErrorMessageCode} - {error.ExceptionMessage} - Código da Pessoa: {error.PersonId}", LogType.ERROR, device.Id);
                        personErrors.Add(error.PersonId);
                        return;
                    });
                }
            }
            catch (Exception ex)
            {
                return CommandProcessingResult.Fail("Exceção ao remover a(s) digital(ais) do dispositivo!", ex.ToString());
            }

            if (personErrors.Count == 0)
            {
                return CommandProcessingResult.Ok();
            }

            string ids = String.Join(", ", personErrors.Select(x => x));
            string generalMessage = "Erro ao processar a exclusão de biometrias digitais do dispositivo!";
            // The same partial/total rule as above, comparing the people sent for removal with the
            // failures returned.
            string message = $"Falha {(listPeople.Count > personErrors.Count ? "parcial" : "total")} na exclusão das digitais do dispositivo, para as pessoas: [{ids}]";
            AppLogger.SendLog(ClassName, generalMessage + " - " + message, LogType.ERROR, 0);
            return CommandProcessingResult.Fail(generalMessage, message);
        }

        /// <summary>
        /// Needs a non-zero numeric person id. The method captures one finger on the device into
        /// the lowest free slot and then posts all of that person's device templates, plus the new
        /// one, to the API as a single batch.
        /// </summary>
        private async Task<CommandProcessingResult> GetFingerprintRemotelyDevice(DTODevice device, string parameter)
        {
            try
            {
                if (!int.TryParse(parameter, out int personId) || personId == 0)
                {
                    return CommandProcessingResult.Fail($"Parâmetro da pessoa ({parameter}) é inválido!");
                }

                // The current templates are read first, both to find a free slot and to rebuild
                // the full set for the API.
                var fingerprints = await _biometricController
                    .GetFingerprintsAsync(device, personId.ToString());

                if (fingerprints != null)
                {
                    if (fingerprints.Count < 10)
                    {
                        var fingerprintIds = fingerprints.Keys.ToList();
                        var freePositions = Enumerable.Range(0, 10).Except(fingerprintIds).ToList();
                        // The lowest free slot receives the new capture. The count check above
                        // guarantees that at least one key in 0 to 9 is free; the device numbers
                        // its fingers from 1, so key 0 is finger 1.
                        int fingerprintId = freePositions.First();

                        var capturedTemplate = await _biometricController.GetFingerprintRemotelyAsync(device, fingerprintId + 1);

                        freePositions.Remove(fingerprintId);

                        // The batch carries every stored template and not only the new capture, so
                        // the API receives the person's complete set.
                        var postData = new BiometricsCommandBatch
                        {
                            PersonId = personId,
                            EffectiveDate = DateTime.Now.ToString("s"),
                            BiometricsType = "HikvisionD",
                            Templates = []
                        };

                        foreach (var fingerprintIdDevice in fingerprintIds)
                        {
                            if (fingerprints.TryGetValue(fingerprintIdDevice, out var template) &&
                                !String.IsNullOrWhiteSpace(template))
                            {
                                var templateData = new BiometricsCommandBatch.Template
                                {
                                    BiometricsNumber = fingerprintIdDevice,
                                    Biometrics1 = template
                                };
                                postData.Templates.Add(templateData);
                            }
                        }

                        // The capture is added under the zero-based slot key, not the one-based
                        // finger number sent to the device, and it is added without the blank
                        // check applied to existing templates.
                        postData.Templates.Add(new BiometricsCommandBatch.Template
                        {
                            BiometricsNumber = fingerprintId,
                            Biometrics1 = capturedTemplate
                        });

                        dynamic result = await _biometricsService.PostBiometricsCommandBatchAsync(postData);

                        if (result == null || result?.success == null || result?.success == false)
                        {
                            string generalMessage = $"A inclusão da digital da pessoa {personId} foi rejeitada pela API!";
                            // The detail includes the API's message and path values when present.
                            return CommandProcessingResult.Fail(generalMessage, $"A API rejeitou a digital capturada remotamente para a pessoa {personId}! {result?.message} - {result?.path}");
                        }
                    }
                    else
                    {
                        // Ten or more stored templates leave no slot in 0 to 9, so the capture is
                        // refused before the device is asked to scan.
                        return CommandProcessingResult.Fail("Limite de 10 digitais por pessoa foi atingido!", $"A pesosa {personId} já possui as 10 digitais salvas no equipamento! Exclua-as antes da captura remota!");
                    }
                }
                else
                {
                    // A null response from the device is treated as a device fault, not as a
                    // person with no fingerprints.
                    return CommandProcessingResult.Fail("Resposta inválida do dispositivo no processo de cadastro remoto da digital.", $"O dispositivo não retornou corretamente as biometrias vigentes no dispositivo para a pessoa {personId} antes do cadastro remoto da digital.");
                }
            }
            catch (tormedex.src.Exceptions.DeviceConnectionException ex)
            {
                // Connection and timeout faults are separated from other exceptions so that the
                // result can carry a Timeout flag for the caller.
                AppLogger.SendLog(ClassName, $"Exceção de conectividade com o dispositivo capturada! {ex}", LogType.ERROR, device.Id);
                return CommandProcessingResult.Fail("Falha na captura remota da digital!",
                    "O dispositivo não possui conectividade com o serviço ou excedeu o tempo limite de resposta!",
                    new { Timeout = true }
                );
            }
            catch (Exception ex)
            {
                string generalMessage = "Exceção ao capturar a digital remotamente.";
                AppLogger.SendLog(ClassName, generalMessage + ex.ToString(), LogType.FATAL, 0);
                return CommandProcessingResult.Fail(generalMessage, ex.ToString());
            }

            // Reached only after the API has accepted the batch; every other path returns earlier.
            return CommandProcessingResult.Ok();
        }

        /// <summary>
        /// Entry point for the command dispatcher. It validates the device and then runs exactly
        /// one operation, chosen by the command type.
        /// </summary>
        public async Task<CommandProcessingResult> HandleCommandAsync(Command command, DeviceCommon device, CancellationToken cancellationToken)
        {
            try
            {
                // The explicit cast throws if the device is of another runtime type, and that
                // exception ends in the catch below. A null device casts to null and is handled
                // here.
                var deviceRequest = (DTODevice)device;
                if (deviceRequest == null)
                {
                    string msg = "A referência do dispositivo é inválida!";
                    AppLogger.SendLog(ClassName, msg, LogType.ERROR, 0);
                    return CommandProcessingResult.Fail(msg);
                }

                // The flag must be exactly "S"; null, lowercase or any other value rejects the
                // command.
                if (deviceRequest.CanHandleFingerprintCommands != "S")
                {
                    string generalMsg = "O dispositivo não permite processar comandos biométricos digitais";
                    string msg = $"O cadastro do dispositivo \r\n               {deviceRequest?.DeviceDetails?.Model} - {deviceRequest?.DeviceDetails?.FirmwareVersion} - {deviceRequest?.DeviceDetails?.BuildVersion} não permite manipulações em comandos de biometrias digitais.";
                    AppLogger.SendLog(ClassName, generalMsg + " - " + msg, LogType.ERROR, 0);
                    return CommandProcessingResult.Fail(generalMsg, msg);
                }

                // The raw codes 108 and 134 are routed alongside the named command types, and any
                // other code fails with the code in the message.
                return command.DeviceCommandType switch
                {
                    (int)DeviceCommandType.GetSingleFingerprint or (int)DeviceCommandType.GetAllFingerprint or (int)DeviceCommandType.CopyFingerprint => await GetFingerprintDevice(deviceRequest, command.Parameter),// Obtem digital da pessoa
                    (int)DeviceCommandType.AddSingleFingerprint or (int)DeviceCommandType.AddAllFingerprint or 108 or (int)DeviceCommandType.AddFingerprint or (int)DeviceCommandType.SynchronizePerson => await AddFingerprintDevice(deviceRequest, command), // Adiciona digital da pessoa
                    (int)DeviceCommandType.RemoveSingleFingerprint or (int)DeviceCommandType.RemoveAllFingerprint or (int)DeviceCommandType.RemoveFingerprint => await RemoveFingerprintDevice(deviceRequest, command.Parameter), // Remove digital da pessoa
                    134 or (int)DeviceCommandType.CaptureFingerprintRemotely => await GetFingerprintRemotelyDevice(deviceRequest, command.Parameter), // Cadastra remotamente a digital da pessoa
                    _ => CommandProcessingResult.Fail($"Comando {command.DeviceCommandType} inválido no contexto de gerenciamento de biometria digital"),
                };
            }
            catch (Exception ex)
            {
                // Covers the cast and anything the handlers let escape; the stack trace becomes
                // the detail text.
                return CommandProcessingResult.Fail("Erro ao processar comando de pessoa: " + ex.Message, ex.StackTrace);
            }
        }
    }
}
