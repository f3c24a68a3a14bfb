/*
 * Maps the device's attendance-mode JSON with Newtonsoft. The payload is wrapped in one
 * AttendanceMode object holding the mode, a flag and a time value.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// Attendance mode of the device (/ISAPI/AccessControl/Configuration/attendanceMode).
    /// </summary>
    public class AttendanceMode
    {
        #region Atributos
        /// <summary>
        /// If the AttendanceMode key is missing, this stays null.
        /// </summary>
        [JsonProperty("AttendanceMode")]
        public Attendance? AttendanceModeItem { get; set; }
        #endregion

        #region Classes
        public class Attendance
        {
            /// <summary>
            /// "auto" or "disable".
            /// </summary>
            [JsonProperty("mode")]
            public string? Mode { get; set; }

            /// <summary>
            /// If the key is missing, the bool stays false.
            /// </summary>
            [JsonProperty("reqAttendanceStatus")]
            public bool AttendanceStatus { get; set; }

            /// <summary>
            /// If the key is missing, the int stays 0.
            /// </summary>
            [JsonProperty("attendanceStatusTime")]
            public int AttendanceTime { get; set; }
        }
        #endregion
    }
}
