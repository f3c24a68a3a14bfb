using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Services.CacheService.Device;
using Newtonsoft.Json;
using security_gear_lib_api.src.DTO.Generics;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using tormedex.src.Utils;

namespace tormedex.src.Services.CacheService.Device
{
    /// <summary>
    /// Gerencia o cache da lista de dispositivos HikVision. Realiza a busca dos cadastros pela API quando o cache está expirado ou vazio.
    /// </summary>
    public class DeviceListService : IDeviceListService
    {
        /// <summary>
        /// Resolved through the constructor. This class only calls its GetDevices method, so it
        /// never owns or disposes it.
        /// </summary>
        private IDeviceCacheService iDeviceCacheService;
        private const string ClassName = "DeviceCacheService";
        /// <summary>
        /// Starts as an empty list, not null, and a failed refresh leaves it unchanged. So
        /// GetDevicesAsync returns the last good list on error, or an empty list if no fetch has
        /// ever succeeded.
        /// </summary>
        private List<DTO.Device> CachedDevices;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first call is always past CacheDuration and triggers
        /// a fetch.
        /// </summary>
        private DateTime LastFetchTime;
        /// <summary>
        /// The refresh interval. A list fetched at 08:00 is reused until a call after 11:00 reloads
        /// it.
        /// </summary>
        private readonly TimeSpan CacheDuration = TimeSpan.FromHours(3);

        public DeviceListService(IDeviceCacheService deviceCacheService)
        {
            iDeviceCacheService = deviceCacheService;
            CachedDevices = new List<DTO.Device>();
        }

        /// <summary>
        /// Busca a lista de dispositivos na API caso a mesma esteja vazia ou não seja a mesma desde a última busca realizada.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception">Gera exception quando a lista de dispositivos obtida da API está nula.</exception>
        private async Task<List<DTO.Device>> GetDevicesAsync()
        {
            // Recarrega a lista sempre que a mesma estiver vazia, caso contrário, utilizará a lista em memória e não buscará na API.
            if (CachedDevices == null || DateTime.Now - LastFetchTime > CacheDuration)
            {
                try
                {
                    // This is stamped before the request is made. A failing API is therefore
                    // retried only after another three hours, not on every call.
                    LastFetchTime = DateTime.Now;
                    dynamic dynamicResponse = await iDeviceCacheService.GetDevices();

                    // The dynamic result is turned back into a JSON string so it can be
                    // deserialized into the typed envelope. This works whatever concrete type
                    // GetDevices returns.
                    ApiResponse<DTO.Device>? apiResponse = JsonConvert.DeserializeObject<ApiResponse<DTO.Device>>(Convert.ToString(dynamicResponse));

                    // A missing envelope or Data is thrown here and caught just below. The result
                    // is that the previous cache survives, not that the caller sees the exception.
                    if (apiResponse == null || apiResponse.Data == null)
                    {
                        string errorMessage = "A lista de dispositivos obtidos da API está nula!";
                        AppLogger
                            .SendLog(ClassName, errorMessage, LogType.ERROR, 0);
                        throw new Exception(errorMessage);
                    }

                    // The new list replaces the old one before validation. Every entry is then
                    // checked, and invalid ones are removed from this same instance.
                    CachedDevices = apiResponse?.Data ?? new List<DTO.Device>();

                    // The loop runs over a ToList copy because entries are removed from
                    // CachedDevices inside it. Enumerating the live list while removing would
                    // throw.
                    foreach (var device in CachedDevices.ToList())
                    {
                        string formattedIPAddress = Utils.IPAddressHelper.RemoveLeadingsZerosIPAddress(device.IPAddress);

                        // Checks run in this order: an empty formatted IP first, then a blank
                        // OperationMode, but the mode is checked only in PontoSoft. An
                        // empty result means the device is kept.
                        string errorMessage = string.IsNullOrEmpty(formattedIPAddress)
                            ? $"O endereço IP informado para formatação é inválido! Revise o cadastro do equipamento {device.Id} na ASW0040 (Akita Soft)! O equipamento será removido da lista!"
                            : AppConfig.Instance.SystemModule == SystemModule.PontoSoft && string.IsNullOrWhiteSpace(device.OperationMode) // Modo de operação verificado apenas para o registro de ponto
                                ? $"O modo de operação do equipamento é inválido! Revise o cadastro do equipamento {device.Id} na ASW0040 (Akita Soft)! O equipamento será removido da lista!"
                                : string.IsNullOrEmpty(formattedIPAddress) && string.IsNullOrWhiteSpace(device.OperationMode)
                                    ? $"O endereço IP informado para formatação e o modo de operação são inválidos! Revise o cadastro do equipamento {device.Id} na ASW0040 (Akita Soft)! O equipamento será removido da lista!"
                                    : string.Empty;

                        // A rejected device is logged with its Id and dropped. It is not
                        // normalised, so nothing downstream sees its raw IP.
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            AppLogger.SendLog(ClassName, errorMessage, LogType.WARNING, device.Id);
                            CachedDevices?.Remove(device);
                            continue;
                        }

                        device.IPAddress = formattedIPAddress;
                        // Unknown or blank mode letters map to None instead of failing. Outside
                        // punch-clock mode, a device can be kept with a None operation mode.
                        device.DeviceOperationMode = device.OperationMode switch
                        {
                            "L" => DeviceOperationType.Reader,
                            "C" => DeviceOperationType.AccessController,
                            "V" => DeviceOperationType.LprVehicle,
                            _ => DeviceOperationType.None
                        };

                        // The type code arrives as a string. Any value other than "1" to "9" is
                        // kept as DeviceType.None, not removed.
                        device.DeviceTypeEnum = device.DeviceType switch
                        {
                            "1" => DeviceType.Access,
                            "2" => DeviceType.Point,
                            "3" => DeviceType.Cafeteria,
                            "4" => DeviceType.Reserve,
                            "5" => DeviceType.CafeteriaOptions,
                            "6" => DeviceType.Transport,
                            "7" => DeviceType.Material,
                            "8" => DeviceType.Vehicle,
                            "9" => DeviceType.Parking,
                            _ => DeviceType.None
                        };
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a malformed payload, is only logged. The method then
                    // falls through and returns whatever list was cached before.
                    AppLogger.SendLog(ClassName, $"Não foi possível obter a lista de dispositivos atualizada da API! {ex}", LogType.ERROR, 0);
                }
            }

            return CachedDevices ?? throw new Exception("A API não retornou uma lista de dispositivos válida!");
        }

        /// <summary>
        /// Obtém todos os dispositivos cadastrados.
        /// </summary>
        /// <returns></returns>
        public List<DTO.Device> GetDevices()
        {
            return GetListByStatus();
        }

        /// <summary>
        /// Obtém os dispositivos online.
        /// </summary>
        /// <returns></returns>
        public List<DTO.Device> GetOnlineDevices()
        {
            return GetListByStatus(ConnectionDeviceStatus.Online);
        }


        /// <summary>
        /// Obtém os dispositivos offline.
        /// </summary>
        /// <returns></returns>
        public List<DTO.Device> GetOfflineDevices()
        {
            return GetListByStatus(ConnectionDeviceStatus.Offline);
        }

        /// <summary>
        /// Obtém os dispositivos desligados.
        /// </summary>
        /// <returns></returns>
        public List<DTO.Device> GetTurnedOffDevices()
        {
            return GetListByStatus(ConnectionDeviceStatus.TurnedOff);
        }

        /// <summary>
        /// Obtém a lista de dispositivos por status do dispositivo.
        /// </summary>
        /// <param name="deviceStatus">Defini o status dos dispositivos a serem obtidos.</param>
        /// <returns></returns>
        private List<DTO.Device> GetListByStatus(ConnectionDeviceStatus deviceStatus = ConnectionDeviceStatus.ALL)
        {
            // This blocks synchronously on the async refresh, so every public getter can stall for
            // the whole API round-trip once the cache has expired.
            GetDevicesAsync().Wait(); // Aguarda o carregamento completo da lista de dispositivos antes de buscar

            // ALL returns the cached instance itself, not a copy. Filtered statuses return a new
            // list.
            if (deviceStatus == ConnectionDeviceStatus.ALL)
                return CachedDevices!;

            // The filter compares ConnectionStatus as it is held on each cached Device. This
            // method never updates that value.
            return CachedDevices!
                .Where(device => device.ConnectionStatus == deviceStatus)
                .ToList();
        }
    }
}
