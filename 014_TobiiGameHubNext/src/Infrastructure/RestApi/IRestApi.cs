/*
 * REST access: make a reusable endpoint from a URL and optional headers, or run a one-off GET.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tobii.GameHub.Next.Infrastructure.RestApi
{
    public interface IRestApi
    {
        IRestApiEndpoint CreateEndpoint(string url, IReadOnlyDictionary<string, string>? headers = null);
        Task<IRestApiResponse> GetAsync(string url, IReadOnlyDictionary<string, string>? headers = null);
    }
}
