using telnodor.src.DTO;
using telnodor.src.DTO.Requests;
using telnodor.src.Services.Access;
using telnodor.src.Services.VehicleAccess;
using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Helpers;
using common_gear_lib_api.src.Infrastructure.Data.Repositories;
using common_gear_lib_api.src.Models;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace telnodor.src.Controllers
{
    /// <summary>
    /// Sends locally stored access events to the central service and records each outcome back on
    /// the event, so every pass only picks up events still in the status being processed.
    /// </summary>
    public class AccessEventController
    {
        private readonly IRepository<RegistrationEvent> registrationEventRepository;
        private readonly IPersonAccessService personAccessService;
        private readonly IVehicleAccessService vehicleAccessService;
        private const string ClassName = nameof(AccessEventController);

        public AccessEventController(IRepository<RegistrationEvent> registrationEventRepository
            ,IPersonAccessService personAccessService
            ,IVehicleAccessService vehicleAccessService)
        {
            this.registrationEventRepository = registrationEventRepository;
            this.personAccessService = personAccessService;
            this.vehicleAccessService = vehicleAccessService;
        }

        /// <summary>
        /// Processes every local event in the given status, one at a time, and returns the records
        /// the API echoed back on success. Failures on a single event are logged and never stop the
        /// loop; a failure to read events returns an empty list.
        /// </summary>
        private async Task<List<object>> PostAccessEvent(EventSynchronizationStatus synchronizationStatus)
        {
            List<object> listRegisters = new List<object>();

            try 
            {
                IEnumerable<RegistrationEvent>? pendingEvents = await this.registrationEventRepository.GetPendingAsync(synchronizationStatus);
                if(pendingEvents != null && pendingEvents.Any()) 
                {
                    // Read only when there is work, so a missing configuration does not block an
                    // idle pass.
                    int serverId = 0;

                    #region Obter ServerId das Configurações
                    try {
                        serverId = AppConfig.Instance.ServerId;
                    }
                    catch(Exception ex) {
                        // Message: Exceção ao carregar as configurações do serviço.
                        AppLogger.SendLog(ClassName, $"Exceção ao carregar as configurações do serviço. {ex}", LogType.ERROR);
                        // A configuration failure ends the pass with nothing sent and no event
                        // touched, so all events stay in their current status for the next pass.
                        return listRegisters;
                    }
                    
                    // Zero is treated as unset; this throws to the outer catch, which logs it and
                    // returns the empty list.
                    if(serverId == 0)
                        throw new Exception($"O Código do Servidor é inválido!");
                    #endregion

                    // Sequence number sent with person events, starting at 1 for each pass and
                    // cycling 1..999.
                    int counter = 1;

                    foreach(RegistrationEvent pendingRegister in pendingEvents)
                    {
                        // Computed for every event but only sent on person events.
                        string isOnlineRegister = EventUtils.IsOnlinePointRegister(pendingRegister.EventDateTime.DateTime);

                        try 
                        {
                            // Vehicle path: any event with a plate, or with no person. A person
                            // event that also carries a plate goes to the vehicle endpoint.
                            if(!pendingRegister.PersonId.HasValue || !string.IsNullOrEmpty(pendingRegister.LicensePlate))
                            {
                                // Exact, case-sensitive match. Such events are marked ApiError
                                // without any API call, so neither pass retries them.
                                if(pendingRegister.LicensePlate == "unknown")
                                {
                                    // Message: O evento de acesso veicular 1525 não será enviado para a API pois a placa é inválida (unknown)
                                    // Marca o evento como ApiError para sair da rotina de eventos de acesso pendentes
                                    AppLogger.SendLog(ClassName, $"O evento de acesso veicular {pendingRegister.Id} não será enviado para a API pois a placa é inválida ({pendingRegister.LicensePlate})", LogType.WARNING);
                                    // Still saved by the UpdateAsync after both branches.
                                    pendingRegister.SynchronizationStatus = EventSynchronizationStatus.ApiError;
                                    pendingRegister.ErrorDescription = "Placa inválida (unknown)";
                                }
                                else
                                {
                                    #region Inclusão de Registro de Acesso Veicular
                                    // An AccessStatusType that is null or not a number makes
                                    // int.Parse throw; the per-event catch then logs it and skips
                                    // UpdateAsync, so the event keeps its status and is read again
                                    // next pass.
                                    VehicleAccessApi eventRegister = new VehicleAccessApi()
                                    {
                                        ServerId = serverId,
                                        DeviceId = pendingRegister.DeviceId,
                                        LicensePlate = pendingRegister.LicensePlate,
                                        AccessDateTime = pendingRegister.EventDateTime.ToString("yyyyMMddHHmmss"),
                                        Tag = pendingRegister.CardCode,
                                        AccessType = pendingRegister.AccessType,
                                        AccessStatus = int.Parse(pendingRegister?.AccessStatusType)                            
                                    };

                                    // Stays null if the call throws, which falls through to the
                                    // InvalidData branch below, so transport failures are
                                    // retried.
                                    security_gear_lib_api.src.DTO.Generics.ApiResponse<VehicleAccessApi>? apiResponse = null;
                                    try {
                                        apiResponse = await vehicleAccessService.PostVehicleAccessAsync(eventRegister);
                                    }   
                                    catch(Exception ex) {
                                        // Message: Foi lançada uma exceção ao sincronizar o acesso veicular 1525. {ex.ToString()}
                                        AppLogger.SendLog(ClassName, $"Foi lançada uma exceção ao sincronizar o acesso veicular {pendingRegister.Id}. {ex}", LogType.ERROR, pendingRegister.DeviceId);
                                    }

                                    // Only a non-null response flagged Success marks the event
                                    // Synchronized; an empty Data still counts as success.
                                    if(apiResponse != null && apiResponse.Success)
                                    {
                                        // Message: Sucesso na sincronização do registro {0}
                                        AppLogger.SendLog(ClassName, $"Sucesso na sincronização do registro {pendingRegister.Id}", LogType.INFORMATION, pendingRegister.DeviceId);

                                        if(apiResponse != null && apiResponse.Data != null)
                                            listRegisters.AddRange(apiResponse.Data);
                                        else
                                            AppLogger.SendLog(ClassName, $"A resposta da API é nula, inválida ou não há registros no retorno.", LogType.WARNING);
                                        
                                        // Marca o evento de registro de ponto como sincronizado no banco de dados local
                                        pendingRegister.SynchronizationStatus = EventSynchronizationStatus.Processed;
                                        pendingRegister.SynchronizationDateTime = DateTime.Now;
                                    }
                                    else 
                                    {
                                        // Caso ocorra erro
                                        string errors = "";
                                        // Builds one line per API error, e.g. "Required - name -
                                        // plate. ". A null Args prints as an empty list.
                                        apiResponse?.Errors?.ForEach(error => {
                                            errors += $"{error.Message} - {string.Join(", ", error.Args ?? new List<string>())} - {error.Field}. ";
                                        });

                                        // Falls back to the response message, then to a fixed
                                        // text, so ErrorDescription is never blank.
                                        if(string.IsNullOrWhiteSpace(errors))
                                            errors = !string.IsNullOrEmpty(apiResponse?.Message) ? apiResponse.Message : "Sem detalhes do erro";

                                        // Message: A API rejeitou a inclusão do registro de evento 1525, do veículo ABC1D45. Status: 400 - Motivo
                                        AppLogger.SendLog(ClassName, $"A API rejeitou a inclusão do registro de evento {pendingRegister.Id} {(!string.IsNullOrEmpty(pendingRegister.LicensePlate) ? ", do veículo " + pendingRegister.LicensePlate + "." : ".")} " + 
                                            $"Status: {apiResponse?.Status} - {apiResponse?.Message} | {apiResponse?.ErrorPath}. " +
                                        $"{System.Environment.NewLine}Detalhes: {errors}", LogType.WARNING);

                                        // Caso o retorno da API seja constraint violation - Já existe o registro com esse NSR, deve marcar o evento como cancelado
                                        // para sair da lista de eventos Pending e Error
                                        if(apiResponse?.Status == 208) 
                                        {
                                            // Message: Registro existente na API! Será cancelado no banco de dados local!
                                            AppLogger.SendLog(ClassName, "Registro existente na API! Será cancelado no banco de dados local!", LogType.WARNING);
                                            // Marca o evento de registro de acesso como cancelado no banco de dados local
                                            pendingRegister.SynchronizationStatus = EventSynchronizationStatus.AlreadySynchronized;
                                            // AlreadySynchronized records a synchronization time like
                                            // success does; the other failure statuses leave it unchanged.
                                            pendingRegister.SynchronizationDateTime = DateTime.Now;
                                            // Overwrites the collected errors so the stored
                                            // description reflects the duplicate, not the API
                                            // text.
                                            errors = "Registro já sincronizado!";
                                        }
                                        else if(apiResponse?.Status == 422)
                                        {
                                            // Motivo: Unprocessable Entity. Existe um registro de acesso anterior nessa Pessoa com horario anterior. É uma falha do dispositivo.
                                            // Marca o evento de registro de acesso como API Error para sair da rotina de pendentes
                                            pendingRegister.SynchronizationStatus = EventSynchronizationStatus.ApiError;
                                        }
                                        else if(!string.IsNullOrEmpty(apiResponse?.Message) && apiResponse.Status == 400) 
                                        {
                                            // Marca o evento de registro de acesso como API Error para sair da rotina de pendentes
                                            pendingRegister.SynchronizationStatus = EventSynchronizationStatus.ApiError;
                                        }
                                        else
                                        {
                                            // Marca o evento de registro de acesso como Inconsistência para tentar novamente na próxima rotina
                                            pendingRegister.SynchronizationStatus = EventSynchronizationStatus.InvalidData;
                                        }

                                        // Stored for every failure status, including InvalidData
                                        // retries.
                                        pendingRegister.ErrorDescription = errors;
                                    }
                                    #endregion
                                }
                                
                            }
                            else
                            {
                                #region Inclusão de Registro de Acesso de Pessoa
                                // PersonId is known to have a value here, since the vehicle branch
                                // took every event without one and every event with a plate.
                                PersonAccess eventRegister = new PersonAccess() 
                                {
                                    AccessDateTime = pendingRegister.EventDateTime.ToString("yyyyMMddHHmmss"),
                                    Sequence = counter,
                                    ServerId = serverId,
                                    DeviceId = pendingRegister.DeviceId,
                                    CardCode = pendingRegister.CardCode.GetValueOrDefault(),
                                    AccessSector = pendingRegister.AccessSectorId.GetValueOrDefault(),
                                    AccessType = pendingRegister.AccessType,
                                    FunctionType = (int.TryParse(pendingRegister.FunctionType, out int functionType) && functionType != 0) ? functionType : null,
                                    AccessStatus = pendingRegister.AccessStatusType,
                                    IsOnlineRegister = isOnlineRegister,
                                    PersonId = pendingRegister.PersonId.Value
                                };

                                // Null after an exception, which leads to InvalidData and a
                                // retry on the next error pass.
                                security_gear_lib_api.src.DTO.Generics.ApiResponse<PersonAccess>? apiResponse = null;
                                try {
                                    apiResponse = await personAccessService.PostPersonAccessAsync(eventRegister);
                                }
                                catch(Exception ex)
                                {
                                    // Message: Foi lançada uma exceção ao sincronizar o evento 1525. {ex.ToString()}
                                    AppLogger.SendLog(ClassName, $"Foi lançada uma exceção ao sincronizar o evento {pendingRegister.Id}. {ex}", LogType.ERROR, pendingRegister.DeviceId);
                                }

                                // Same outcome rules as the vehicle path: 208 cancels, 422 and a
                                // 400 with a message mark ApiError, anything else is retried.
                                if(apiResponse != null && apiResponse.Success)
                                {
                                    // Message: Sucesso na sincronização do registro {0}
                                    AppLogger.SendLog(ClassName, $"Sucesso na sincronização do registro {pendingRegister.Id}", LogType.INFORMATION, pendingRegister.DeviceId);

                                    if(apiResponse != null && apiResponse.Data != null)
                                        listRegisters.AddRange(apiResponse.Data);
                                    else
                                        AppLogger.SendLog(ClassName, $"A resposta da API é nula, inválida ou não há registros no retorno.", LogType.WARNING);
                                    
                                    // Marca o evento de registro de ponto como sincronizado no banco de dados local
                                    pendingRegister.SynchronizationStatus = EventSynchronizationStatus.Processed;
                                    pendingRegister.SynchronizationDateTime = DateTime.Now;
                                }
                                else 
                                {
                                    // Caso ocorra erro
                                    string errors = "";
                                    apiResponse?.Errors?.ForEach(error => {
                                        errors += $"{error.Message} - {string.Join(", ", error.Args ?? new List<string>())} - {error.Field}. ";
                                    });

                                    if(string.IsNullOrWhiteSpace(errors))
                                        errors = !string.IsNullOrEmpty(apiResponse?.Message) ? apiResponse.Message : "Sem detalhes do erro";

                                    // Message: A API rejeitou a inclusão do registro de evento 1525 {(personEventEntity.PersonId > 0 ? $", da pessoa {personEventEntity.PersonId}." : ".")} Status: 400 - Motivo
                                    AppLogger.SendLog(ClassName, $"A API rejeitou a inclusão do registro de evento {pendingRegister.Id} {(pendingRegister.PersonId.GetValueOrDefault() > 0 ? $", da pessoa {pendingRegister.PersonId}." : ".")} " + 
                                        $"Status: {apiResponse?.Status} - {apiResponse?.Message} | {apiResponse?.ErrorPath}. " +
                                        $"{System.Environment.NewLine}Detalhes: {errors}", LogType.WARNING);

                                    // Caso o retorno da API seja constraint violation - Já existe o registro com esse NSR, deve marcar o evento como cancelado
                                    // para sair da lista de eventos Pending e Error
                                    if(apiResponse?.Status == 208) 
                                    {
                                        // Message: Registro existente na API! Será cancelado no banco de dados local!
                                        AppLogger.SendLog(ClassName, "Registro existente na API! Será cancelado no banco de dados local!", LogType.WARNING);
                                        // Marca o evento de registro de acesso como cancelado no banco de dados local
                                        pendingRegister.SynchronizationStatus = EventSynchronizationStatus.AlreadySynchronized;
                                        pendingRegister.SynchronizationDateTime = DateTime.Now;
                                        errors = "Registro já sincronizado!";
                                    }
                                    else if(apiResponse?.Status == 422)
                                    {
                                        // Motivo: Unprocessable Entity. Existe um registro de acesso anterior nessa Pessoa com horario anterior. É uma falha do dispositivo.
                                        // Marca o evento de registro de acesso como API Error para sair da rotina de pendentes
                                        pendingRegister.SynchronizationStatus = EventSynchronizationStatus.ApiError;
                                    }
                                    else if(!string.IsNullOrEmpty(apiResponse?.Message) && apiResponse.Status == 400) 
                                    {
                                        // Marca o evento de registro de acesso como API Error para sair da rotina de pendentes
                                        pendingRegister.SynchronizationStatus = EventSynchronizationStatus.ApiError;
                                    }
                                    else
                                    {
                                        // Marca o evento de registro de acesso como Inconsistência para tentar novamente na próxima rotina
                                        pendingRegister.SynchronizationStatus = EventSynchronizationStatus.InvalidData;
                                    }

                                    pendingRegister.ErrorDescription = errors;
                                }
                                #endregion
                            }
                            
                            // Persists the status chosen above. If this throws, the catch logs it
                            // and the event stays in its old status to be read again.
                            await this.registrationEventRepository.UpdateAsync(pendingRegister);
                            // Advanced only after a successful save, so an event that throws does
                            // not consume a sequence number. After 999 the next value is 1.
                            counter = counter == 999 ? 1 : counter + 1;
                        } 
                        catch (Exception ex) {
                            // Message: Ocorreu uma exceção ao enviar o registro de acesso à API! {ex}
                            // Catches per event so one bad record does not stop the rest of the
                            // list.
                            AppLogger.SendLog(ClassName, $"Ocorreu uma exceção ao enviar o registro de acesso à API! {ex.ToString()}", LogType.ERROR);
                        }
                    }
                } else {
                    // Logged as information because an empty queue is the normal idle state.
                    AppLogger.SendLog(ClassName, "Não há registros de autenticação pendentes de processamento!", LogType.INFORMATION);
                }
            } 
            catch (Exception ex) 
            {
                // Message: Ocorreu uma exceção ao buscar os registros de eventos do banco de dados local! {ex}
                AppLogger.SendLog(ClassName, $"Ocorreu uma exceção ao buscar os registros de eventos do banco de dados local! {ex.ToString()}", LogType.ERROR);
            }

            // Holds only the Data items from successful responses; its count is what the caller
            // reports as synchronized.
            return listRegisters;
        }

        /// <summary>
        /// Starts a loop over Pending events and one over InvalidData events in parallel and
        /// returns at once without waiting; each loop repeats its pass after its delay.
        /// </summary>
        public void TaskSynchronizeRegisters() 
        {
            // Inicia duas tarefas paralelas: uma para os registros pendentes (aguarda 10 segundos ao final) e outra para os registros com inconsistência (aguarda 5 minutos ao final)
            Task.Run(async () => 
            {
                // The delay in finally runs after each pass even on error, so the next pass starts
                // 10 seconds after it ends.
                Task pendingTask = Task.Run(async () => 
                {
                    while (true)
                    {
                        try
                        {
                            List<object>? registers = await PostAccessEvent(EventSynchronizationStatus.Pending);

                            // Never null, because PostAccessEvent always returns a list, so the else
                            // branch does not run.
                            if(registers != null)
                                AppLogger.SendLog(ClassName, registers.Count() > 0 ? $"{registers.Count()} registros de eventos 'Pending' foram sincronizados na API!" : $"Não há registros 'Pending' para sincronizar!", LogType.INFORMATION);
                            else
                                AppLogger.SendLog(ClassName, "A resposta da API para a sincronização de registros 'Pending' está nula ou inválida!", LogType.WARNING);
                        }
                        catch(Exception ex)
                        {
                            AppLogger.SendLog(ClassName, $"Exceção na rotina de processamento de registros 'Pending' na API! {ex}", LogType.ERROR);
                        }
                        finally
                        {
                            await Task.Delay(TimeSpan.FromSeconds(10));
                        }
                    }
                });

                // Retries events left as InvalidData; ApiError and AlreadySynchronized events are
                // not re-read by either pass. Its finally waits 5 minutes before the next pass.
                Task errorTask = Task.Run(async () => 
                {
                    while (true)
                    {
                        try
                        {
                            List<object>? registers = await PostAccessEvent(EventSynchronizationStatus.InvalidData);

                            if(registers != null)
                                AppLogger.SendLog(ClassName, registers.Count() > 0 ? $"{registers.Count()} registros de eventos 'ApiError' foram sincronizados na API!" : $"Não há registros 'ApiError' para sincronizar!", LogType.INFORMATION);
                            else
                                AppLogger.SendLog(ClassName, "A resposta da API para a sincronização de registros 'ApiError' está nula ou inválida!", LogType.WARNING);
                        }
                        catch(Exception ex)
                        {
                            AppLogger.SendLog(ClassName, $"Exceção na rotina de processamento de registros 'ApiError' e 'PersonApiNotFound' na API! {ex}", LogType.ERROR);
                        }
                        finally
                        {
                            await Task.Delay(TimeSpan.FromMinutes(5));
                        }
                    }
                });

                // Espera até que uma das tarefas seja concluída
                await Task.WhenAny(pendingTask, errorTask);
            });
        }
    }
}
