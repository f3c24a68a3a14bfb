using common_gear_lib_api.src.Enumerators;

namespace common_gear_lib_api.src.Infrastructure.Data.Repositories;

/// <summary>
/// Contrato genérico para operações CRUD em qualquer tabela de banco de dados.
/// Abstrai a complexidade de SQL direto e ADO.NET, oferecendo interface limpa e type-safe.
/// </summary>
/// <typeparam name="T">Tipo da entidade que o repositório manipula (ex: EventRecord)</typeparam>
public interface IRepository<T> where T : class
{
    /// <summary>
    /// Busca um registro pelo seu ID único.
    /// </summary>
    /// <param name="id">Chave primária do registro</param>
    /// <returns>O registro encontrado ou null se não existir</returns>
    Task<T?> GetByIdAsync(int id);

    /// <summary>
    /// Busca todos os registros da tabela.
    /// </summary>
    /// <returns>Coleção com todos os registros ou vazia se não houver</returns>
    Task<IEnumerable<T>> GetAllAsync();

    /// <summary>
    /// Busca registros pendentes com base no status.
    /// </summary>
    /// <param name="accessStatus">Status para filtrar</param>
    /// <returns>Coleção com registros encontrados ou vazia se não houver</returns>
    Task<IEnumerable<T>> GetPendingAsync(EventSynchronizationStatus accessStatus);

    /// <summary>
    /// Insere um novo registro na tabela.
    /// </summary>
    /// <param name="entity">Objeto a ser inserido</param>
    Task AddAsync(T entity);

    /// <summary>
    /// Atualiza um registro existente.
    /// Identifica o registro pela chave primária dentro da entidade.
    /// </summary>
    /// <param name="entity">Objeto com dados atualizados</param>
    Task UpdateAsync(T entity);

    /// <summary>
    /// Deleta múltiplos registros de uma vez (mais eficiente que deletar um por um).
    /// </summary>
    /// <param name="recordsToDelete">Registros a deletar</param>
    Task DeleteAsync(IEnumerable<T> recordsToDelete);

    /// <summary>
    /// Deleta todos os registros conforme o status
    /// </summary>
    Task DeleteSynchronizedRecords();
}
