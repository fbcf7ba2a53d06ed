/*
 * Shares one marshalled object of type T through a named memory-mapped region sized to T's
 * unmanaged layout, so any code that opens the same name sees the same bytes. Write converts the
 * object to bytes through a temporary unmanaged buffer and copies them to offset zero of the view.
 * Read copies those bytes back out and marshals them into a new T instance. Each instance owns its
 * mapping and view until Dispose is called.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace Tobii.GameHub.Domain.SupportedUnity.Settings
{
    public sealed class SharedMemory<T> : IDisposable where T : class
    {
        private readonly MemoryMappedFile _memoryMappedFile;
        private readonly MemoryMappedViewAccessor _accessor;

        public SharedMemory(string name)
        {
            Type type = typeof(T);
            // CreateOrOpen attaches to an existing region with this name or creates a new one.
            // Marshal.SizeOf needs T to have a marshallable layout and throws here otherwise; the
            // view covers exactly that many bytes.
            _memoryMappedFile = MemoryMappedFile.CreateOrOpen(name, Marshal.SizeOf(type), MemoryMappedFileAccess.ReadWrite);
            _accessor = _memoryMappedFile.CreateViewAccessor(0, Marshal.SizeOf(type));
        }

        public void Dispose()
        {
            // The view is released before the mapping it was created from.
            _accessor.Dispose();
            _memoryMappedFile.Dispose();
        }

        public void Write(T data)
        {
            // The size is taken from the instance passed in, and the whole marshalled image is
            // written starting at offset zero.
            int totalSize = Marshal.SizeOf<T>(data);

            byte[] rawData = new byte[totalSize];

            IntPtr rawDataPtr = Marshal.AllocHGlobal(totalSize);
            Marshal.StructureToPtr(data, rawDataPtr, false);
            Marshal.Copy(rawDataPtr, rawData, 0, totalSize);
            Marshal.FreeHGlobal(rawDataPtr);

            _accessor.WriteArray(0, rawData, 0, rawData.Length);
        }

        public T Read()
        {
            T result = default(T);
            // The size comes from the declared type T, so the read covers the same bytes the
            // constructor mapped.
            int rawSize = Marshal.SizeOf(typeof(T));
            byte[] rawDatas = new byte[rawSize];
            _accessor.ReadArray(0, rawDatas, 0, rawDatas.Length);
            IntPtr rawDataPtr = IntPtr.Zero;
            try
            {
                rawDataPtr = Marshal.AllocHGlobal(rawSize);

                if (rawDataPtr != IntPtr.Zero)
                {
                    Marshal.Copy(rawDatas, 0, rawDataPtr, rawSize);
                    result = (T)Marshal.PtrToStructure(rawDataPtr, typeof(T));
                }
            }
            finally
            {
                if (rawDataPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(rawDataPtr);
                }
            }

            return result;
        }
    }
}
