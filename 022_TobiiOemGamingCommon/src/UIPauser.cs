using System;

namespace Tobii.Oem.Gaming.Common
{
    /// <summary>
    /// Raises Pause and Resume requests only when the state changes. Repeated calls do nothing, and
    /// calls are not counted, so one ResumeAllUI undoes any number of pauses.
    /// </summary>
    public class UIPauser : IUIPauser
    {
        public bool UIBlockingIsActive { get; private set; }

        /// <summary>
        /// Subscribe to this event to be informed when app should pause ui e.g. when other processes are blocking the user.
        /// </summary>
        public event EventHandler PauseRequested = (a,b) => { };

        /// <summary>
        /// Subscribe to this event to be informed when app should resume ui once other processes has finished blocking the user.
        /// </summary>
        public event EventHandler ResumeRequested = (a,b) => { };


        /// <summary>
        /// Pause ui using for example ui blocker overlay window.
        /// </summary>
        public void PauseAllUI()
        {
            if (UIBlockingIsActive)
            {
                return;
            }
            UIBlockingIsActive = true;
            // The event is raised with null args, not EventArgs.Empty, so handlers must not use
            // the args parameter.
            this.PauseRequested(this, null);
        }

        /// <summary>
        /// Stop pausing of ui. 
        /// </summary>
        public void ResumeAllUI()
        {
            if (!UIBlockingIsActive)
            {
                return;
            }
            UIBlockingIsActive = false;
            this.ResumeRequested(this, null);
        }
    }
}
