/*
 * Synchronizes person records between the system's API and a device, in either direction depending
 * on the command type. AddPerson pushes API records to the device: it deletes device records the
 * API no longer lists, writes the rest, then enrolls face and fingerprint biometrics through the
 * two biometric facades. VerifyPerson reports to the API which people the device holds and whether
 * each has faces or fingerprints. HandleCommandAsync routes device commands, and
 * HandleEmployeeLoadAsync wraps an employee load in a Command so it follows the AddPerson path.
 * Both workers gather failing person ids in a local list and, after their main try block, return
 * Ok when that list is empty, or otherwise a Fail naming the ids as a partial or total failure.
 */
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.Command;
using common_gear_lib_api.src.Services.ListPeopleDevice;
using common_gear_lib_api.src.Services.Person;
using tormedex.src.Controllers;
using tormedex.src.DTO;
using static tormedex.src.Mappings.Generics.UserData;
using britero.src.DTO;
using britero.src.Enumerators;
using britero.src.Services.Employee;
using security_gear_lib_api.src.Logging;
using security_gear_lib_api.src.Enumerators;
using People = common_gear_lib_api.src.DTO.People;

namespace tormedex.src.Facade;

public class PersonFacade : ICommandHandler, IEmployeeLoadHandler
{
    /// <summary>
    /// Reads person records from the system's API, by device id and person id.
    /// </summary>
    private readonly IPersonService _personService;
    /// <summary>
    /// Reads, deletes and writes person records on the device itself.
    /// </summary>
    private readonly PersonController _personController;
    /// <summary>
    /// Enrolls one person's face on the device, driven by a per-person command.
    /// </summary>
    private readonly FacialBiometricsFacade _facialFacade;
    /// <summary>
    /// Enrolls one person's fingerprints on the device, driven by a per-person command.
    /// </summary>
    private readonly FingerprintBiometricsFacade _fingerprintFacade;
    /// <summary>
    /// Receives the device's person list with biometric flags in VerifyPerson.
    /// </summary>
    private readonly IListPeopleDeviceService _peopleDeviceService;
    private const string ClassName = nameof(PersonFacade);
    
    public PersonFacade
    (
        IPersonService personService,
        PersonController personController,
        FacialBiometricsFacade facialFacade,
        FingerprintBiometricsFacade fingerprintFacade,
        IListPeopleDeviceService peopleDeviceService
    )
    {
        _personService = personService;
        _personController = personController;
        _facialFacade = facialFacade;
        _fingerprintFacade = fingerprintFacade;
        _peopleDeviceService = peopleDeviceService;
    }
    
    /// <summary>
    /// Each case accepts either a literal code or the enum value, so both forms reach the same
    /// worker. Unknown types fail without touching the device.
    /// </summary>
    public async Task<CommandProcessingResult> HandleCommandAsync(Command command, DeviceCommon device, CancellationToken cancellationToken)
    {
        try
        {
            return command.DeviceCommandType switch
            {
                113 or (int)DeviceCommandType.CheckUserInformation => await VerifyPerson(command, device),
                108 or (int)DeviceCommandType.SynchronizePerson => await AddPerson(command, device, cancellationToken),
                _ => CommandProcessingResult.Fail("Comando não reconhecido: " + command.DeviceCommandType),
            };
        }
        catch (Exception ex)
        {
            // Anything thrown past the workers becomes a failed result carrying its message and
            // stack trace, so callers receive a result instead of an exception.
            return CommandProcessingResult.Fail("Erro ao processar comando de pessoa: " + ex.Message, ex.StackTrace);
        }
    }

    /// <summary>
    /// Runs an employee load through AddPerson and copies the outcome onto the load entity. The
    /// load's Operation is passed so that an exclusion skips reading the API.
    /// </summary>
    public async Task<CommandProcessingResult> HandleEmployeeLoadAsync(EmployeeLoad employee, DeviceCommon device, CancellationToken cancellationToken)
    {
        try
        {
            // A synthetic command of type 201 lets employee loads reuse AddPerson; starting at
            // Pending means the mapped load status stays Pending unless something downstream
            // changes command.Status.
            var command = new Command()
            {
                Parameter = employee.PersonId.ToString(),
                DeviceId = device.Id,
                DeviceCommandType = (int)DeviceCommandType.SynchronizePerson,
                Status = CommandStatus.Pending
            };

            // AddPerson appends the biometric facades' return descriptions to
            // command.ReturnDescription, which is read back just below.
            var result = await AddPerson(command, device, cancellationToken, employee.Operation);

            employee.ReturnDescription = command.ReturnDescription;
            // Any status not listed falls back to Processing, so a new CommandStatus value shows as
            // still in progress rather than as success.
            employee.Status = command.Status switch
            {
                CommandStatus.Processed => EmployeeLoadStatus.Processed,
                CommandStatus.Pending => EmployeeLoadStatus.Pending,
                CommandStatus.CompletedError => EmployeeLoadStatus.CompletedError,
                CommandStatus.Cancelled => EmployeeLoadStatus.Canceled,
                CommandStatus.Processing => EmployeeLoadStatus.Processing,
                _ => EmployeeLoadStatus.Processing
            };
            
            // The employee entity is updated before returning, even when result is a failure.
            return result;
        }
        catch (Exception ex)
        {
            return CommandProcessingResult.Fail("Erro ao processar comando de pessoa: " + ex.Message, ex.StackTrace);
        }
    }

    /// <summary>
    /// Makes the device match the API for the person in Parameter. Device records the API does not
    /// return are deleted, API records are written, and biometrics are enrolled for people the
    /// write did not reject. A person id can be added to errors more than once, for example when
    /// both the face and the fingerprint steps fail for the same person.
    /// </summary>
    private async Task<CommandProcessingResult> AddPerson(Command command, DeviceCommon device,
        CancellationToken cancellationToken, string operation = null)
    {
        var errors = new List<int>();
        var listCount = 0;
        try
        {
            // A blank Parameter gives id 0, which is sent to the API as the person id. A
            // non-numeric Parameter makes int.Parse throw, and the outer catch turns that into a
            // failure.
            var personId = !string.IsNullOrWhiteSpace(command.Parameter) ? int.Parse(command.Parameter) : 0;
            // The cast throws for any DeviceCommon that is not a Device; the outer catch reports
            // that as a failed result.
            var hikDevice = (Device)device;
            // Stays empty for an exclusion ("E"), so every device record found below is deleted
            // and nothing is written.
            var peopleApi = new List<PersonData>();

            if (operation != "E") // busca os cadastros da API quando Inclusão (I) ou Alteração (A)
                peopleApi = await _personService.GetPersonAsync(device.Id, personId);

            var peopleDevice = await _personController.GetPerson(hikDevice, command.Parameter);

            // With exactly one API person, device records for other ids are dropped from
            // consideration, so they are neither deleted nor compared. For example, API person 7
            // with device records 7 and 9 leaves only 7, and record 9 stays on the device.
            if (peopleApi.Count == 1)
            {
                var apiPersonId = peopleApi.First().PersonId.ToString();
                peopleDevice.RemoveAll((GetPersonDetail person) => !apiPersonId.Equals(person.PersonId));
            }
            
            // Compared at the end with the number of error entries to label a failure as partial
            // or total.
            listCount = peopleApi.Count;
            // Device ids are strings, so API ids go through ToString before comparing. A device
            // record whose id matches no API person is scheduled for deletion.
            var peopleDeviceToBeRemoved = peopleDevice
                .Where(p => !peopleApi.Any(api => api.PersonId.ToString().Equals(p.PersonId)))
                .ToList();

            // Flags the API people that already have a device record before the list is handed to
            // SynchronizePerson.
            peopleApi
                .Where(api => peopleDevice.Any(p => p.PersonId.Equals(api.PersonId.ToString())))
                .ToList()
                .ForEach(api => api.ExistsOnDevice = true);

            // Stale records are deleted before the write, and the delete call is skipped when none
            // are stale.
            if (peopleDeviceToBeRemoved.Count > 0)
                await _personController.DeletePeople(hikDevice, peopleDeviceToBeRemoved.Select(p => p.PersonId).ToList());
            
            if (peopleApi.Count > 0)
            {
                var syncPersonError = await _personController.SynchronizePerson(hikDevice, peopleApi);
                // A null result or a null error list counts as no person failing.
                var peopleWithoutError = peopleApi.Where(person => !(syncPersonError?.Errors?.Any(personError => personError.PersonId == person.PersonId) ?? false)).ToList();
                
                // Each person the device rejected is logged and counted as failed. They are
                // already left out of peopleWithoutError, so no biometrics are attempted for them.
                if (syncPersonError != null && syncPersonError.Errors != null && syncPersonError.Errors.Count > 0)
                {
                    syncPersonError.Errors.ForEach
                    (error =>
                        {
                            AppLogger.SendLog(ClassName, $"{error.ErrorMessageCode} - {error.ExceptionMessage} - Código da Pessoa: {error.PersonId}", LogType.ERROR, device.Id);
                            errors.Add(error.PersonId);
                        }
                    );
                }

                foreach (var person in peopleWithoutError)
                {
                    try
                    {
                        // A fresh command carrying only this person's id lets each facade work on
                        // one person while keeping the original device, type and status.
                        var newCommand = new Command
                        {
                            DeviceId = command.DeviceId,
                            Parameter = person.PersonId.ToString(),
                            DeviceCommandType = command.DeviceCommandType,
                            Status = command.Status
                        };

                        // Null when the person had no device record before this run; the face
                        // check then treats them as having no faces.
                        var personDevice = peopleDevice.Find((GetPersonDetail p) => p.PersonId.Equals(person.PersonId.ToString()));
                        
                        if (person.HasFacialBiometry == "S")
                        {
                            // Face enrollment is skipped when the device record already holds at
                            // least one face. Fingerprints have no such check and are sent every
                            // time the flag is "S".
                            if (personDevice == null || personDevice.AmountFaces == 0)
                            {
                                var resultFace = await _facialFacade.HandleCommandAsync(newCommand, hikDevice, cancellationToken);
                                if (!resultFace.Success)
                                {
                                    errors.Add(person.PersonId);
                                    AppLogger.SendLog(ClassName, $"Erro ao incluir no dispositivo a biometria facial da pessoa: {person.PersonId}", LogType.ERROR, device.Id);
                                }
                            }
                        }

                        if (person.HasFingerprintBiometry == "S")
                        {
                            var resultFingerprint = await _fingerprintFacade.HandleCommandAsync(newCommand, device, cancellationToken);
                            if (!resultFingerprint.Success)
                            {
                                errors.Add(person.PersonId);
                                AppLogger.SendLog(ClassName, $"Erro ao incluir no dispositivo a biometria digital da pessoa: {person.PersonId}", LogType.ERROR, device.Id);
                            }
                        }

                        // Appends each person's description with no separator.
                        // HandleEmployeeLoadAsync copies the combined text to the employee.
                        command.ReturnDescription += newCommand.ReturnDescription;
                    }
                    catch (Exception exPerson)
                    {
                        // A failure for one person is recorded, and the loop goes on with the next
                        // person.
                        errors.Add(person.PersonId);
                        AppLogger.SendLog(ClassName, $"Exceção ao sincronizar o cadastro da pessoa {person.PersonId} no dispositivo! {exPerson}", security_gear_lib_api.src.Enumerators.LogType.ERROR, device.Id);
                    }
                }
            }

            
        }
        catch (Exception ex)
        {
            // An exception outside the per-person loop drops the errors gathered so far and
            // reports the whole run as failed, with the full exception text.
            return CommandProcessingResult.Fail("Exceção ao sincronizar os cadastros de pessoas no equipamento!", ex.ToString());
        }
        

        // Reached only when the try block completed; the error list alone decides the result.
        if (errors.Count == 0)
        {
            return CommandProcessingResult.Ok();
        }
        else
        {
            var arrIds = string.Join(", ", errors.Select(x => x));
            var errMsg = "Erro durante a sincronização cadastral das pessoas no dispositivo!";
            // "parcial" when there are fewer error entries than API people: 5 people with ids 3
            // and 8 failing gives 2 < 5. Because an id can be counted twice, errors.Count can
            // reach listCount even when some people succeeded, which yields "total".
            var errDetail = $"Falha {((listCount > errors.Count) ? "parcial" : "total")} na sincronização cadastral das pessoas no dispositivo, para as pessoas: [{arrIds}]";
            AppLogger.SendLog(ClassName, errMsg + " - " + errDetail, LogType.ERROR, 0);
            return CommandProcessingResult.Fail(errMsg, errDetail);
        }
    }
    
    /// <summary>
    /// Checks that at least one device record matches an API person by both id and CPF, then sends
    /// the device's people and biometric flags to the API. Ids the API answers with errors decide
    /// the final result, as in AddPerson.
    /// </summary>
    private async Task<CommandProcessingResult> VerifyPerson(Command command, DeviceCommon device)
    {
        var errors = new List<int>();
        var personCount = 0;

        try
        {
            var hikDevice = (Device)device;
            var peopleDevice = await _personController.GetPerson(hikDevice, command.Parameter);
            // Unlike AddPerson, a whitespace-only Parameter is not treated as empty here, so
            // int.Parse throws and the outer catch returns a failure.
            var personId = !string.IsNullOrEmpty(command.Parameter) ? int.Parse(command.Parameter) : 0;
            var peopleApi = await _personService.GetPersonAsync(hikDevice.Id, personId);

            // Both sides must return at least one record; otherwise nothing is sent and the
            // command fails.
            if (peopleDevice != null && peopleDevice.Count > 0 && peopleApi != null && peopleApi.Count > 0)
            {
                // A device record counts as synced only if both the id and the CPF of its first
                // extended-data entry match the API. A record with no extended data was written
                // without CPF, so it matches a person whose CPF is 0.
                var peopleSynced = peopleDevice.Where
                (
                    devicePerson => peopleApi.Any(apiPerson => 
                        apiPerson.PersonId.ToString() == devicePerson.PersonId &&
                        (devicePerson.PersonExtendData?.FirstOrDefault()?.Cpf ?? "0") == apiPerson.Cpf.ToString())
                ).ToList();

                // An empty match means no device record agrees with any API person, and the run
                // fails without reporting anything to the API.
                if (peopleSynced == null || peopleSynced.Count == 0)
                    return CommandProcessingResult.Fail("Não há dados cadastrais de pessoas no dispositivo para atualizar no Sistema!", "Existem dados cadastrais no dispositivo mas que não foram encontrados na lista de dados da API!");

                personCount = peopleSynced.Count;

                // Both lists hold the same GetPersonDetail instances, so this leaves the device
                // records that failed the id-and-CPF match.
                var peopleNotListed = peopleDevice.Except(peopleSynced).ToList();

                // Unmatched records are only logged as a warning. The full-list branch below still
                // reports them, as long as their ids are numeric.
                if (peopleNotListed.Count > 0)
                {
                    var peopleContents = new List<string>();
                    peopleNotListed.ForEach
                    (
                        p =>
                        {
                            peopleContents.Add($"Cod. Pessoa: {p.PersonId} Nome: {p.PersonExtendData?.FirstOrDefault()?.PersonalName}" +
                                               $"CPF: {p.PersonExtendData?.FirstOrDefault()?.Cpf} (Faces: {p.AmountFaces} Digitais: {p.AmountFingerprints}).");
                        }
                    );

                    AppLogger.SendLog(ClassName, $"Foram encontrados {peopleNotListed.Count} cadastros que não foram listados pela API, possivelmente trata-se de cadastros não autênticos do " +
                                                                          $"Sistema (cadastros realizados no Menu ou WebServer do equipamento).{Environment.NewLine}" +
                                                                          $"Cadastros:{Environment.NewLine}" + String.Join(Environment.NewLine, peopleContents), security_gear_lib_api.src.Enumerators.LogType.WARNING, hikDevice.Id);
                }

                var listPeople = new ListPeople
                {
                    DeviceId = hikDevice.Id
                };
                
                List<People> peopleUpdated;
                
                // CASO TENHA PASSADO O PERSONID, VERIFICA E SINCRONIZA EXCLUSIVAMENTE ESSE CADASTRO
                if (personId > 0)
                {
                    // Searches every device record, not only the matched ones, so a selected
                    // person who failed the CPF check is still reported.
                    var personSelected = peopleDevice.FirstOrDefault(p => p.PersonId.Equals(personId.ToString()));
                    if (personSelected != null)
                    {
                        listPeople.People = new List<People>(1)
                        {
                            new People
                            {
                                PersonId = personId,
                                HasFacialBiometrics = personSelected.AmountFaces > 0 ? "S" : "N",
                                HasFingerprintBiometrics = personSelected.AmountFingerprints > 0 ? "S" : "N"
                            }
                        };

                        // A single person is sent with Post, while the full device list below is
                        // sent with Put.
                        peopleUpdated = await this._peopleDeviceService.PostListPeopleAsync(listPeople);
                    }
                    else
                        return CommandProcessingResult.Fail($"O cadastro da pessoa {personId} não foi encontrado no dispositivo!");
                }
                else
                {
                    // Built from all device records rather than peopleSynced.
                    listPeople.People = new List<People>();

                    foreach (GetPersonDetail item in peopleDevice)
                    {
                        // A record whose id is not a number (entered on the device menu) has no
                        // person in the system to report to, so it is skipped.
                        if (!int.TryParse(item.PersonId, out var itemPersonId))
                            continue;

                        listPeople.People.Add
                        (
                            new People
                            {
                                PersonId = itemPersonId, HasFacialBiometrics = item.AmountFaces > 0 ? "S" : "N",
                                HasFingerprintBiometrics = item.AmountFingerprints > 0 ? "S" : "N"
                            }
                        );
                    }
                    
                    peopleUpdated = await _peopleDeviceService.PutListPeopleAsync(listPeople);
                }

                // A null or empty answer from the API leaves errors empty, so the run ends as Ok.
                if (peopleUpdated != null && peopleUpdated.Count > 0)
                {
                    var hasPeopleWithErrors = peopleUpdated.Where(p => p.Errors != null && p.Errors.Count > 0).ToList();
                    // The count logged is the number of device records. This can differ from what
                    // was sent when non-numeric ids were skipped or a single person was selected.
                    AppLogger.SendLog(ClassName, $"Foram sincronizadas {peopleDevice?.Count} informações cadastrais do dispositivo no Sistema! {(hasPeopleWithErrors != null && hasPeopleWithErrors.Count > 0 ? $"A API indicou que {hasPeopleWithErrors.Count} delas estão com erros! Detalhes abaixo:" : "")}", LogType.DEBUG, device.Id);
                    
                    peopleUpdated.ForEach
                    (
                        person => {
                            if (person.Errors != null && person.Errors.Count > 0)
                            {
                                // Adds one entry per person with errors, however many messages
                                // that person has.
                                errors.Add(person.PersonId);
                                person.Errors.ForEach
                                (
                                    error => AppLogger.SendLog(ClassName, $"Erro ao sincronizar o cadastro da pessoa {person.PersonId} no Sistema! {error}", LogType.ERROR, device.Id)
                                );
                            }
                        }
                    );
                }
            }
            else
                return CommandProcessingResult.Fail("Não há dados cadastrais de pessoas no dispositivo para atualizar no Sistema!");
        }
        catch (Exception ex)
        {
            return CommandProcessingResult.Fail("Exceção no escopo geral da rotina de sincronização da lista de pessoas no dispositivo", ex.ToString());
        }


        // Reached only when no early return or exception happened.
        if (errors.Count == 0)
        {
            return CommandProcessingResult.Ok();
        }
        else
        {
            var arrIds = string.Join(", ", errors.Select(x => x));
            var errMsg = "Erro ao sincronizar os dados cadastrais de pessoas do dispositivo na API!";
            // personCount counts matched device records, while errors count people the API
            // flagged, who may include unmatched ones. For example, 4 matched records and 1
            // flagged person gives "parcial", and 1 matched record and 1 flagged person gives
            // "total".
            var errDetail = $"Falha {((personCount > errors.Count) ? "parcial" : "total")} na sincronização dos dados cadastrais das pessoas na API: [{arrIds}]";
            AppLogger.SendLog(ClassName, errMsg + " - " + errDetail, security_gear_lib_api.src.Enumerators.LogType.ERROR, 0);
            return CommandProcessingResult.Fail(errMsg, errDetail);
        }
    }
}
