using Tobii.GameHub.Core.Process;

namespace Tobii.GameHub.Experimental.ExtendedViewAPI
{
	public interface IGameHubExtendedViewOutput
	{
		bool Enabled { get; set; }
		string Description { get; }
		void Write(float yawDegrees, float pitchDegrees, float rollDegrees, float xMillimeter, float yMillimeter, float zMillimeter);
		void Activate(IProcessInfo processInfo = null);
		void Deactivate();
	}

	/// <summary>
	/// One head pose sample: rotation in degrees and position in millimetres.
	/// </summary>
	public struct GameHubExtendedViewMessage
	{
		public float yawDegrees;
		public float pitchDegrees;
		public float rollDegrees;
		public float xMillimeter;
		public float yMillimeter;
		public float zMillimeter;

		public GameHubExtendedViewMessage(float yawDegrees, float pitchDegrees, float rollDegrees, float xMillimeter, float yMillimeter, float zMillimeter)
		{
			this.yawDegrees = yawDegrees;
			this.pitchDegrees = pitchDegrees;
			this.rollDegrees = rollDegrees;
			this.xMillimeter = xMillimeter;
			this.yMillimeter = yMillimeter;
			this.zMillimeter = zMillimeter;
		}
	}
}
