using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidApis
{
	/// <summary>
	/// Publishes one head pose record in the "FT_SharedMem" block that FreeTrack games read, and
	/// points the FreeTrack client registry value at this application's folder while it lives.
	/// </summary>
	public class FreeTrackApi : DisposableBase
	{
		private const string RegistryKeyName = @"HKEY_CURRENT_USER\Software\Freetrack\FreetrackClient";
		private const string RegistryValueName = "Path";

		private readonly MemoryMappedFile _memoryMappedFile;
		private readonly MemoryMappedViewAccessor _memoryMappedViewAccessor;
		private readonly Mutex _mutex;
		private readonly string _previousRegistryValue;
		private FreeTrackData _freeTrackData;

		public FreeTrackApi()
		{
			try
			{
				_previousRegistryValue = Registry.GetValue(RegistryKeyName, RegistryValueName, null) as string;
				Registry.SetValue(RegistryKeyName, RegistryValueName, AppDomain.CurrentDomain.BaseDirectory);
			}
			catch (Exception exception)
			{
				this.LogError("Failed to write the FreeTrack client path to the registry", exception);
			}

			_memoryMappedFile = MemoryMappedFile.CreateOrOpen("FT_SharedMem", Marshal.SizeOf(typeof(FreeTrackData)));
			_memoryMappedViewAccessor = _memoryMappedFile.CreateViewAccessor();
			_mutex = new Mutex(false, "FT_Mutext");
			_memoryMappedViewAccessor.Read(0, out _freeTrackData);
		}

		public float Yaw { get => _freeTrackData.Yaw; set => _freeTrackData.Yaw = value; }
		public float Pitch { get => _freeTrackData.Pitch; set => _freeTrackData.Pitch = value; }
		public float Roll { get => _freeTrackData.Roll; set => _freeTrackData.Roll = value; }
		public float X { get => _freeTrackData.X; set => _freeTrackData.X = value; }
		public float Y { get => _freeTrackData.Y; set => _freeTrackData.Y = value; }
		public float Z { get => _freeTrackData.Z; set => _freeTrackData.Z = value; }

		/// <summary>
		/// Stores the pose with a new DataId, by which readers see a new frame. A reader holding
		/// the mutex for over 1 ms makes this frame drop.
		/// </summary>
		public void Write()
		{
			_freeTrackData.DataId++;
			_freeTrackData.CamWidth = 1920;
			_freeTrackData.CamHeight = 1080;
			var freeTrackData = _freeTrackData;

			if (!_mutex.WaitOne(TimeSpan.FromMilliseconds(1.0)))
			{
				return;
			}

			_memoryMappedViewAccessor.Write(0, ref freeTrackData);
			_mutex.ReleaseMutex();
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
			try
			{
				Registry.SetValue(RegistryKeyName, RegistryValueName, _previousRegistryValue ?? string.Empty);
			}
			catch (Exception exception)
			{
				this.LogError("Failed to restore the FreeTrack client path in the registry", exception);
			}

			_mutex.Dispose();
			_memoryMappedViewAccessor.Dispose();
			_memoryMappedFile.Dispose();
		}
	}

	/// <summary>
	/// The FreeTrack shared memory record; the field order is the layout readers expect.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FreeTrackData
	{
		public int DataId;
		public int CamWidth;
		public int CamHeight;
		public float Yaw;
		public float Pitch;
		public float Roll;
		public float X;
		public float Y;
		public float Z;
		public float RawYaw;
		public float RawPitch;
		public float RawRoll;
		public float RawX;
		public float RawY;
		public float RawZ;
		public float X1;
		public float Y1;
		public float X2;
		public float Y2;
		public float X3;
		public float Y3;
		public float X4;
		public float Y4;
	}
}
