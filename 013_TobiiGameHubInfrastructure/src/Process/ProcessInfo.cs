using System;
using System.Runtime.InteropServices;
using Tobii.GameHub.Core.Process;

namespace Tobii.GameHub.Infrastructure.Process
{
    /// <summary>
    /// A running process by id and name; path and bitness are read from the process when it can be opened.
    /// </summary>
    public class ProcessInfo : IProcessInfo, IEquatable<ProcessInfo>
    {
        public ProcessInfo(int id, string name)
        {
            Id = id;
            Name = name;
            Refresh();
        }

        public int Id { get; }
        public string Name { get; }
        public string FullPath { get; private set; }
        public ProcessBitness Bitness { get; private set; }

        public void Refresh()
        {
            try
            {
                using (var process = System.Diagnostics.Process.GetProcessById(Id))
                {
                    FullPath = process.MainModule?.FileName;
                    Bitness = !Environment.Is64BitOperatingSystem ? ProcessBitness.X86
                        : IsWow64Process(process.Handle, out var isWow64) ? (isWow64 ? ProcessBitness.X86 : ProcessBitness.X64)
                        : ProcessBitness.Unknown;
                }
            }
            catch (Exception)
            {
                // Exited, not accessible, or no kernel32 here: what was read before stays.
            }
        }

        public bool Equals(ProcessInfo other) => other != null && Id == other.Id && string.Equals(Name, other.Name);

        public override bool Equals(object obj) => Equals(obj as ProcessInfo);

        public override int GetHashCode() => Id ^ (Name ?? string.Empty).GetHashCode();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool IsWow64Process(IntPtr process, out bool wow64Process);
    }
}
