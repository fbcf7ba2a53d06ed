using System;
using Newtonsoft.Json;
using Tobii.Oem.Gaming.Common.TweenFunctions;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// Maps a signed normalized input to an output: the gradient curve (exponent, inflection
	/// point, start and end points) on the input's size, times Scale, with the input's sign.
	/// </summary>
	public class SensitivityGradient
	{
		[JsonConstructor]
		public SensitivityGradient(double scale, double exponent, double inflectionPoint, double startPoint, double endPoint)
		{
			Scale = scale;
			Exponent = exponent;
			InflectionPoint = inflectionPoint;
			StartPoint = startPoint;
			EndPoint = endPoint;
		}

		public SensitivityGradient(SensitivityGradient sensitivityGradient)
			: this(sensitivityGradient.Scale, sensitivityGradient.Exponent, sensitivityGradient.InflectionPoint, sensitivityGradient.StartPoint, sensitivityGradient.EndPoint)
		{
			DefaultSensitivityGradient = sensitivityGradient.DefaultSensitivityGradient ?? sensitivityGradient;
		}

		public double Scale { get; set; }

		public double Exponent { get; set; }

		public double InflectionPoint { get; set; }

		public double StartPoint { get; set; }

		public double EndPoint { get; set; }

		/// <summary>
		/// The values ResetToDefault goes back to.
		/// </summary>
		[JsonIgnore]
		public SensitivityGradient DefaultSensitivityGradient { get; set; }

		public double GetValue(double signedNormalizedValue)
		{
			return Math.Sign(signedNormalizedValue) * Scale *
				   TheGarnevikGradient.Function(Math.Abs(signedNormalizedValue), Exponent, InflectionPoint, StartPoint, EndPoint);
		}

		public void ResetToDefault()
		{
			if (DefaultSensitivityGradient == null)
			{
				return;
			}

			Scale = DefaultSensitivityGradient.Scale;
			Exponent = DefaultSensitivityGradient.Exponent;
			InflectionPoint = DefaultSensitivityGradient.InflectionPoint;
			StartPoint = DefaultSensitivityGradient.StartPoint;
			EndPoint = DefaultSensitivityGradient.EndPoint;
		}
	}
}
