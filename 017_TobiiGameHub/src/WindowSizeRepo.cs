/*
 * Persists the main window's position, size and maximized state as a fixed-layout binary blob in a
 * registry value, and keeps the last loaded or saved size in _size. Load falls back to a size
 * centered in the work area whenever the stored blob is missing, has the wrong length, or overlaps
 * no current screen. Save replaces the field and writes it back immediately.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub
{
    public class WindowSizeRepo : IWindowSizeRepo
    {
        private const int DefaultDesignWidth = 1600;
        private const int DefaultDesignHeight = 1100;
        /// <summary>
        /// Four doubles (Left, Top, Width, Height) plus one bool, which BinaryWriter writes as a
        /// single byte: 4*8+1 = 33 bytes. A stored value of any other length is treated as absent.
        /// </summary>
        private const int SerializedWindowSizeLength = 4 * sizeof(double) + sizeof(bool);
        private WindowSize _size;
        private readonly IGameHubRegistryKey _gameHubRegistryKey;

        public WindowSizeRepo(IGameHubRegistryKey gameHubRegistryKey)
        {
            // Gives the field a usable size before Load or Save is ever called.
            _size = GetDefaultWindowSize();
            _gameHubRegistryKey = gameHubRegistryKey;
        }

        public WindowSize Load()
        {
            _size = DeserializeFromRegistry();
            return _size;
        }

        public void Save(WindowSize size)
        {
            _size = size;
            SerializeToRegistry();
        }

        private void SerializeToRegistry()
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memoryStream))
                {
                    // The write order must match the read order in DeserializeFromRegistry.
                    writer.Write(_size.Left);
                    writer.Write(_size.Top);
                    writer.Write(_size.Width);
                    writer.Write(_size.Height);
                    writer.Write(_size.Maximized);
                    writer.Flush();

                    // ToArray is taken after Flush while the writer is still open, so all 33 bytes
                    // are included.
                    _gameHubRegistryKey.SavedWindowPositionV2 = memoryStream.ToArray();
                }
            }
        }

        private WindowSize DeserializeFromRegistry()
        {
            var savedWindowPosition = _gameHubRegistryKey.SavedWindowPositionV2;
            // The is test is false for null, so a missing value falls through to the default.
            if (savedWindowPosition is byte[] && savedWindowPosition.Length == SerializedWindowSizeLength)
            {
                using (var memoryStream = new MemoryStream((byte[])savedWindowPosition))
                using (var reader = new BinaryReader(memoryStream))
                {
                    var windowSize = new WindowSize()
                    {
                        Left = reader.ReadDouble(),
                        Top = reader.ReadDouble(),
                        Width = reader.ReadDouble(),
                        Height = reader.ReadDouble(),
                        Maximized = reader.ReadBoolean()
                    };
                    // A saved rectangle that no longer touches any screen's working area is
                    // replaced by the default, for example after the monitor it was on is gone.
                    return windowIsVisible(windowSize) ? windowSize : GetDefaultWindowSize();
                }
            }

            return GetDefaultWindowSize();
        }

        private WindowSize GetDefaultWindowSize()
        {
            // Example: a 1920x1040 work area gives maxWidth 1536 and maxHeight 936, both under the
            // 1600x1100 design size. The default is therefore 1536x936, centered at Left 192 and
            // Top 52.
            var maxWidth = Math.Max(1024, SystemParameters.WorkArea.Width * 0.8);
            var maxHeight = Math.Max(640, SystemParameters.WorkArea.Height * 0.9);
            var defaultWindowSize = new WindowSize()
            {
                Width = Math.Min(maxWidth, DefaultDesignWidth),
                Height = Math.Min(maxHeight, DefaultDesignHeight),
                Maximized = false
            };
            // Position vertically centered
            defaultWindowSize.Top = (SystemParameters.WorkArea.Height - defaultWindowSize.Height) * 0.5;
            // Position horizontally centered
            defaultWindowSize.Left = (SystemParameters.WorkArea.Width - defaultWindowSize.Width) * 0.5;

            return defaultWindowSize;
        }

        private bool windowIsVisible(WindowSize windowSize)
        {
            // The coordinates are truncated to int for the System.Drawing rectangle. An overlap of
            // any size with any screen's working area counts as visible.
            var windowRect = new System.Drawing.Rectangle((int)windowSize.Left, (int)windowSize.Top, (int)windowSize.Width, (int)windowSize.Height);
            return System.Windows.Forms.Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(windowRect));
        }

    }
}
