using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace common_gear_lib_api.src.Routes
{
    public static class EndpointBuilder
    {
        /// <summary>
        /// Builds an API endpoint with optional query parameters.
        /// </summary>
        /// <param name="route">The route path relative to server URL.</param>
        /// <param name="parameters">The query parameters relative to the route.</param>
        public static string Build(string route, Dictionary<string, object>? parameters = null)
        {
            // Whitespace-only routes are rejected too, since they would produce just "/" as the
            // endpoint.
            if (string.IsNullOrWhiteSpace(route))
                throw new ArgumentException("Route cannot be null or empty.", nameof(route));

            // UriBuilder with no host defaults to "localhost"; only the path and query are kept,
            // so the host never leaks into the result.
            UriBuilder uriBuilder = new UriBuilder()
            {
                Path = route,
                Query = BuildQuery(parameters)
            };

            // PathAndQuery escapes the path, e.g. Build("/v1/pessoa", {{"id", 5}}) yields
            // "/v1/pessoa?id=5".
            return uriBuilder.Uri.PathAndQuery;
        }

        /// <summary>
        /// Converts a dictionary of query parameters into a query string.
        /// </summary>
        /// <param name="queryParameters">The query parameters relative to the route.</param>
        private static string BuildQuery(Dictionary<string, object>? queryParameters)
        {
            // A null or empty dictionary yields no query, so the result carries no trailing "?".
            if (queryParameters == null || queryParameters.Count == 0)
                return string.Empty;

            // ParseQueryString returns a collection whose ToString URL-encodes keys and values.
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(string.Empty);
            foreach (var parameter in queryParameters)
            {
                // Assigning by key replaces earlier values, so each key appears once; a null value
                // becomes an empty value.
                nameValueCollection[parameter.Key] = parameter.Value?.ToString();
            }

            return nameValueCollection.ToString()!;
        }
    }
}
