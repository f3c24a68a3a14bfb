/*
 * Wraps three access-control card operations on a device (search, set-up and delete) as calls to
 * fixed ISAPI JSON paths. Each method builds the full address from the device with UrlMaker. It
 * then passes the device, HTTP verb, address and request body to the injected IIsapiService and
 * returns its typed result, null included.
 */
using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.Card;
using tormedex.src.Mappings.Responses;
using tormedex.src.Services.ISAPI;
using tormedex.src.Utils;

namespace tormedex.src.Services.Card
{
    using Device = tormedex.src.DTO.Device;

    public class CardService : ICardService
    {
        private readonly IIsapiService _isapiService;

        public CardService(IIsapiService apiService)
        {
            _isapiService = apiService;
        }

        /// <summary>
        /// The search is a POST so that its criteria travel in the request body.
        /// </summary>
        public async Task<GetCardResponse?> GetCardAsync(Device device, GetCardRequest cardRequest)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/CardInfo/Search?format=json");

            return await _isapiService.SendAsync<GetCardResponse>(device, HttpMethod.Post, url, cardRequest);
        }

        public async Task<GenericResponseJson?> PutCardAsync(Device device, AddCardRequest cardRequest)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/CardInfo/SetUp?format=json");

            return await _isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, cardRequest);
        }

        /// <summary>
        /// Deletion is sent as PUT, not DELETE, with the request in the body.
        /// </summary>
        public async Task<GenericResponseJson?> DeleteCardAsync(Device device, RemoveCardRequest cardRequest)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/CardInfo/Delete?format=json");

            return await _isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, cardRequest);
        }
    }
}
