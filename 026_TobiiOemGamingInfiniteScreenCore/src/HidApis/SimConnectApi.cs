using System;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.SimConnectAdapter;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidApis
{
	/// <summary>
	/// One SimConnect session with the simulator, opened on Open, through which the camera is
	/// moved relative to the pilot's eye point.
	/// </summary>
	public class SimConnectApi : DisposableBase
	{
		private SimConnect _simConnect;

		public bool IsOpen => _simConnect != null;

		/// <summary>
		/// True when the SimConnect library can be loaded; false also when the adapter is missing.
		/// </summary>
		public bool IsLibraryAvailable()
		{
			try
			{
				return SimConnect.LoadSimConnectLibrary();
			}
			catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException || exception is BadImageFormatException)
			{
				this.LogInfo(exception.Message);
				return false;
			}
		}

		public void Open()
		{
			if (IsOpen)
			{
				return;
			}

			_simConnect = new SimConnect("Infinite Screen", IntPtr.Zero, 0, null, 0);
			_simConnect.SubscribeToSystemEvent(SimConnectEvents.SimConnectEventFrame, "Frame");
		}

		public void Close()
		{
			_simConnect?.Dispose();
			_simConnect = null;
		}

		/// <summary>
		/// Handles the pending message first; the session is closed when the simulator quits.
		/// </summary>
		public void CameraSetRelative6Dof(float deltaX, float deltaY, float deltaZ, float pitchDeg, float bankDeg, float headingDeg)
		{
			if (!IsOpen)
			{
				return;
			}

			var quit = false;
			_simConnect.ReceiveMessage(ref quit);
			if (quit)
			{
				Close();
				return;
			}

			_simConnect.CameraSetRelative6Dof(deltaX, deltaY, deltaZ, pitchDeg, bankDeg, headingDeg);
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
			Close();
		}
	}
}
