/*
 * Keeps a local copy of the game plugin settings, read from a named Windows file mapping that this
 * code opens but never creates. A lazily created singleton GameObject carries this component, and
 * GetSettings hands out its current PluginSettings. Start creates default settings. Every Update
 * retries attaching until the mapping opens, then copies the mapped bytes into a new
 * GamePluginSettings each frame. Destroying the object or quitting the application closes the
 * mapping handle, and after quit GetSettings stops creating the singleton.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using UnityEngine;
using Rect = UnityEngine.Rect;
using File = System.IO.File;
using Path = System.IO.Path;

namespace EyeTrackingPlugin
{
    public class SettingsManager : MonoBehaviour
    {
        // File name of shared memory.
        public static string SharedMemoryFileName;

        /// <summary>
        /// Set on quit so that GetSettings returns fresh defaults instead of building a new
        /// singleton during shutdown.
        /// </summary>
        private static bool _isQuitting = false;
        /// <summary>
        /// Unity's null comparison also treats a destroyed GameObject as null, so after destruction
        /// GetSettings builds a new holder.
        /// </summary>
        private static GameObject _instance;
        private const uint StandardRightsRequired = 0x000F0000;
        private const uint SectionQuery = 0x0001;
        private const uint SectionMapWrite = 0x0002;
        private const uint SectionMapRead = 0x0004;
        private const uint SectionMapExecute = 0x0008;
        private const uint SectionExtendSize = 0x0010;
        /// <summary>
        /// The standard rights combined with all five section rights; the same value is passed both
        /// when opening the mapping and when mapping the view.
        /// </summary>
        private const uint SectionAllAccess = StandardRightsRequired |
                                              SectionQuery |
                                              SectionMapWrite |
                                              SectionMapRead |
                                              SectionMapExecute |
                                              SectionExtendSize;
        private const uint FileMapAllAccess = SectionAllAccess;
        /// <summary>
        /// Attach treats a valid handle here as already attached.
        /// </summary>
        private SafeFileHandle _sHandle;
        /// <summary>
        /// Start of the mapped view; zero means there is nothing to read.
        /// </summary>
        private IntPtr _pBuffer;
        /// <summary>
        /// Becomes true once the mapping opens; after that, UpdateSettings makes no further attach
        /// attempts.
        /// </summary>
        private bool _attachSuccessful;
        public GamePluginSettings PluginSettings;

        // Get settings from Singelton object
        public static GamePluginSettings GetSettings()
        {
            if (_isQuitting)
            {
                return new GamePluginSettings();
            }

            if (_instance == null)
            {
                _instance = new GameObject("SettingsManager");
                _instance?.AddComponent<SettingsManager>();
            }

            // Before Start has run on a freshly added component, PluginSettings is still null, so
            // the first call returns a new default instance.
            GamePluginSettings settings = _instance?.GetComponent<SettingsManager>()?.PluginSettings;
            return settings ?? new GamePluginSettings();
        }

        private void Start()
        {
            // Must exist before UpdateSettings, which takes the view size and the fallback mapping
            // name from it.
            PluginSettings = new GamePluginSettings();
            UpdateSettings();
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern SafeFileHandle OpenFileMapping(
            uint dwDesiredAccess,
            bool bInheritHandle,
            string lpName);

        //Map the shared memory in the program's memory space.
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr MapViewOfFile(
            SafeFileHandle hFileMappingObject,
            uint dwDesiredAccess,
            uint dwFileOffsetHigh,
            uint dwFileOffsetLow,
            IntPtr dwNumberOfBytesToMap);

        private bool Attach(string sharedMemoryName, int numBytes)
        {
            // A second attach while a valid handle is held reports failure without reopening.
            if (_sHandle != null && !_sHandle.IsInvalid)
                return false;

            // Only opens an existing mapping; if none exists under this name the handle is
            // invalid, and the next frame tries again.
            if ((_sHandle = OpenFileMapping(FileMapAllAccess, false, sharedMemoryName)).IsInvalid)
            {
                return false;
            }

            // Maps the first numBytes bytes. The result is true once the mapping opened, whatever
            // MapViewOfFile returned; UpdateSettings checks the pointer before reading.
            _pBuffer = MapViewOfFile(_sHandle, FileMapAllAccess, 0, 0, new IntPtr(numBytes));
            return true;
        }

        private void Detach()
        {
            if (!_sHandle.IsInvalid && !_sHandle.IsClosed)
                _sHandle.Close();

            // Clearing the pointer keeps UpdateSettings from reading after detach.
            _pBuffer = IntPtr.Zero;
        }

        void Update()
        {
            // Runs every frame, so the settings follow the shared memory with at most one frame of
            // delay.
            UpdateSettings();
        }

        private void UpdateSettings()
        {
            // Lazy initializing
            if (!_attachSuccessful)
            {
                // Some plugins can't provide file name pattern, we will use default in that case.
                if (SharedMemoryFileName == null)
                {
                    var baseType = PluginSettings.GetType().BaseType;
                    if (baseType != null)
                        SharedMemoryFileName = baseType.Name;
                }
                // Try to attach to shared memory
                try
                {
                    // Marshal.SizeOf gives the unmanaged layout size of the settings. An
                    // ArgumentException here or during attach counts as a failed attempt, which is
                    // retried on the next frame.
                    var numBytes = Marshal.SizeOf(PluginSettings);
                    _attachSuccessful = Attach(SharedMemoryFileName, numBytes);
                }
                catch (ArgumentException)
                {
                    _attachSuccessful = false;
                }
            }

            // If we failed to attach to shared memory we will return default settings
            if (!_attachSuccessful) return;

            if (_pBuffer != IntPtr.Zero)
                PluginSettings = (GamePluginSettings) Marshal.PtrToStructure(_pBuffer, typeof(GamePluginSettings));
        }

        void OnDestroy()
        {
            if (_attachSuccessful)
            {
                Detach();
            }
        }

        void OnApplicationQuit()
        {
            _isQuitting = true;
            if (_attachSuccessful)
            {
                Detach();
            }
        }
    }
}
