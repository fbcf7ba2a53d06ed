namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// One axis of a HID: a value within Range, read or written as it is, normalized (0 to 1 over
	/// the range) or signed normalized (-1 to 1 around the axis centre). The centre starts in the
	/// middle of the range; SetCurrentValueAsCenter moves it to the current value.
	/// </summary>
	public class HidAxis
	{
		private double _value;
		private double? _centerValue;

		public HidAxis(DoubleValueRange range) : this(string.Empty, range)
		{
		}

		public HidAxis(string name, DoubleValueRange range)
		{
			Name = name;
			Range = range;
			_value = range.Center;
		}

		public string Name { get; }

		public DoubleValueRange Range { get; set; }

		public virtual double Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public double CenterValue => _centerValue ?? Range.Center;

		public double CenterDeltaValue => Value - CenterValue;

		public double NormalizedValue
		{
			get { return (Value - Range.Minimum) / Range.Length; }
			set { Value = Range.Minimum + value * Range.Length; }
		}

		public double SignedNormalizedValue
		{
			get { return (Value - CenterValue) / (Range.Length / 2); }
			set { Value = CenterValue + value * (Range.Length / 2); }
		}

		public void Center()
		{
			Value = CenterValue;
		}

		/// <summary>
		/// Heads back to the centre; the HID's own write smoothing eases the move.
		/// </summary>
		public void SmoothCenter()
		{
			Center();
		}

		public void SetCurrentValueAsCenter()
		{
			_centerValue = Value;
		}
	}
}
