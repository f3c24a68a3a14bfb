/*
 * Wraps face-library and face-capture operations on a device as ISAPI calls through the injected
 * IIsapiService. Most methods build the device address with UrlMaker, pick the HTTP verb and pass
 * the request object as the body. The type argument given to SendAsync sets how the reply comes
 * back: a parsed JSON model, a MimeDataResponse or a raw Stream.
 */
using tormedex.src.DTO;
using tormedex.src.Services.ISAPI;
using tormedex.src.Utils;
using tormedex.src.Mappings.Requests.Face;
using tormedex.src.Mappings.Responses.Face;
using System.Net.Http.Headers;
using System.Dynamic;
using tormedex.src.Mappings.Responses;
using security_gear_lib_api.src.Logging;

namespace tormedex.src.Services.FacialBiometrics
{
    using Device = tormedex.src.DTO.Device;

    public class FacialBiometricsService : IFacialBiometricsService
    {
        private readonly IIsapiService _isapiService;

        public FacialBiometricsService(IIsapiService apiService)
        {
            _isapiService = apiService;
        }

        public async Task<GetFaceResponse?> GetFacesAsync(Device device, GenericFaceRequest faceRequest)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/Intelligent/FDLib/FDSearch?format=json");

            return await _isapiService.SendAsync<GetFaceResponse>(device, HttpMethod.Post, url, faceRequest);
        }

        /// <summary>
        /// Uses urlOfFace as the whole address, without UrlMaker, and sends no body, so the caller
        /// must supply a complete address.
        /// </summary>
        public async Task<Stream?> GetFaceFromUrlAsync(Device device, string urlOfFace)
        {
            return await _isapiService.SendAsync<Stream>(device, HttpMethod.Get, urlOfFace);
        }

        /// <summary>
        /// Each dictionary entry pairs a face request with its image bytes; how they are framed on
        /// the wire is left to SendAsync.
        /// </summary>
        public async Task<GenericResponseJson?> PutFaceAsync(Device device, Dictionary<GenericFaceRequest, byte[]> bodyContent)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/Intelligent/FDLib/FDSetUp?format=json");

            return await _isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, bodyContent);
        }

        public async Task<GenericResponseJson?> DeleteFaceAsync(Device device, RemoveFaceRequest faceRequest)
        {
            // The query string fixes FDID=1 and faceLibType=blackFD for every delete, and the call
            // is sent as PUT.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/Intelligent/FDLib/FDSearch/Delete?format=json&FDID=1&faceLibType=blackFD");

            return await _isapiService.SendAsync<GenericResponseJson>(device, HttpMethod.Put, url, faceRequest);
        }

        public async Task<MimeDataResponse?> CaptureFaceRemotely(Device device, AddFaceRemotelyRequest faceRequest)
        {
            // This path has no format=json, and the reply is read as a MimeDataResponse rather
            // than plain JSON.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/CaptureFaceData");

            return await _isapiService.SendAsync<MimeDataResponse>(device, HttpMethod.Post, url, faceRequest);
        }
    }
}
