/*
 * Command type codes grouped by number range: fingerprint operations sit in the low numbers and
 * the 110s, clock, person and settings sync in the 200s, face operations from 210, remote captures
 * at 220 and 221, and further terminal operations from 300. The command poller compares each
 * command's integer type against these values, cast to int, to order the commands it fetches.
 */
namespace common_gear_lib_api.src.Enumerators;

public enum DeviceCommandType
{
    // -> Digital
    GetSingleFingerprint = 1,
    GetAllFingerprint = 3,
    AddSingleFingerprint = 11,
    AddAllFingerprint = 13,
    RemoveSingleFingerprint = 21,
    RemoveAllFingerprint = 23,
    
    CopyFingerprint = 110,
    AddFingerprint = 111,
    RemoveFingerprint = 112,
    
    UpdateDateTime = 200,
    SynchronizePerson = 201,
    AddTimeRanges = 203,
    RemoveTimeRanges = 204,
    SynchronizeSettings = 205,
    AddLicensePlates = 206,
    RemoveLicensePlates = 207,
    CollectEventBackup = 208,

    // -> Facial
    GetFaceDevice = 210,
    AddFaceDevice = 211,
    RemoveFaceDevice = 212,
    CheckUserInformation = 213,
    
    /// <summary>
    /// After status, the poller ranks CaptureFaceRemotely first, CaptureFingerprintRemotely after
    /// it and SynchronizePerson later, all ahead of unlisted types.
    /// </summary>
    CaptureFaceRemotely = 220,
    CaptureFingerprintRemotely = 221,

    // -> Validados pelo CommandProcessor
    DeleteUserOnTerminal = 300,
    DeleteTheAllowedTimeOfTheUser = 301,
    DeleteUserSingleDevice = 302,
    DeletePersonPhotoOnTerminal = 303,
    DeletePersonPhotoOnContingencyDevice = 304,
    DeletePersonFingerOnContingencyDevice = 305,
    DeletePersonTagOnContingencyDevice = 306,
    SendPersonPhotoTakeFromBase64 = 307,
    SendPersonPhotoTakeFromUrl = 308,
    SendTheTimeToTheUser = 309,
    ChangeAdministratorPassword = 310,
    ChangeSupervisorPassword = 311,
    ChangeMenuPasswordOnYourDevice = 312,
    ChangeMenuUserOnYourDevice = 313,
    ManageFreeAccessLiberations = 314,
    ManageAssociationOfPassesWithPeople = 315,
    ChangeContingencyDevicesAdministratorPassword = 316,
    ManageLiberationsRestrictedByInterval = 317,
    SetInitialSyncDate = 318,
    SyncDataBasedOnStartDate = 319
}
