using tormedex.src.Mappings.Requests.User;
using tormedex.src.Mappings.Responses;
using tormedex.src.DTO;
using tormedex.src.Services.ISAPI;
using tormedex.src.Utils;
using static System.Net.Mime.MediaTypeNames;
using System.Net.Http;

namespace tormedex.src.Services.Person {
    using Device = tormedex.src.DTO.Device;

    /// <summary>
    /// Service responsável por realizar toda a manipulação das rotas de Pessoas (Método GET, PUT, POST, DELETE)
    /// Na rota POST podemos fazer a pesquisa de usuários
    /// Na rota PUT podemos fazer o envio/alteração de pessoas
    /// Na rota DELETE, podemos fazer a deleção de pessoas
    /// </summary>
    public class PersonService : IPersonService {

        private readonly IIsapiService _isapiService;

        public PersonService(IIsapiService apiService) {
            _isapiService = apiService;
        }

        /// <summary>
        /// Método responsável por se comunicar com a ISAPI para consultar pessoas
        /// </summary>
        /// <param name="person">Objeto que contém os dados da consulta da pessoa</param>
        /// <returns>Objeto que possui os dados das pessoas retornados pela ISAPI</returns>
        /// <exception cref="InvalidResponseException">Quando o objeto retornado pela ISAPI é inválido ou não existe (nulo)</exception>
        public async Task<GetPersonResponse?> GetPeopleAsync(Device device, GetPersonRequest person) {
            // The search goes out as POST with the request object as its body. SendAsync rejects a
            // null body for POST.
            var serviceUrl = $"/ISAPI/AccessControl/UserInfo/Search?format=json";
            var url = UrlMaker.BuildUrl(device, serviceUrl);

            return await _isapiService.SendAsync<GetPersonResponse>(device, HttpMethod.Post, url, person);
        }

        /// <summary>
        /// Método responsável por se comunicar com a ISAPI para modificar/inserir pessoas
        /// </summary>
        /// <param name="person">Objeto que contém os dados da pessoa</param>
        /// <returns>Objeto que possui os dados das pessoas retornados pela ISAPI</returns>
        /// <exception cref="InvalidResponseException">Quando o objeto retornado pela ISAPI é inválido ou não existe (nulo)</exception>
        public async Task<GenericResponseJson?> SynchronizePeopleAsync(Device device, AddPersonRequest person) {
            var serviceUrl = "";

            // IsExistingPerson is compared with true, so false or null sends the person to SetUp
            // as a new record.
            if (person.IsExistingPerson == true) {
                serviceUrl = "/ISAPI/AccessControl/UserInfo/Modify?format=json";
            }
            else {
                serviceUrl = "/ISAPI/AccessControl/UserInfo/SetUp?format=json";
            }

            var url = UrlMaker.BuildUrl(device, serviceUrl);

            // Modify and SetUp both use PUT, so person must not be null.
            return await _isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, person);
        }

        /// <summary>
        /// Método responsável por se comunicar com a ISAPI para deletar pessoas
        /// </summary>
        /// <param name="person">Objeto que contém os dados da pessoa</param>
        /// <returns>Objeto que possui os dados das pessoas retornados pela ISAPI</returns>
        /// <exception cref="InvalidResponseException">Quando o objeto retornado pela ISAPI é inválido ou não existe (nulo)</exception>
        public async Task<GenericResponseJson?> DeletePeopleAsync(Device device, RemovePersonRequest person) {
            var serviceUrl = $"/ISAPI/AccessControl/UserInfo/Delete?format=json";
            var url = UrlMaker.BuildUrl(device, serviceUrl);

            // Deletion uses PUT with the request in the body, not HTTP DELETE. The body is
            // required.
            return await _isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, person);
        }
    }
}
