namespace Tobii.GameHub.Experimental.ExtendedViewAPI
{
	/// <summary>
	/// One head pose sample: rotation in degrees and position in millimetres.
	/// </summary>
	public struct GameHubExtendedViewMessage
	{
		/// <summary>
		/// Struct fields are laid out sequentially in declaration order, so reordering them changes
		/// the binary layout.
		/// </summary>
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
