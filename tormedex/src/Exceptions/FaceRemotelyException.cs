/*
 * Exception for a failed face capture on the equipment. When no message is given, it falls back to
 * a default that asks the person to face the equipment.
 */
namespace tormedex.src.Exceptions;

public class FaceRemotelyException : Exception
{
    const string ExceptionMessage = "Falha na captura da face! Posicione o rosto em frente ao equipamento.";
    
    public FaceRemotelyException() : base(ExceptionMessage)
    {
    }

    public FaceRemotelyException(string exceptionMessage) : base(exceptionMessage)
    {
    }

    public FaceRemotelyException(Exception innerException) : base(ExceptionMessage, innerException)
    {
    }

    public FaceRemotelyException(string exceptionMessage, Exception innerException) : base(exceptionMessage, innerException)
    {
    }
}
