using SharpDX.XInput;

namespace Tobii.GameHub.Infrastructure.Input
{
    /// <summary>
    /// Wraps the SharpDX controller of each XInput slot.
    /// </summary>
    public class XInputControllerDeviceCreator : IXInputControllerDeviceCreator
    {
        public IXInputControllerDevice Create(UserIndex userIndex)
        {
            // A new SharpDX Controller for each call.
            return new XInputControllerDevice(new Controller(userIndex));
        }

        private class XInputControllerDevice : IXInputControllerDevice
        {
            private readonly Controller _controller;

            public XInputControllerDevice(Controller controller)
            {
                _controller = controller;
            }

            /// <summary>
            /// Read live from the controller each time; nothing is cached.
            /// </summary>
            public bool IsConnected => _controller.IsConnected;

            public State GetState() => _controller.GetState();
        }
    }
}
