using Newtonsoft.Json;
using System.Drawing;
using System.Xml;
using System.Xml.Linq;

namespace tormedex.src.Utils;

/// <summary>
/// Essa classe irá validar qual tipo de conteúdo está sendo enviado na ISAPI do Device
/// </summary>
public class RequestPayloadType {

    /// <summary>
    /// Validação de objeto XML pode ocorrer duas excessões:
    ///     - Quando o conteúdo não é um XML válido
    ///     - Quando o conteúdo é nulo ou vazio (string.Empty)
    /// </summary>
    /// <param name="content">Conteúdo do objeto que será realizado a validação</param>
    /// <returns>True, caso o conteúdo seja um objeto XML. False, caso não seja</returns>
    public static bool IsXml(string content) {
        try {
            // Only XmlException means "not XML". A null content raises ArgumentNullException,
            // which is not caught here.
            XDocument.Parse(content);
            return true;
        } catch (XmlException){
            return false;
        }
    }

    /// <summary>
    /// Validação de objeto Json pode ocorrer duas excessões:
    ///     - Quando o conteúdo não é um Json válido
    ///     - Quando o conteúdo é nulo ou vazio (string.Empty)
    /// </summary>
    /// <param name="content">Conteúdo do objeto que será realizado a validação</param>
    /// <returns>True, caso o conteúdo seja um objeto Json. False, caso não seja</returns>
    public static bool IsJson(string content) {
        try {
            // Any exception counts as "not JSON". A bare scalar such as 123 or true also parses,
            // so it counts as JSON.
            JsonConvert.DeserializeObject(content);
            return true;
        } catch {
            return false;
        }
    }

    /// <summary>
    /// Essa exceção ocorre quando
    ///     - A stream pode ser nula ou vazia
    ///     - A stream é uma foto corrompida
    ///     - A stream possui dados binários não reconhecidos (não é uma foto)
    /// </summary>
    /// <param name="stream">Stream que será verificada se pode ser convertida</param>
    /// <returns>True, caso o conteúdo seja um objeto imagem. False, caso não seja</returns>
    public static bool IsImage(Stream stream) {
        try {
            // With validateImageData false, the pixel data is not fully checked. The image is
            // disposed at once. The stream is read from its current position and is not rewound. A
            // null stream raises ArgumentNullException, which is an ArgumentException, so it
            // returns false.
            using (Image.FromStream(stream, false, false)) {
                return true;
            }
        } catch (ArgumentException) {
            return false;
        }
    }
}
