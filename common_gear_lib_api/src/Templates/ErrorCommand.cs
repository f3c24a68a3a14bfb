/*
 * Summarizes command errors with total and failing record counts, plus one entry per failing
 * person.
 */
namespace common_gear_lib_api.src.Templates;

public class ErrorCommand
{
    public int TotalOriginalRecords { get; set; }
    public int TotalErrorRecords { get; set; }
    public List<ErrorCommandItem> Errors { get; set; }
}

public class ErrorCommandItem
{
    public int PersonId { get; set; }
    public string? ErrorMessageCode { get; set; }
    public string? ExceptionMessage { get; set; }
}
