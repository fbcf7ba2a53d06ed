/*
 * Sends HTTP GET requests and wraps each reply in an IRestApiResponse. CreateEndpoint binds a URL
 * and headers into an endpoint object whose calls come back through GetAsync here.
 */
namespace Tobii.GameHub.Next.Infrastructure.RestApi.Http
{
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// An http rest api
    /// </summary>
    public class HttpRestApi : IRestApi
    {
        /// <inheritdoc/>
        public IRestApiEndpoint CreateEndpoint(
            string url,
            IReadOnlyDictionary<string, string> headers = null)
            => new HttpRestApiEndpoint(this, url, headers);

        /// <inheritdoc />
        public async Task<IRestApiResponse> GetAsync(string url, IReadOnlyDictionary<string, string> headers = null)
        {
            // A new client is made for each call and disposed when the method finishes, so the
            // headers added below apply only to this one request.
            using var httpClient = new HttpClient();

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    httpClient.DefaultRequestHeaders.Add(header.Key, header.Value);
                }
            }

            return new HttpRestApiResponse(await httpClient.GetAsync(url));
        }
    }
}
