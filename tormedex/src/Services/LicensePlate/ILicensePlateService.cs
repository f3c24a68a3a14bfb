using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.LicensePlate;
using tormedex.src.Mappings.Responses;
using System.Threading.Tasks;

namespace tormedex.src.Services.LicensePlate;

using Device = tormedex.src.DTO.Device;

/// <summary>
/// Fornece operações relacionadas a listas de placas de veículos.
/// </summary>
public interface ILicensePlateService
{
   /// <summary>
   /// Adiciona registros de placas de veículos à lista.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="licensePlateRequest">Objeto que contém as informações da placa do veículo a ser adicionado.</param>
   /// <returns>Retorna o resultado da operação.</returns>
   Task<GenericResponseJson> AddLicensePlateAsync(Device device, AddLicensePlateRequest licensePlateRequest);

   /// <summary>
   /// Pesquisa registros de placas de veículos que correspondam aos critérios fornecidos.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="licensePlateRequest">Objeto contendo parâmetros para pesquisar registros de placas de veículos.</param>
   /// <returns>Retorna uma lista de placas de veículos que correspondem à solicitação de pesquisa.</returns>
   Task<T> GetLicensePlateAsync<T>(Device device, object licensePlateRequest);

   /// <summary>
   /// Exclui placas de veículos da lista de acordo com os parâmetros fornecidos.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="licensePlateRequest">Objeto que representa os parâmetros para exclusão de placas de veículos.</param>
   /// <returns>Retorna o resultado da operação de exclusão.</returns>
   Task<GenericResponseJson> DeleteLicensePlateAsync(Device device, object licensePlateRequest);
}
