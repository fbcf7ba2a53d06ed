namespace Tobii.GameHub.Next.Infrastructure.Input
{
    using System;

    /// <summary>
    /// Hotkey triggered event args
    /// </summary>
    public class HotkeyTriggeredEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HotkeyTriggeredEventArgs"/> class.
        /// </summary>
        /// <param name="triggeredOnRelease">True if the hotkey triggered was configured to be triggered on release.</param>
        public HotkeyTriggeredEventArgs(bool triggeredOnRelease)
        {
            // True only when the hotkey was set up to fire on release.
            TriggeredOnRelease = triggeredOnRelease;
        }

        /// <summary>
        /// Gets a value indicating that the hotkey triggered was configured to be triggered on release.
        /// </summary>
        public bool TriggeredOnRelease { get; }
    }
}
