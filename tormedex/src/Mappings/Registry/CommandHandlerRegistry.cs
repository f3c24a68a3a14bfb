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
            { (SystemModule.AkitaSoft, 1), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, 3), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, 11), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, 13), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, 21), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, 23), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, 200), typeof(DeviceFacade) },
            { (SystemModule.AkitaSoft, 201), typeof(PersonFacade) },
            { (SystemModule.AkitaSoft, 206), typeof(LicensePlateFacade) },
            { (SystemModule.AkitaSoft, 207), typeof(LicensePlateFacade) },
            { (SystemModule.AkitaSoft, 208), typeof(AccessEventFacade) },
            { (SystemModule.AkitaSoft, 210), typeof(FacialBiometricsFacade) },
            { (SystemModule.AkitaSoft, 211), typeof(FacialBiometricsFacade) },
            { (SystemModule.AkitaSoft, 212), typeof(FacialBiometricsFacade) },
            { (SystemModule.AkitaSoft, 213), typeof(PersonFacade) },
            { (SystemModule.AkitaSoft, 220), typeof(FacialBiometricsFacade) },
            { (SystemModule.AkitaSoft, 221), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.PontoSoft, 100), typeof(DeviceFacade) },
            { (SystemModule.PontoSoft, 103), typeof(AccessEventFacade) },
            { (SystemModule.PontoSoft, 108), typeof(PersonFacade) },
            { (SystemModule.PontoSoft, 110), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.PontoSoft, 111), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.PontoSoft, 112), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.PontoSoft, 113), typeof(PersonFacade) },
            { (SystemModule.PontoSoft, 130), typeof(FacialBiometricsFacade) },
            { (SystemModule.PontoSoft, 131), typeof(FacialBiometricsFacade) },
            { (SystemModule.PontoSoft, 132), typeof(FacialBiometricsFacade) },
            { (SystemModule.PontoSoft, 133), typeof(FacialBiometricsFacade) },
            { (SystemModule.PontoSoft, 134), typeof(FingerprintBiometricsFacade) },
        };
}
