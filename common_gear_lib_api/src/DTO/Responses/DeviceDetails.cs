/*
 * Holds device hardware and firmware details with no JSON attributes; DeviceCommon stores it as a
 * JsonIgnore property.
 */
namespace common_gear_lib_api.src.DTO.Responses;

public class DeviceDetails
{
    public string? Model { get; set; }
    public string? FirmwareVersion { get; set; }
    public string? BuildVersion { get; set; }
    public string? MacAddress { get; set; }
    public string? SerialNumber { get; set; }
    public bool SaveRegistrationImage { get; set; }

}
