using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.Card;
using tormedex.src.Mappings.Responses;

namespace tormedex.src.Services.Card;

using Device = tormedex.src.DTO.Device;

/// <summary>
/// Card operations work per device. Each call takes the device whose connection settings are used
/// for the request.
/// </summary>
public interface ICardService
{
   /// <summary>
   /// Retrieves card information of registered people from the device, filtering results by the specified card number and employee number.
   /// </summary>
   /// <param name="device">The device containing the cards to retrieve.</param>
   /// <param name="cardRequest">A request containing the criteria for filtering cards.</param>
   Task<GetCardResponse> GetCardAsync(Device device, GetCardRequest cardRequest);
   
   /// <summary>
   /// Registra , de acordo com o número de identificação (cpf, matricula funcional, ponto eletrônico etc...), os cartões nas pessoas no dispositivo.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <returns>Retorna o sucesso ou não do registro do cartão</returns>
   Task<GenericResponseJson> PutCardAsync(Device device, AddCardRequest cardRequest);

   /// <summary>
   /// Remove o cartão da pessoa que está no dispositivo
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <returns>Retorna o sucesso ou não da remoção do cartão</returns>
   Task<GenericResponseJson> DeleteCardAsync(Device device, RemoveCardRequest cardRequest);
}
