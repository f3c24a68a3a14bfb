/*
 * Sends locally stored access events to the remote API in the background and records the outcome
 * of each one. TaskSynchronizeRegisters starts two endless loops that call PostAccessEvent with
 * different statuses: Pending every 10 seconds and ApiError every 5 minutes. For each event of
 * that status, PostAccessEvent finds a CPF for the person, builds a Register with a deterministic
 * Uuid and posts it. It then writes a new synchronization status back to the event repository, so
 * the next query by status decides whether the event is sent again.
 */
using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Infrastructure.Data.Repositories;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Helpers;
using security_gear_lib_api.src.DTO.Generics;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using britero.src.DTO;
using britero.src.Services.Employee;
using britero.src.Services.Register;
using System.Security.Cryptography;
using System.Text;

namespace britero.src.Controllers;

/// <summary>
/// Controller para Evento de Acesso.
/// </summary>
public class RegisterEventController(
    IRepository<RegistrationEvent> registrationEventRepository,
    IRepository<People> peopleRepository,
    IRegisterService registerService,
    IEmployeeService employeeService)
{
    /// <summary>
    /// Tag passed as the source on every log call in this class.
    /// </summary>
    private const string ClassName = "RegisterEventController";

    /// <summary>
    /// Tarefa para chamar o método que envia à API os registros de acesso pendentes (a cada 10 segundos) e os que falharam na sincronização (a cada 5 minutos).
    /// </summary>
    public void TaskSynchronizeRegisters()
    {
        // The result is discarded, so the caller returns at once while both loops keep running on
        // the thread pool.
        _ = Task.Run(async () =>
        {
            // Fast loop for events that have never been sent.
            Task pendingTask = Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        try
                        {
                            // The count logged below is the number of objects the API returned in
                            // its responses, not the number of events processed.
                            List<object>? result = await PostAccessEvent(EventSynchronizationStatus.Pending);
                            if (result != null)
                                AppLogger.SendLog(ClassName, result.Count > 0 ? $"{result.Count} registros de eventos 'Pending' foram sincronizados na API!" : "Não há registros 'Pending' para sincronizar!");
                            else AppLogger.SendLog(ClassName, "A resposta da API para a sincronização de registros 'Pending' está nula ou inválida!", LogType.ERROR);
                        }
                        catch (Exception ex)
                        {
                            AppLogger.SendLog(ClassName,
                                $"Exceção na rotina de processamento de registros 'Pending' na API! {ex}",
                                LogType.ERROR);
                        }
                    }
                    finally
                    {
                        // The delay sits in finally, so the loop waits even after an exception.
                        // The 10 seconds start after a pass ends, so passes never overlap within
                        // this loop.
                        await Task.Delay(TimeSpan.FromSeconds(10));
                    }
                }
            });

            // Slow loop that resends events left in ApiError. It runs concurrently with the
            // pending loop, so both may be inside PostAccessEvent at the same time with different
            // statuses.
            Task errorTask = Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        try
                        {
                            List<object>? result = await PostAccessEvent(EventSynchronizationStatus.ApiError);
                            if (result != null)
                                AppLogger.SendLog(ClassName, result.Count > 0 ? $"{result.Count} registros de eventos 'ApiError' foram sincronizados na API!" : "Não há registros 'ApiError' para sincronizar!");
                            else AppLogger.SendLog(ClassName, "A resposta da API para a sincronização de registros 'ApiError' está nula ou inválida!", LogType.ERROR);
                        }
                        catch (Exception ex)
                        {
                            AppLogger.SendLog(ClassName,
                                $"Exceção na rotina de processamento de registros 'ApiError' e 'PersonApiNotFound' na API! {ex}",
                                LogType.ERROR);
                        }
                    }
                    finally
                    {
                        // Failed events are retried at most once per 5 minutes plus the time a
                        // pass takes.
                        await Task.Delay(TimeSpan.FromMinutes(5));
                    }
                }
            });

            await Task.WhenAny(pendingTask, errorTask);
        });
    }

    /// <summary>
    /// Método auxiliar para sincronizar os registros com a API.
    /// </summary>
    private async Task<List<object>?> PostAccessEvent(EventSynchronizationStatus accessStatus)
    {
        // Starts empty and is returned even when every step fails, so the caller gets an empty
        // list for failed, empty or fully rejected passes.
        List<object>? logs = [];
        try
        {
            // Only events matching the requested status are loaded, so the status written at the
            // end of each iteration controls whether the event comes back on a later pass.
            IEnumerable<RegistrationEvent>? registerEvents = await registrationEventRepository.GetPendingAsync(accessStatus);
            if (registerEvents != null && registerEvents.Any())
            {
                // Checked only when there are events. The throw lands in the outer catch before
                // any event is updated, so the whole batch keeps its status and is retried next
                // pass.
                if (AppConfig.Instance.ServerId == 0)
                    throw new Exception("O Código do Servidor é inválido!");

                int sequence = 1;

                foreach (RegistrationEvent registrationEvent in registerEvents)
                {
                    // A null PersonId also reads as 0 here. Such events become ApiError and are
                    // picked up again by the 5-minute loop, where they fail the same way.
                    if (registrationEvent.PersonId.GetValueOrDefault() == 0)
                    {
                        registrationEvent.SynchronizationStatus = EventSynchronizationStatus.ApiError;
                        registrationEvent.ErrorDescription = "O código da pessoa é inválido!";

                        await registrationEventRepository.UpdateAsync(registrationEvent);
                    }
                    else
                    {
                        // The helper returns a string flag, and only "S" turns OnlineRegister true
                        // below.
                        string isOnlineRegister = EventUtils.IsOnlinePointRegister(registrationEvent.EventDateTime.DateTime);

                        try
                        {
                            // The CPF is resolved in two steps: the local people table first, then
                            // the employee service as a fallback.
                            long? cpf;
                            try
                            {
                                People? people = await peopleRepository.GetByIdAsync(registrationEvent.PersonId.Value);
                                cpf = people?.Cpf;
                            }
                            catch
                            {
                                // A repository failure is treated like a missing person, so the
                                // fallback still runs.
                                cpf = null;
                            }

                            // A CPF of zero or below counts as missing, just like null.
                            if (cpf == null || cpf.Value <= 0)
                            {
                                try
                                {
                                    // The first employee with a positive CPF wins, and later
                                    // entries are ignored.
                                    List<Employee>? employees = await employeeService.GetEmployeeAsync(registrationEvent.PersonId.Value);
                                    cpf = employees?
                                        .FirstOrDefault(e => e != null && e.Cpf > 0)?.Cpf;
                                }
                                catch
                                {
                                    cpf = null;
                                }
                            }

                            // When neither source yields a CPF, the event is parked as ApiError
                            // without calling the API.
                            if (cpf == null || cpf.Value <= 0)
                            {
                                registrationEvent.SynchronizationStatus = EventSynchronizationStatus.ApiError;
                                registrationEvent.ErrorDescription = "O CPF da pessoa é inválido!";

                                await registrationEventRepository.UpdateAsync(registrationEvent);
                            }
                            else
                            {
                                // The Uuid is drawn from the event itself, so a retry of an ApiError
                                // event sends the same one and the API can answer 208.
                                Register register = new Register
                                {
                                    DeviceId = registrationEvent.DeviceId,
                                    Cpf = cpf.Value,
                                    OnlineRegister = isOnlineRegister == "S",
                                    Timezone = registrationEvent.UtcOffset ?? 0,
                                    Uuid = new Guid(MD5.HashData(Encoding.UTF8.GetBytes($"{registrationEvent.DeviceId}|{registrationEvent.DeviceEventId}|{registrationEvent.PersonId}|{registrationEvent.EventDateTime:O}"))).ToString(),
                                    DateTimeRegister = registrationEvent.EventDateTime.DateTime,
                                    CardCode = registrationEvent.CardCode ?? 0
                                };

                                // Stays null if the post throws. The null then falls into the
                                // failure branch, where Status is null and the event ends as
                                // ApiError.
                                ApiResponse<Register>? response = null;
                                try
                                {
                                    response = await registerService.PostRegisterAsync(register);
                                }
                                catch (Exception ex)
                                {
                                    AppLogger.SendLog(ClassName, $"Foi lançada uma exceção ao sincronizar o registro de ponto {registrationEvent.Id}. {ex}", LogType.ERROR, registrationEvent.DeviceId);
                                }

                                // Only a non-null response with Success set marks the event
                                // Processed. Returned Data items are collected for the caller, but
                                // a missing Data still counts as success.
                                if (response != null && response.Success)
                                {
                                    AppLogger.SendLog(ClassName, $"Sucesso na sincronização do registro {registrationEvent.Id}", LogType.INFORMATION, registrationEvent.DeviceId);
                                    if (response.Data != null)
                                        logs.AddRange(response.Data);
                                    else
                                        AppLogger.SendLog(ClassName, "A resposta da API é nula, inválida ou não há registros no retorno.", LogType.WARNING);

                                    registrationEvent.SynchronizationStatus = EventSynchronizationStatus.Processed;
                                    // Local time is stored, not UTC.
                                    registrationEvent.SynchronizationDateTime = DateTime.Now;
                                }
                                else
                                {
                                    // Each API error is appended as "Message - args - Field. ".
                                    // For example, Message "Invalid", Args ["cpf"] and Field "Cpf"
                                    // give "Invalid - cpf - Cpf. ".
                                    string errors = "";
                                    response?.Errors?.ForEach(error =>
                                    {
                                        errors += $"{error.Message} - {string.Join(", ", error.Args ?? [])} - {error.Field}. ";
                                    });
                                    // With no usable error list, the response message is used,
                                    // then a fixed text when that is empty too.
                                    if (string.IsNullOrWhiteSpace(errors))
                                    {
                                        errors = !string.IsNullOrEmpty(response?.Message) ? response.Message : "Sem detalhes do erro";
                                    }

                                    AppLogger.SendLog(ClassName,
                                        $"A API rejeitou a inclusão do registro de evento {registrationEvent.Id} {(registrationEvent.PersonId > 0 ? $", da pessoa {registrationEvent.PersonId}." : ".")} " +
                                        $"Status: {response?.Status} - {response?.Message} | {response?.ErrorPath}. " +
                                        $"{Environment.NewLine}Detalhes: {errors}",
                                        LogType.ERROR);

                                    // Status 208 = Já existe um registro com esse uuid.
                                    if (response?.Status == 208)
                                    {
                                        // Como os eventos são enviados na comunicação em lote a cada 10 segundos, existe a possibilidade dele apresentar esse erro caso no envio anterior não tenha retornado os logs na resposta e o registro tenha sido adicionado
                                        AppLogger.SendLog(ClassName, "Registro existente na API! Será cancelado no banco de dados local!", LogType.ERROR);
                                        // AlreadySynchronized is not one of the statuses either loop
                                        // queries, so this event is not sent again.
                                        registrationEvent.SynchronizationStatus = EventSynchronizationStatus.AlreadySynchronized;
                                        // Records when the duplicate was detected, just as a
                                        // success records its sync time.
                                        registrationEvent.SynchronizationDateTime = DateTime.Now;
                                        // Replaces the API details, so ErrorDescription holds a
                                        // fixed note for duplicates.
                                        errors = "Registro já sincronizado!";
                                    }
                                    else if (response?.Status == 422)
                                    {
                                        // InvalidData is not queried by either loop either. Rule
                                        // violations stay parked instead of being resent
                                        // unchanged.
                                        registrationEvent.SynchronizationStatus = EventSynchronizationStatus.InvalidData;
                                    }
                                    else if (!string.IsNullOrEmpty(response?.Message) && response.Status == 400)
                                    {
                                        // A 400 only parks the event when the API also sent a
                                        // message. A 400 with an empty message goes to ApiError
                                        // and is retried.
                                        registrationEvent.SynchronizationStatus = EventSynchronizationStatus.InvalidData;
                                    }
                                    else
                                    {
                                        // Any other status, including a null response from a
                                        // thrown post, is left for the 5-minute retry loop.
                                        registrationEvent.SynchronizationStatus = EventSynchronizationStatus.ApiError;
                                    }

                                    // Runs for every failure branch, so the description always
                                    // matches the latest attempt.
                                    registrationEvent.ErrorDescription = errors;
                                }

                                // One write persists whichever status the branches chose. If it
                                // throws, the catch below logs the error and the stored status is
                                // unchanged, so the event is fetched again.
                                await registrationEventRepository.UpdateAsync(registrationEvent);
                                sequence = sequence == 999 ? 1 : sequence + 1;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Per-event catch: one failing event is logged and the loop moves on
                            // to the next.
                            AppLogger.SendLog(ClassName, $"Ocorreu uma exceção ao enviar o registro de acesso à API! {ex}", LogType.ERROR);
                        }
                    }
                }
            }
            else
                AppLogger.SendLog(ClassName, "Não há registros de autenticação pendentes de processamento!");
        }
        catch (Exception ex)
        {
            // Covers the initial load and the server-code check. Events handled before a failure
            // keep their updates.
            AppLogger.SendLog(ClassName, $"Ocorreu uma exceção ao buscar os registros de eventos do banco de dados local! {ex}", LogType.ERROR);
        }

        return logs;
    }
}
