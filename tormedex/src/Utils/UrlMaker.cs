using System.Text;
using tormedex.src.DTO;

namespace tormedex.src.Utils;

/// <summary>
/// Classe utilizada para realizar a montagem de URLS para a comunicação direta com os dispositivos Hikvision
/// </summary>
public class UrlMaker
{
    /// <summary>
    /// Método responsável por recuperar o IP, porta e ExternalID do dispositivo e realizar a montagem final da URL
    /// </summary>
    /// <param name="device">Objeto que possui os dados do dispositivo Hikvision</param>
    /// <param name="endpoint">Endpoint da rota (ex: "/ISAPI/AccessControl/UserInfo/Setup?format=json")</param>
    /// <param name="parameters">Possíveis parâmetros para serem inseridos na URL</param>
    /// <returns>URL (Ex: http://192.168.1.101:80/ISAPI/AccessControl/UserInfo/Setup?format=json)</returns>
    public static string BuildUrl(Device device, string endpoint, Dictionary<string, string>? parameters = null)
    {
        // A failed parse leaves 0, so a missing, non-numeric, zero or negative port falls back to
        // 80.
        int.TryParse(device.Port, out int portNumber);
        portNumber = portNumber > 0 ? portNumber : 80;

        StringBuilder serviceUrl = new StringBuilder(endpoint);

        if (parameters != null && parameters.Count > 0)
        {
            // Keys and values are appended without URL encoding. This branch assumes the endpoint
            // has no query string yet.
            serviceUrl.Append('?');

            foreach (var param in parameters)
            {
                serviceUrl.Append($"{param.Key}={param.Value}&");
            }

            // Drops the trailing '&': {a=1, b=2} gives "?a=1&b=2".
            serviceUrl.Length -= 1;
        }

        // Always plain http, with IPAddress inserted exactly as stored.
        return $"http://{device.IPAddress}:{portNumber}{serviceUrl.ToString()}";
    }
}
