using System.Collections.Generic;
using tormedex.src.DTO;

namespace tormedex.src.Services.CacheService.Device;

/// <summary>
/// Groups devices by state: online, offline or turned off. GetDevices returns every active
/// registered device, whatever its state.
/// </summary>
public interface IDeviceListService
{
   List<DTO.Device> GetOnlineDevices();

   List<DTO.Device> GetOfflineDevices();

   List<DTO.Device> GetTurnedOffDevices();
   
   /// <summary>
   /// Retorna todos os dispositivos ativos registrados através da consulta SQL.
   /// </summary>
   /// <returns>Retorna a lista de dispositivos registrados através da consulta SQL.</returns>
   List<DTO.Device> GetDevices();
}
