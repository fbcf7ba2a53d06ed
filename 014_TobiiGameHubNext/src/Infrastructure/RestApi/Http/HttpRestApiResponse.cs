/*
 * Wraps an HttpResponseMessage. It reports whether the status code counts as success, and it reads
 * the body as text only when it does.
 */
namespace Tobii.GameHub.Next.Infrastructure.RestApi.Http
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// An http client response
    /// </summary>
    /// <seealso cref="IRestApiResponse" />
    internal class HttpRestApiResponse : IRestApiResponse
    {
        private readonly HttpResponseMessage _message;

        public HttpRestApiResponse(HttpResponseMessage message)
        {
            _message = message;
        }

        /// <inheritdoc />
        public bool IsSuccess => _message.IsSuccessStatusCode;

        /// <inheritdoc />
        public Task<string> ReadContentAsStringAsync()
        {
            // IsSuccessStatusCode holds only for codes 200–299. Any other reply throws instead of
            // giving its body, so callers check IsSuccess first.
            if (!IsSuccess)
            {
                throw new InvalidOperationException("Trying to access contents of a failed http response");
            }

            return _message.Content.ReadAsStringAsync();
        }
    }
}
