/*
 * Moves face images between this service and an access-control device through
 * IFacialBiometricsService. It uploads faces one person per call and downloads all faces, or one
 * person's, as base64 keyed by numeric person id. It deletes the faces of a list of people in a
 * single request and asks the device for a remote capture, pulling the JPEG out of its multipart
 * reply. Device requests that carry a face library name it as type "blackFD" with FDID "1".
 * GetFacesAsync relies on the private GetObjectFacesAsync to page through the face list before it
 * downloads each image by its URL, and each step is logged with AppLogger tagged with the device
 * id.
 */
using common_gear_lib_api.src.DTO.Responses.BiometricCommand;
using common_gear_lib_api.src.Models;
using tormedex.src.DTO;
using tormedex.src.Enumerators;
using tormedex.src.Exceptions;
using tormedex.src.Helper;
using tormedex.src.Helper.ObjectSerialization;
using static tormedex.src.Mappings.Generics.UserData;
using tormedex.src.Mappings.Requests.Face;
using tormedex.src.Mappings.Responses;
using tormedex.src.Mappings.Responses.Face;
using tormedex.src.Services.FacialBiometrics;
using tormedex.src.Utils;
using Microsoft.AspNetCore.WebUtilities;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using System.Text;
using System.Xml.Serialization;

namespace tormedex.src.Controllers;

/// <summary>
/// Controller para gerenciar operações faciais.
/// </summary>
public class FacialBiometricController
{
    /// <summary>
    /// Service that performs every device call in this controller; it is set once in the
    /// constructor.
    /// </summary>
    private IFacialBiometricsService _biometricsService;
    /// <summary>
    /// Source tag passed to every AppLogger.SendLog call here.
    /// </summary>
    private const string ClassName = "FacialBiometricController";
    public FacialBiometricController(IFacialBiometricsService biometricsService)
    {
        _biometricsService = biometricsService;
    }

    /// <summary>
    /// Adiciona faces a um dispositivo.
    /// </summary>
    /// <param name="device">O dispositivo para adicionar as faces.</param>
    /// <param name="faces">A lista de faces a serem adicionadas.</param>
    public async Task<CommandProcessingResult> AddFacesAsync(Device device, List<GetBiometricCommand> faces)
    {
        // Groups person ids by the error text reported for them, so several people rejected for
        // the same reason produce one entry for StringUtils.BuildErrors.
        Dictionary<string, List<int>> messageByError = new();
        // The keys are matched case-insensitively as substrings of the device SubStatusMessage,
        // not by exact equality. A substatus such as "xxPupilDistanceTooSmallxx" would still
        // select the second message.
        Dictionary<string, string> defaultMessageError = new(StringComparer.OrdinalIgnoreCase)
        {
            { "SubpicAnalysisModelingError", "A imagem deve ser nítida e somente do rosto! Evite fundos muito claros!" },
            { "PupilDistanceTooSmall", "A face/pupilas estão muito distantes para o correto reconhecimento! Faça o recadastro facial e aproxime mais o rosto da câmera!" }
        };

        foreach (GetBiometricCommand face in faces)
        {
            // A null face, a null PersonControl or a person id of 0 all collapse to 0 here.
            int personId = face?.PersonControl?.PersonId ?? 0;
            if (personId == 0)
            {
                // This throw sits outside the try, so it is not turned into a Fail result. It
                // leaves the method and skips any faces still in the list, while faces already
                // sent stay on the device.
                throw new Exception("Não foi possível obter o código da pessoa para a inclusão da imagem facial!");
            }
            try
            {
                // Each person gets a request and device call of its own, with the id sent as text.
                var request = new GenericFaceRequest
                {
                    FaceLibType = "blackFD",
                    FDID = "1",
                    PersonId = personId.ToString()
                };

                // Malformed base64 throws FormatException. The catch below turns that into a Fail
                // result that ends the whole batch.
                Byte[] imageBytes = Convert.FromBase64String(face.FaceBase64);
                // The service receives request metadata paired with image bytes, and here there is
                // exactly one pair per call.
                Dictionary<GenericFaceRequest, Byte[]> imageObject = new()
                {
                    { request,
                      imageBytes }
                };

                GenericResponseJson status = await _biometricsService.PutFaceAsync(device, imageObject);
                if (status == null)
                {
                    // A null reply is only logged. The person is not added to messageByError, so
                    // it does not count as an error in the totals, and the method can still return
                    // Ok.
                    AppLogger.SendLog(ClassName, $"A resposta da ISAPI está nula e provavelmente a face da pessoa {personId} não foi carregada!", LogType.ERROR, device.Id);
                    continue;
                }
                else if (!status.SubStatusMessage.Equals("ok", StringComparison.OrdinalIgnoreCase) || status.Status != (int)RequestStatus.OK)
                {
                    // Aqui só ajustará a mensagem de ERRO caso o sistema consiga identificar o SubStatus recebido
                    var entryFound = defaultMessageError.FirstOrDefault(entry => status.SubStatusMessage.Contains(entry.Key, StringComparison.OrdinalIgnoreCase));
                    string error;
                    // FirstOrDefault on a dictionary yields a default pair with a null Key when
                    // nothing matches, which this check detects. In that case the device's own
                    // StatusMessage is used as the error text.
                    if (!string.IsNullOrEmpty(entryFound.Key))
                    {
                        error = entryFound.Value;
                    }
                    else
                    {
                        error = status.StatusMessage;
                    }
                    // The first rejection with a given text creates its list, and later rejections
                    // with the same text append to it.
                    if (!messageByError.TryGetValue(error, out var value))
                    {
                        value = new List<int>();
                        messageByError[error] = value;
                    }
                    value.Add(personId);
                    AppLogger.SendLog(ClassName, $"Imagem da face da pessoa {personId} rejeitada pelo dispositivo! {error}", LogType.ERROR, device.Id);
                    continue;
                }
                AppLogger.SendLog(ClassName, $"A face da pessoa {personId} foi incluída com sucesso no dispositivo!", LogType.INFORMATION, device.Id);
            }
            catch (Exception ex)
            {
                // Reached by exceptions from the service call or the base64 decode, or from Equals
                // when SubStatusMessage is null.
                string message = $"Exceção ao enviar/alterar a face da pessoa {face?.PersonControl?.PersonId}.";
                AppLogger.SendLog(ClassName, message + " Detalhes: " + ex.Message, LogType.ERROR, device.Id);
                // Returning here means later faces are never sent, and rejections already gathered
                // in messageByError are not reported.
                return CommandProcessingResult.Fail(message, ex.Message);
            }
        }
        if (messageByError.Count > 0)
        {
            // Counts the rejected people across all distinct error texts.
            var countTotal = messageByError.Values.Sum(list => list.Count);
            // For example, 5 faces with 2 rejected give "parcial" and "Erros 2/5", while 3
            // rejected out of 3 give "total".
            return CommandProcessingResult.Fail($"Falha {(faces.Count > countTotal ? "parcial" : "total")} no envio de faces! Erros {countTotal}/{faces.Count}", StringUtils.BuildErrors(messageByError));
        }
        // Reached when no rejection was recorded, which includes an empty faces list.
        return CommandProcessingResult.Ok();
    }

    /// <summary>
    /// Obtém faces de um dispositivo que correspondam aos critérios especificados.
    /// </summary>
    /// <param name="device">O dispositivo de onde obter as faces.</param>
    /// <param name="personId">O Id da pessoa a ser pesquisado mas não obrigatório.</param>
    /// <returns>Uma lista de faces.</returns>
    private async Task<List<GetFaceResponse.ListFaceItem>> GetObjectFacesAsync(Device device, string personId = null)
    {
        // paginationIndex is both the offset of the next page and the number of faces received so
        // far. counter starts at 1 only so the loop runs once before the device reports the real
        // total.
        int paginationIndex = 0;
        int searchId = 1;
        int counter = 1;
        List<GetFaceResponse.ListFaceItem> listFace = new();
        while (paginationIndex < counter)
        {
            try
            {
                // Asks for pages of at most three faces starting at the current offset. A null
                // personId leaves the search open to every person.
                GenericFaceRequest request = new()
                {
                    PaginationIndex = paginationIndex,
                    MaxItemsBySearch = 3,
                    FaceLibType = "blackFD",
                    FDID = "1",
                    PersonId = personId,
                };

                var response = await _biometricsService.GetFacesAsync(device, request);
                // A null reply, an empty page or a failing one ends the paging through the break
                // below. The faces gathered so far are still returned.
                if (response != null && response.AmountResults > 0)
                {
                    // Example with 7 faces on the device: the offset goes 0, 3, 6, 7, and the loop
                    // stops once it equals counter. counter is refreshed from every page, so a
                    // total that changes while paging moves the stopping point.
                    counter = response.TotalResults;
                    paginationIndex += response.AmountResults;
                    searchId++;
                    listFace.AddRange(response.ListFace);
                    AppLogger.SendLog(ClassName, $"Total de {counter} faces na consulta e {paginationIndex} obtida(s) na paginação atual.", LogType.INFORMATION, device.Id);
                    continue;
                }
                AppLogger.SendLog(ClassName, "Não há mais faces ou já chegou ao fim da paginação da lista de faces do dispositivo.", LogType.INFORMATION, device.Id);
            }
            catch (Exception ex)
            {
                AppLogger.SendLog(ClassName, $"Exceção capturada ao tentar obter {(!string.IsNullOrEmpty(personId) ? "a face da pessoa " + personId : "as faces de todas as pessoas no dispositivo")}. {ex}", LogType.ERROR, device.Id);
            }
            // Reached after an empty page, a null reply or an exception. A successful page skips
            // it through the continue above.
            break;
        }
        // Contains whatever pages were read before paging stopped, so it can be partial.
        return listFace;
    }

    /// <summary>
    /// Obtém faces de um dispositivo que correspondam aos critérios especificados.
    /// </summary>
    /// <param name="device">O dispositivo de onde as faces serão obtidas.</param>
    /// <param name="personId">O Id da pessoa a ser pesquisado mas não obrigatório.</param>
    /// <returns>Um dicionário contendo as faces.</returns>
    public async Task<Dictionary<int, string>> GetFacesAsync(Device device, string personId = null)
    {
        // Keyed by numeric person id, with the base64 image as the value.
        Dictionary<int, string> peopleFaces = new();

        List<GetFaceResponse.ListFaceItem> listFaces = await GetObjectFacesAsync(device, personId);
        if (listFaces != null)
        {
            foreach (GetFaceResponse.ListFaceItem face in listFaces)
            {
                try
                {
                    using Stream faceImage = await _biometricsService.GetFaceFromUrlAsync(device, face.UrlFaceImage);
                    // A null stream is skipped with no log entry.
                    if (faceImage != null)
                    {
                        MemoryStream ms = new MemoryStream();
                        // The whole image is buffered in memory before it is encoded to base64.
                        await faceImage.CopyToAsync(ms);
                        string base64String = Convert.ToBase64String(ms.ToArray());

                        // Person ids that do not parse as int are logged and their faces dropped.
                        if (int.TryParse(face.PersonId, out int number))
                        {
                            AppLogger.SendLog(ClassName, $"A face da pessoa {number} foi coletada do dispositivo com sucesso. Adicionando à lista de backup de faces.", LogType.INFORMATION, device.Id);
                            // Dictionary.Add throws on a duplicate id. The catch below logs that,
                            // so the first face for a person is kept and later ones are discarded.
                            peopleFaces.Add(number, base64String);
                        }
                        else
                            AppLogger.SendLog(ClassName, $"Não foi possível converter o código da pessoa \"{face.PersonId}\" para numérico!", LogType.ERROR, device.Id);
                    }
                }
                catch (Exception e)
                {
                    // The catch is per face, so one failed download does not stop the remaining
                    // ones.
                    AppLogger.SendLog(ClassName, $"Exceção ao obter a face do usuário! {e}", LogType.ERROR, device.Id);
                }
            }
        }
        return peopleFaces;
    }

    /// <summary>
    /// Exclui as faces das pessoas do dispositivo.
    /// </summary>
    /// <param name="device">O dispositivo no qual as faces serão excluídas.</param>
    /// <param name="listPeople">A lista de pessoas.</param>
    public async Task<CommandProcessingResult> RemoveFacesAsync(Device device, List<GetPersonDetail> listPeople)
    {
        try
        {
            // A null listPeople throws here and is reported through the catch as a Fail result.
            AppLogger.SendLog(ClassName, $"{listPeople.Count} faces definidas para exclusão", LogType.INFORMATION, device.Id);
            RemoveFaceRequest request = new()
            {
                ListIdPerson = new()
            };
            // All people go into one request, so the single device reply decides the outcome for
            // the whole list and no per-person result exists.
            listPeople.ForEach((person) =>
            {
                request.ListIdPerson.Add(new RemoveFaceRequest.PersonInfo
                {
                    PersonId = person.PersonId
                });
            });

            // A null reply makes the Status check below throw, and the catch reports that as a
            // Fail result.
            GenericResponseJson response = await _biometricsService.DeleteFaceAsync(device, request);

            // Success requires both the OK status code and a substatus equal to "ok", ignoring
            // case.
            if (response.Status == (int)RequestStatus.OK && response.SubStatusMessage.Equals("ok", StringComparison.OrdinalIgnoreCase))
            {
                AppLogger.SendLog(ClassName, $"Sucesso na exclusão da(s) {listPeople.Count} face(s) do dispositivo.", LogType.INFORMATION, device.Id);
                return CommandProcessingResult.Ok();
            }

            string message = $"Falha ao excluir a(s) {listPeople.Count} face(s) do dispositivo! Status: {response.Status}|StatusMessage: {response.SubStatusMessage}";
            AppLogger.SendLog(ClassName, message, LogType.ERROR, device.Id);
            return CommandProcessingResult.Fail("Não foi possível excluir as faces do dispositivo.",message);
        }
        catch (Exception ex)
        {
            string message = "Exceção ao excluir a(s) face(s) do dispositivo!";
            AppLogger.SendLog(ClassName, message + " " + ex, LogType.ERROR, device.Id);
            // The detail carries the full exception text, including its stack trace.
            return CommandProcessingResult.Fail(message, ex.ToString());
        }
    }

    /// <summary>
    /// Obtém a captura remota da face de uma pessoa a partir do dispositivo.
    /// </summary>
    /// <param name="device">O dispositivo a partir do qual obter a captura remota da face.</param>
    /// <returns>Uma cadeia de caracteres base64 que representa a captura da face.</returns>
    public async Task<string> GetFaceRemotelyAsync(Device device)
    {
        // The same text is used for the log entry and for the exception thrown at the end of the
        // method.
        string exceptionMessage = "Resposta nula ou inválida do dispositivo durante a captura da face remotamente!";
        // An empty request triggers the capture on the device, which replies with a body and its
        // content type.
        MimeDataResponse mimeFace = await _biometricsService.CaptureFaceRemotely(device, new AddFaceRemotelyRequest());
        // Any missing part is only logged here, and control then drops to the final throw of the
        // method.
        if (mimeFace == null || mimeFace.Stream == null || string.IsNullOrWhiteSpace(mimeFace.ContentType))
        {
            AppLogger.SendLog(ClassName, exceptionMessage, LogType.ERROR, 0);
        }
        else
        {
            // Disposes the device stream once it has been copied.
            using (mimeFace.Stream)
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The reply is buffered so it can be read twice: once as text for the XML check,
                // then again as bytes or multipart.
                await mimeFace.Stream.CopyToAsync(memoryStream);
                memoryStream.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(memoryStream))
                {
                    string data = await reader.ReadToEndAsync();
                    // An XML body is the device's status document rather than an image. It is
                    // deserialized only to log CaptureProgress and always ends in
                    // FaceRemotelyException, which no try here catches, so it reaches the caller.
                    if (RequestPayloadType.IsXml(data))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(AddFaceRemotelyResponse));
                        using (StringReader xmlReader = new StringReader(data))
                        {
                            string modifiedResponse = XmlSerializerPattern.RemoveNamespaces(data);

                            AddFaceRemotelyResponse addFaceRemotelyResponse = (AddFaceRemotelyResponse)serializer.Deserialize(xmlReader);
                            AppLogger.SendLog(ClassName, $"Falha na captura da face! O dispositivo não identificou a face da pessoa ou o rosto ficou mal " +
                                $"posicionado na área demarcada na tela do dispositivo! Retorno do dispositivo referente a captura: {addFaceRemotelyResponse?.CaptureProgress}", LogType.ERROR, 0);
                            throw new FaceRemotelyException();
                        }
                    }
                    // ReadToEndAsync left the position at the end. Rewinding lets both parsers
                    // below read the reply from its first byte.
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    // Parser para o API de terminais DS-K1T341BN
                    if (string.IsNullOrWhiteSpace(device.DeviceDetails?.Model))
                    {
                        // Thrown outside every try block, so it reaches the caller with this
                        // specific message.
                        throw new FaceRemotelyException("Não foi possível determinar qual é o modelo do equipamento para fazer a correta extração da imagem da face capturada remotamente.");
                    }
                    // A model name containing this substring selects the byte-level parser with a
                    // fixed boundary. Every other model falls through to the MultipartReader
                    // parser.
                    if (device.DeviceDetails.Model.Contains("DS-K1T341"))
                    {
                        try
                        {
                            // This parser uses a fixed marker and ignores any boundary given in
                            // the content type.
                            string boundary = "--MIME_boundary";
                            byte[] boundaryBytes = Encoding.UTF8.GetBytes(boundary);
                            using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                            {
                                // Reads the entire buffered reply as one byte array.
                                byte[] payloadBytes = binaryReader.ReadBytes((int)memoryStream.Length);

                                // FindBoundary returns -1 when the marker is absent, which ends
                                // the loop at once.
                                int boundaryIndex = MultipartDataHelper.FindBoundary(payloadBytes, boundaryBytes, 0);

                                while (boundaryIndex != -1)
                                {
                                    // A section runs from just after one marker to the start of
                                    // the next. Bytes after the last marker are never examined.
                                    int sectionStart = boundaryIndex + boundaryBytes.Length;
                                    int nextBoundaryIndex = MultipartDataHelper.FindBoundary(payloadBytes, boundaryBytes, sectionStart);

                                    if (nextBoundaryIndex != -1)
                                    {
                                        byte[] sectionBytes = payloadBytes.Skip(sectionStart).Take(nextBoundaryIndex - sectionStart).ToArray();
                                        string sectionString = Encoding.UTF8.GetString(sectionBytes);
                                        // Only sections whose text mentions image/jpeg are
                                        // examined, and every other section is skipped.
                                        if (sectionString.Contains("image/jpeg"))
                                        {
                                            // Part headers end at the first blank line, CRLF CRLF,
                                            // and the image starts four characters later. Example:
                                            // a blank line found at index 40 puts the body at 44.
                                            int jpegStartIndex = sectionString.IndexOf("\r\n\r\n") + 4;
                                            using (MemoryStream ms = new MemoryStream(sectionBytes.Skip(jpegStartIndex).ToArray()))
                                            {
                                                // Bytes that IsImage rejects are skipped, and the
                                                // scan moves on to the next section.
                                                if (RequestPayloadType.IsImage(ms))
                                                {
                                                    if (ms.CanSeek)
                                                    {
                                                        ms.Seek(0, SeekOrigin.Begin);
                                                    }
                                                    string base64Face = Convert.ToBase64String(ms.ToArray());
                                                    if (!string.IsNullOrWhiteSpace(base64Face))
                                                    {
                                                        AppLogger.SendLog(ClassName, $"Sucesso na captura remota da face!", LogType.INFORMATION, device.Id);
                                                        return base64Face;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The boundary that closed the current section opens the next
                                    // one; after the last boundary the scan ends.
                                    boundaryIndex = nextBoundaryIndex;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in this parser is logged and then replaced by the
                            // generic FaceRemotelyException below.
                            AppLogger.SendLog(ClassName, $"Exceção na captura remota da face! {ex}", LogType.ERROR, device.Id);
                        }
                        // Reached when no section yielded an image or after an exception, so this
                        // model never falls through to the generic parser.
                        throw new FaceRemotelyException();
                    }

                    // Parser para o API de terminais DS-KD8003-IME1(B)
                    try
                    {
                        // The boundary stays empty when the content type has no boundary
                        // parameter.
                        string boundary = string.Empty;
                        if (mimeFace.ContentType.Contains("boundary", StringComparison.OrdinalIgnoreCase))
                        {
                            // Extracts the boundary value from the content type header.
                            boundary = MultipartDataHelper.GetBoundary(mimeFace.ContentType);
                        }

                        // Reads from the buffer that was rewound after the XML check.
                        var multipartReader = new MultipartReader(boundary, memoryStream);
                        MultipartSection section;
                        while ((section = await multipartReader.ReadNextSectionAsync()) != null)
                        {
                            try
                            {
                                // Sections without a Content-Type header are skipped.
                                if (section.ContentType == null)
                                {
                                    continue;
                                }

                                // Accepts any content type that contains "image", not just JPEG.
                                if (section.ContentType.Contains("image"))
                                {
                                    // Buffered so IsImage can inspect the bytes before they are
                                    // encoded.
                                    MemoryStream img = new MemoryStream();
                                    await section.Body.CopyToAsync(img);
                                    if (RequestPayloadType.IsImage(img))
                                    {
                                        if (img.CanSeek)
                                        {
                                            img.Seek(0, SeekOrigin.Begin);
                                        }
                                        string base64Face = Convert.ToBase64String(img.ToArray());
                                        if (!string.IsNullOrWhiteSpace(base64Face))
                                        {
                                            AppLogger.SendLog(ClassName, $"Sucesso na captura remota da face!", LogType.INFORMATION, device.Id);
                                            return base64Face;
                                        }
                                        else
                                        {
                                            // This throw is caught by the per-section catch just
                                            // below. That catch logs it at DEBUG level, and the
                                            // loop moves on to the next section.
                                            throw new FaceRemotelyException();
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure in one section does not end the scan of the later
                                // sections.
                                AppLogger.SendLog(ClassName, $"Exceção no parser do payload de eventos! {ex}", LogType.DEBUG, 0);
                                continue;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures of the multipart reader itself are logged here, and the method
                        // then throws the generic FaceRemotelyException after the using blocks.
                        AppLogger.SendLog(ClassName, $"Exceção na captura remota da face! {ex}", LogType.ERROR, device.Id);
                    }
                }
                // Se não completou nem um dos parsers acima, então joga a exception para o retorno
                throw new FaceRemotelyException();
            }
        }
        // Reached only when the device reply lacked a stream or a content type, or was null.
        throw new FaceRemotelyException(exceptionMessage);
    }
}
