/*
 * Wraps fingerprint enrolment, retrieval, remote capture and deletion on a device as ISAPI calls
 * through the injected IIsapiService. Each method builds the address from the device with UrlMaker
 * and sends the request object as the body with the chosen verb. It returns SendAsync's result
 * typed as the expected response, or null when SendAsync gives none.
 */
using tormedex.src.DTO;
using tormedex.src.Services.ISAPI;
using tormedex.src.Mappings.Requests.Fingerprint;
using tormedex.src.Mappings.Responses.Fingerprint;
using tormedex.src.Utils;
using System.IO;
using tormedex.src.Mappings.Responses;

namespace tormedex.src.Services.FingerprintBiometrics
{
    using Device = tormedex.src.DTO.Device;

    public class FingerprintBiometricsService : IFingerprintBiometricsService
    {
        private readonly IIsapiService _isapiService;

        public FingerprintBiometricsService(IIsapiService apiService)
        {
            _isapiService = apiService;
        }

        public async Task<AddFingerprintResponse?> PostFingerprintAsync(Device device, AddFingerprintRequest fingerprintRequest)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/FingerPrint/SetUp?format=json");

            return await _isapiService.SendAsync<AddFingerprintResponse>(device, HttpMethod.Post, url, fingerprintRequest);
        }

        /// <summary>
        /// Retrieval is a POST to the FingerPrintUpload path, with its criteria in the body, rather
        /// than a GET.
        /// </summary>
        public async Task<GetFingerprintResponse?> GetFingerprintAsync(Device device, GetFingerprintRequest fingerprintRequest)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/FingerPrintUpload?format=json");

            return await _isapiService.SendAsync<GetFingerprintResponse>(device, HttpMethod.Post, url, fingerprintRequest);
        }

        /// <summary>
        /// The capture path has no format=json, and the reply is handed back as a raw Stream for
        /// the caller to read.
        /// </summary>
        public async Task<Stream?> CaptureFingerprintRemotelyAsync(Device device, AddFingerprintRemotelyRequest fingerprintRequest)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/CaptureFingerPrint");

            return await _isapiService.SendAsync<Stream?>(device, HttpMethod.Post, url, fingerprintRequest);
        }

        /// <summary>
        /// Deletion is sent as PUT with the request in the body.
        /// </summary>
        public async Task<GenericResponseJson?> DeleteFingerprintAsync(Device device, RemoveFingerprintRequest fingerprintRequest)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/FingerPrint/Delete?format=json");

            return await _isapiService.SendAsync<GenericResponseJson?>(device, HttpMethod.Put, url, fingerprintRequest);
        }
    }
}
