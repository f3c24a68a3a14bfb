using System.Threading.Tasks;
using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.AccessEvent;
using tormedex.src.Mappings.Responses;

namespace tormedex.src.Services.AccessEvent;

using Device = tormedex.src.DTO.Device;

/// <summary>
/// Access events can reach the service in two ways: pushed by the device through the callback, or
/// pulled with a query for the current day.
/// </summary>
public interface IAccessEventService
{
   /// <summary>
   /// Retorna evento de acesso para atualização, caso ouver.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="accessEvent">Informações de acesso do usuário</param>
   /// <returns>Retorna AccessEventResponse caso tiver evento e GenericResponseJson caso não tiver.</returns>
   Task<GenericResponseJson> DeviceAccessEventCallbackAsync(Device device, RemoteCheckRequest accessEvent);

   /// <summary>
   /// Obtém todos os eventos de acesso do dispositivo na data atual.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="payload">Informações de com pessoas podem ser filtradas no retorno</param>
   Task<AccessEventResponse> GetEventsAsync(Device device, AccessEventRequest payload);
}
