/*
 * Holds five device model names as string constants, keeping their exact spelling in one place.
 */
namespace tormedex.src.Mappings.DeviceDetails;

public class DeviceModelDetails
{
    public const string DS_TCG405_E_MODEL = "DS-TCG405-E";

    public const string DS_TCG406_E_MODEL = "DS-TCG406-E";

    public const string IDS_2CD7A46G0_P_IZHS_MODEL = "iDS-2CD7A46G0/P-IZHS";

    public const string DS_K1T341_MODEL = "DS-K1T341";

    public const string DS_K1T342_MODEL = "DS-K1T342";
}
