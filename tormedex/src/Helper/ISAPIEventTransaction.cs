namespace tormedex.src.Helper;

public class ISAPIEventTransaction
{
    /// <summary>
    /// True only for the ten codes listed; this is a subset of the implemented events below.
    /// </summary>
    public static bool IsAccessEvent(int minorEventType)
    {
        if (minorEventType == 75 ||
            minorEventType == 76 ||
            minorEventType == 1 ||
            minorEventType == 40 ||
            minorEventType == 41 ||
            minorEventType == 38 ||
            minorEventType == 39 ||
            minorEventType == 9 ||
            minorEventType == 153 ||
            minorEventType == 181)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same set as GetValidAccessEvent; both lists must be changed together.
    /// </summary>
    public static bool IsImplementedEvents(int minorEventType)
    {
        if (minorEventType == 75 ||
            minorEventType == 76 ||
            minorEventType == 1 ||
            minorEventType == 40 ||
            minorEventType == 41 ||
            minorEventType == 38 ||
            minorEventType == 39 ||
            minorEventType == 9 ||
            minorEventType == 29 ||
            minorEventType == 30 ||
            minorEventType == 153 ||
            minorEventType == 181 ||
            minorEventType == 23 ||
            minorEventType == 25 ||
            minorEventType == 26 ||
            minorEventType == 27 ||
            minorEventType == 28)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps a minor event code to a platform status string; unmapped codes give an empty string,
    /// which callers must treat as "no status".
    /// </summary>
    public static string GetStatusByISAPIEvent(int minorEventType)
    {
        // The enum constants cover more codes than the lists in this class, so an implemented code
        // can still map to empty.
        return minorEventType switch
        {
            (int)Enums.EventTransaction.INVALID_PASSWORD_ENTER or (int)Enums.EventTransaction.INVALID_QRCODE_ENTER => "1",
            (int)Enums.EventTransaction.AUTHENTICATION_FAILED_WITHOUT_CLOSING_ACCESS => "6",
            (int)Enums.EventTransaction.ALARM_TRIGGERED => "13",
            (int)Enums.EventTransaction.ALARM_DISABLED => "14",
            (int)Enums.EventTransaction.LOCKED_STATE_AUTOMATICALLY_CLEARED => "16",
            (int)Enums.EventTransaction.LOCKED_STATE => "19",
            (int)Enums.EventTransaction.TAMPER_DETECTED => "22",
            (int)Enums.EventTransaction.BY_BIOMETRIC or (int)Enums.EventTransaction.BY_AUTHORIZED => "41",
            (int)Enums.EventTransaction.ACCESS_TIMEOUT => "42",
            (int)Enums.EventTransaction.BY_FORCING_THE_DOOR_OPEN => "54",
            (int)Enums.EventTransaction.CLOSE_DOOR_BECAUSE_OPEN_TIMEOUT => "55",
            (int)Enums.EventTransaction.DOOR_OPENED => "61",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Returns a new list on each call, so callers may change it freely.
    /// </summary>
    public static List<int> GetValidAccessEvent()
    {
        return
        [
            75,
            76,
            1,
            40,
            41,
            38,
            39,
            9,
            29,
            30,
            153,
            181,
            23,
            25,
            26,
            27,
            28
        ];
    }
}
