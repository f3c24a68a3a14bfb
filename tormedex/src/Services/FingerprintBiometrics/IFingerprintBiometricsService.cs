using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.Fingerprint;
using tormedex.src.Mappings.Responses;
using tormedex.src.Mappings.Responses.Fingerprint;
using System.IO;
using System.Threading.Tasks;

namespace tormedex.src.Services.FingerprintBiometrics;

using Device = tormedex.src.DTO.Device;

/// <summary>
/// Fingerprints are added, counted, captured and removed by the person's identifier. A count covers
/// at most 1000 records per query. Remote capture returns a stream that may be null. The other
/// operations return typed response objects.
/// </summary>
public interface IFingerprintBiometricsService
{
   /// <summary>
   /// Envia a requisição com a digital (dedo) coletada para ser cadastrada de acordo com o número de identificação (cpf, matricula funcional, ponto eletrônico etc...) da pessoa.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="fingerprintRequest">Conteúdo da digital coletada do leitor</param>
   /// <returns>Retorna o sucesso ou não da operação de registro da digital.</returns>
   Task<AddFingerprintResponse> PostFingerprintAsync(Device device, AddFingerprintRequest fingerprintRequest);
   
   /// <summary>
   /// Obtém a quantidade total de digitais cadastradas (limitadas a 1000 por vez) no dispositivo.
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <returns>Retorna a quantidade total de digitais cadastradas e administradores no dispositivo</returns>
   Task<GetFingerprintResponse> GetFingerprintAsync(Device device, GetFingerprintRequest fingerprintRequest);

   /// <summary>
   /// Envia a requisição com os dados definidos de parâmetros para o dispositivo capturar a digital do usuário de forma remota.
   /// API consumida: /ISAPI/Intelligent/FDLib/FaceDataRecord?format=json
   /// Com o POST para o URL para gravar digitais em lote e adicionar bibliotecas de imagem facial em lote.
   /// Com ao método é passado o parâmetro PUT que requisita formatação JSON no parâmetro, a requisição a ser feita será:
   /// URL Campos: /ISAPI/Intelligent/FDLib/FaceDataRecord?format=json
   /// Onde:
   /// Métodos: [ P O S T ]
   //  Query Parameters
   //  format : Requere Formatação do Request
   /// </summary>
   /// <param name="device">Objeto com as configurações de comunicação com o dispositivo</param>
   /// <param name="fingerprintRequest">Campos necessários para a configuração da captura</param>
   /// <returns>Retorna o sucesso ou falha da requisição</returns>
   Task<Stream?> CaptureFingerprintRemotelyAsync(Device device, AddFingerprintRemotelyRequest fingerprintRequest);

   /// <summary>
   ///  Remove de acordo com o número de identificação (cpf, matricula funcional, ponto eletrônico etc...)
   /// as digitais (dedo) das pessoas que estão no dispositivo
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="fingerprintRequest">Os possíveis campos que será usados na busca da digital (dedo) da pessoa no dispositivo.</param>
   Task<GenericResponseJson> DeleteFingerprintAsync(Device device, RemoveFingerprintRequest fingerprintRequest);
}
