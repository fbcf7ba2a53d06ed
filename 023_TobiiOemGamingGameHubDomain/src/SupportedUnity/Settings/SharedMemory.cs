/*
 * Copies an instance of a class with a marshalable layout into a named memory-mapped region, so
 * another process that opens the same name can read it. The region is sized from T's marshaled
 * size when constructed, and each Write overwrites it from offset zero.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity.Settings
{
    public sealed class SharedMemory<T> : IDisposable where T : class
    {
        private readonly MemoryMappedFile _memoryMappedFile;

        private readonly MemoryMappedViewAccessor _accessor;

        public SharedMemory(string name)
        {
            var type = typeof(T);
            _memoryMappedFile = MemoryMappedFile.CreateOrOpen(name,
                Marshal.SizeOf(type), MemoryMappedFileAccess.ReadWrite);
            _accessor = _memoryMappedFile.CreateViewAccessor(0, Marshal.SizeOf(type));
        }

        public void Dispose()
        {
            _accessor.Dispose();
            _memoryMappedFile.Dispose();
        }

        public void Write(T data)
        {
            // The size comes from the instance rather than T. A size larger than the region
            // created in the constructor would make WriteArray throw.
            var size = Marshal.SizeOf(data);
            var dataArray = new byte[size];
            var intPtr = Marshal.AllocHGlobal(size);
            // The buffer is freshly allocated, so there is no old content to release and
            // fDeleteOld is false.
            Marshal.StructureToPtr(data, intPtr, false);
            Marshal.Copy(intPtr, dataArray, 0, size);
            Marshal.FreeHGlobal(intPtr);

            _accessor.WriteArray(0, dataArray, 0, dataArray.Length);
        }
    }
}
