using security_gear_lib_api.src.Enumerators;
using tormedex.src.Facade;

namespace tormedex.src.Mappings.Registry;

public static class CommandHandlerRegistry
{
    /// <summary>
    /// Builds a new dictionary on every call, so callers may modify the result without affecting
    /// others. A lookup is keyed by brand and command number together, so the same number can route
    /// differently per brand. Several numbers may share one facade type; that facade must handle
    /// all of them. An unlisted pair has no entry, so lookups on it fail or find nothing. Adding a
    /// duplicate key throws when the dictionary is built.
    /// </summary>
    public static Dictionary<(SystemModule SystemModule, int Distributor), Type> GetMappings() =>
        new()
        {
            { (SystemModule.HikVision, 1), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.HikVision, 3), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.HikVision, 11), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.HikVision, 13), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.HikVision, 21), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.HikVision, 23), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.HikVision, 200), typeof(DeviceFacade) },
            { (SystemModule.HikVision, 201), typeof(PersonFacade) },
            { (SystemModule.HikVision, 206), typeof(LicensePlateFacade) },
            { (SystemModule.HikVision, 207), typeof(LicensePlateFacade) },
            { (SystemModule.HikVision, 208), typeof(AccessEventFacade) },
            { (SystemModule.HikVision, 210), typeof(FacialBiometricsFacade) },
            { (SystemModule.HikVision, 211), typeof(FacialBiometricsFacade) },
            { (SystemModule.HikVision, 212), typeof(FacialBiometricsFacade) },
            { (SystemModule.HikVision, 213), typeof(PersonFacade) },
            { (SystemModule.HikVision, 220), typeof(FacialBiometricsFacade) },
            { (SystemModule.HikVision, 221), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.Intelbras, 100), typeof(DeviceFacade) },
            { (SystemModule.Intelbras, 103), typeof(AccessEventFacade) },
            { (SystemModule.Intelbras, 108), typeof(PersonFacade) },
            { (SystemModule.Intelbras, 110), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.Intelbras, 111), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.Intelbras, 112), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.Intelbras, 113), typeof(PersonFacade) },
            { (SystemModule.Intelbras, 130), typeof(FacialBiometricsFacade) },
            { (SystemModule.Intelbras, 131), typeof(FacialBiometricsFacade) },
            { (SystemModule.Intelbras, 132), typeof(FacialBiometricsFacade) },
            { (SystemModule.Intelbras, 133), typeof(FacialBiometricsFacade) },
            { (SystemModule.Intelbras, 134), typeof(FingerprintBiometricsFacade) },
        };
}
