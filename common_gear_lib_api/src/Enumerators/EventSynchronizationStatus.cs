/*
 * States numbered from 0; GetPendingAsync filters repository records by one of them.
 */
namespace common_gear_lib_api.src.Enumerators;

public enum EventSynchronizationStatus
{
    Pending,
    Processed,
    ApiError,
    InvalidData,
    PersonApiNotFound,
    AlreadySynchronized
}
