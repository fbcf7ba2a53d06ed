namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// All packed vector format structures implement this interface.
	/// </summary>
	public interface IPackedVector
	{
		/// <summary>
		/// Expands the packed value to a Vector4.
		/// </summary>
		/// <returns>The expanded Vector4.</returns>
		Vector4 ToVector4();

		/// <summary>
		/// Packs a Vector4 into the structures packed format.
		/// </summary>
		/// <param name="vector">The Vector4 to pack.</param>
		void PackFromVector4(Vector4 vector);
	}
}
