/*
 * Wraps device settings as single ISAPI HTTP calls. Each method builds a URL from the device and a
 * fixed path with UrlMaker.BuildUrl, then passes the device, HTTP method, URL and an optional body
 * to the injected IIsapiService.SendAsync. The generic type argument decides what type the reply
 * is read into. The class holds no state besides that service and imposes no call order, though a
 * read-modify-write of a setting means a Get followed by a Put of the edited object to the same
 * path.
 */
using System.Net.WebSockets;
using tormedex.src.DTO;
using tormedex.src.Mappings.Generics;
using tormedex.src.Mappings.Requests;
using tormedex.src.Mappings.Requests.ConfigureEventServer;
using tormedex.src.Mappings.Responses;
using tormedex.src.Mappings.Responses.IDS2CD7A46G0PIZHS;
using tormedex.src.Services.ISAPI;
using tormedex.src.Utils;
using security_gear_lib_api.src.Logging;
using Newtonsoft.Json;
using System.Text.Json.Nodes;
using common_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Enumerators;

namespace tormedex.src.Services.Device
{
    using Device = tormedex.src.DTO.Device;

    /// <summary>
    /// Device-level calls: login, device information, time, event server, access control, remote
    /// check and attendance settings.
    /// </summary>
    public class HikvisionService : IHikvisionService
    {
        /// <summary>
        /// Every request goes through this service, so transport and reply parsing happen there
        /// rather than in this class.
        /// </summary>
        private readonly IIsapiService _isapiService;

        public HikvisionService(IIsapiService apiService)
        {
            // Stored without a null check, so a null service only shows up when a method first
            // calls SendAsync.
            _isapiService = apiService;
        }
        /// <summary>
        /// Uses GET on the user check path, so the device's answer to the request itself decides
        /// the login outcome.
        /// </summary>
        public async Task<LoginResponse?> LoginAsync(Device device)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/Security/userCheck");
            // Terminals in LPR mode answer the user check in a different shape, so their reply is
            // read as LPRLoginResponse and only its status and status code are copied over.
            if (device.DeviceOperationMode == DeviceOperationType.LprVehicle)
            {
                // Any LPR reply fields other than status and status code are dropped when the
                // result is built below.
                LPRLoginResponse? lprResponse = await _isapiService.SendAsync<LPRLoginResponse?>(device, HttpMethod.Get, url);
                if (lprResponse != null)
                {
                    return new LoginResponse
                    {
                        Status = lprResponse.Status,
                        StatusCode = lprResponse.StatusCode
                    };
                }

            }
            // Also reached when the LPR attempt returns null, so an LPR device gets a second
            // request read as a plain LoginResponse.
            return await _isapiService.SendAsync<LoginResponse?>(device, HttpMethod.Get, url);
        }
        public async Task<DeviceInfoResponse?> DeviceInfoAsync(Device device)
        {

            // Read-only GET with no body; the reply is returned as SendAsync gives it, with no
            // checks here.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/System/deviceInfo");
            return await _isapiService.SendAsync<DeviceInfoResponse?>(device, HttpMethod.Get, url);
        }

        public async Task<GenericResponseXml?> ConfigureEventServerAsync(Device device, ConfigureEventServerRequest request)
        {
            // The event server and time endpoints reply in XML, hence GenericResponseXml where the
            // other setters get GenericResponseJson.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/Event/notification/httpHosts");
            // The request object is sent as the PUT body, and its shape must match what the
            // notification hosts path accepts.
            return await _isapiService.SendAsync<GenericResponseXml?>(device, HttpMethod.Put, url, request);
        }

        public async Task<GenericResponseJson?> PutAccessControlSettingsAsync(Device device, AccessConfiguration request)
        {
            // Same URL as GetAccessControlSettingsAsync, so an AccessConfiguration read there can
            // be edited and sent back here.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/AcsCfg?format=json");
            return await _isapiService.SendAsync<GenericResponseJson?>(device, HttpMethod.Put, url, request);
        }
        public async Task<AccessConfiguration?> GetAccessControlSettingsAsync(Device device)
        {

            // Returns the same AccessConfiguration type that PutAccessControlSettingsAsync takes
            // as its body.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/AcsCfg?format=json");
            return await _isapiService.SendAsync<AccessConfiguration?>(device, HttpMethod.Get, url);
        }

        public async Task<GenericResponseJson?> PutRemoteCheckSettingsAsync(Device device, RemoteCheckSettings request)
        {
            // Shares its path with GetRemoteCheckSettingsAsync; the body type is the same
            // RemoteCheckSettings that the getter returns.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/remoteCheckCfg?format=json");
            return await _isapiService.SendAsync<GenericResponseJson?>(device, HttpMethod.Put, url, request);
        }

        public async Task<RemoteCheckSettings?> GetRemoteCheckSettingsAsync(Device device)
        {
            // The GET counterpart of PutRemoteCheckSettingsAsync, read into the type that the
            // setter sends.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/remoteCheckCfg?format=json");
            return await _isapiService.SendAsync<RemoteCheckSettings?>(device, HttpMethod.Get, url);
        }

        public async Task<GenericResponseXml?> TimeSyncAsync(Device device, UpdateDateTimeRequest request)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/System/time");
            // The new time is carried only in the request body, and the URL holds no parameters.
            return await _isapiService.SendAsync<GenericResponseXml?>(device, HttpMethod.Put, url, request);
        }

        public async Task<GetPeopleCapabilities?> GetPeopleCapabilitiesAsync(Device device)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/UserInfo/capabilities?format=json");
            // Queries what the user-info endpoints accept, not any user data.
            return await _isapiService.SendAsync<GetPeopleCapabilities?>(device, HttpMethod.Get, url);
        }

        /// <summary>
        /// keyCfg is placed into the path unchecked; which keys exist is decided by the device.
        /// </summary>
        public async Task<AttendanceSettings?> GetAttendanceSettingsAsync(Device device, int keyCfg)
        {
            // With keyCfg 2 the path is "/ISAPI/AccessControl/keyCfg/2/attendance?format=json"; a
            // negative value such as -1 is written as "-1".
            string specificEndpoint = $"/ISAPI/AccessControl/keyCfg/{keyCfg}/attendance?format=json";
            
            string url = UrlMaker.BuildUrl(device, specificEndpoint);
            return await _isapiService.SendAsync<AttendanceSettings?>(device, HttpMethod.Get, url);
        }

        public async Task<GenericResponseJson?> PutAttendanceSettingsAsync(Device device, int keyCfg, AttendanceSettings requestBody)
        {
            // Built exactly as in GetAttendanceSettingsAsync, so the same keyCfg reads and writes
            // one key's settings.
            string specificEndpoint = $"/ISAPI/AccessControl/keyCfg/{keyCfg}/attendance?format=json";

            string url = UrlMaker.BuildUrl(device, specificEndpoint);
            return await _isapiService.SendAsync<GenericResponseJson?>(device, HttpMethod.Put, url, requestBody);
        }

        public async Task<AttendanceMode?> GetAttendanceCapabilitiesAsync(Device device)
        {
            // The capability reply is read into AttendanceMode, the same type
            // GetAttendanceModeAsync returns, rather than a dedicated capabilities type.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/keyCfg/attendance/capabilities?format=json");
            return await _isapiService.SendAsync<AttendanceMode?>(device, HttpMethod.Get, url);
        }

        /// <summary>
        /// The capability queries return dynamic because their reply has no mapped type; callers
        /// read fields by name.
        /// </summary>
        public async Task<dynamic?> GetAttendanceModeCapabilitiesAsync(Device device)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/Configuration/attendanceMode/capabilities?format=json");
            return await _isapiService.SendAsync<dynamic?>(device, HttpMethod.Get, url);
        }

        public async Task<dynamic?> GetAttendanceWeekPlanCapabilitiesAsync(Device device)
        {
            // As with the mode capabilities, the reply is dynamic, so a missing field only shows
            // up when a caller reads it.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/Attendance/weekPlan/capabilities?format=json");
            return await _isapiService.SendAsync<dynamic?>(device, HttpMethod.Get, url);
        }

        public async Task<AttendanceMode?> GetAttendanceModeAsync(Device device)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/Configuration/attendanceMode?format=json");
            // The GET half of the mode pair; PutAttendanceModeAsync sends the same type back to
            // the same path.
            return await _isapiService.SendAsync<AttendanceMode?>(device, HttpMethod.Get, url);
        }

        public async Task<GenericResponseJson?> PutAttendanceModeAsync(Device device, AttendanceMode requestBody)
        {
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/Configuration/attendanceMode?format=json");
            // The body is the whole AttendanceMode object, read into GenericResponseJson like the
            // other JSON setters.
            return await _isapiService.SendAsync<GenericResponseJson?>(device, HttpMethod.Put, url, requestBody);
        }


        public async Task<AttendancePlanTemplateList?> GetAttendancePlanTemplateAsync(Device device)
        {
            // Unlike the other attendance calls this path has no format=json query.
            string url = UrlMaker.BuildUrl(device, "/ISAPI/AccessControl/Attendance/planTemplate");
            // Reads the whole template list in one call, while PutAttendancePlanTemplateAsync
            // writes a single template by id.
            return await _isapiService.SendAsync<AttendancePlanTemplateList?>(device, HttpMethod.Get, url);
        }

        /// <summary>
        /// The template id goes into the path; the same id is expected to match the one inside the
        /// body.
        /// </summary>
        public async Task<GenericResponseJson?> PutAttendancePlanTemplateAsync(Device device, int planTemplateId, AttendancePlanTemplate requestBody)
        {
            // With planTemplateId 3 the path becomes
            // "/ISAPI/AccessControl/Attendance/planTemplate/3?format=json", and format=json is
            // present here even though the list path above has none.
            string specificEndpoint = $"/ISAPI/AccessControl/Attendance/planTemplate/{planTemplateId}?format=json";

            string url = UrlMaker.BuildUrl(device, specificEndpoint);
            return await _isapiService.SendAsync<GenericResponseJson?>(device, HttpMethod.Put, url, requestBody);
        }


        public async Task<AttendanceWeekPlan?> GetAttendanceWeekPlanAsync(Device device, int weekPlanId)
        {
            // With weekPlanId 1 the path is
            // "/ISAPI/AccessControl/Attendance/weekPlan/1?format=json"; the id is not
            // range-checked here.
            string specificEndpoint = $"/ISAPI/AccessControl/Attendance/weekPlan/{weekPlanId}?format=json";

            string url = UrlMaker.BuildUrl(device, specificEndpoint);
            return await _isapiService.SendAsync<AttendanceWeekPlan?>(device, HttpMethod.Get, url);
        }

        public async Task<GenericResponseJson?> PutAttendanceWeekPlanAsync(Device device, int weekPlanId, AttendanceWeekPlan requestBody)
        {
            // The path is identical to GetAttendanceWeekPlanAsync, so a plan read there with a
            // given id can be edited and written back with the same id.
            string specificEndpoint = $"/ISAPI/AccessControl/Attendance/weekPlan/{weekPlanId}?format=json";

            string url = UrlMaker.BuildUrl(device, specificEndpoint);
            return await _isapiService.SendAsync<GenericResponseJson?>(device, HttpMethod.Put, url, requestBody);
        }
    }
}
