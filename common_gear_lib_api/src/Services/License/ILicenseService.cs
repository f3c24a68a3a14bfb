namespace common_gear_lib_api.src.Services.License;

/// <summary>
/// Serviço responsável por validar o licenciamento do hardware Smart. 
/// </summary>
public interface ILicenseService
{
    /// <summary>
    /// Retorna / valida a licença do hardware Smart.
    /// </summary>
    Task<dynamic?> GetCheckLicenseAsync();
}
