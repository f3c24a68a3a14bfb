/*
 * Explicit, non-contiguous status codes, passed as integers when querying commands.
 */
namespace common_gear_lib_api.src.Enumerators;

public enum CommandStatus
{
    Pending = 1,
    Processing = 2,
    Processed = 3,
    Timeout = 7,
    CompletedError = 9,
    Cancelled = 10
}
