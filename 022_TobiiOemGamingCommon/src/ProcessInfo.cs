using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Tobii.Oem.Gaming.Common
{
    /// <summary>
    /// A running process as the process monitor sees it: id and name. Equal when both match, so
    /// sets of them can be compared between polls.
    /// </summary>
    public class ProcessInfo : IEquatable<ProcessInfo>
    {
        public ProcessInfo(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The process's executable path, read once and again after Refresh; null when it cannot
        /// be read (the process has exited, or access is denied).
        /// </summary>
        public string FullPath
        {
            get
            {
                // A failed read leaves the field null, so every get retries until a path is read.
                if (_fullPath == null)
                {
                    try
                    {
                        using (var process = Process.GetProcessById(Id))
                        {
                            // MainModule throws when access is denied, when the process has
                            // exited, or when a 32-bit process reads a 64-bit one; the catch turns
                            // that into null.
                            _fullPath = process.MainModule?.FileName;
                        }
                    }
                    catch (Exception)
                    {
                        _fullPath = null;
                    }
                }

                return _fullPath;
            }
        }

        /// <summary>
        /// Queried anew on each get; unlike FullPath it is not cached.
        /// </summary>
        public ProcessBitness Bitness
        {
            get
            {
                // On a 32-bit OS every process is 32-bit.
                if (!Environment.Is64BitOperatingSystem)
                {
                    return ProcessBitness._32Bit;
                }

                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    return ProcessBitness._64Bit;
                }

                try
                {
                    using (var process = Process.GetProcessById(Id))
                    {
                        // IsWow64Process reports true for a 32-bit process on 64-bit Windows. A
                        // failed call gives Unknown.
                        return IsWow64Process(process.Handle, out var isWow64) ? (isWow64 ? ProcessBitness._32Bit : ProcessBitness._64Bit) : ProcessBitness.Unknown;
                    }
                }
                catch (Exception)
                {
                    return ProcessBitness.Unknown;
                }
            }
        }

        /// <summary>
        /// Clears only the cached path, since Bitness keeps no cache.
        /// </summary>
        public void Refresh()
        {
            _fullPath = null;
        }

        private string _fullPath;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool IsWow64Process(IntPtr processHandle, out bool isWow64Process);

        public bool Equals(ProcessInfo other)
        {
            // Both must match, so a reused id under another name counts as a different process.
            return other != null && Id == other.Id && string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProcessInfo);
        }

        public override int GetHashCode()
        {
            // A null Name hashes like an empty name, which keeps this consistent with Equals,
            // where two null names are equal.
            return Id ^ (Name ?? string.Empty).GetHashCode();
        }
    }

    public enum ProcessBitness
    {
        Unknown,
        _32Bit,
        _64Bit
    }

    public class ProcessStartedEventArgs : EventArgs
    {
        public ProcessStartedEventArgs(ProcessInfo processInfo)
        {
            ProcessInfo = processInfo;
        }

        public ProcessInfo ProcessInfo { get; private set; }
    }

    public class ProcessClosedEventArgs : EventArgs
    {
        public ProcessClosedEventArgs(ProcessInfo processInfo)
        {
            ProcessInfo = processInfo;
        }

        public ProcessInfo ProcessInfo { get; private set; }
    }

    public interface IProcessEventSource
    {
        event EventHandler<ProcessStartedEventArgs> ProcessStarted;
        event EventHandler<ProcessClosedEventArgs> ProcessClosed;

        void Start();

        bool IsProcessRunning(string processName);
    }
}
