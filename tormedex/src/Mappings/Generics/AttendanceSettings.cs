/*
 * Maps the attendance JSON of one device key with Newtonsoft. The payload sits inside one
 * Attendance wrapper object.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// Attendance status of one device key (/ISAPI/AccessControl/keyCfg/{n}/attendance).
    /// </summary>
    public class AttendanceSettings
    {
        #region Atributos
        /// <summary>
        /// If the Attendance key is missing, this stays null.
        /// </summary>
        [JsonProperty("Attendance")]
        public Attendance? AttendanceItem { get; set; }
        #endregion

        #region Classes
        /// <summary>
        /// This type is distinct from AttendanceMode.Attendance, although the name is the same.
        /// </summary>
        public class Attendance
        {
            [JsonProperty("enable")]
            public bool Enable { get; set; }

            [JsonProperty("attendanceStatus")]
            public string? AttendanceStatus { get; set; }

            [JsonProperty("label")]
            public string? Label { get; set; }
        }
        #endregion
    }
}
