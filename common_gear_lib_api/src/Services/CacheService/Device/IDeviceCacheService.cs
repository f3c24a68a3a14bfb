namespace common_gear_lib_api.src.Services.CacheService.Device;

/// <summary>
/// Serviço em cache de informações sobre o dispositivo SMART. Usado em toda aplicação, branches, services, handlers 
/// </summary>
public interface IDeviceCacheService
{
    /// <summary>
    /// Retorna os dados sobre do dispositivo. 
    /// </summary>
    Task<object?> GetDevices();
}
