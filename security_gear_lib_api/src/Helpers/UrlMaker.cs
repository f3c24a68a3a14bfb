/*
 * Builds request URLs: the configured API base URL, then the endpoint, then an optional query
 * string from parameters.
 */
using System.Text;
using security_gear_lib_api.src.Config;

namespace security_gear_lib_api.src.Helpers
{
    internal class UrlMaker
    {
        public static string BuildUrl(string endpoint, Dictionary<string, string> parameters = null)
        {
            StringBuilder queryBuilder = new StringBuilder(endpoint);

            if (parameters != null && parameters.Count > 0)
            {
                queryBuilder.Append('?');

                foreach (var param in parameters)
                {
                    queryBuilder.Append($"{param.Key}={param.Value}&");
                }

                // Removes the trailing '&' the loop leaves, so {a=1, b=2} yields "?a=1&b=2".
                queryBuilder.Length--;
            }

            return $"{AppConfig.Instance.ApiUrl}{queryBuilder}";
        }
    }
}
