/*
 * Event arguments carrying the ISupportedApplication given to the constructor, which is the only
 * place its property is set.
 */
namespace Tobii.GameHub.Domain.Interfaces
{
    public class RunningApplicationChangedEventArgs
    {
        public ISupportedApplication SupportedApplication { get; private set; }

        public RunningApplicationChangedEventArgs(ISupportedApplication supportedApplication)
        {
            SupportedApplication = supportedApplication;
        }
    }
}
