using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.User;
using tormedex.src.Mappings.Responses;
using System.Threading.Tasks;

namespace tormedex.src.Services.Person;

using Device = tormedex.src.DTO.Device;

/// <summary>
/// Adding and updating go through the same method. The request's flag for an existing person
/// decides which one happens. Queries are paged by the caller, and removal takes a list of person
/// ids.
/// </summary>
public interface IPersonService
{
   /// <summary>
   /// Registra, atualiza ou apaga a pessoa de acordo com a definição de parâmetros.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação serviço</param>
   /// <param name="person">As configurações que serão enviadas para o dispositivo</param>
   /// <returns>Retorna o sucesso ou não da operação em conformidade com o parâmetro IsUpdate, registrando, atualizando ou apagando o cadastro da pessoa.</returns>
   Task<GenericResponseJson> SynchronizePeopleAsync(Device device, AddPersonRequest person);

   /// <summary>
   /// Consultar as informações das pessoas
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação serviço</param>
   /// <param name="person">Modelo de pessoa com os dados para a iteração da requisição</param>
   /// <returns>Retorna as informações das pessoas que estão armazenados no dispositivo.</returns>
   Task<GetPersonResponse> GetPeopleAsync(Device device, GetPersonRequest person);

   /// <summary>
   /// Remove definitivamente do dispositivo o cadastro da pessoa
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação serviço</param>
   /// <param name="person">Modelo de pessoa com os dados para a iteração da requisição</param>
   /// <returns>Retorna o sucesso ou falha da operação de remoção do cadastrado da pessoa de acordo com o id fornecido.</returns>
   Task<GenericResponseJson> DeletePeopleAsync(Device device, RemovePersonRequest person);
}
