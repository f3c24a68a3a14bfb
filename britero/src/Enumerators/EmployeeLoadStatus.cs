/*
 * Numeric statuses of an employee load. Pending and Processing are the ones polled.
 */
namespace britero.src.Enumerators;

public enum EmployeeLoadStatus
{
    Pending = 0,
    Processing = 1,
    Processed = 2,
    Timeout = 7,
    CompletedError = 8,
    Canceled = 9
}
