/*
 * Holds a device's user type capability string, null until set.
 */
namespace tormedex.src.DTO
{
    public class DeviceHikvisionCapabilities
    {
        public string UserTypeCapability { get; set; } = null;
    }
}
