using System;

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

        public bool Equals(ProcessInfo other)
        {
            return other != null && Id == other.Id && string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProcessInfo);
        }

        public override int GetHashCode()
        {
            return Id ^ (Name ?? string.Empty).GetHashCode();
        }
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
