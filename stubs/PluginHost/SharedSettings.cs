// Host example (stand-in for the desktop app's side of the settings): writes the plug-in settings into the named
// shared memory the kernel32 stand-in opens, laid out as the desktop app writes them (Marshal.StructureToPtr).
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace PluginHost
{
    public sealed class SharedSettings : IDisposable
    {
        private readonly string _path;
        private readonly MemoryMappedFile _file;
        private readonly MemoryMappedViewAccessor _accessor;

        public SharedSettings(string name)
        {
            _path = Path.Combine("/dev/shm", name.Replace('\\', '_').Replace('/', '_'));
            var size = Marshal.SizeOf(typeof(GamePluginSettings));
            _file = MemoryMappedFile.CreateFromFile(_path, FileMode.Create, null, size);
            _accessor = _file.CreateViewAccessor(0, size);
        }

        public void Write(GamePluginSettings data)
        {
            var size = Marshal.SizeOf(data);
            var raw = new byte[size];
            var ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, false);
            Marshal.Copy(ptr, raw, 0, size);
            Marshal.FreeHGlobal(ptr);
            _accessor.WriteArray(0, raw, 0, raw.Length);
        }

        public void Dispose()
        {
            _accessor.Dispose();
            _file.Dispose();
            File.Delete(_path);
        }
    }
}
