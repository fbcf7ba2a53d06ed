using System;
using System.Threading;
using System.Runtime.InteropServices;
using Tobii.Oem.Gaming.Common;

namespace Tobii.Oem.Gaming.SimConnectAdapter
{
    /// <summary>
    /// Wraps one session opened through the native bridge; the constructor opens it and throws
    /// SimConnectException if that fails, so an instance always starts with an open session.
    /// </summary>
    public class SimConnect : DisposableBase
    {
        [DllImport("Tobii.Oem.Gaming.SimConnectNativeAdapter.dll", EntryPoint = "SimConnectAdapter_LoadLibrary", CallingConvention = CallingConvention.Cdecl)]
        static extern bool Native_LoadLibrary();

        [DllImport("Tobii.Oem.Gaming.SimConnectNativeAdapter.dll", EntryPoint = "SimConnectAdapter_Open", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool Native_Open(string szName, IntPtr hWnd, UInt32 userEventWin32, IntPtr handledEventHandler, UInt32 configIndex);

        [DllImport("Tobii.Oem.Gaming.SimConnectNativeAdapter.dll", EntryPoint = "SimConnectAdapter_Close", CallingConvention = CallingConvention.Cdecl)]
        static extern bool Native_Close();

        [DllImport("Tobii.Oem.Gaming.SimConnectNativeAdapter.dll", EntryPoint = "SimConnectAdapter_CameraSetRelative6Dof", CallingConvention = CallingConvention.Cdecl)]
        static extern bool Native_CameraSetRelative6Dof(float fDeltaX, float fDeltaY, float fDeltaZ, float fPitchDeg, float fBankDeg, float fHeadingDeg);

        [DllImport("Tobii.Oem.Gaming.SimConnectNativeAdapter.dll", EntryPoint = "SimConnectAdapter_SubscribeToSystemEvent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool Native_SubscribeToSystemEvent(UInt32 eventID, string systemEventName);

        [DllImport("Tobii.Oem.Gaming.SimConnectNativeAdapter.dll", EntryPoint = "SimConnectAdapter_GetNextDispatch", CallingConvention = CallingConvention.Cdecl)]
        static extern bool Native_GetNextDispatch(ref bool bEventRecieved, ref UInt32 dwEvent, ref bool bQuit);

        public event EventHandler<SimConnectEventArgs> EventReceived = delegate { };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"> Name, Name to be returned in Open event </param>
        /// <param name="windowHandle"> Window Handle, Can be IntPtr.Zero - used only for message-related interaction with SimConnect  </param>
        /// <param name="userEventWin32"> Win32 User Event, This is the message id for SIMCONNECT_RECV_ID_EVENT when using windows messages via SimConnect_CallDispatch, or 0 if using WaitHandle </param>
        /// <param name="eventHandle"> Event Handle, WaitHandle if using an event, or null if using windows messages  </param>
        /// <param name="configIndex"> Configuration Index, Used to refer to multiple configurations stored under __declspec(appName) "SimConnect\Config\Config%d" in the .CFG file </param>
        public SimConnect(string name, IntPtr windowHandle, UInt32 userEventWin32, WaitHandle eventHandle, UInt32 configIndex)
        {
            // Zero tells the native side no wait handle is used, which is the case when events
            // arrive as window messages.
            IntPtr eventWaitHandle = new IntPtr(0);
            if (eventHandle != null)
            {
                // The raw handle is not kept alive by this call, so the caller must keep the
                // WaitHandle undisposed while the session uses it.
                eventWaitHandle = eventHandle.SafeWaitHandle.DangerousGetHandle();
            }

            if (!Native_Open(name, windowHandle, userEventWin32, eventWaitHandle, configIndex))
                throw new SimConnectException("Failed to open a SimConnect connection");
        }

        /// <summary>
        /// Call this before constructing an instance; it reports failure as false rather than
        /// throwing.
        /// </summary>
        public static bool LoadSimConnectLibrary()
        {
            return Native_LoadLibrary();
        }

        public void SubscribeToSystemEvent(Enum eventID, string systemEventName)
        {
            // Convert.ToUInt32 throws OverflowException for enum values that are negative or above
            // UInt32.MaxValue.
            if (!Native_SubscribeToSystemEvent(Convert.ToUInt32(eventID), systemEventName))
                throw new SimConnectException("Failed to subcribe to system event");
        }

        /// <summary>
        /// Handles at most one dispatch per call; the caller is expected to loop until quit is set
        /// true.
        /// </summary>
        public void ReceiveMessage(ref bool quit)
        {
            bool recvEvent = false;
            UInt32 eventId = 0;

            // quit is passed straight through, so the native side decides when it becomes true; an
            // exception leaves it as the native call left it.
            if (!Native_GetNextDispatch(ref recvEvent, ref eventId, ref quit))
                throw new SimConnectException("Failed to dispatch");

            if (recvEvent)
            {
                // Listeners run on the thread calling ReceiveMessage; the empty default delegate
                // means no null check is needed.
                EventReceived(this, new SimConnectEventArgs(eventId));
            }
        }

        /// <summary>
        /// Offsets are relative to the current view, so repeated calls accumulate rather than
        /// replace.
        /// </summary>
        public void CameraSetRelative6Dof(float deltaX, float deltaY, float deltaZ, float pitchDeg, float bankDeg, float headingDeg)
        {
            if (!Native_CameraSetRelative6Dof(deltaX, deltaY, deltaZ, pitchDeg, bankDeg, headingDeg))
                throw new SimConnectException("CameraSetRelative6Dof failed");
        }

    }
}
