using System.Windows;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// A rectangle on the screen where gaze slows the view down. Sizes and offsets are given in
	/// pixels of a reference screen or as screen proportions; pixel values scale with the current
	/// screen's size.
	/// </summary>
	public class RectangularDeadZone : IDeadZone
	{
		private readonly double _referenceWidth;
		private readonly double _referenceHeight;
		private readonly double _width;
		private readonly DeadZoneScaleType _widthScaleType;
		private readonly double _height;
		private readonly DeadZoneScaleType _heightScaleType;
		private readonly double _horizontalOffset;
		private readonly DeadZoneHorizontalAlignment _horizontalAlignment;
		private readonly DeadZoneScaleType _horizontalOffsetScaleType;
		private readonly double _verticalOffset;
		private readonly DeadZoneVerticalAlignment _verticalAlignment;
		private readonly DeadZoneScaleType _verticalOffsetScaleType;

		public RectangularDeadZone(double referenceWidth, double referenceHeight,
			double width, DeadZoneScaleType widthScaleType, double height, DeadZoneScaleType heightScaleType,
			double horizontalOffset, DeadZoneHorizontalAlignment horizontalAlignment, DeadZoneScaleType horizontalOffsetScaleType,
			double verticalOffset, DeadZoneVerticalAlignment verticalAlignment, DeadZoneScaleType verticalOffsetScaleType)
		{
			_referenceWidth = referenceWidth;
			_referenceHeight = referenceHeight;
			_width = width;
			_widthScaleType = widthScaleType;
			_height = height;
			_heightScaleType = heightScaleType;
			_horizontalOffset = horizontalOffset;
			_horizontalAlignment = horizontalAlignment;
			_horizontalOffsetScaleType = horizontalOffsetScaleType;
			_verticalOffset = verticalOffset;
			_verticalAlignment = verticalAlignment;
			_verticalOffsetScaleType = verticalOffsetScaleType;
		}

		/// <summary>
		/// The point is normalized to the screen (0 to 1, origin top left).
		/// </summary>
		public bool Contains(Point point, int currentScreenWidth, int currentScreenHeight)
		{
			// All four values become screen proportions first, so the zone keeps its share of any
			// screen: a width of 192 pixels on a 1920-wide reference gives 0.2.
			var width = ToProportion(_width, _widthScaleType, _referenceWidth);
			var height = ToProportion(_height, _heightScaleType, _referenceHeight);
			var horizontalOffset = ToProportion(_horizontalOffset, _horizontalOffsetScaleType, _referenceWidth);
			var verticalOffset = ToProportion(_verticalOffset, _verticalOffsetScaleType, _referenceHeight);

			double left;
			switch (_horizontalAlignment)
			{
				case DeadZoneHorizontalAlignment.Left:
					left = horizontalOffset;
					break;
				case DeadZoneHorizontalAlignment.Right:
					// The offset runs from the right edge to the zone's right side: width 0.2 and
					// offset 0.05 give left 0.75.
					left = 1 - horizontalOffset - width;
					break;
				default:
					// Any alignment other than Left or Right centres the zone and the offset moves
					// it right of centre: width 0.2 and offset 0 give left 0.4.
					left = (1 - width) / 2 + horizontalOffset;
					break;
			}

			double top;
			switch (_verticalAlignment)
			{
				case DeadZoneVerticalAlignment.Top:
					top = verticalOffset;
					break;
				case DeadZoneVerticalAlignment.Bottom:
					// The offset runs from the bottom edge up to the zone's bottom side, because Y
					// grows downward.
					top = 1 - verticalOffset - height;
					break;
				default:
					top = (1 - height) / 2 + verticalOffset;
					break;
			}

			// The edges count as inside. Nothing clamps the zone to 0..1, so part of it may lie
			// off screen.
			return point.X >= left && point.X <= left + width && point.Y >= top && point.Y <= top + height;
		}

		private static double ToProportion(double value, DeadZoneScaleType scaleType, double referenceLength)
		{
			// Proportion values pass through unchanged. With Pixels and a zero reference length
			// this double division gives infinity or NaN rather than throwing.
			return scaleType == DeadZoneScaleType.Pixels ? value / referenceLength : value;
		}
	}
}
