/*
 * Exception for an invalid license. Constructors without a message fall back to the fixed text in
 * ExceptionMessage, while the others pass the caller's message through.
 */
namespace common_gear_lib_api.src.Exceptions;
public class InvalidLicenseException : Exception
{
    private const string ExceptionMessage = "Licença inválida!";
    public InvalidLicenseException() : base(ExceptionMessage) { }
    public InvalidLicenseException(string exceptionMessage) : base(exceptionMessage) { }
    public InvalidLicenseException(Exception innerException) : base(ExceptionMessage, innerException) { }
    public InvalidLicenseException(string exceptionMessage, Exception innerException) : base(exceptionMessage, innerException) { }
}
