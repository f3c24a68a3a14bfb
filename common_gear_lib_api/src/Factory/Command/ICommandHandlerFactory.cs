using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.Command;

namespace common_gear_lib_api.src.Factory.Command;

/// <summary>
/// Factory para obter o handler apropriado para um comando específico.
/// 
/// Responsabilidades:
/// 1. Registrar todos os handlers disponíveis em startup
/// 2. Retornar o handler correto baseado em CommandType
/// 3. Suportar extensão de novos comandos sem modificar outras partes do sistema
/// </summary>
public interface ICommandHandlerFactory
{
    /// <summary>
    /// Obtém o handler apropriado para um tipo de comando.
    /// </summary>
    /// <param name="context">Do comando a processar.</param>
    /// <returns>Handler configurado para o tipo de comando, ou null se não encontrado.</returns>
    ICommandHandler? GetHandler(CommandContext context);
}
