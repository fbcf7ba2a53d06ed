namespace Tobii.Common.Mathematics
{
	/// <summary>
	/// All packed vector format structures implement this interface.
	/// </summary>
	/// <typeparam name="TPacked">The type to pack.</typeparam>
	public interface IPackedVector<TPacked> : IPackedVector
	{
		/// <summary>
		/// Gets or sets the packed value.
		/// </summary>
		TPacked PackedValue { get; set; }
	}
}
