/*
 * Maps one attendance plan template from the device's JSON with Newtonsoft. The nested
 * AttendancePlan type is also used as the element type of the template list.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// One attendance plan template of the device (/ISAPI/AccessControl/Attendance/planTemplate/{n}).
    /// </summary>
    public class AttendancePlanTemplate
    {
        #region Atributos
        /// <summary>
        /// If the wrapper key is missing, this stays null.
        /// </summary>
        [JsonProperty("AttendancePlanTemplate")]
        public AttendancePlan? AttendancePlanItem { get; set; }
        #endregion

        #region Classes
        public class AttendancePlan
        {
            /// <summary>
            /// If the key is missing, this stays false.
            /// </summary>
            [JsonProperty("enable")]
            public bool Enable { get; set; }

            [JsonProperty("property")]
            public string? Property { get; set; }

            [JsonProperty("templateName")]
            public string? TemplateName { get; set; }

            /// <summary>
            /// If the key is missing, this stays 0.
            /// </summary>
            [JsonProperty("weekPlanNo")]
            public int WeekPlanNo { get; set; }
        }
        #endregion
    }
}
