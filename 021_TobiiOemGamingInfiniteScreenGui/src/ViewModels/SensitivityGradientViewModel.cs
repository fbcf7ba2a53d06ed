/*
 * Exposes a SensitivityGradient to the view as editable curve parameters and as geometry for
 * drawing the curve. Each setter writes through to the gradient and raises notifications for
 * itself and for the graph property that depends on it, so the grid or the curve is rebuilt.
 * StartPoint and EndPoint push each other to keep start at or below end. InflectionPoint is
 * clamped before it is stored.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    using Caliburn.Micro;

    using Tobii.Oem.Gaming.InfiniteScreen.Core;

    public class SensitivityGradientViewModel : Screen
    {
        private readonly SensitivityGradient _sensitivityGradient;

        public SensitivityGradientViewModel(SensitivityGradient sensitivityGradient)
        {
            _sensitivityGradient = sensitivityGradient;
        }

        /// <summary>
        /// The view sees the stored scale times 10, and the setter divides back: entering 5 stores
        /// 0.5, which reads back as 5.
        /// </summary>
        public double Scale
        {
            get
            {
                return _sensitivityGradient.Scale * SensitivityGradientScaleFactor;
            }
            set
            {
                _sensitivityGradient.Scale = value * 0.1;
                this.NotifyOfPropertyChange("Scale");
                this.NotifyOfPropertyChange("GraphScaleLines");
            }
        }

        public double Exponent
        {
            get
            {
                return _sensitivityGradient.Exponent;
            }
            set
            {
                _sensitivityGradient.Exponent = value;
                this.NotifyOfPropertyChange("Exponent");
                this.NotifyOfPropertyChange("GraphLineSegments");
            }
        }

        public double InflectionPoint
        {
            get
            {
                return _sensitivityGradient.InflectionPoint;
            }
            set
            {
                // Clamped to the range 0.01 to 0.99, so 1.5 becomes 0.99 and -0.2 becomes 0.01.
                value = Math.Min(Math.Max(value, 0.01), 0.99);
                _sensitivityGradient.InflectionPoint = value;
                this.NotifyOfPropertyChange("InflectionPoint");
                this.NotifyOfPropertyChange("GraphLineSegments");
            }
        }

        public double StartPoint
        {
            get
            {
                return _sensitivityGradient.StartPoint;
            }
            set
            {
                _sensitivityGradient.StartPoint = value;
                // Example: with start 0.2 and end 0.5, setting start to 0.7 makes EndPoint's
                // setter store 0.7. It then finds StartPoint not greater than 0.7 and stops, so
                // the mutual calls end after one step.
                if (EndPoint < value)
                {
                    EndPoint = value;
                }
                this.NotifyOfPropertyChange("StartPoint");
                this.NotifyOfPropertyChange("GraphLineSegments");
            }
        }

        public double EndPoint
        {
            get
            {
                return _sensitivityGradient.EndPoint;
            }
            set
            {
                _sensitivityGradient.EndPoint = value;
                if (StartPoint > value)
                {
                    StartPoint = value;
                }
                this.NotifyOfPropertyChange("EndPoint");
                this.NotifyOfPropertyChange("GraphLineSegments");
            }
        }

        public GeometryCollection GraphScaleLines
        {
            get
            {
                var result = new GeometryCollection();
                // Vertical grid lines are placed every 0.1 across the unit square. Horizontal
                // lines are added only when the stored scale is at least double.Epsilon.
                for (double p = 0; p <= 1; p += 0.1)
                {
                    result.Add(new LineGeometry(new Point(p, 0), new Point(p, 1)));
                }
                if (_sensitivityGradient.Scale >= double.Epsilon)
                {
                    // Horizontal spacing is one over the displayed scale: a stored 0.5 shows as 5,
                    // giving lines at 0, 0.2, 0.4 and onward while p stays at most 1.
                    var step = 1 / (_sensitivityGradient.Scale * SensitivityGradientScaleFactor);
                    for (double p = 0; p <= 1; p += step)
                    {
                        result.Add(new LineGeometry(new Point(0, p), new Point(1, p)));
                    }
                }
                return result;
            }
        }

        public PathSegmentCollection GraphLineSegments
        {
            get
            {
                // The path always starts at (0,0) and ends at (1,1). In between, for a nonzero
                // scale, each x from RAW_GRAPH_X_STEP up to below 1 is plotted at GetValue(x)
                // divided by the stored scale, and the zero check also avoids dividing by zero.
                var result = new PathSegmentCollection { new LineSegment(new Point(0, 0), true) };
                if (Math.Abs(_sensitivityGradient.Scale) >= double.Epsilon)
                {
                    for (var rawValue = RAW_GRAPH_X_STEP; rawValue < 1; rawValue += RAW_GRAPH_X_STEP)
                    {
                        var scaledValue = _sensitivityGradient.GetValue(rawValue) / _sensitivityGradient.Scale;
                        result.Add(new LineSegment(new Point(rawValue, scaledValue), true));
                    }
                }
                result.Add(new LineSegment(new Point(1, 1), true));
                return result;
            }
        }

        /// <summary>
        /// Resets the view model to default state.
        /// </summary>
        public void ResetToDefault()
        {
            _sensitivityGradient.ResetToDefault();
            // Refresh raises change notification for every property, so the view re-reads all
            // values and both graphs after the reset.
            Refresh();
        }

        private const double SensitivityGradientScaleFactor = 10.0f;

        private const float RAW_GRAPH_X_STEP = 0.010204081f;
    }
}
