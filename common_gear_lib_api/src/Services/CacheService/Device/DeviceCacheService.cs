/*
 * Keeps an in-memory copy of the device response fetched through IDeviceService and reuses it for
 * two hours before fetching again. GetDevices delegates to the private method, which refreshes
 * only when the cache is empty or stale. It stores a response only if that response reports
 * success and carries data. A failed or rejected refresh is logged, and any earlier cached
 * response is still returned even if expired. An exception is thrown only when nothing has ever
 * been cached.
 */
using common_gear_lib_api.src.Services.Device;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
namespace common_gear_lib_api.src.Services.CacheService.Device
{
    public class DeviceCacheService : IDeviceCacheService
    {
        private IDeviceService _DeviceService { get; set; }
        private static readonly string ClassName = "DeviceCacheService";

        /// <summary>
        /// This holds the whole API response object, including its success flag, not just the
        /// device data.
        /// </summary>
        private object CachedDevices = null; // Armazena os dados em cache
        private DateTime LastFetchTime = DateTime.MinValue; // Última vez que os dados foram obtidos
        private readonly TimeSpan CacheDuration; // Duração do cache

        public DeviceCacheService(IDeviceService deviceService)
        {
            _DeviceService = deviceService;

            CacheDuration = TimeSpan.FromHours(2);
        }

        public async Task<dynamic> GetDevices()
        {
            return await GetDevicesAsync();
        }

        private async Task<dynamic> GetDevicesAsync()
        {
            string message = "A API não retornou uma lista de dispositivos válida!";

            // Verifica se o cache está vazio ou expirado
            if (CachedDevices == null || DateTime.Now - LastFetchTime > CacheDuration)
            {
                try
                {
                    dynamic deviceResponse = await _DeviceService.GetDevicesAsync<object>();

                    if (deviceResponse != null && deviceResponse?.success == true && deviceResponse?.data != null)
                    {
                        // The timestamp changes only on success, so after a failed refresh every
                        // later call retries the API.
                        LastFetchTime = DateTime.Now;
                        CachedDevices = deviceResponse;
                    }
                    else
                    {
                        // The default message is replaced so that, if no cache exists, the thrown
                        // exception carries the API's status, message and path.
                        message = $"Resposta da API sobre a solicitação dos dispositivos {(deviceResponse == null ? "é nula e não retornou detalhes de erros" : $"indica os seguintes erros: status {deviceResponse.Status} | mensagem: {deviceResponse.Message} | path: {deviceResponse.ErrorPath}")}";

                        AppLogger.SendLog(ClassName, message, LogType.WARNING);
                    }
                }
                catch (Exception exception)
                {
                    // The message is left unchanged here, so an uncached failure throws the
                    // generic text.
                    Console.WriteLine($"Não foi possível obter a lista de dispositivos atualizada da API! {exception}");

                    AppLogger.SendLog(ClassName, $"Não foi possível obter a lista de dispositivos atualizada da API! {exception}", LogType.ERROR);
                }
            }

            // If the refresh failed, this returns the stale cached response.
            return CachedDevices ?? throw new Exception(message); // Retorna os dados do cache
        }
    }
}
