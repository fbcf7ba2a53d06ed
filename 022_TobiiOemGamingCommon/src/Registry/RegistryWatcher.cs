/*
 * Reads and writes string values below a fixed HKEY_LOCAL_MACHINE path and raises Changed when
 * anything under that path changes. Keys are dotted names: the first segment is dropped, the last
 * is the value name, and the ones between are subkeys. The constructor opens the root read-only
 * and starts a background thread that waits on Win32 change notifications. Disposal stops that
 * thread before closing the root key it watches.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace Tobii.Oem.Gaming.Common.Registry
{
    public class RegistryWatcher : DisposableBase
    {
        public class RegistryKeyChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Always set to the watched root path, not to the value or subkey that changed.
            /// </summary>
            public string KeyPath { get; set; }
        }

        /// <summary>
        /// Win32 ERROR_SUCCESS, returned by RegNotifyChangeKeyValue once the notification is
        /// registered.
        /// </summary>
        private const int ErrorSuccess = 0;

        private readonly string _rootKeyPath;

        /// <summary>
        /// Read-only handle used by Get and by the monitor thread; cleared only after that thread
        /// has been joined.
        /// </summary>
        private RegistryKey _rootKey;
        private Thread _registryMonitorThread;
        /// <summary>
        /// Signalled by Windows on a registry change, and by StopRegistryMonitor to wake the thread
        /// for shutdown.
        /// </summary>
        private AutoResetEvent _threadEvent;
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// A registry key paired with the value name to read or write in it; Folder is null when a
        /// subkey on the path is missing.
        /// </summary>
        private struct RegistryFolderAndKey
        {
            public readonly RegistryKey Folder;
            public readonly string Key;

            public RegistryFolderAndKey(RegistryKey folder, string key) : this()
            {
                Folder = folder;
                Key = key;
            }
        }

        public RegistryWatcher(string rootKeyPath)
        {
            _rootKeyPath = rootKeyPath;
            // Throws InvalidOperationException if the root path does not exist, so no monitor
            // thread is started in that case.
            _rootKey = GetBaseSettingsKey();
            StartRegistryMonitor();
        }

        public string Get(string key)
        {
            // After disposal, Get returns null and Set does nothing, so closed handles are never
            // touched.
            if (IsDisposed)
            {
                return null;
            }

            var registryFolderAndKey = GetKeyFrom(key);
            // Yields null both when Folder is null and when the value is absent.
            return (string)registryFolderAndKey.Folder?.GetValue(registryFolderAndKey.Key);
        }

        public void Set(string key, string value)
        {
            if (IsDisposed)
            {
                return;
            }

            // Opens a fresh writable root and creates any missing subkeys along the path, then
            // writes the value as a registry string.
            var registryFolderAndKey = GetKeyFrom(key, true);
            registryFolderAndKey.Folder.SetValue(registryFolderAndKey.Key, value);
        }

        /// <summary>
        /// Win32 notify filter bits: NAME for subkeys added or removed, ATTRIBUTES for key
        /// attributes, LAST_SET for value changes, SECURITY for security descriptors. The monitor
        /// uses NAME and LAST_SET.
        /// </summary>
        [Flags]
        private enum REG_NOTIFY_CHANGE : uint
        {
            NAME       = 0x1,
            ATTRIBUTES = 0x2,
            LAST_SET   = 0x4,
            SECURITY   = 0x8,
        }

        /// <summary>
        /// With asynchronous true, the call returns at once and signals hEvent on the next change.
        /// Each registration reports a single change, so the monitor loop registers again on every
        /// pass.
        /// </summary>
        [DllImport("Advapi32.dll")]
        static extern int RegNotifyChangeKeyValue(Microsoft.Win32.SafeHandles.SafeRegistryHandle hKey, [MarshalAs(UnmanagedType.Bool)] bool watchSubtree, REG_NOTIFY_CHANGE notifyFilter, Microsoft.Win32.SafeHandles.SafeWaitHandle hEvent, [MarshalAs(UnmanagedType.Bool)] bool asynchronous);

        /// <summary>
        /// Raised on the monitor thread, so handlers that touch UI objects have to marshal to the
        /// UI thread themselves.
        /// </summary>
        public event EventHandler<RegistryKeyChangedEventArgs> Changed;

        protected override void DisposeManagedResources()
        {
            // The monitor thread reads _rootKey, so it is stopped and joined before the key is
            // disposed.
            StopRegistryMonitor();

            if (_rootKey != null)
            {
                _rootKey.Dispose();
                _rootKey = null;
            }
            base.DisposeManagedResources();
        }

        private RegistryKey GetBaseSettingsKey()
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                // Read access includes the notify right that RegNotifyChangeKeyValue needs on this
                // handle.
                var subKey = baseKey.OpenSubKey(_rootKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
                if (subKey == null)
                {
                    throw new InvalidOperationException($"Could not open or create registry key {RegistryHive.LocalMachine}\\{_rootKeyPath}.");
                }
                return subKey;
            }
        }

        private RegistryKey OpenWritableBaseSettingsKey()
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                // Returns null when the root path is missing; each call opens a new handle.
                return baseKey.OpenSubKey(_rootKeyPath, true);
            }
        }

        private RegistryFolderAndKey GetKeyFrom(string key, bool createIfNotExists = false)
        {
            // Example: "Root.Audio.Output.Volume" splits into Root, Audio, Output, Volume;
            // dropping the first and reversing gives Volume, Output, Audio. Volume becomes the
            // value name, and the Stack built from Output, Audio pops Audio first, so the folder
            // is Audio\Output. "Root.Volume" leaves one name, and the root itself is the folder.
            // Keys need at least one dot; with none, First throws.
            var keys = key.Split('.').Skip(1).Reverse().ToList();
            var rootKey = createIfNotExists ? OpenWritableBaseSettingsKey() : _rootKey;
            return new RegistryFolderAndKey(keys.Count == 1 ? rootKey : OpenSubKeyRecursive(rootKey, new Stack<string>(keys.Skip(1)), createIfNotExists), keys.First());
        }

        private bool KeyExists(string key)
        {
            // False both when the value is missing and after disposal, since Get returns null in
            // both cases.
            return Get(key) != null;
        }

        private RegistryKey OpenSubKeyRecursive(RegistryKey fromKey, Stack<string> subKeys, bool createNew = true)
        {
            // With createNew set, the subkey is opened writable and created if it is missing.
            var subKeyName = subKeys.Pop();
            var folder = fromKey.OpenSubKey(subKeyName, createNew);
            if (folder == null & createNew)
            {
                folder = fromKey.CreateSubKey(subKeyName);
            }

            // Failed to create new one
            if (folder == null)
            {
                // A missing subkey in read mode, or a failed create, ends the walk with null.
                return null;
            }

            // Recurses until the stack is empty and returns the deepest key opened.
            return subKeys.Count != 0 ? OpenSubKeyRecursive(folder, subKeys, createNew) : folder;
        }

        private void StartRegistryMonitor()
        {
            if (_rootKey == null)
            {
                return;
            }

            _threadEvent = new AutoResetEvent(false);
            _cancellationTokenSource = new CancellationTokenSource();

            var cancelationToken = _cancellationTokenSource.Token;
            _registryMonitorThread = new Thread(() =>
            {
                while (!cancelationToken.IsCancellationRequested)
                {
                    // Watches the whole subtree. A failed registration skips the wait and is tried
                    // again on the next pass.
                    if (RegNotifyChangeKeyValue(_rootKey.Handle, true, REG_NOTIFY_CHANGE.NAME | REG_NOTIFY_CHANGE.LAST_SET, _threadEvent.SafeWaitHandle, true) == ErrorSuccess)
                    {
                        _threadEvent.WaitOne();
                        // StopRegistryMonitor sets this event to wake the wait, so cancellation is
                        // checked before Changed is raised.
                        if (cancelationToken.IsCancellationRequested)
                        {
                            break;
                        }
                        OnChanged();
                    }
                }
            });
            // Background thread, so a watcher that is never disposed does not keep the process
            // alive.
            _registryMonitorThread.IsBackground = true;
            _registryMonitorThread.Name = "Registry monitoring thread";
            _registryMonitorThread.Start();
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, new RegistryKeyChangedEventArgs {KeyPath = _rootKeyPath});
        }

        private void StopRegistryMonitor()
        {
            // Cancel comes before Set because the woken thread checks the token right after
            // WaitOne and must see it cancelled. Join then ensures the token source and event are
            // disposed only after the thread has stopped using them.
            _cancellationTokenSource?.Cancel();
            _threadEvent?.Set();

            if (_registryMonitorThread != null)
            {
                _registryMonitorThread.Join();
                _registryMonitorThread = null;
            }
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
            if (_threadEvent != null)
            {
                _threadEvent.Dispose();
                _threadEvent = null;
            }
        }
    }
}
