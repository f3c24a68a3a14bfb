using security_gear_lib_api.src.Enumerators;

using common_gear_lib_api.src.Config;

namespace common_gear_lib_api.src.Helpers;

public static class EventUtils
{
    /// <summary>
    /// Returns "S" when the punch lies within the module's window of now, else "N"; the window is 4
    /// minutes for PontoSoft and 1 minute otherwise.
    /// </summary>
    public static string IsOnlinePointRegister(DateTime registerDateTime)
    {
        try
        {
            // Both sides are read as local time, so a registerDateTime in UTC would shift the
            // difference by the UTC offset.
            var timeDifference = DateTime.Now - registerDateTime;
            var minutesDifference = timeDifference.TotalMinutes;
            var threshold = AppConfig.Instance.SystemModule == SystemModule.PontoSoft ? 4d : 1d;
            // Abs also accepts punches slightly in the future, for example 0.5 minutes ahead
            // counts as online.
            return Math.Abs(minutesDifference) <= threshold ? "S" : "N";
        }
        catch (Exception ex)
        {
            throw new Exception("Não foi possível operacionalizar a data de registro e compará-la com a data atual para determinar se o registro é online ou offline", ex);
        }
    }
}
