/*
 * Dialog view model that publishes its message as a SetMessageDialogEvent on the UI thread each
 * time it activates, so subscribers can display it, and closes with a true result when OK is
 * pressed.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    using Caliburn.Micro;

    public class MessageDialogViewModel : Screen
    {
        private readonly string _message;
        private readonly IEventAggregator _eventAggregator;

        public MessageDialogViewModel(string message, IEventAggregator eventAggregator)
        {
            _message = message;
            _eventAggregator = eventAggregator;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Published after base activation has run, on every activation.
            _eventAggregator.PublishOnUIThread(new SetMessageDialogEvent(_message));
        }

        public void OkButton()
        {
            TryClose(true);
        }
    }

    public class SetMessageDialogEvent
    {
        public SetMessageDialogEvent(string message)
        {
            this.Message = message;
        }

        public string Message { get; set; }
    }
}
