/*
 * Generic base for status reporters: it keeps the application typed as T and the presenter, and
 * gives empty Initialize, CheckApplicationStatus and Shutdown for subclasses to override.
 */
using Caliburn.Micro;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Messages;

namespace Tobii.GameHub.ApplicationStatusCheck
{
    public class BaseApplicationStatusReporter<T> : IApplicationStatusReporter where T : class,ISupportedApplication
    {
        protected T _application;
        
        public ISupportedApplication Application
        {
            get => _application;
            // The as cast leaves _application null when the value is not a T, without throwing.
            set => _application = value as T;
        }

        public IStatusPresenter Presenter { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void CheckApplicationStatus()
        {
        }

        public virtual void Shutdown()
        {
        }
    }
}
