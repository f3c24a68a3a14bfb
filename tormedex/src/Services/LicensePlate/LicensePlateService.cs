using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.LicensePlate;
using tormedex.src.Mappings.Responses;
using tormedex.src.Services.ISAPI;
using tormedex.src.Utils;
using System.Net.Http;

namespace tormedex.src.Services.LicensePlate {
    using Device = tormedex.src.DTO.Device;

    /// <summary>
    /// Service responsável por realizar toda a manipulação das rotas de Placas Veiculares (Método GET, PUT, POST, DELETE)
    /// Na rota PUT podemos fazer o envio/alteração de placas
    /// Na rota POST, representando uma pesquisa por valor específico, podemos obter as placas
    /// Na rota DELETE, podemos fazer a deleção de placas
    /// </summary>
    public class LicensePlateService : ILicensePlateService {

        private readonly IIsapiService _isapiService;

        public LicensePlateService(IIsapiService apiService) {
            _isapiService = apiService;
        }

        /// <summary>
        /// Método responsável por se comunicar com a ISAPI para adicionar placas veiculares
        /// </summary>
        /// <param name="device">Objeto que contém os dados do dispositivo para implementação da URL principal</param>
        /// <param name="licensePlateRequest">Objeto que contém os dados da placa veicular que será enviada ao dispositivo</param>
        /// <returns>Objeto que possui os dados das Placas (sucesso ou erro)</returns>
        /// <exception cref="InvalidResponseException">Quando o objeto retornado pela ISAPI é inválido ou não existe (nulo)</exception>
        public async Task<GenericResponseJson?> AddLicensePlateAsync(Device device, AddLicensePlateRequest licensePlateRequest) {
            // Always channel 1 of the device.
            var serviceUrl = "/ISAPI/Traffic/channels/1/licensePlateAuditData/record?format=json";
            var url = UrlMaker.BuildUrl(device, serviceUrl);

            // Sent as PUT, so licensePlateRequest must not be null.
            return await _isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, licensePlateRequest);
        }

        /// <summary>
        /// Método responsável por se comunicar com a ISAPI para consultar placas veiculares
        /// </summary>
        /// <param name="device">Objeto que contém os dados do dispositivo para implementação da URL principal</param>
        /// <param name="licensePlateRequest">Objeto que contém os dados da placa veicular</param>
        /// <returns>Objeto que possui os dados das Placas retornados pela ISAPI</returns>
        /// <exception cref="InvalidResponseException">Quando o objeto retornado pela ISAPI é inválido ou não existe (nulo)</exception>
        public async Task<T?> GetLicensePlateAsync<T>(Device device, object licensePlateRequest) {
            // This path has no format=json. The serializer is chosen from the request object, and
            // SendAsync decodes the response by its Content-Type, so T must match the format the
            // device answers in.
            var serviceUrl = "/ISAPI/Traffic/channels/1/searchLPListAudit";
            var url = UrlMaker.BuildUrl(device, serviceUrl);

            return await _isapiService.SendAsync<T>(device, HttpMethod.Post, url, licensePlateRequest);
        }

        /// <summary>
        /// Método responsável por se comunicar com a ISAPI para deletar placas veiculares
        /// </summary>
        /// <param name="device">Objeto que contém os dados do dispositivo para implementação da URL principal</param>
        /// <param name="licensePlateRequest">Objeto que contém os dados da placa veicular</param>
        /// <returns>Objeto que possui os dados das Placas (sucesso ou erro)</returns>
        /// <exception cref="InvalidResponseException">Quando o objeto retornado pela ISAPI é inválido ou não existe (nulo)</exception>
        public async Task<GenericResponseJson?> DeleteLicensePlateAsync(Device device, object licensePlateRequest) {
            // Deletion uses PUT with a body, not HTTP DELETE, on the same fixed channel 1.
            var serviceUrl = "/ISAPI/Traffic/channels/1/DelLicensePlateAuditData?format=json";
            var url = UrlMaker.BuildUrl(device, serviceUrl);

            return await _isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, licensePlateRequest);
        }
    }
}
