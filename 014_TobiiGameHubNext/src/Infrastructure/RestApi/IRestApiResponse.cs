/*
 * Response with a success flag and a body read asynchronously as a string.
 */
using System.Threading.Tasks;

namespace Tobii.GameHub.Next.Infrastructure.RestApi
{
    public interface IRestApiResponse
    {
        bool IsSuccess { get; }

        Task<string> ReadContentAsStringAsync();
    }
}
