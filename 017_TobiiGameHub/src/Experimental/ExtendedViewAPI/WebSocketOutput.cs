using Newtonsoft.Json;
using WebSocketSharp.Server;

namespace Tobii.GameHub.Experimental.ExtendedViewAPI
{
    public class WebSocketOutput : IGameHubExtendedViewOutput
    {
        public const string ConnectionString = "ws://127.0.0.1";
        public const int Port = 7887;

        private const string Suffix = "/GameHub";

        private WebSocketServer _webSocketServer;
        private bool _enabled;

        public string Description => $"Websocket output ({ConnectionString}:{Port}{Suffix})";

        public bool Enabled
        {
            get => _enabled;
            set
            {
                // The server is created on the first enable. Disabling only stops broadcasts and
                // leaves the server listening.
                if (value && _webSocketServer == null)
                {
                    Start();
                }

                _enabled = value;
            }
        }

        public void Write(
            float yawDegrees,
            float pitchDegrees,
            float rollDegrees,
            float xMillimeter,
            float yMillimeter,
            float zMillimeter)
        {
            if (Enabled)
            {
                // _enabled only becomes true through the setter, which creates the server first,
                // so the server is never null here.
                var message = new GameHubExtendedViewMessage(
                    yawDegrees,
                    pitchDegrees,
                    rollDegrees,
                    xMillimeter,
                    yMillimeter,
                    zMillimeter);

                var json = JsonConvert.SerializeObject(message);

                // Instead of iterating through each session we could just remove this and let clients listen on another port
                // for output messages. However not sure if we would otherwise have to restart server to create another port, hence
                // leaving this solution for now.
                foreach (var webSocketServiceHost in _webSocketServer.WebSocketServices.Hosts)
                {
                    webSocketServiceHost.Sessions.Broadcast(json);
                }
            }
        }

        public void Start()
        {
            if (_webSocketServer == null)
            {
                _webSocketServer = new WebSocketServer($"{ConnectionString}:{Port}");
                // The behaviour has no handlers, so messages sent by clients are ignored.
                _webSocketServer.AddWebSocketService<OutputWebSocketBehavior>(Suffix, wsb => {}); // just for sending
            }

            // Calling Start again while already listening does nothing.
            if (!_webSocketServer.IsListening)
            {
                _webSocketServer.Start();
            }
        }

        private class OutputWebSocketBehavior : WebSocketBehavior
        {
        }
    }
}
