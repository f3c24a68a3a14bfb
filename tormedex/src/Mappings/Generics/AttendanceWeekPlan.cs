/*
 * Maps the JSON body of one attendance week plan for Newtonsoft.Json: a single AttendanceWeekPlan
 * wrapper holding the enable flag and the plan entries.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// One attendance week plan of the device (/ISAPI/AccessControl/Attendance/weekPlan/{n}).
    /// </summary>
    public class AttendanceWeekPlan
    {
        #region Atributos
        [JsonProperty("AttendanceWeekPlan")]
        public AttendanceWeek? AttendanceWeekPlanItem { get; set; }
        #endregion

        #region Classes
        public class AttendanceWeek
        {
            [JsonProperty("enable")]
            public bool Enable { get; set; }

            /// <summary>
            /// Entries are typed only as object, so no fields inside each entry are mapped.
            /// </summary>
            [JsonProperty("WeekPlanCfg")]
            public List<object>? WeekPlanCfg { get; set; }
        }
        #endregion
    }
}
