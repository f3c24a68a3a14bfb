using tormedex.src.DTO;
using tormedex.src.Mappings.Requests.Face;
using tormedex.src.Mappings.Responses;
using tormedex.src.Mappings.Responses.Face;
using System.IO;
using System.Threading.Tasks;

namespace tormedex.src.Services.FacialBiometrics;

using Device = tormedex.src.DTO.Device;

/// <summary>
/// Faces are looked up, added and removed by the person's identifier on the device. A single face
/// image is returned as a stream, so the photo is not buffered in memory again. PutFaceAsync takes
/// one image byte array per request entry. Remote capture returns a multipart response rather than
/// the generic JSON body.
/// </summary>
public interface IFacialBiometricsService
{
   /// <summary>
   /// Consulta as faces das pessoas registradas no dispositivo de acordo com o número de identificação (cpf, matricula funcional, ponto eletrônico etc...)
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="faceRequest">Campo de número identificador da pessoa no dispositivo. Exemplo número do cpf ou matrícula entre outros.</param>
   /// <returns>Retorna a lista de faces das pessoas</returns>
   Task<GetFaceResponse> GetFacesAsync(Device device, GenericFaceRequest faceRequest);

   /// <summary>
   /// Obtém a face do dispositivo na rota do mesmo que foi obtido através da consulta GetFaces.
   /// A controller que usar este método manipula o resultado do Stream para o retorno da requisição HTTP.
   /// Foi usado Stream para que não haja consumo de memória adicional ao processar este tipo de requisição.
   /// </summary>
   /// <param name="device">Configurações do dispositivo</param>
   /// <param name="urlOfFace">Localização da foto tirada pela câmera do dispositivo</param>
   /// <returns>Stream com a foto obtida.</returns>
   Task<Stream?> GetFaceFromUrlAsync(Device device, string urlOfFace);
   
   /// <summary>
   /// Adiciona as faces dos usuários que são obtidas da API principal
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <returns>Retorna o sucesso ou não da operação</returns>
   Task<GenericResponseJson> PutFaceAsync(Device device, Dictionary<GenericFaceRequest, byte[]> bodyContent);
   
   /// <summary>
   ///  Remove de acordo com o número de identificação (cpf, matricula funcional, ponto eletrônico etc...)
   /// as digitais (faces) das pessoas que estão no dispositivo
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="faceRequest">Os possíveis campos que será usados na busca da digital (face) da pessoa no dispositivo.</param>
   /// <returns>Retorna o sucesso ou não da remoção da Face.</returns>
   Task<GenericResponseJson> DeleteFaceAsync(Device device, RemoveFaceRequest faceRequest);

   /// <summary>
   /// Envia a requisição com os dados definidos de parâmetros para o dispositivo capturar a face do usuário de forma remota.
   /// API consumida: /ISAPI/Intelligent/FDLib/FaceDataRecord?format=json
   /// Com o POST para o URL para gravar digitais em lote e adicionar bibliotecas de imagem facial em lote.
   /// Com ao método é passado o parâmetro PUT que requisita formatação JSON no parâmetro, a requisição a ser feita será:
   /// URL Campos: /ISAPI/Intelligent/FDLib/FaceDataRecord?format=json
   /// Onde:
   /// Métodos: [ PUT ]
   //  Query Parameters
   //  format : Requere Formatação do Request
   /// </summary>
   /// <param name="device">Objeto com as configurações de comunicação com o dispositivo</param>
   /// <param name="faceRequest">Campos necessários para a configuração da captura</param>
   /// <returns>Retorna o sucesso ou falha da requisição</returns>
   Task<MimeDataResponse> CaptureFaceRemotely(Device device, AddFaceRemotelyRequest faceRequest);
}
