/*
 * Exception raised when the HTTP status code returned by the device's ISAPI means the operation
 * failed. Constructors without a message argument use that text as the default.
 */
namespace tormedex.src.Exceptions;

public class InvalidResponseException : Exception
{
    const string ExceptionMessage = "O Http Status Code retornado pela ISAPI indica erro no processo.";
    
    public InvalidResponseException() : base(ExceptionMessage)
    {
    }

    public InvalidResponseException(string exceptionMessage) : base(exceptionMessage)
    {
    }

    public InvalidResponseException(Exception innerException) : base(ExceptionMessage, innerException)
    {
    }

    public InvalidResponseException(string exceptionMessage, Exception innerException) : base(exceptionMessage, innerException)
    {
    }
}
