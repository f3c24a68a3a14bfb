using System.Net;
using Newtonsoft.Json;
using System.Xml.Serialization;
using tormedex.src.Mappings.Requests.Face;
using tormedex.src.Mappings.Responses;
using tormedex.src.DTO;
using tormedex.src.Exceptions;
using tormedex.src.Helper.ObjectSerialization;
using System.Net.Http.Headers;

namespace tormedex.src.Services.ISAPI {
    using Device = tormedex.src.DTO.Device;

    /// <summary>
    /// Service responsável por toda a comunicação com a ISAPI de dispositivos Hikvision do Agent
    /// </summary>
    public class IsapiService : IIsapiService {
        /// <summary>
        /// Media types are matched with a case-insensitive Contains, so parameters such as charset
        /// don't affect the match.
        /// </summary>
        private const string ApplicationJson = "application/json";
        private const string ApplicationXml = "application/xml";
        private const string ImageJpeg = "image/jpeg";
        private const string MultipartFormData = "multipart/form-data";
        private const string TextXml = "text/xml";

        /// <summary>
        /// Método responsável por enviar uma requisição para a ISAPI após receber a requisição do agent ou enviar uma requisição periodicamente (ex: consultar marcações)
        /// </summary>
        /// <param name="device">Objeto que possui os dados do dispositivo Hikvision (utilizado para recuperar sua URL e enviar a requisição para o dispositivo)</param>
        /// <param name="httpMethod">Método Http da requisição que será enviado (GET, POST, PUT, DELETE)</param>
        /// <param name="endpoint">Endpoint da rota que será utilizada (Ex: /ISAPI/AccessControl/UserInfo/Setup?format=json)</param>
        /// <param name="requestBody">Dados do objeto necessário enviado na url que será posteriormente serializado para JSON ou XML como converter de resposta</param>
        /// <returns>Objeto T que pode ser os DTO de Response de imagem, JSON ou XML da rota específica</returns>
        /// <exception cref="InvalidResponseException">Quando o objeto retornado pela ISAPI é inválido ou não existe (nulo)</exception>
        /// <exception cref="DeviceConnectionException">Quando o dispositivo está inativo ou não está respondendo</exception>
        public async Task<T?> SendAsync<T>(Device device, HttpMethod httpMethod, string endpoint, object? requestBody = null) {
            try {
                // Every method except GET and DELETE needs a body.
                if (requestBody == null && httpMethod != HttpMethod.Get && httpMethod != HttpMethod.Delete) {
                    string message = "O objeto de corpo da requisição está nulo e é obrigatório de acordo com o método http escolhido!";
                    Console.WriteLine(message);

                    throw new Exception(message);
                }

                HttpContent? httpContent = null;

                // The face upload is matched by substring, including "?format=json". It skips the
                // normal serializer because it is sent as multipart below.
                if (httpMethod != HttpMethod.Get && httpMethod != HttpMethod.Delete && !endpoint.Contains("/ISAPI/Intelligent/FDLib/FDSetUp?format=json")) {
                    var serializer = SerializerFactory.GetSerializer(requestBody);
                    httpContent = serializer.Serialize(requestBody);
                }
                else if (endpoint.Contains("/ISAPI/Intelligent/FDLib/FDSetUp?format=json")) {
                    // Caso seja um cadastro de foto, vamos precisar executar outras logicas
                    if(requestBody is Dictionary<GenericFaceRequest, byte[]> headerPicture) {
                        // Only the first key and value are used. If the body is not this
                        // dictionary, or either part is null, httpContent stays null and the
                        // request goes out without a body.
                        var faceDataRecord = headerPicture.Keys.FirstOrDefault();
                        var imageFace = headerPicture.Values.FirstOrDefault();

                        if (faceDataRecord != null && imageFace != null) {
                            var serializer = SerializerFactory.GetSerializer(faceDataRecord);
                            httpContent = serializer.Serialize(faceDataRecord);

                            // The serialized face record is copied to bytes so it can be added to
                            // the form as a plain part.
                            MemoryStream ms = new();
                            await httpContent.CopyToAsync(ms);

                            // MultipartContent writes "--" plus the boundary as the delimiter, so
                            // each delimiter line starts with four dashes followed by the tick
                            // count.
                            var boundary = "--" + DateTime.Now.Ticks.ToString();
                            var form = new MultipartFormDataContent(boundary);

                            var imageContent = new ByteArrayContent(imageFace);
                            // The quotes are written by hand into Name and FileName so they appear
                            // quoted in the part header.
                            imageContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"FaceImage\"", FileName = "\"Picture.jpg\"" };
                            imageContent.Headers.ContentType = new MediaTypeHeaderValue(ImageJpeg);

                            // The record part comes first, named FaceDataRecord and with no
                            // content type of its own. The image part follows it.
                            form.Add(new ByteArrayContent(ms.ToArray()) { }, "FaceDataRecord");
                            form.Add(imageContent);

                            // Replaces the header the form set itself. The boundary parameter must
                            // equal the one given to the constructor, or the parts can't be split.
                            form.Headers.ContentType = new MediaTypeHeaderValue(MultipartFormData);
                            form.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("boundary", boundary));

                            httpContent = form;
                        }
                    }
                }

                // Fazendo a implementação da autenticação mediante o usuário e senha do dispositivo Hikvision
                var myCredentialCache = new CredentialCache {{ new Uri(endpoint), "Digest", new NetworkCredential(device.Login, device.Password) }};
                // The Digest credential is keyed on the full request URI. Each call builds its own
                // client and handler, so no connection or auth state is shared between calls, and
                // disposes them on return. The response body is already buffered by then, so a
                // returned stream stays readable.
                using var httpClient = new HttpClient(new HttpClientHandler { Credentials = myCredentialCache });

                // Instanciando o objeto de HttpMethod que será utilizado para comunicar com os dispositivos Hikvision
                var httpRequestMessage = new HttpRequestMessage { Method = httpMethod, RequestUri = new Uri(endpoint), Content = httpContent };

                // Constroi e realiza o envio da requisição para o dispositivo específico (device)
                HttpResponseMessage responseApi = await httpClient.SendAsync(httpRequestMessage) ?? throw new Exception($"Exceção ao enviar a requisição \"{endpoint}\". A ISAPI não respondeu!");
                // The request content is no longer needed once the response has arrived.
                httpContent?.Dispose();

                // Pega o conteúdo da requisição da API e transforma em JSON ou XML
                string responseBodyText = string.Empty;

                // O método ReadAsStringAsync só pode ser usado uma vez. por isso deixar fora da parte de leitura
                responseBodyText = await responseApi.Content.ReadAsStringAsync();
                // Writes the whole body to the console, including image or multipart bytes read as
                // text.
                Console.WriteLine("Resposta da ISAPI: " + responseBodyText);

                // Verificar o Content-Type da resposta
                string? contentType = responseApi.Content.Headers.ContentType?.MediaType;

                // The decoding is chosen from the response Content-Type. Only a Stream-typed T
                // overrides it.
                if (!string.IsNullOrWhiteSpace(contentType)) {
                    // Traz o conteúdo ao qual a requisição foi feita
                    if (contentType.Contains(ImageJpeg, StringComparison.OrdinalIgnoreCase) || contentType.Contains(MultipartFormData, StringComparison.OrdinalIgnoreCase) || typeof(Stream).IsAssignableFrom(typeof(T))) {
                        if(typeof(T) == typeof(MimeDataResponse)) {
                            // Keeps the whole content type (with a multipart boundary) with the
                            // stream so the caller can tell a JPEG from a multipart answer and split it.
                            var response = new MimeDataResponse { ContentType = responseApi.Content.Headers.ContentType!.ToString(), Stream = await responseApi.Content.ReadAsStreamAsync() };
                            if (response is not T typedResponse) {
                                throw new InvalidResponseException();
                            } else {
                                return typedResponse;
                            }
                        }
                        else {
                            // For any other T, the stream must be assignable to T, or
                            // InvalidResponseException is thrown.
                            if (await responseApi.Content.ReadAsStreamAsync() is not T typedResponse) {
                                throw new InvalidResponseException();
                            } else {
                                return typedResponse;
                            }
                        }
                    }
                    else if (contentType.Contains(ApplicationJson, StringComparison.OrdinalIgnoreCase)) {
                        // A body of "null", or any JSON that deserializes to null, fails the
                        // pattern test and counts as invalid.
                        if (JsonConvert.DeserializeObject<T>(responseBodyText) is not T typedResponse) {
                            throw new InvalidResponseException();
                        } else {
                            return typedResponse;
                        }
                    }
                    else if (contentType.Contains(ApplicationXml, StringComparison.OrdinalIgnoreCase) || contentType.Contains(TextXml, StringComparison.OrdinalIgnoreCase)) {
                        // XmlSerializer matches element names together with their namespace.
                        // Stripping namespaces first lets a namespaced ISAPI response map onto T's
                        // plain names.
                        var cleanXmlString = XmlSerializerPattern.RemoveNamespaces(responseBodyText);
                        var serializer = new XmlSerializer(typeof(T));

                        using (var reader = new StringReader(cleanXmlString)) {
                            if(serializer.Deserialize(reader) is not T typedResponse) {
                                throw new InvalidResponseException();
                            } else {
                                return typedResponse;
                            }
                        }
                    }
                    else {
                        // Any other content type is refused, even when the body is readable text.
                        throw new NotSupportedException("Unsupported content type: " + contentType);
                    }
                }
                else {
                    Console.WriteLine("A resposta da ISAPI não contém o objeto Content-Type ou este é inválido. Dessa forma não é possível se basear no modelo de resposta (JSON ou XML)");
                    // Without Content-Type, neither JSON nor XML is assumed.
                    throw new Exception("Content-Type ausente na response da ISAPI!");
                }
            }
            catch (HttpRequestException ex) when (ex.InnerException is System.Net.Sockets.SocketException) {
                // A socket failure, such as refused or unreachable, becomes
                // DeviceConnectionException so callers can tell an offline device from a bad
                // answer.
                throw new DeviceConnectionException("ConnectionError: Dispositivo inacessível ou não responde.");
            }
            catch (TaskCanceledException ex) when (ex.InnerException is TimeoutException) {
                // HttpClient reports its own timeout as a cancellation carrying a TimeoutException.
                throw new DeviceConnectionException("ConnectionError: Timeout - O dispositivo não respondeu em tempo hábil.");
            }
            catch (Exception e) {
                // DeviceConnectionException from the two clauses above is not caught here, because
                // sibling catch clauses don't catch each other's throws.
                Console.WriteLine("Ocorreu uma exceção no gerenciador de requisições. Exceção: " + e.Message);
                // Everything else, including InvalidResponseException and NotSupportedException,
                // is rethrown as a plain Exception with only the message. The original type and
                // stack trace don't reach the caller.
                throw new Exception(e.Message);
            }
        }
    }
}
