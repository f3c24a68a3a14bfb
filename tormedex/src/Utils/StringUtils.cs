/*
 * Builds strings for URLs and for size-limited error summaries.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace tormedex.src.Utils;

/// <summary>
/// Essa classe servirá como utilitária em geral para manipular Strings
/// </summary>
public class StringUtils {

    public static string AddPortToUrl(string url, string port) {
        string pattern = @"^(http[s]?://[^:/]+)";
        string replacement = "$1:" + port;
        return Regex.Replace(url, pattern, replacement);
    }

    public static string BuildErrors(Dictionary<string, List<int>>? errorsByMessage, int charLimit = 500) {
        var resultado = new StringBuilder();

        foreach (var par in errorsByMessage ?? new Dictionary<string, List<int>>()) {
            string linha = $"{par.Key}: ids {string.Join(", ", par.Value)}";

            // Each entry needs its length plus three, even the first; when one doesn't fit, " |
            // ..." is added and the loop stops. A null dictionary gives an empty string.
            if (resultado.Length + linha.Length + 3 <= charLimit) // ' | ' ocupa 3
            {
                if (resultado.Length > 0) resultado.Append(" | ");
                resultado.Append(linha);
            } else {
                resultado.Append(" | ...");
                break;
            }
        }

        return resultado.ToString();
    }
}
