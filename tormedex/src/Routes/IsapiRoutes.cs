/*
 * Holds the relative paths of the device's HTTP interface as compile-time string constants. A
 * caller passes one of these paths with a Device to Utils.UrlMaker.BuildUrl, then sends the
 * resulting URL through IIsapiService.SendAsync using an HTTP method it picks itself.
 * AccessEventService follows this pattern for the remote-check and event-search routes. Because
 * these are const fields, their values are copied into each calling assembly at build time, so
 * after editing a path every caller must be rebuilt.
 */
namespace tormedex.src.Routes
{
    /// <summary>
    /// These are path suffixes that UrlMaker combines with each device's address. Routes without
    /// "?format=json" are sent without that query string.
    /// </summary>
    public class IsapiRoutes
    {
        public const string DEVICE_LOGIN = "/ISAPI/Security/userCheck";

        public const string UPDATE_DATETIME = "/ISAPI/System/time";

        public const string GET_DEVICE_INFO = "/ISAPI/System/deviceInfo";

        public const string ACCESS_CONTROL_SETTINGS = "/ISAPI/AccessControl/AcsCfg?format=json";

        public const string PUT_CONFIGURE_EVENT_SERVER = "/ISAPI/Event/notification/httpHosts";

        /// <summary>
        /// AccessEventService sends this route with HttpMethod.Put and a RemoteCheckRequest body,
        /// and reads the reply as GenericResponseJson.
        /// </summary>
        public const string PUT_REMOTE_CHECK = "/ISAPI/AccessControl/remoteCheck?format=json";

        public const string CONFIGURE_REMOTE_CHECK = "/ISAPI/AccessControl/remoteCheckCfg?format=json";

        /// <summary>
        /// AccessEventService sends this route with HttpMethod.Post and an AccessEventRequest body,
        /// and reads the reply as AccessEventResponse.
        /// </summary>
        public const string POST_SEARCH_ACCESS_EVENTS = "/ISAPI/AccessControl/AcsEvent?format=json";

        public const string GET_PEOPLE_CAPABILITIES = "/ISAPI/AccessControl/UserInfo/capabilities?format=json";

        public const string PUT_ADD_PERSON = "/ISAPI/AccessControl/UserInfo/SetUp?format=json";

        public const string PUT_MODIFY_PERSON = "/ISAPI/AccessControl/UserInfo/Modify?format=json";

        public const string POST_SEARCH_PERSON = "/ISAPI/AccessControl/UserInfo/Search?format=json";

        public const string PUT_REMOVE_PERSON = "/ISAPI/AccessControl/UserInfo/Delete?format=json";

        public const string PUT_ADD_CARD = "/ISAPI/AccessControl/CardInfo/SetUp?format=json";

        public const string PUT_REMOVE_CARD = "/ISAPI/AccessControl/CardInfo/Delete?format=json";

        public const string POST_SEARCH_CARD = "/ISAPI/AccessControl/CardInfo/Search?format=json";

        public const string POST_SEARCH_FINGERPRINT = "/ISAPI/AccessControl/FingerPrintUpload?format=json";

        public const string POST_ADD_FINGERPRINT = "/ISAPI/AccessControl/FingerPrint/SetUp?format=json";

        /// <summary>
        /// Unlike the three other FingerPrint routes here, this capture path has no format=json
        /// query string.
        /// </summary>
        public const string POST_ADD_FINGERPRINT_REMOTELY = "/ISAPI/AccessControl/CaptureFingerPrint";

        public const string PUT_REMOVE_FINGERPRINT = "/ISAPI/AccessControl/FingerPrint/Delete?format=json";

        public const string PUT_REMOVE_FINGERPRINT_PROCESS = "/ISAPI/AccessControl/FingerPrint/DeleteProcess?format=json";

        /// <summary>
        /// Like the fingerprint capture route, this path has no format=json query string. The face
        /// search, add and modify routes do have it.
        /// </summary>
        public const string POST_ADD_FACE_REMOTELY = "/ISAPI/AccessControl/CaptureFaceData";

        /// <summary>
        /// PUT_REMOVE_FACE below reuses this exact path with /Delete appended. If this segment
        /// changes, that route must change as well.
        /// </summary>
        public const string POST_SEARCH_FACE = "/ISAPI/Intelligent/FDLib/FDSearch?format=json";

        public const string POST_ADD_FACE = "/ISAPI/Intelligent/FDLib/FaceDataRecord?format=json";

        public const string PUT_MODIFY_FACE = "/ISAPI/Intelligent/FDLib/FDSetUp?format=json";

        /// <summary>
        /// The query string is fixed to FDID=1 and faceLibType=blackFD, so this route always
        /// targets that one face library.
        /// </summary>
        public const string PUT_REMOVE_FACE = "/ISAPI/Intelligent/FDLib/FDSearch/Delete?format=json&FDID=1&faceLibType=blackFD";

        /// <summary>
        /// This path stops at the library root and carries only format=json. Unlike
        /// PUT_REMOVE_FACE, it names no FDID and no faceLibType.
        /// </summary>
        public const string PUT_REMOVE_ALL_FACES = "/ISAPI/Intelligent/FDLib?format=json";

        /// <summary>
        /// "&lt;planId&gt;" is a placeholder that callers must replace before sending. It is not a
        /// valid path segment as written.
        /// </summary>
        public const string SCHEDULE_PLAN = "/ISAPI/AccessControl/UserRightWeekPlanCfg/<planId>?format=json";

        /// <summary>
        /// This route uses the same "&lt;planId&gt;" placeholder and needs the same substitution.
        /// </summary>
        public const string LINK_SCHEDULING_GROUP = "/ISAPI/AccessControl/UserRightPlanTemplate/<planId>?format=json";

        public const string SCHEDULE_PLAN_CAPABILITY = "/ISAPI/AccessControl/UserRightWeekPlanCfg/capabilities?format=json";

        // VEICULOS
        public const string POST_SEARCH_LICENSE_PLATES = "/ISAPI/Traffic/channels/1/searchLPListAudit";

        /// <summary>
        /// Like the search route above, the remove and add plate routes fix channel 1 in the path,
        /// so all three always address that channel.
        /// </summary>
        public const string PUT_REMOVE_LICENSE_PLATES = "/ISAPI/Traffic/channels/1/DelLicensePlateAuditData?format=json";

        public const string PUT_ADD_LICENSE_PLATES = "/ISAPI/Traffic/channels/1/licensePlateAuditData/record?format=json";

        public const string GET_ATTENDANCE_CAPABILITIES = "/ISAPI/AccessControl/keyCfg/attendance/capabilities?format=json";

        public const string GET_ATTENDANCE_MODE_CAPABILITIES = "/ISAPI/AccessControl/Configuration/attendanceMode/capabilities?format=json";

        public const string GET_ATTENDANCE_WEEK_PLAN_CAPABILITIES = "/ISAPI/AccessControl/Attendance/weekPlan/capabilities?format=json";

        /// <summary>
        /// This is the capabilities path from the route two lines up without its /capabilities
        /// segment.
        /// </summary>
        public const string ATTENDANCE_MODE = "/ISAPI/AccessControl/Configuration/attendanceMode?format=json";

        /// <summary>
        /// These plan-template, week-plan and keyCfg paths have no query string at all, so they are
        /// sent without format=json.
        /// </summary>
        public const string ATTENDANCE_PLAN_TEMPLATE = "/ISAPI/AccessControl/Attendance/planTemplate";

        public const string ATTENDANCE_WEEK_PLAN = "/ISAPI/AccessControl/Attendance/weekPlan";

        public const string ATTENDANCE_SETTINGS = "/ISAPI/AccessControl/keyCfg";

        /// <summary>
        /// This path also has no format=json query string.
        /// </summary>
        public const string ALERT_STREAM = "/ISAPI/Event/notification/alertStream";

        /// <summary>
        /// Unlike the others, this route is not under /ISAPI.
        /// </summary>
        public const string EVENT_REGISTRATION = "/eventRegistration";
    }
}
