using System.Net.Http;
using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.AccessEvent;
using tormedex.src.Mappings.Responses;
using tormedex.src.Services.ISAPI;

namespace tormedex.src.Services.AccessEvent
{
    using Device = tormedex.src.DTO.Device;

    /// <summary>
    /// Fornece métodos para realizar solicitações HTTP ao serviço da HikVision relacionadas a eventos de acesso;.
    /// </summary>
    /// <remarks>Esta classe utiliza a interface 'IIsapiService' para enviar comandos HTTP e depois processar as respostas
    /// relacionadas a eventos de acesso.</remarks>
    public class AccessEventService : IAccessEventService
    {
        /// <summary>
        /// Every request below goes through this service, which is given the device so the call
        /// targets that terminal.
        /// </summary>
        private readonly IIsapiService isapiService;
        public AccessEventService(IIsapiService apiService)
        {
            isapiService = apiService;
        }

        /// <summary>
        /// Envia identificação da pessoa no dispositivo.
        /// </summary>
        /// <param name="device">Dados do dispositivo.</param>
        /// <param name="accessEvent">Dto de indentificação da pessoa.</param>
        /// <returns>Retorna uma resposta JSON</returns>
        public async Task<GenericResponseJson> DeviceAccessEventCallbackAsync(Device device, RemoteCheckRequest accessEvent)
        {
            // remoteCheck answers a terminal's pending verification. It is sent as PUT with
            // format=json, so the reply is parsed as GenericResponseJson.
            string url = Utils.UrlMaker.BuildUrl(device, Routes.IsapiRoutes.PUT_REMOTE_CHECK);
            return await isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, accessEvent);
        }

        /// <summary>
        /// Busca os eventos de acesso de uma determinada pessoa.
        /// </summary>
        /// <param name="device">Dados do dispositivo.</param>
        /// <param name="payload">Dados necessários para a pesquisa.</param>
        /// <returns>Retorna uma resposta JSON com os dados da pessoa.</returns>
        public async Task<AccessEventResponse> GetEventsAsync(Device device, AccessEventRequest payload)
        {
            // The event search is a POST whose body carries the search criteria. The reply is
            // parsed from the AcsEvent wrapper.
            string url = Utils.UrlMaker.BuildUrl(device, Routes.IsapiRoutes.POST_SEARCH_ACCESS_EVENTS);
            return await isapiService.SendAsync<AccessEventResponse>(device, HttpMethod.Post, url, payload);
        }
    }
}
