/*
 * Collection of supported applications, listed by GetAll and updated asynchronously by
 * RefreshAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tobii.GameHub.Domain.Interfaces
{
    public interface ISupportedApplicationRepository
    {
        IEnumerable<ISupportedApplication> GetAll();
        Task RefreshAsync();
    }
}
