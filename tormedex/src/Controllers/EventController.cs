/*
 * Handles access events from devices in three ways. It asks a remote validation service whether a
 * card access is allowed and answers the device. It stores plate, vehicle and access-control
 * events as pending registration records. It also pulls stored events back from a device in pages
 * and saves them. The two live paths share state through a static list of rejected accesses:
 * ValidatesAccessApi adds an entry on rejection, and SaveEventRegistration later looks it up by
 * person, card, minute and device IP, takes its status and removes it. So the validation call must
 * come before the save of the same event for the rejected status to be kept; otherwise the status
 * comes from the event's minor type.
 */
using telnodor.src.DTO;
using telnodor.src.DTO.Requests;
using telnodor.src.Services.AccessValidation;
using telnodor.src.Services.ChangeArea;
using common_gear_lib_api.src.Controllers;
using common_gear_lib_api.src.Enumerators;
using tormedex.src.DTO;
using tormedex.src.Enumerators;
using tormedex.src.Helper;
using tormedex.src.Mappings.Requests.AccessEvent;
using tormedex.src.Mappings.Responses;
using tormedex.src.Mappings.Responses.DSTCG405E;
using tormedex.src.Mappings.Responses.IDS2CD7A46G0PIZHS;
using tormedex.src.Services.AccessEvent;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using System.Globalization;
using System.Text.RegularExpressions;
using AccessEvent = tormedex.src.Mappings.Responses.AccessEventResponse.AccessEvent;
using AccessValidationApiResponse = telnodor.src.DTO.Responses.AccessValidationApiResponse;
using CommandProcessingResult = common_gear_lib_api.src.Models.CommandProcessingResult;
using RegistrationEvent = common_gear_lib_api.src.Models.RegistrationEvent;

namespace tormedex.src.Controllers
{
    /// <summary>
    /// Instances hold the injected services, while the rejected-access list and its lock are
    /// static, so every instance sees and edits the same entries.
    /// </summary>
    public class EventController
    {
        private IAccessValidationApiService _accessValidationService;
        private IChangeAreaService _changeAreaService;
        /// <summary>
        /// Receives every registration record built here; both SaveEventRegistration and
        /// GetEventsAsync write through its SaveEventRegisterDatabase.
        /// </summary>
        private RegistrationEventDatabaseController _registrationEvent;
        /// <summary>
        /// Serves two roles: sending the validation answer back to the device and querying the
        /// device's stored events page by page.
        /// </summary>
        private IAccessEventService _accessEventService;
        /// <summary>
        /// Passed as the source name in each log entry.
        /// </summary>
        private const string ClassName = "EventController";

        /// <summary>
        /// Guards each read and write of InvalidAccess; being static, it serializes those
        /// operations across all instances.
        /// </summary>
        private static readonly object _lock = new();
        /// <summary>
        /// Holds rejected accesses awaiting their save. Entries are the very objects passed to
        /// ValidatesAccessApi, changed before insertion, and leave only when SaveEventRegistration
        /// finds a match, so an entry never matched stays in the list.
        /// </summary>
        private static List<AccessControlEventResponse> InvalidAccess = new List<AccessControlEventResponse>();

        public EventController
        (
            IAccessValidationApiService accessValidationService,
            IChangeAreaService changeAreaService,
            RegistrationEventDatabaseController registrationEvent,
            IAccessEventService accessEventService
        )
        {
            _accessValidationService = accessValidationService;
            _changeAreaService = changeAreaService;
            _registrationEvent = registrationEvent;
            _accessEventService = accessEventService;
        }

        /// <summary>
        /// Validates one access-control event against the remote API and reports the outcome to the
        /// device. Any exception, including one from the callback, is logged against the device and
        /// not rethrown, so the device then gets no answer.
        /// </summary>
        public async Task ValidatesAccessApi(Device device, AccessControlEventResponse alarmInfo)
        {
            try
            {
                var accessController = alarmInfo.AccessController;
                // The boolean result is ignored, so an unparsable time leaves the default value,
                // which is then formatted and sent as is.
                DateTimeOffset.TryParse(alarmInfo.DateTime, null, System.Globalization.DateTimeStyles.RoundtripKind, out DateTimeOffset eventDateTime);
                // Seconds precision with no separators, so a time of 13:05:09 gives a 14-digit
                // string ending in 130509.
                string accessDateTime = eventDateTime.ToString("yyyyMMddHHmmss");
                // An empty or null card code is sent as "0"; the event's own CardCode is not
                // touched at this point.
                string cardCode = !string.IsNullOrEmpty(accessController.CardCode) ? accessController.CardCode : "0";
                string personId = alarmInfo.AccessController.PersonId;

                AppLogger.SendLog(ClassName, $"[{alarmInfo.DateTime}] - Validando o acesso da pessoa {personId} com o cartão {cardCode}", LogType.DEBUG, device.Id);

                // Direction defaults to "E" when the device has none configured.
                string accessStatus = !string.IsNullOrEmpty(device.AccessDirection) ? device.AccessDirection : "E";

                // Sequence is always 1 here.
                AccessValidationApiResponse validationResponse = await _accessValidationService.PostAccessValidationAsync(new AccessValidation()
                {
                    DeviceId = device.Id,
                    AccessDateTime = accessDateTime,
                    AccessType = accessStatus,
                    CardCode = cardCode,
                    Sequence = 1
                });

                // Trims and collapses every whitespace run to one space, so "Access\n  denied "
                // becomes "Access denied"; with no message a fixed default text is used, and the
                // result is later sent to the device.
                string validationMessage = Regex.Replace(validationResponse?.Message?.Trim() ?? "Validação de acesso", @"\s+", " ");

                AppLogger.SendLog(ClassName, $"Status validação: {validationResponse?.AccessStatus} - {validationMessage}. ID do evento no dispositivo: {accessController.EventId}", LogType.DEBUG, device.Id);

                // The flag is true whenever the returned status is anything other than 1,
                // including a null response; a true value marks the access as rejected and is
                // reported to the terminal as "failed".
                bool accessDenied = validationResponse?.AccessStatus != 1;

                if (accessDenied)
                {
                    // Rewritten to minute precision from the clock time in the string's own
                    // offset, the same format SaveEventRegistration builds for its lookup; e.g.
                    // 08:15:42 is stored as ...T08:15, so a save of this event within that minute
                    // matches.
                    alarmInfo.DateTime = eventDateTime.DateTime.ToString("yyyy-MM-ddTHH:mm");
                    // Keeps the service's status as text, null when the response was null;
                    // SaveEventRegistration copies it into the record when the entry is matched.
                    alarmInfo.AccessStatus = validationResponse?.AccessStatus.ToString();
                    // The card code is normalised to "" here and in the lookup in
                    // SaveEventRegistration, so a null value does not break the equality match.
                    alarmInfo.AccessController.CardCode = !string.IsNullOrEmpty(alarmInfo.AccessController.CardCode) ? alarmInfo.AccessController.CardCode : "";
                    // The list is static and shared by all instances, so this Add is guarded by
                    // the _lock field; an entry is removed only when a matching save finds it.
                    lock (_lock)
                    {
                        InvalidAccess.Add(alarmInfo);
                    }
                }

                // Sent whether the access was accepted or denied; the device event ID ties the
                // answer to the event that asked.
                await _accessEventService.DeviceAccessEventCallbackAsync(device,
                    new RemoteCheckRequest()
                    {
                        AccessEvent = new RemoteCheckRequest.AccessValidation()
                        {
                            AccessSuccess = accessDenied ? "failed" : "success",
                            EventId = accessController.EventId,
                            Message = validationMessage
                        }
                    });
            }
            catch (Exception e)
            {
                AppLogger.SendLog(ClassName, $"Exceção na validação do acesso! {e}", LogType.ERROR, device.Id);
            }
        }

        /// <summary>
        /// Turns one device payload into a pending registration record and stores it. The runtime
        /// type of payloadEvent picks the branch, and an object of any other type, or null, ends in
        /// the error log without a save. Each branch returns early with a warning when its
        /// timestamp does not parse, and every exception is logged rather than rethrown.
        /// </summary>
        public async Task SaveEventRegistration(Device device, object payloadEvent)
        {
            try
            {
                RegistrationEvent eventPayload = null;

                // Plate-recognition event: no card code, and status "1" only when the list type is
                // exactly "whiteList" or "allowList", otherwise "75".
                if (payloadEvent is AccessEventANPRResponse anprResponse)
                {
                    if (!DateTimeOffset.TryParse(anprResponse.AccessDateTime, out DateTimeOffset timeRecord))
                    {
                        AppLogger.SendLog(ClassName, $"Não foi possível obter a data/hora do registro | placa: {anprResponse.ANPR.LicensePlate} | hora: {anprResponse.AccessDateTime}", LogType.WARNING);
                        return;
                    }

                    var accessType = !string.IsNullOrEmpty(device.AccessDirection) ? device.AccessDirection : "E";

                    eventPayload = new RegistrationEvent()
                    {
                        EventDateTime = timeRecord,
                        LicensePlate = anprResponse.ANPR.LicensePlate,
                        EventPicturePath = anprResponse.EventPicturesPath,
                        CardCode = null,
                        AccessType = accessType,
                        AccessStatusType = anprResponse.ANPR.ListType == "whiteList" || anprResponse.ANPR.ListType == "allowList" ? "1" : "75",
                        DeviceId = device.Id,
                        AccessSectorId = device.AccessSector,
                        UtcOffset = device.Timezone,
                        SynchronizationStatus = EventSynchronizationStatus.Pending,
                        ErrorDescription = string.Empty
                    };
                }

                // Vehicle event: same record shape as the plate branch, but the list type is
                // compared ignoring case, and a null or blank list type yields "75".
                if (payloadEvent is VehicleAccessEventResponse vehicleResponse)
                {
                    if (!DateTimeOffset.TryParse(vehicleResponse.AccessDateTime, out DateTimeOffset timeRecord))
                    {
                        AppLogger.SendLog(ClassName, $"Não foi possível obter a data/hora do registro | placa: {vehicleResponse.Vehicle.LicensePlateDetails.LicensePlate} | hora: {vehicleResponse.AccessDateTime}", LogType.WARNING);
                        return;
                    }

                    var accessType = !string.IsNullOrEmpty(device.AccessDirection) ? device.AccessDirection : "E";
                    var accessStatus = (!String.IsNullOrWhiteSpace(vehicleResponse.Vehicle.ListType) &&
                            (vehicleResponse.Vehicle.ListType.Equals("whiteList", StringComparison.OrdinalIgnoreCase)
                             || vehicleResponse.Vehicle.ListType.Equals("allowList", StringComparison.OrdinalIgnoreCase)
                            )) ? "1" : "75";

                    eventPayload = new RegistrationEvent()
                    {
                        EventDateTime = timeRecord,
                        LicensePlate = vehicleResponse.Vehicle.LicensePlateDetails.LicensePlate,
                        EventPicturePath = vehicleResponse.EventPicturesPath,
                        CardCode = null,
                        AccessType = accessType,
                        AccessStatusType = accessStatus,
                        DeviceId = device.Id,
                        AccessSectorId = device.AccessSector,
                        UtcOffset = device.Timezone,
                        SynchronizationStatus = EventSynchronizationStatus.Pending,
                        ErrorDescription = string.Empty
                    };
                }

                // Access-control event: direction, person and card come from the event and device,
                // and the status comes from a matching rejected entry or from the minor event
                // type.
                if (payloadEvent is AccessControlEventResponse alarmInfo)
                {
                    if (!DateTimeOffset.TryParse(alarmInfo.DateTime, out DateTimeOffset eventDateTime))
                    {
                        AppLogger.SendLog(ClassName, $"Não foi possível obter a data/hora do registro {alarmInfo.AccessController.EventId} | pessoa: {alarmInfo.AccessController.PersonId} | hora: {alarmInfo.DateTime}", LogType.WARNING);
                        return;
                    }

                    // "F" is kept unless the device is in operation mode "C" with a direction set,
                    // in which case that direction is used; "F" also turns off the area update
                    // below.
                    var accessStatus = "F";

                    if (!string.IsNullOrEmpty(device.OperationMode) && device.OperationMode.Equals("C") && !string.IsNullOrEmpty(device.AccessDirection))
                    {
                        accessStatus = device.AccessDirection;
                    }

                    // Failed parses leave 0, so a non-numeric person ID or card code is stored as
                    // 0 rather than rejecting the event.
                    int.TryParse(alarmInfo.AccessController.PersonId, out int personId);
                    long.TryParse(alarmInfo.AccessController.CardCode, out long cardCode);

                    AppLogger.SendLog(ClassName, $"Salvando o evento no banco de dados. ID Evento:{alarmInfo.AccessController.EventId}|Pessoa: {personId}|cartão: {cardCode}", LogType.DEBUG, device.Id);

                    var accessStatusType = "";

                    AccessControlEventResponse invalidAccessValidation = null;

                    // Minute precision of the clock time, matching what ValidatesAccessApi wrote
                    // into the entry; a time of 08:15:42 compares as ...T08:15. Find returns the
                    // first match, so two rejected events of one person, card and device in the
                    // same minute are taken in list order.
                    string dateComparer = eventDateTime.DateTime.ToString("yyyy-MM-ddTHH:mm");

                    lock (_lock)
                    {
                        // A match needs person ID, card code and minute string all equal, and the
                        // IP stored in the entry equal to this device's IP.
                        invalidAccessValidation = InvalidAccess.Find(invalidAccess =>
                                                    invalidAccess.AccessController.PersonId == alarmInfo.AccessController.PersonId &&
                                                    invalidAccess.AccessController.CardCode == (alarmInfo.AccessController.CardCode ?? "") &&
                                                    invalidAccess.DateTime.Equals(dateComparer) &&
                                                    invalidAccess.IPAddress == device.IPAddress);
                    }

                    // A match means the validation service rejected this access, so its stored
                    // status is used and the entry is dropped so it cannot match a later event.
                    if (invalidAccessValidation != null)
                    {
                        // remover o evento inválido da lista de eventos inválidos
                        accessStatusType = invalidAccessValidation.AccessStatus;
                        lock (_lock)
                        {
                            InvalidAccess.Remove(invalidAccessValidation);
                        }
                    }
                    else
                    {
                        // The area update runs only for accesses with a fixed direction on a
                        // device that has remote validation "S" and works as an access controller.
                        if (!accessStatus.Equals("F") && device.RemoteValidation == "S" && device.DeviceOperationMode == common_gear_lib_api.src.Enumerators.DeviceOperationType.AccessController)
                        {
                            try
                            {
                                // Patrol cards are sent as "P", every other card type as "T".
                                var cardType = alarmInfo.AccessController.CardType == CardType.patrolCard ? "P" : "T";
                                // The card code sent is the parsed number, so an unparsable code
                                // is sent as "0".
                                var apiResponse = await _changeAreaService.PostChangeAreaAsync(new ChangeArea()
                                {
                                    DeviceId = device.Id,
                                    AccessDateTime = eventDateTime.DateTime.ToString("yyyyMMddHHmmss"),
                                    AccessType = accessStatus,
                                    CardCode = cardCode.ToString(),
                                    CardType = cardType
                                });
                                if (apiResponse != null && !string.IsNullOrEmpty(apiResponse.CardCode))
                                {
                                    AppLogger.SendLog(ClassName, $"Nível do cadastro da pessoa com cartão {apiResponse.CardCode} foi atualizado para o sentido {apiResponse.AccessType}.", LogType.DEBUG, device.Id);
                                }
                            }
                            catch (Exception e)
                            {
                                // A failed area update is only logged; the event is still saved
                                // below.
                                AppLogger.SendLog(ClassName, $"Exceção na rotina de atualização de área ({accessStatus}) para o cartão {cardCode}. {e}", LogType.ERROR, device.Id);
                            }
                        }
                        // Events with no rejection entry take their status from the device's minor
                        // event type.
                        accessStatusType = ISAPIEventTransaction.GetStatusByISAPIEvent(alarmInfo.AccessController.MinorEventType);
                    }

                    // The device's default function type wins; otherwise the function whose
                    // description equals the event label is taken, and with no list or no match
                    // the record's function type is null.
                    var deviceDefaultFunction = !String.IsNullOrWhiteSpace(device.DefaultFunctionType) ? device.DefaultFunctionType : device.FunctionTypeList?.Find(func => func?.FunctionDescription == alarmInfo.AccessController?.Label)?.FunctionType;

                    eventPayload = new RegistrationEvent()
                    {
                        DeviceEventId = alarmInfo.AccessController.EventId,
                        PersonId = personId,
                        Name = alarmInfo.AccessController.Name,
                        EventDateTime = eventDateTime,
                        CardCode = cardCode,
                        EventPicturePath = alarmInfo.EventPicturesPath,
                        LicensePlate = string.Empty,
                        AccessType = accessStatus,
                        FunctionType = deviceDefaultFunction,
                        AccessStatusType = accessStatusType,
                        DeviceId = device.Id,
                        AccessSectorId = device.AccessSector,
                        UtcOffset = device.Timezone,
                        SynchronizationStatus = EventSynchronizationStatus.Pending,
                        ErrorDescription = string.Empty
                    };
                }

                if (eventPayload != null)
                {
                    // The call is awaited, so an exception it raises is caught by the handler
                    // below.
                    await _registrationEvent.SaveEventRegisterDatabase(eventPayload);
                    return;
                }

                // Reached when payloadEvent matched no branch.
                AppLogger.SendLog(ClassName, "Não vai salvar nenhum registro pois seus dados são inválidos!", LogType.ERROR);
            }
            catch (Exception e)
            {
                AppLogger.SendLog(ClassName, $"Ocorreu uma exceção ao salvar o evento na base de dados local. {e}", LogType.ERROR);
            }
        }

        /// <summary>
        /// Downloads the device's events from the given start date up to now and stores each one,
        /// returning Ok only when nothing failed. A start date not in dd/MM/yyyy returns a failure
        /// at once; other exceptions set both messages, and the loop still runs over whatever was
        /// collected.
        /// </summary>
        public async Task<CommandProcessingResult> GetEventsAsync(Device device, string startDateFilter)
        {
            List<AccessEvent.AccessEventList> accessEvents = [];
            string errorMessage = string.Empty;
            string exceptionMessage = string.Empty;

            try
            {
                // Parsed with the invariant culture and an exact day/month/year pattern, so the
                // machine's regional settings do not change the result.
                var isValidStartDateTime = DateTime.TryParseExact(
                    startDateFilter,
                    "dd/MM/yyyy",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out DateTime startDateTime);

                if (!isValidStartDateTime)
                {
                    AppLogger.SendLog(ClassName, $"Não foi possível formatar a data \"{startDateFilter}\" para o formato esperado \"dd/MM/yyyy\", pois provavelmente o formato de data do computador está diferente!", LogType.WARNING);
                    return CommandProcessingResult.Fail("Falha ao formatar a data parametrizada! Insira a data no formato \"dd/MM/yyyy\"!", "Erro ao formatar a data!");
                }

                // The date is taken as midnight in the device's time zone, given in minutes; a
                // Timezone of -180 gives an offset of -03:00 and a filter ending in
                // T00:00:00-03:00, and a null Timezone gives +00:00.
                DateTimeOffset startDateTimeOffset = new DateTimeOffset(startDateTime, TimeSpan.FromMinutes(device.Timezone.GetValueOrDefault()));
                var startDateFilterStr = startDateTimeOffset.ToString("yyyy-MM-ddTHH:mm:sszzz");
                // The end bound is the current time with this machine's offset, not the device's.
                var endDateFilterStr = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");

                accessEvents = await AccessEventPagination(device, startDateFilterStr, endDateFilterStr);
            }
            catch (Exception e)
            {
                errorMessage = "Exceção ao tratar a data inicial ou durante a coleta dos eventos do dispositivo!";
                exceptionMessage = $"Exceção na rotina de coleta dos eventos de acesso de backup! {e.Message}";
            }

            List<int> eventIdsWithError = [];

            // Each event is saved on its own, so one failure does not stop the rest.
            foreach (var accessEvent in accessEvents)
            {
                try
                {
                    // An unparsable time is only warned about and skipped; it is not added to the
                    // error list, so it does not make the result fail.
                    if (!DateTimeOffset.TryParse(accessEvent.EventDateTime, out DateTimeOffset eventDateTime))
                    {
                        AppLogger.SendLog(ClassName, $"Não foi possível obter a data/hora do registro {accessEvent.EventId} | pessoa: {accessEvent.PersonId} | hora: {accessEvent.EventDateTime}", LogType.WARNING);
                        continue;
                    }

                    var accessStatus = "F";

                    if (!string.IsNullOrEmpty(device.OperationMode) && device.OperationMode.Equals("C") && !string.IsNullOrEmpty(device.AccessDirection))
                    {
                        accessStatus = device.AccessDirection;
                    }

                    int.TryParse(accessEvent.PersonId, out int personId);
                    long.TryParse(accessEvent.CardCode, out long cardCode);

                    AppLogger.SendLog(ClassName, $"Salvando o evento no banco de dados. ID Evento:{accessEvent.EventId}|Pessoa: {personId}|cartão: {cardCode}", LogType.DEBUG, device.Id);

                    // Unlike SaveEventRegistration, these records carry no picture path, function
                    // type or access sector, and the status always comes from the minor event
                    // type; person and card values below 1 are stored as 0.
                    await _registrationEvent.SaveEventRegisterDatabase(new RegistrationEvent()
                    {
                        DeviceEventId = accessEvent.EventId,
                        PersonId = personId > 0 ? personId : 0,
                        Name = accessEvent.Name,
                        EventDateTime = eventDateTime,
                        CardCode = cardCode > 0 ? cardCode : 0,
                        AccessType = accessStatus,
                        AccessStatusType = ISAPIEventTransaction.GetStatusByISAPIEvent(accessEvent.MinorEventType),
                        DeviceId = device.Id,
                        // An empty plate, not NULL, lets the repository find an event saved before.
                        LicensePlate = string.Empty,
                        UtcOffset = device.Timezone,
                        SynchronizationStatus = EventSynchronizationStatus.Pending,
                        ErrorDescription = string.Empty
                    });
                }
                catch
                {
                    // Any exception from the save records the event ID; the exception itself is
                    // not logged here.
                    eventIdsWithError.Add(accessEvent.EventId);
                }
            }

            // Ok needs an empty error list and both messages empty.
            if (!eventIdsWithError.Any() && string.IsNullOrEmpty(exceptionMessage) && string.IsNullOrEmpty(errorMessage))
                return CommandProcessingResult.Ok();

            var idEvents = string.Join(", ", eventIdsWithError);
            // The save note is appended even when the list is empty, giving "[]"; failed IDs 12
            // and 15 give "[12, 15]".
            exceptionMessage += $"\"\n\" Exceção ao salvar os registros no banco de dados do serviço: [{idEvents}].";
            AppLogger.SendLog(ClassName, exceptionMessage, LogType.ERROR);
            return CommandProcessingResult.Fail(errorMessage, exceptionMessage);
        }

        /// <summary>
        /// Collects every event of each valid minor type between the two filter strings, paging
        /// through the device's results 20 at a time under major type 5. An exception for one type
        /// is logged and the next type is tried, keeping what that type already returned.
        /// </summary>
        private async Task<List<AccessEvent.AccessEventList>> AccessEventPagination(Device device, string startDateFilter, string endDateFilter)
        {
            List<AccessEvent.AccessEventList> accessEvents = new();
            var accessEventList = ISAPIEventTransaction.GetValidAccessEvent();

            foreach (var eventType in accessEventList)
            {
                try
                {
                    int paginationIndex = 0;
                    int searchId = 1;
                    // Starting the total at 1 makes the loop ask for the first page; the real
                    // total replaces it after the first answer.
                    int totalResultsFromDevice = 1;

                    while (paginationIndex < totalResultsFromDevice)
                    {
                        AccessEventRequest accessEventRequest = new()
                        {
                            GetAccessEvent = new()
                            {
                                SearchId = searchId.ToString(),
                                PaginationIndex = paginationIndex,
                                MaxItemsBySearch = 20,
                                MajorEventType = 5,
                                MinorEventType = eventType,
                                StartDateFilter = startDateFilter,
                                EndDateFilter = endDateFilter
                            }
                        };

                        // A null response raises an exception inside the try, which ends paging
                        // for this type.
                        var accessEventByMinor = await _accessEventService.GetEventsAsync(device, accessEventRequest);

                        var accessControlEvent = accessEventByMinor.GetAccessEvent;
                        // A null body or an empty page ends paging for this type even if the
                        // reported total is not reached.
                        if (accessControlEvent != null && accessControlEvent.AmountResults > 0)
                        {
                            totalResultsFromDevice = accessControlEvent.TotalResults;
                            // The index moves by the count actually returned: a total of 45 gives
                            // pages at index 0, 20 and 40 returning 20, 20 and 5 items, after
                            // which the index is 45 and the loop ends.
                            paginationIndex += accessControlEvent.AmountResults;
                            // Each page request gets a new search ID.
                            searchId++;

                            accessEvents.AddRange(accessControlEvent.AccessEvents);
                            AppLogger.SendLog(ClassName, $"Há {totalResultsFromDevice} eventos do tipo {eventType} e coletou {paginationIndex} nessa paginação.", LogType.DEBUG, device.Id);
                        }
                        else
                        {
                            AppLogger.SendLog(ClassName, "Não há registros de eventos ou chegou ao fim da paginação da lista de eventos do dispositivo.", LogType.DEBUG, device.Id);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.SendLog(ClassName, $"Exceção ao obter os eventos por data: {ex}", LogType.ERROR, device.Id);
                }
            }

            // Events of all minor types come back in one list, grouped by type in the order
            // GetValidAccessEvent gives.
            return accessEvents;
        }
    }
}
