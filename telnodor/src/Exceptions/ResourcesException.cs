/*
 * Custom exception for failures while mapping or creating the application's directories and files;
 * its four constructors let callers supply their own message, an inner exception, both, or
 * neither.
 */
namespace telnodor.src.Exceptions;

#region Exceção customizada: "src.Exceptions.ResourcesException"
/// <summary>
/// Lançada durante o mapeamento e/ou criação dos diretórios e arquivos da aplicação.
/// </summary>
public class ResourcesException : Exception
{
    /// <summary>
    /// Default Portuguese message used by the two constructors that take no message argument.
    /// </summary>
    private const string ExceptionMessage = "Exceção lançada durante o mapeamento e/ou criação dos diretórios e arquivos da aplicação.";

    public ResourcesException() : base(ExceptionMessage) { }
    public ResourcesException(string exceptionMessage) : base(exceptionMessage) { }
    public ResourcesException(Exception innerException) : base(ExceptionMessage, innerException) { }
    public ResourcesException(string exceptionMessage, Exception innerException) : base(exceptionMessage, innerException) { }
}
#endregion
