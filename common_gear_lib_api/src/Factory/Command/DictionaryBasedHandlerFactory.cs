using security_gear_lib_api.src.Enumerators;

using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.Command;

namespace common_gear_lib_api.src.Factory.Command;

/// <summary>
/// Fábrica de manipuladores de comandos baseada em um dicionário.
/// </summary>
/// <param name="handlers">Dicionário de manipuladores de comandos.</param>
public class DictionaryBasedHandlerFactory(Dictionary<(SystemModule Module, int CommandCode), ICommandHandler> handlers) : ICommandHandlerFactory
{
    /// <summary>
    /// Obtém o manipulador de comandos correspondente ao comando recebido.
    /// </summary>
    /// <param name="context">O contexto do comando recebido.</param>
    /// <returns>Uma instância de ICommandHandler correspondente ao comando recebido, ou null se nenhum manipulador for encontrado.</returns>
    public ICommandHandler? GetHandler(CommandContext context)
    {
        // A lookup keyed on both module and code lets the same code map to different handlers per
        // module; null means nothing is registered.
        return handlers.TryGetValue((context.Module, context.CommandCode), out var handler) ? handler : null; // Retornar null se a chave não existir
    }
}
