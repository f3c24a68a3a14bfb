/*
 * Exception for a device connection that failed, timed out or could not be reached. The
 * constructors that take no message argument use a fixed default message; the others pass the
 * caller's text to Exception.
 */
namespace tormedex.src.Exceptions;

public class DeviceConnectionException : Exception
{
    const string ExceptionMessage = "Falha de conexão com o dispositivo! Timeout na resposta ou o dispositivo está inacessível!";
    
    public DeviceConnectionException() : base(ExceptionMessage)
    {
    }

    public DeviceConnectionException(string exceptionMessage) : base(exceptionMessage)
    {
    }

    public DeviceConnectionException(Exception innerException) : base(ExceptionMessage, innerException)
    {
    }

    public DeviceConnectionException(string exceptionMessage, Exception innerException) : base(exceptionMessage, innerException)
    {
    }
}
