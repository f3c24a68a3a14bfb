namespace tormedex.src.Enumerators;

/// <summary>
/// The device's statusCode in its JSON status reply: 1 is OK, any other code is a failure.
/// </summary>
public enum RequestStatus
{
    OK = 1, // Operação concluída com sucesso.
    ERROR = 3 // Erro interno do dispositivo.
}
