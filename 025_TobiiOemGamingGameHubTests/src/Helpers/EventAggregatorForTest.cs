/*
 * Wraps Caliburn.Micro's EventAggregator but delivers every published message on the calling
 * thread and ignores the marshal action. Handlers have therefore run by the time Publish returns,
 * and a test can assert straight after publishing.
 */
using Caliburn.Micro;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    public class EventAggregatorForTest : IEventAggregator
    {
        readonly IEventAggregator _eventAggregator = new EventAggregator();
        public bool HandlerExistsFor(System.Type messageType)
        {
            return _eventAggregator.HandlerExistsFor(messageType);
        }

        public void Subscribe(object subscriber)
        {
            _eventAggregator.Subscribe(subscriber);
        }

        public void Unsubscribe(object subscriber)
        {
            _eventAggregator.Unsubscribe(subscriber);
        }

        public void Publish(object message, System.Action<System.Action> marshal)
        {
            _eventAggregator.PublishOnCurrentThread(message);
        }
    }
}
