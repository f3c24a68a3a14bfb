/*
 * Exception for a failed fingerprint capture on the equipment's reader. Each constructor passes on
 * either the caller's message or a default that tells the person to place the finger correctly.
 */
namespace tormedex.src.Exceptions;

public class FingerprintRemotelyException : Exception
{
    const string ExceptionMessage = "Falha na captura da digital! Posicione o dedo corretamente no leitor biométrico do equipamento.";
    
    public FingerprintRemotelyException() : base(ExceptionMessage)
    {
    }

    public FingerprintRemotelyException(string exceptionMessage) : base(exceptionMessage)
    {
    }

    public FingerprintRemotelyException(Exception innerException) : base(ExceptionMessage, innerException)
    {
    }

    public FingerprintRemotelyException(string exceptionMessage, Exception innerException) : base(exceptionMessage, innerException)
    {
    }
}
