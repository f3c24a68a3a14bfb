/*
 * Maps a pair of system module and integer command code to the facade type that handles that
 * command. GetMappings builds the whole table, and callers look up a module and code in it to
 * choose a facade. AkitaSoft keys all come from DeviceCommandType values cast to int, while
 * PontoSoft keys mix such casts with plain integer literals. Several codes map to the same facade
 * type, so a facade may be reached through more than one command.
 */
using common_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Enumerators;
using tormedex.src.Facade;

namespace tormedex.src.Mappings.Registry;

public static class CommandHandlerRegistry
{
    /// <summary>
    /// The expression body runs on every call, so each caller gets a fresh dictionary and changing
    /// it does not affect later calls. Keys are value tuples, so a lookup matches on equal module
    /// and code, and the element names play no part. The collection initializer calls Add for each
    /// entry, so if two entries share a key (for example, a PontoSoft literal that equals one of
    /// the casted enum values) every call throws ArgumentException.
    /// </summary>
    public static Dictionary<(SystemModule SystemModule, int CommandCode), Type> GetMappings() =>
        new()
        {
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.GetSingleFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.GetAllFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.AddSingleFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.AddAllFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.RemoveSingleFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.RemoveAllFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.UpdateDateTime), typeof(DeviceFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.SynchronizePerson), typeof(PersonFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.AddLicensePlates), typeof(LicensePlateFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.RemoveLicensePlates), typeof(LicensePlateFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.CollectEventBackup), typeof(AccessEventFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.GetFaceDevice), typeof(FacialBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.AddFaceDevice), typeof(FacialBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.RemoveFaceDevice), typeof(FacialBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.CheckUserInformation), typeof(PersonFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.CaptureFaceRemotely), typeof(FacialBiometricsFacade) },
            { (SystemModule.AkitaSoft, (int)DeviceCommandType.CaptureFingerprintRemotely), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.PontoSoft, 100), typeof(DeviceFacade) },
            { (SystemModule.PontoSoft, 103), typeof(AccessEventFacade) },
            { (SystemModule.PontoSoft, 108), typeof(PersonFacade) },
            { (SystemModule.PontoSoft, (int)DeviceCommandType.CopyFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.PontoSoft, (int)DeviceCommandType.AddFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.PontoSoft, (int)DeviceCommandType.RemoveFingerprint), typeof(FingerprintBiometricsFacade) },
            { (SystemModule.PontoSoft, 113), typeof(PersonFacade) },
            { (SystemModule.PontoSoft, 130), typeof(FacialBiometricsFacade) },
            { (SystemModule.PontoSoft, 131), typeof(FacialBiometricsFacade) },
            { (SystemModule.PontoSoft, 132), typeof(FacialBiometricsFacade) },
            { (SystemModule.PontoSoft, 133), typeof(FacialBiometricsFacade) },
            { (SystemModule.PontoSoft, 134), typeof(FingerprintBiometricsFacade) },
        };
}
