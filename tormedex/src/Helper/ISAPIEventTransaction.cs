/*
 * Classifies device event minor codes: two predicates test membership in fixed code sets, a method
 * returns the wider set as a list, and a switch turns a code into a status string. Each set mixes
 * named Enums.EventTransaction members with the bare codes 38, 39, 40 and 41, so all values are
 * compared as plain ints.
 */
namespace tormedex.src.Helper;

public class ISAPIEventTransaction
{
    /// <summary>
    /// Narrower of the two filters: every code accepted here is also accepted by
    /// IsImplementedEvents, while the lock, door and alarm codes accepted there return false here.
    /// </summary>
    public static bool IsAccessEvent(int minorEventType)
    {
        if (minorEventType == (int)Enums.EventTransaction.BY_BIOMETRIC ||
            minorEventType == (int)Enums.EventTransaction.AUTHENTICATION_FAILED_WITHOUT_CLOSING_ACCESS ||
            minorEventType == (int)Enums.EventTransaction.BY_AUTHORIZED ||
            minorEventType == 40 ||
            minorEventType == 41 ||
            minorEventType == 38 ||
            minorEventType == 39 ||
            minorEventType == (int)Enums.EventTransaction.INVALID_PASSWORD_ENTER ||
            minorEventType == (int)Enums.EventTransaction.TAMPER_DETECTED ||
            minorEventType == (int)Enums.EventTransaction.INVALID_QRCODE_ENTER)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Accepts the same seventeen codes that GetValidAccessEvent lists, in the same order; adding a
    /// code to one without the other makes the check and the list disagree.
    /// </summary>
    public static bool IsImplementedEvents(int minorEventType)
    {
        if (minorEventType == (int)Enums.EventTransaction.BY_BIOMETRIC ||
            minorEventType == (int)Enums.EventTransaction.AUTHENTICATION_FAILED_WITHOUT_CLOSING_ACCESS ||
            minorEventType == (int)Enums.EventTransaction.BY_AUTHORIZED ||
            minorEventType == 40 ||
            minorEventType == 41 ||
            minorEventType == 38 ||
            minorEventType == 39 ||
            minorEventType == (int)Enums.EventTransaction.INVALID_PASSWORD_ENTER ||
            minorEventType == (int)Enums.EventTransaction.LOCKED_STATE ||
            minorEventType == (int)Enums.EventTransaction.LOCKED_STATE_AUTOMATICALLY_CLEARED ||
            minorEventType == (int)Enums.EventTransaction.TAMPER_DETECTED ||
            minorEventType == (int)Enums.EventTransaction.INVALID_QRCODE_ENTER ||
            minorEventType == (int)Enums.EventTransaction.DOOR_OPENED ||
            minorEventType == (int)Enums.EventTransaction.BY_FORCING_THE_DOOR_OPEN ||
            minorEventType == (int)Enums.EventTransaction.CLOSE_DOOR_BECAUSE_OPEN_TIMEOUT ||
            minorEventType == (int)Enums.EventTransaction.ALARM_TRIGGERED ||
            minorEventType == (int)Enums.EventTransaction.ALARM_DISABLED)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps a code to a numeric status text; several codes share one status, so BY_BIOMETRIC and
    /// BY_AUTHORIZED both give "41", and a code with no matching arm gives an empty string rather
    /// than throwing.
    /// </summary>
    public static string GetStatusByISAPIEvent(int minorEventType)
    {
        // ACCESS_TIMEOUT gets status "42" here even though neither filter above accepts it.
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
    /// Builds a new list on each call, so a caller can change the returned list without affecting
    /// later callers.
    /// </summary>
    public static List<int> GetValidAccessEvent()
    {
        return
        [
            (int)Enums.EventTransaction.BY_BIOMETRIC,
            (int)Enums.EventTransaction.AUTHENTICATION_FAILED_WITHOUT_CLOSING_ACCESS,
            (int)Enums.EventTransaction.BY_AUTHORIZED,
            40,
            41,
            38,
            39,
            (int)Enums.EventTransaction.INVALID_PASSWORD_ENTER,
            (int)Enums.EventTransaction.LOCKED_STATE,
            (int)Enums.EventTransaction.LOCKED_STATE_AUTOMATICALLY_CLEARED,
            (int)Enums.EventTransaction.TAMPER_DETECTED,
            (int)Enums.EventTransaction.INVALID_QRCODE_ENTER,
            (int)Enums.EventTransaction.DOOR_OPENED,
            (int)Enums.EventTransaction.BY_FORCING_THE_DOOR_OPEN,
            (int)Enums.EventTransaction.CLOSE_DOOR_BECAUSE_OPEN_TIMEOUT,
            (int)Enums.EventTransaction.ALARM_TRIGGERED,
            (int)Enums.EventTransaction.ALARM_DISABLED
        ];
    }
}
