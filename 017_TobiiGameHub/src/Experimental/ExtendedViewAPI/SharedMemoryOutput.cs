/*
 * Writes head pose into two named shared memory blocks through an API that is created without a
 * mutex. Enabling resets the API, and disabling zeroes the pose and writes a Stop status. Each
 * Write first reads the status from the info block and calls Deactivate if that status is an
 * error, then sets and writes the new pose.
 */
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.HidApis;

namespace Tobii.GameHub.Experimental.ExtendedViewAPI
{
	public class SharedMemoryOutput : IGameHubExtendedViewOutput
	{
		/// <summary>
		/// Both names are passed to the API factory and are shown in Description.
		/// </summary>
		public const string DataFileName = "SyraVio_Data_SharedMem";
		public const string InfoFileName = "SyraVio_Info_SharedMem";

		private readonly SharedMemoryExtendedViewApi _sharedMemoryApi;
		private bool _enabled;

		public SharedMemoryOutput(SharedMemoryExtendedViewApi.FactoryNoMutex sharedMemoryApiFactory)
		{
			_sharedMemoryApi = sharedMemoryApiFactory.Invoke(DataFileName, InfoFileName);
		}

		public string Description => $"Shared Memory Output (Data: {DataFileName}, Info: {InfoFileName})";

		public bool Enabled
		{
			get => _enabled;
			set
			{
				if (value)
				{
					Activate();
				}
				else
				{
					Deactivate();
				}
				// The flag is stored only after Activate or Deactivate returns, so if that call
				// throws, the flag keeps its old value.
				_enabled = value;
			}
		}

		public void Write(float yawDegrees, float pitchDegrees, float rollDegrees, float xMillimeter, float yMillimeter, float zMillimeter)
		{
			// On an error status this writes a stop frame before the pose below is written.
			CheckStatus();
			_sharedMemoryApi.Yaw = yawDegrees;
			_sharedMemoryApi.Pitch = pitchDegrees;
			_sharedMemoryApi.Roll = rollDegrees;
			_sharedMemoryApi.X = xMillimeter;
			_sharedMemoryApi.Y = yMillimeter;
			_sharedMemoryApi.Z = zMillimeter;
			_sharedMemoryApi.Write();
		}

		public void Activate(IProcessInfo processInfo = null)
		{
			_sharedMemoryApi.Reset();
		}

		public void Deactivate()
		{
			// All six axes are zeroed and the Stop status is set before the single Write call, so
			// the block holds a neutral pose.
			_sharedMemoryApi.Yaw = _sharedMemoryApi.Pitch = _sharedMemoryApi.Roll = 0.0f;
			_sharedMemoryApi.X = _sharedMemoryApi.Y = _sharedMemoryApi.Z = 0.0f;
			_sharedMemoryApi.GameHubStatus = GameHubToSharedMemoryStatus.Stop;
			_sharedMemoryApi.Write();
		}

		private void CheckStatus()
		{
			// Relies on the enum order: every value from ErrorStart upward is an error, so not active.
			if (_sharedMemoryApi.Info.Status >= SharedMemoryStatus.ErrorStart)
			{
				Deactivate();
			}
		}
	}
}
