using Newtonsoft.Json;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// Every attendance plan template of the device (/ISAPI/AccessControl/Attendance/planTemplate).
    /// </summary>
    public class AttendancePlanTemplateList
    {
        #region Atributos
        [JsonProperty("AttendancePlanTemplate")]
        public List<AttendancePlanTemplate.AttendancePlan>? AttendancePlanTemplates { get; set; }
        #endregion
    }
}
