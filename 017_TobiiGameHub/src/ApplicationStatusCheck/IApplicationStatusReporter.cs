/*
 * Contract for a per-application status reporter that holds its application and presenter and has
 * Initialize, CheckApplicationStatus and Shutdown steps.
 */
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub.ApplicationStatusCheck
{
    public interface IApplicationStatusReporter
    {
        ISupportedApplication Application { get; set; }
        IStatusPresenter Presenter { get; set; }
        void Initialize();
        void CheckApplicationStatus();
        void Shutdown();
    }
}
