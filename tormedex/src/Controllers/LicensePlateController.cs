/*
 * Manages license plate lists on LPR camera devices: it adds plates in batches, reads them back
 * page by page, and removes some or all of them. The device model string decides how each request
 * is shaped and which response type is read, with "iDS-2CD7A46G0/P-IZHS" handled one way and
 * "DS-TCG405-E"/"DS-TCG406-E" another. The add and remove methods report failures as a list of
 * ErrorCommandItem, empty on success, and log each step through SendLog tagged with the device Id.
 * RemoveLicensePlate calls GetLicensePlate to find device Ids before deleting, because the delete
 * request carries Ids rather than plate text. All device traffic goes through the injected
 * ILicensePlateService.
 */
using static security_gear_lib_api.src.Logging.AppLogger;
using security_gear_lib_api.src.Enumerators;
using telnodor.src.DTO.Responses;
using tormedex.src.Mappings.Requests.LicensePlate;
using tormedex.src.Mappings.Responses;
using tormedex.src.Mappings.Responses.DSTCG405E;
using tormedex.src.Mappings.Responses.IDS2CD7A46G0PIZHS;
using tormedex.src.DTO;
using tormedex.src.Enumerators;
using tormedex.src.Services.LicensePlate;
using common_gear_lib_api.src.Templates;

namespace tormedex.src.Controllers
{
    public class LicensePlateController
    {
        public LicensePlateController(ILicensePlateService licensePlateService)
        {
            _licensePlateService = licensePlateService;
        }
        /// <summary>
        /// The only dependency that talks to the device; every add, read and delete request goes
        /// through it.
        /// </summary>
        private ILicensePlateService _licensePlateService;
        /// <summary>
        /// Passed as the source tag to every SendLog call in this class.
        /// </summary>
        private const string ClassName = "LicensePlateController";
        /// <summary>
        /// Builds one model-specific entry per input plate, then sends the entries in batches of
        /// 15. Each rejected batch adds its own error naming its plates, so the result can hold
        /// several errors while other batches were accepted.
        /// </summary>
        public async Task<List<ErrorCommandItem>> AddLicensePlate(Device device, List<LicensePlateApi> licensePlates)
        {
            var listErrors = new List<ErrorCommandItem>();
            var model = device.DeviceDetails?.Model;
            // A missing model or a null or empty list stops the whole call before any request is
            // sent.
            if(string.IsNullOrWhiteSpace(model) || licensePlates == null || licensePlates.Count == 0)
            {
                var message = "Modelo da câmera LPR ou lista de placas inválidos! Não serão enviados cadastros de placas!";
                SendLog(ClassName, message, LogType.WARNING, device.Id);
                listErrors.Add(new ErrorCommandItem { ErrorMessageCode = "Lista de placas ou modelo do dispositivo inválidos!", ExceptionMessage = message });

                return listErrors;
            }

            // Only this object's list is used; it collects every entry and is then split into
            // separate batch requests below.
            var addLicensePlates = new AddLicensePlateRequest();
            int amountMaxLicensePlates = 15;
            foreach (var item in licensePlates)
            {
                var licensePlate = new LicensePlateList
                {
                    LicensePlate = item.LicensePlate
                };

                // Model names are matched exactly and case-sensitively. A model outside the three
                // listed still gets an entry, but with only the LicensePlate field set.
                if (model.Equals("iDS-2CD7A46G0/P-IZHS"))
                {
                    // This model gets a whiteList entry with the tag in CardID and a date-only end
                    // date, "2037-12-31".
                    licensePlate.LicensePlateId = ""; //sempre em branco
                    licensePlate.ListType = "whiteList";
                    licensePlate.CardID = item.Tag;
                    licensePlate.EffectiveEndTime = new DateTime(2037, 12, 31).ToString("yyyy-MM-dd");
                }
                else if (model.Equals("DS-TCG405-E") || model.Equals("DS-TCG406-E"))
                {
                    // The TCG models use the plate text as the Id, put the tag in CardNo, and take
                    // a sortable date-time end value, "2037-12-31T23:59:59".
                    licensePlate.LicensePlateId = item.LicensePlate;
                    licensePlate.ListType = "allowList";
                    licensePlate.CardNo = item.Tag;
                    licensePlate.Operation = "new";
                    licensePlate.EffectiveEndTime = new DateTime(2037, 12, 31, 23, 59, 59).ToString("s");
                }

                addLicensePlates.LicensePlates.Add(licensePlate);

                SendLog(ClassName, $"Placa {licensePlate.LicensePlate} adicionada à lista de inclusão!", LogType.INFORMATION, device.Id);
            }

            // With 32 plates, i=0 and i=15 each take 15 entries, and i=30 takes Math.Min(15,
            // 32-30)=2, giving three requests.
            for (int i = 0; i < addLicensePlates.LicensePlates.Count; i += amountMaxLicensePlates)
            {
                var licensePlateBatch = addLicensePlates.LicensePlates.GetRange(i, Math.Min(amountMaxLicensePlates, addLicensePlates.LicensePlates.Count - i));

                var addLicensePlateBatch = new AddLicensePlateRequest { LicensePlates = licensePlateBatch };

                var result = await _licensePlateService.AddLicensePlateAsync(device, addLicensePlateBatch);

                // A batch succeeds only when there is a response, its Status equals
                // RequestStatus.OK and its StatusMessage is "OK" in any letter case.
                if (result == null || result.Status != (int)RequestStatus.OK || !result.StatusMessage.Equals("OK", StringComparison.OrdinalIgnoreCase))
                {
                    // The wording depends on the size of the whole input list, not on the size of
                    // this batch.
                    var message = result != null ? $"{(licensePlates.Count > 1 ? "Algumas placas foram rejeitadas pelo equipamento!" : "Placa parametrizada foi rejeitada pelo equipamento!")}! {result.Status} - {result.StatusMessage} - {result.SubStatusMessage}" : "Retorno inválido do equipamento ao enviar a lista de placas!";

                    SendLog(ClassName, message, LogType.ERROR, device.Id);
                    // The plates of the failed batch are appended so the caller can see which ones
                    // were not stored.
                    listErrors.Add(new ErrorCommandItem { ErrorMessageCode = "Falha ao enviar a lista de placas!", ExceptionMessage = message + " - " + string.Join(", ", licensePlateBatch.Select(x => x.LicensePlate)) });
                }
                else
                    SendLog(ClassName, $"Sucesso na inclusão das placas mencionadas acima!", LogType.INFORMATION, device.Id);
            }

            return listErrors;
        }
        /// <summary>
        /// A null or empty plate sends an empty filter, which asks for every plate on the device.
        /// </summary>
        public async Task<List<LicensePlateApi>> GetLicensePlate(Device device, string? licensePlate = null)
        {
            return await GetLicensePlatePaginator(device, licensePlate);
        }
        /// <summary>
        /// Resolves which device Ids to delete, then sends a single delete request. removeAll takes
        /// a model-specific path: a delete-all flag for the TCG models, or a full read followed by
        /// deletion by Id for the iDS model.
        /// </summary>
        public async Task<List<ErrorCommandItem>> RemoveLicensePlate(Device device, List<LicensePlateApi>? licensePlates, bool removeAll = false)
        {
            var error = new List<ErrorCommandItem>();
            var licensePlatesRemove = new RemoveLicensePlateRequest();
            var model = device.DeviceDetails?.Model;

            // This exits early with an error only when both the model and the list are missing. A
            // known model with no plates and removeAll false returns below without a request.
            if(string.IsNullOrWhiteSpace(model) && (licensePlates == null || licensePlates.Count == 0))
            {
                var message = "Não foi possível identificar qual o modelo da câmera LPR e não há placas na lista de exclusão, portanto nenhuma exclusão de placas será efetivada!";
                SendLog(ClassName, message, LogType.WARNING, device.Id);
                error.Add(new ErrorCommandItem { ErrorMessageCode = "Falha ao excluir a(s) placa(s)", ExceptionMessage = message });

                return error;
            }

            // Sets a flag instead of listing Ids. Any plates the caller passed are still mapped to
            // Ids further down.
            if(removeAll && !string.IsNullOrWhiteSpace(model) && (model.Equals("DS-TCG405-E") || model.Equals("DS-TCG406-E")))
            {
                licensePlatesRemove.DeleteAllLicensePlates = true;

                SendLog(ClassName, $"Iniciando o processo de exclusão de todas as placas!", LogType.INFORMATION, device.Id);
            }
            else if(removeAll && !string.IsNullOrWhiteSpace(model) && model.Equals("iDS-2CD7A46G0/P-IZHS"))
            {
                SendLog(ClassName, $"Iniciando o processo de exclusão de todas as placas!", LogType.INFORMATION, device.Id);

                // This model has no delete-all flag here, so every plate is read from the device
                // and then deleted by its Id.
                licensePlates = await GetLicensePlate(device);
            }

            // A single plate is looked up on the device by its text to get its real Id. The
            // caller's list is cleared and refilled in place, so the caller sees the change.
            if(!removeAll && (licensePlates != null && licensePlates.Count == 1))
            {
                var plate = licensePlates.First().LicensePlate;
                licensePlates.Clear();

                var findLicensePlates = await GetLicensePlate(device, plate);

                // Only exactly one match goes on to deletion. Zero matches, several matches or a
                // failed read all return an error without sending a delete request.
                if(findLicensePlates != null && findLicensePlates.Count == 1)
                {
                    licensePlates.AddRange(findLicensePlates);
                }
                else
                {
                    SendLog(ClassName, $"Placa {plate} não encontrada no dispositivo para processar a exclusão!", LogType.WARNING, device.Id);
                    error.Add(new ErrorCommandItem { ErrorMessageCode = "Placa não encontrada no dispositivo!", ExceptionMessage = $"A Placa {plate} não foi encontrada no dispositivo para processar a exclusão!" });
                    return error;
                }
            }

            // Lists of two or more plates skip the lookup and use the Ids they already carry.
            if (licensePlates?.Count > 0)
            {
                licensePlatesRemove.IdLicensePlates = licensePlates.Select(x => x.Id).ToList();

                licensePlates.ForEach(plate =>
                {
                    SendLog(ClassName, $"A placa {plate.LicensePlate} será excluída! (Adicionada à lista de exclusão)", LogType.INFORMATION, device.Id);
                });
            }
            else if (!removeAll)
                return error;

            var result = await _licensePlateService.DeleteLicensePlateAsync(device, licensePlatesRemove);

            // The whole delete gets one success check and at most one error, whatever the number
            // of plates.
            if (result == null || result.Status != (int)RequestStatus.OK || !result.StatusMessage.Equals("OK", StringComparison.OrdinalIgnoreCase))
                error.Add(new ErrorCommandItem { ErrorMessageCode = "Falha ao excluir placa(s)", ExceptionMessage = result == null ? "Sem resposta ou retorno inválido do equipamento!" : $"Exclusão de placas com erro! {result.Status} - {result.StatusMessage} - {result.SubStatusMessage}" });
            else
                SendLog(ClassName, $"Sucesso na exclusão das placas mencionadas acima!", LogType.INFORMATION, device.Id);

            return error;
        }
        /// <summary>
        /// Reads pages until the count of collected results reaches the device total. counter
        /// starts at 1 only to enter the loop and is then replaced by TotalResults. With 45 plates
        /// at 20 per page, paginationIndex goes 0 to 20 to 40 to 45, so three requests are made;
        /// searchId goes up once per request.
        /// </summary>
        private async Task<List<LicensePlateApi>> GetLicensePlatePaginator(Device device, string? licensePlate = null)
        {
            int paginationIndex = 0; //inicia a paginação com 0 na primeira consulta
            int searchId = 1;
            int counter = 1; //valor inicial para entrar no while, atualizado a partir da segunda consulta
            var listLicensePlate = new List<LicensePlateApi>();

            while (paginationIndex < counter)
            {
                try
                {
                    var licensePlateRequest = new GetLicensePlateRequest
                    {
                        SearchId = searchId.ToString(),
                        PaginationIndex = paginationIndex,
                        MaxItemsBySearch = 20,//Quantidade máxima de registros por consulta observada no manual do equipamento Hikvision
                        LicensePlate = !string.IsNullOrEmpty(licensePlate) ? licensePlate : string.Empty
                    };

                    // The model is re-read on every page. Without a model the loop breaks at once
                    // and an empty list is returned.
                    var model = device.DeviceDetails?.Model;
                    if (!string.IsNullOrWhiteSpace(model))
                    {
                        // The TCG response nests its counts and items under LicensePlateInfoList,
                        // while other models use the flat ANPR response type.
                        if(model.Equals("DS-TCG405-E") || model.Equals("DS-TCG406-E"))
                        {
                            var getLicensePlateResponse = await _licensePlateService.GetLicensePlateAsync<GetLicensePlateResponse>(device, licensePlateRequest);

                            // A page with no results ends the loop. Without this check
                            // paginationIndex would never advance and the loop would not end.
                            if(getLicensePlateResponse != null && getLicensePlateResponse.LicensePlateInfoList != null && getLicensePlateResponse.LicensePlateInfoList.AmountResults > 0)
                            {
                                counter = getLicensePlateResponse.LicensePlateInfoList.TotalResults;
                                paginationIndex += getLicensePlateResponse.LicensePlateInfoList.AmountResults;
                                searchId++;

                                foreach (var item in getLicensePlateResponse.LicensePlateInfoList.LicensePlateInfo)
                                {
                                    listLicensePlate.Add(new LicensePlateApi
                                    {
                                        LicensePlate = item.LicensePlate,
                                        DeleteFromDevice = false,
                                        Id = item.Id,
                                        Tag = item.TagCard
                                    });
                                }
                                SendLog(ClassName, $"Total de {counter} placas para essa consulta e {paginationIndex} nessa paginação", LogType.DEBUG, device.Id);
                            }
                            else
                            {
                                // This is logged as an error even when the device simply has no
                                // plates or the filter found nothing. Pages already collected are
                                // kept.
                                SendLog(ClassName, $"Resposta inválida, placa não encontrada ou não há placas de veículos no dispositivo!", LogType.ERROR, device.Id);
                                break;
                            }
                        }
                        else
                        {
                            var getLicensePlateResponse = await _licensePlateService.GetLicensePlateAsync<GetLicensePlateANPRResponse>(device, licensePlateRequest);

                            if (getLicensePlateResponse != null && getLicensePlateResponse.AmountResults > 0)
                            {
                                counter = getLicensePlateResponse.TotalResults;
                                paginationIndex += getLicensePlateResponse.AmountResults;
                                searchId++;

                                foreach (var item in getLicensePlateResponse.LicensePlateInfoList)
                                {
                                    listLicensePlate.Add(new LicensePlateApi
                                    {
                                        LicensePlate = item.LicensePlate,
                                        DeleteFromDevice = false,
                                        Id = item.Id,
                                        Tag = item.TagCard
                                    });
                                }
                                SendLog(ClassName, $"Total de {counter} placas para essa consulta e {paginationIndex} nessa paginação", LogType.DEBUG, device.Id);
                            }
                            else
                            {
                                SendLog(ClassName, $"Resposta inválida, placa não encontrada ou não há placas de veículos no dispositivo!", LogType.ERROR, device.Id);
                                break;
                            }
                        }
                    }
                    else
                        break;
                }
                catch (Exception ex)
                {
                    // An exception ends paging and the partial list is returned, so callers cannot
                    // tell an interrupted read from a complete one.
                    SendLog(ClassName, $"Exceção ao obter o(s) cadastro(s) de placas do dispositivo! {ex}", LogType.ERROR, device.Id);
                    break;
                }
            }

            // May be empty or partial; RemoveLicensePlate depends on its count to decide whether a
            // single-plate delete proceeds.
            return listLicensePlate;
        }
    }
}
