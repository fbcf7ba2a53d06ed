/*
 * Generic base for status reporters that holds the application, typed as T, and a presenter; each
 * lifecycle method is an empty virtual meant to be overridden.
 */
using Supported = Tobii.Oem.Gaming.GameHub.Domain.Interfaces.ISupportedApplication;


namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck
{
    public class BaseApplicationStatusReporter<T> : IApplicationStatusReporter
        where T : class, Supported
    {
        protected T _application;

        /// <summary>
        /// The setter casts with as, so an application that is not a T leaves _application null.
        /// </summary>
        public Supported Application { get { return _application; } set { _application = value as T; } }
        public IStatusPresenter Presenter { get; set; }
        
        public virtual void Initialize() { }

        public virtual void CheckApplicationStatus() {}

        public virtual void Shutdown()
        {
        }
    }    
}
