// Stands in for SharpDX.XInput (XInput gamepads). Plain stand-in: slots Two to Four are empty; slot One is connected
// while the environment variable XINPUT_STANDIN names an existing file, each line of it one poll:
//   buttons [leftTrigger rightTrigger [leftThumbX leftThumbY rightThumbX rightThumbY]]
// buttons: GamepadButtonFlags names joined by '+' ("None", "A", "A+Start"), triggers 0..255, thumbs -32768..32767.
// Each GetState() takes the next line (the last line holds); '#' starts a comment.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SharpDX.XInput
{
    public enum UserIndex
    {
        One,
        Two,
        Three,
        Four,
    }

    [Flags]
    public enum GamepadButtonFlags : short
    {
        None = 0,
        DPadUp = 0x0001,
        DPadDown = 0x0002,
        DPadLeft = 0x0004,
        DPadRight = 0x0008,
        Start = 0x0010,
        Back = 0x0020,
        LeftThumb = 0x0040,
        RightThumb = 0x0080,
        LeftShoulder = 0x0100,
        RightShoulder = 0x0200,
        A = 0x1000,
        B = 0x2000,
        X = 0x4000,
        Y = unchecked((short)0x8000),
    }

    public struct Gamepad
    {
        public GamepadButtonFlags Buttons;
        public byte LeftTrigger;
        public byte RightTrigger;
        public short LeftThumbX;
        public short LeftThumbY;
        public short RightThumbX;
        public short RightThumbY;
    }

    public struct State
    {
        public int PacketNumber;
        public Gamepad Gamepad;
    }

    public class Controller
    {
        private static readonly object Sync = new object();
        private static string _path;
        private static DateTime _stamp;
        private static string[][] _lines = new string[0][];
        private static int _next;

        private readonly UserIndex _userIndex;

        public Controller(UserIndex userIndex)
        {
            _userIndex = userIndex;
        }

        public bool IsConnected => _userIndex == UserIndex.One && Lines() != null;

        public State GetState()
        {
            lock (Sync)
            {
                var lines = IsConnected ? Lines() : null;
                // A slot that is not connected gives an all-zero state here; SharpDX throws.
                if (lines == null || lines.Length == 0)
                    return default(State);
                var index = Math.Min(_next++, lines.Length - 1);
                var p = lines[index];
                short Value(int i) => p.Length > i ? short.Parse(p[i], CultureInfo.InvariantCulture) : (short)0;
                return new State
                {
                    PacketNumber = index + 1,
                    Gamepad = new Gamepad
                    {
                        Buttons = p[0].Split('+').Aggregate(GamepadButtonFlags.None, (f, n) => f | (GamepadButtonFlags)Enum.Parse(typeof(GamepadButtonFlags), n.Trim())),
                        LeftTrigger = (byte)Value(1),
                        RightTrigger = (byte)Value(2),
                        LeftThumbX = Value(3),
                        LeftThumbY = Value(4),
                        RightThumbX = Value(5),
                        RightThumbY = Value(6),
                    },
                };
            }
        }

        private static string[][] Lines()
        {
            lock (Sync)
            {
                var path = Environment.GetEnvironmentVariable("XINPUT_STANDIN");
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    return null;
                var stamp = File.GetLastWriteTimeUtc(path);
                if (path != _path || stamp != _stamp)
                {
                    _path = path;
                    _stamp = stamp;
                    _next = 0;
                    _lines = File.ReadAllLines(path)
                        .Select(l => l.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                        .Where(p => p.Length > 0)
                        .ToArray();
                }

                return _lines;
            }
        }
    }
}
