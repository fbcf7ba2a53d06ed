/*
 * Endpoint with a fixed URL and headers; each GetAsync may add an optional query string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tobii.GameHub.Next.Infrastructure.RestApi
{
    public interface IRestApiEndpoint
    {
        string Url { get; }
        IReadOnlyDictionary<string, string> Headers { get; }

        Task<IRestApiResponse> GetAsync(string? queryString = null);
    }
}
