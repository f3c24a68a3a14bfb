/*
 * Drives fingerprint enrollment, reading, deletion and live capture on an access device through an
 * injected fingerprint service. Each device reply becomes log entries, and for add and remove also
 * per-person error items, rather than an exception. Finger slots are handled as 1 to 10: adding
 * shifts incoming numbers up by one, and reading shifts device slots back down by one. Adding can
 * first call the removal method for the same person and slots, so the deletion finishes before any
 * upload starts. Reading returns a dictionary, and live capture signals a failed capture by
 * throwing FingerprintRemotelyException.
 */
namespace tormedex.src.Controllers
{
    using common_gear_lib_api.src.Templates;
    using tormedex.src.DTO;
    using tormedex.src.Enumerators;
    using tormedex.src.Exceptions;
    using tormedex.src.Helper.ObjectSerialization;
    using static tormedex.src.Mappings.Generics.UserData;
    using tormedex.src.Mappings.Requests.Fingerprint;
    using tormedex.src.Mappings.Responses;
    using tormedex.src.Mappings.Responses.Fingerprint;
    using tormedex.src.Services.FingerprintBiometrics;
    using tormedex.src.Utils;
    using security_gear_lib_api.src.Enumerators;
    using security_gear_lib_api.src.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using BiometricCommandResponse = common_gear_lib_api.src.DTO.Responses.BiometricCommand.GetBiometricCommand;

    /// <summary>
    /// Holds no state besides the service, and the target device is passed into every method rather
    /// than stored on the instance.
    /// </summary>
    public class FingerprintBiometricController
    {
        /// <summary>
        /// All device traffic goes through this service; the controller only builds requests and
        /// interprets the replies.
        /// </summary>
        private readonly IFingerprintBiometricsService fingerprintBiometricsService;

        private const string ClassName = nameof(FingerprintBiometricController);

        public FingerprintBiometricController(IFingerprintBiometricsService biometricsService)
        {
            fingerprintBiometricsService = biometricsService;
        }

        /// <summary>
        /// Uploads each template in list order and returns one error item per template that was
        /// rejected, got no reply or threw; an empty list means no upload reported a failure. When
        /// shouldDelete is true, the shifted slots are cleared first, but only for the person on
        /// the first fingerprint, and errors from that removal are not merged into the returned
        /// list.
        /// </summary>
        public async Task<List<ErrorCommandItem>> AddFingerprintsAsync(Device device, List<BiometricCommandResponse> fingerprints, bool shouldDelete = false)
        {
            List<ErrorCommandItem> errors = [];
            // Each BiometricsNumber is shifted by one for the pre-delete list, capped at 10 the
            // same way as in the send loop, so the slot deleted is the slot then stored.
            List<int> fingersId = fingerprints.Select(finger =>
            {
                // Example: BiometricsNumber 0 becomes slot 1 and 9 becomes 10; 10 stays 10 because
                // 11 would pass the cap; 11 stays 11, which the send loop then rejects.
                return finger.BiometricsNumber + 1 <= 10 ? finger.BiometricsNumber + 1 : finger.BiometricsNumber;
            }).ToList();

            if (shouldDelete) // Remove as biometrias para sobrescrever
            {
                int? personId = fingerprints.FirstOrDefault()?.PersonControl?.PersonId; // Obtém o ID da pessoa
                // A missing PersonControl or a non-positive id skips the pre-delete without any
                // log, and the uploads still run.
                if (personId != null && personId > 0)
                {
                    AppLogger.SendLog(ClassName, $"Iniciando a remoção das digitais [{string.Join(", ", fingersId)}] da pessoa {personId} no dispositivo, antes de incluir as digitais vindas da API.", LogType.INFORMATION, device.Id);
                    // The returned error list is discarded. The removal's per-person pause
                    // normally delays the first upload by at least half a second.
                    await RemoveFingerprintsAsync(device, [new GetPersonDetail() { PersonId = personId.ToString() }], fingersId);
                }
            }

            foreach (BiometricCommandResponse fingerprint in fingerprints)
            {
                // Read before the try block so the catch below can still report the id. It is the
                // text of an integer, so the Int32.Parse calls below turn it back into a number.
                string personId = fingerprint.PersonControl.PersonId.ToString();

                try
                {
                    // Uses the same mapping as the pre-delete list. Only values above 10 after
                    // this step reach the rejection below: for example, BiometricsNumber 15 stays
                    // 15 and is skipped without contacting the device.
                    int fingerId = fingerprint.BiometricsNumber + 1 <= 10 ? fingerprint.BiometricsNumber + 1 : fingerprint.BiometricsNumber;

                    if (fingerId > 10)
                    {
                        string detailMessage = $"O número da biometria {fingerprint.BiometricsNumber} é inválido! O número máximo de digitais por pessoa é 10.";
                        AppLogger.SendLog(ClassName, detailMessage, LogType.ERROR, device.Id);
                        errors.Add(new ErrorCommandItem { PersonId = Int32.Parse(personId), ErrorMessageCode = "Número de biometria inválido", ExceptionMessage = detailMessage });
                        continue;
                    }

                    // The template text from Biometrics1 is sent as it is, for reader 1, under the
                    // shifted slot number.
                    AddFingerprintRequest requestBody = new()
                    {
                        Fingerprint = new AddFingerprintRequest.AddFingerprint()
                        {
                            PersonId = personId,
                            ReaderId = [1],
                            FingerPrintId = fingerId,
                            FingerType = "normalFP", // "ISAPI Documents versão 2.7.7 páginas 3041 e 3051"
                            FingerprintTemplate = fingerprint.Biometrics1,
                        },
                    };

                    AddFingerprintResponse? response = await fingerprintBiometricsService.PostFingerprintAsync(device, requestBody);
                    if (response == null)
                    {
                        string exceptionMessage = "Falha genérica ao enviar as digitais para o dispositivo! A resposta do dispositivo está nula ou inválida!";
                        errors.Add(new ErrorCommandItem()
                        {
                            PersonId = Int32.Parse(personId),
                            ErrorMessageCode = $"Falha no envio de digitais",
                            ExceptionMessage = exceptionMessage,
                        });
                        AppLogger.SendLog(ClassName, exceptionMessage, LogType.ERROR, device.Id);
                        continue;
                    }

                    // First throws if the device returns an empty status list; the catch below
                    // then reports that as an error item for this person.
                    var status = response.Fingerprint.StatusList.First();
                    // Success needs a reader status of 1 and an empty sub-status together; any
                    // other combination is reported as an error.
                    if (status.ReaderStatus != 1 || !string.IsNullOrEmpty(response.SubStatusMessage))
                    {
                        string exceptionMessage = $"Erro ao enviar as digitais da pessoa {personId}!";
                        // This detail text only goes to the log. The error item below carries the
                        // raw sub-status and the status and error messages instead.
                        string detailMessage = status.ReaderStatus == 5 && status.ErrorMessage == personId
                            ? "O template biométrico para o mesmo dedo já existe no dispositivo!"
                            : $"SubStatus: {response.SubStatusMessage}| Status: {response.StatusMessage}| Error: {response.ErrorMessage}";
                        AppLogger.SendLog(ClassName, $"{exceptionMessage} - {detailMessage ?? ""}", LogType.ERROR, device.Id);
                        errors.Add(new ErrorCommandItem()
                        {
                            PersonId = Int32.Parse(personId),
                            ErrorMessageCode = response.SubStatusMessage,
                            ExceptionMessage = $"{response.StatusMessage}|{response.ErrorMessage}",
                        });
                        continue;
                    }

                    AppLogger.SendLog(ClassName, $"Digital {fingerprint.BiometricsNumber} incluída com sucesso ao usuário {personId}.", LogType.INFORMATION, 0);
                }
                catch (Exception ex)
                {
                    // Any other failure for this template, such as a null Fingerprint in the
                    // reply, becomes an error item, and the loop moves on to the next template.
                    string exceptionMessage = $"Exceção ao enviar/alterar as digitais da pessoa {personId}. Detalhes: {ex.Message}";
                    AppLogger.SendLog(nameof(FingerprintBiometricController), exceptionMessage, LogType.FATAL, device.Id);
                    errors.Add(new ErrorCommandItem()
                    {
                        PersonId = Int32.Parse(personId),
                        ErrorMessageCode = $"Exceção ao enviar digitais da pessoa {personId}",
                        ExceptionMessage = exceptionMessage,
                    });
                }
            }

            return errors;
        }

        /// <summary>
        /// Returns templates keyed by zero-based finger index, which is the device slot minus one.
        /// An empty dictionary can mean no fingerprints, no reply, or a failure on the first
        /// request, because failures other than connection loss are logged and not thrown.
        /// </summary>
        public async Task<Dictionary<int, string>> GetFingerprintsAsync(Device device, string personId)
        {
            Dictionary<int, string> fingerprintsDevice = new();
            try
            {
                // One search id is made per call and reused, so every iteration sends an identical
                // request.
                string uuid = Guid.NewGuid().ToString();
                // Sends at most 10 requests, one per slot, and stops earlier on a null reply or a
                // NoFP status.
                for (int i = 1; i <= 10; i++)
                {
                    GetFingerprintRequest request = new()
                    {
                        GetFingerprint = new GetFingerprintRequest.SearchFingerprint()
                        {
                            SearchId = uuid,
                            PersonId = personId,
                            ReaderId = 1,
                        },
                    };

                    GetFingerprintResponse? response = await fingerprintBiometricsService.GetFingerprintAsync(device, request);
                    // The status check ignores case. A null GetFingerprint or Status throws here
                    // and ends the whole read through the general catch, which keeps the templates
                    // already collected.
                    if (response == null || response.GetFingerprint.Status.Equals("NoFP", StringComparison.OrdinalIgnoreCase))
                    {
                        AppLogger.SendLog(ClassName, $"Não há digitais ou a resposta do dispositivo é nula ou inválida! Status: {response?.GetFingerprint?.Status}|ResponseStatus: {response?.GetFingerprint.ResponseStatus}", LogType.ERROR, device.Id);
                        break; // Se não for possível obter uma dígital do usuário a operação pode ser interrompida, uma vez que o status do "response.GetFingerprint.ResponseStatus" provavelmente não será 1.
                    }

                    // ISAPI - Versão V3.0.8 - Página 3043
                    GetFingerprintResponse.FingerprintResponse.FingerprintList responseLastFingerPrintById = response.GetFingerprint.FingerPrintList.First();
                    string fingerprintTemplate = responseLastFingerPrintById.FingerprintTemplate;
                    // Example: device slot 1 becomes key 0 and slot 10 becomes key 9, while a slot
                    // of 0 stays 0 instead of becoming -1.
                    int internalFingerprintId = (responseLastFingerPrintById.FingerprintId - 1) >= 0 ? responseLastFingerPrintById.FingerprintId - 1 : responseLastFingerPrintById.FingerprintId; // ISAPI - Versão V3.0.8 - Página 3052 - "dígitos internos" começam em 0 até 9. Por isso a necessidade do "if" e subtração.
                    // Add throws on a duplicate key, for example when the device returns the same
                    // slot twice. The general catch then logs the error, and the dictionary is
                    // returned with the entries gathered so far.
                    fingerprintsDevice.Add(internalFingerprintId, fingerprintTemplate);

                    AppLogger.SendLog(ClassName, $"Sucesso na captura da digital {responseLastFingerPrintById.FingerprintId} da pessoa {personId}", LogType.INFORMATION, device.Id);
                }
            }
            catch (DeviceConnectionException ex)
            {
                // Connection failures are the only exception passed to the caller, rewrapped with
                // the same message and the original kept as the inner exception.
                throw new DeviceConnectionException(ex.Message, ex);
            }
            catch (Exception exception)
            {
                AppLogger.SendLog(ClassName, $"Exceção ao enviar/alterar as digitais da pessoa {personId}. Detalhes: {exception}", LogType.FATAL, device.Id);
            }

            return fingerprintsDevice;
        }

        /// <summary>
        /// Deletes the given slots for each person in turn, or slots 1 to 10 when the list is null
        /// or empty, and returns one error item per person whose deletion failed. A null people
        /// list returns an empty list without contacting the device.
        /// </summary>
        public async Task<List<ErrorCommandItem>> RemoveFingerprintsAsync(Device device, List<GetPersonDetail> people, List<int>? fingerprintsToDelete = null)
        {
            List<ErrorCommandItem> errors = [];
            try
            {
                if (people != null)
                {
                    AppLogger.SendLog(ClassName, people.Count > 0 ? $"{people.Count} digitais definidas para exclusão do dispositivo!" : "Não há digitais definidas para exclusão do dispositivo!", LogType.INFORMATION, device.Id);
                    foreach (GetPersonDetail person in people)
                    {
                        try
                        {
                            RemoveFingerprintRequest request = new();
                            // The person id is passed as the string held on the detail record,
                            // without parsing.
                            request.Fingerprint.PersonInfo.PersonId = person.PersonId;
                            request.Fingerprint.PersonInfo.ListFingerprintIds = fingerprintsToDelete != null && fingerprintsToDelete.Count > 0 ? fingerprintsToDelete : Enumerable.Range(1, 10).ToList();

                            GenericResponseJson? response = await fingerprintBiometricsService.DeleteFingerprintAsync(device, request);
                            if (response == null)
                            {
                                string exceptionMessage = $"Falha genérica ao excluir as digitais do dispositivo! A resposta do dispositivo está nula ou é inválida!";
                                AppLogger.SendLog(ClassName, exceptionMessage, LogType.ERROR, device.Id);
                                // Int32.Parse throws for a non-numeric id, and the per-person
                                // catch then records that person with id 0 instead.
                                errors.Add(new ErrorCommandItem { PersonId = Int32.Parse(person.PersonId), ErrorMessageCode = $"Sem resposta da ISAPI!", ExceptionMessage = exceptionMessage });
                            }
                            else if (response.Status != (int)RequestStatus.OK || !response.SubStatusMessage.Equals("ok", StringComparison.OrdinalIgnoreCase))
                            {
                                AppLogger.SendLog(ClassName, $"Ocorreu um erro ao remover a(s) digital(ais) da pessoa {person.PersonId}. Status: {response.Status}|Message: {response.StatusMessage}|StatusMessage: {response.SubStatusMessage}", LogType.ERROR, device.Id);
                                errors.Add(new ErrorCommandItem { PersonId = Int32.Parse(person.PersonId), ErrorMessageCode = response.StatusMessage, ExceptionMessage = response.SubStatusMessage });
                            }
                            else
                            {
                                AppLogger.SendLog(ClassName, $"A(s) digital(ais) da pessoa {person.PersonId} foram removidas do equipamento com sucesso!", LogType.INFORMATION, device.Id);
                            }

                            // The pause runs after every person, the last one included, but is
                            // skipped when an earlier step in this try block throws.
                            await Task.Delay(500); // Aguarda um pouco antes de excluir a próxima biometria para evitar spam de requisições.
                        }
                        catch (Exception exception)
                        {
                            // Per-person exceptions are logged and reported as an error item for
                            // that person; an id that does not parse is reported as 0.
                            AppLogger.SendLog(ClassName, $"Exceção ao tentar remover as digitais da pessoa {person.PersonId}! {exception}", LogType.FATAL, device.Id);
                            errors.Add(new ErrorCommandItem { PersonId = int.TryParse(person.PersonId, out int failedPersonId) ? failedPersonId : 0, ErrorMessageCode = $"Exceção ao remover as digitais da pessoa {person.PersonId}", ExceptionMessage = exception.Message });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches failures outside the per-person handling; the single error item uses
                // person id 0 because no person can be attributed.
                errors.Add(new ErrorCommandItem { PersonId = 0, ErrorMessageCode = $"Exceção no processo de remoção das biometrias digitais : {exception.Message}" });
                AppLogger.SendLog(ClassName, $"Exceção no processo de remoção das biometrias digitais: {exception}", LogType.FATAL, device.Id);
            }

            return errors;
        }

        /// <summary>
        /// Asks the device to capture a fingerprint live for the given slot and returns the
        /// template text. Any outcome other than a non-empty template ends in
        /// FingerprintRemotelyException: no reply, non-XML content, an error reply, an empty
        /// template or an exception while handling the reply.
        /// </summary>
        public async Task<string> GetFingerprintRemotelyAsync(Device device, int fingerprintId)
        {
            string exceptionMessage = "Resposta nula ou inválida do dispositivo durante a captura da face remotamente!";

            AddFingerprintRemotelyRequest request = new AddFingerprintRemotelyRequest { FingerprintId = fingerprintId };

            using Stream? responseStream = await fingerprintBiometricsService.CaptureFingerprintRemotelyAsync(device, request);
            // A null stream is only logged here, and control falls through to the throw at the
            // end.
            if (responseStream == null)
            {
                AppLogger.SendLog(ClassName, exceptionMessage, LogType.ERROR, device.Id);
            }
            else
            {
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        await responseStream.CopyToAsync(memoryStream); // Copia o stream para um MemoryStream
                        // CopyToAsync leaves the position at the end, so without this rewind
                        // ReadToEndAsync would return an empty string.
                        memoryStream.Seek(0, SeekOrigin.Begin); // Garante que o "stream" será lido desde o início

                        using (StreamReader reader = new StreamReader(memoryStream))
                        {
                            string detectResponseXml = await reader.ReadToEndAsync();
                            // Content that is not XML is logged with its raw text and then falls
                            // through to the final throw.
                            if (RequestPayloadType.IsXml(detectResponseXml))
                            {
                                // Both the serializer choice and the deserialization below work on
                                // this namespace-free text. A case-sensitive search for fingerData
                                // selects the capture response type, and any other XML is read as
                                // the generic reply.
                                string fieldsRemovedXml = XmlSerializerPattern.RemoveNamespaces(detectResponseXml);
                                // Verifica se a resposta é de sucesso ou erro e deserializa conforme o tipo encontrado.
#pragma warning disable CA1307 // Specify StringComparison for clarity
                                XmlSerializer notationXmlSerializer = new XmlSerializer(fieldsRemovedXml.Contains("fingerData") ? typeof(AddFingerprintRemotelyResponse) : typeof(GenericResponseXml));
#pragma warning restore CA1307 // Specify StringComparison for clarity
                                using (StringReader resultReader = new StringReader(fieldsRemovedXml))
                                {
                                    object deserializedNotation = notationXmlSerializer.Deserialize(resultReader);
                                    if (deserializedNotation is AddFingerprintRemotelyResponse response)
                                    {
                                        // A success-shaped reply with an empty template is not
                                        // returned and ends in the final throw.
                                        if (!string.IsNullOrEmpty(response.FingerprintTemplate))
                                        {
                                            AppLogger.SendLog(ClassName, $"Sucesso na captura remota da digital {fingerprintId}! Qualidade da biometria: {response.FingerprintQuality}|Template: {response.FingerprintTemplate}", LogType.INFORMATION, device.Id);
                                            return response.FingerprintTemplate ?? throw new FingerprintRemotelyException();
                                        }
                                    }
                                    else if (deserializedNotation is GenericResponseXml errorResponse)
                                    {
                                        AppLogger.SendLog(ClassName, "Falha ao capturar a digital remotamente! O dispositivo não identificou a digital da pessoa ou o dedo ficou mal posicionado no leitor biométrico do dispositivo! Retorno do dispositivo referente a captura: " + errorResponse?.StatusMessage, LogType.ERROR, device.Id);
                                    }
                                }
                            }
                            else
                            {
                                AppLogger.SendLog(ClassName, $"Conteúdo inesperado na resposta do dispositivo referente à captura remota da digital! " + detectResponseXml, LogType.ERROR, device.Id);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read and deserialization errors are only logged here; the method still ends
                    // by throwing FingerprintRemotelyException.
                    AppLogger.SendLog(ClassName, $"Exceção no tratamento da captura remota da digital! {ex}", LogType.FATAL, device.Id);
                }
            }

            // Reached on every path that did not return a template. The using on responseStream
            // disposes the device stream as this throw leaves the method.
            throw new FingerprintRemotelyException();
        }
    }
}
