/*
 * Holds a fixed URL and optional headers, and forwards each GET to the HttpRestApi that created
 * it, adding an optional query string to the URL.
 */
namespace Tobii.GameHub.Next.Infrastructure.RestApi.Http
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// An http client endpoint
    /// </summary>
    /// <seealso cref="IRestApiEndpoint" />
    internal class HttpRestApiEndpoint : IRestApiEndpoint
    {
        private readonly HttpRestApi _api;
        private readonly char _querySeparator;

        public HttpRestApiEndpoint(
            HttpRestApi api,
            string url,
            IReadOnlyDictionary<string, string> headers = null)
        {
            Url = url;
            Headers = headers;

            _api = api;
            // The joiner is chosen once: a URL that already has '?' gets '&'. For example, "a?x=1"
            // plus "y=2" gives "a?x=1&y=2", while "a" gives "a?y=2".
            _querySeparator = url.Contains('?') ? '&' : '?';
        }

        /// <inheritdoc />
        public string Url { get; }

        /// <inheritdoc />
        public IReadOnlyDictionary<string, string> Headers { get; }

        /// <inheritdoc />
        public Task<IRestApiResponse> GetAsync(string queryString = null)
        {
            // A null query string keeps the URL unchanged, but an empty one still adds the
            // separator.
            var urlWithQuery = queryString == null
                ? Url
                : $"{Url}{_querySeparator}{queryString}";

            return _api.GetAsync(urlWithQuery, Headers);
        }
    }
}
