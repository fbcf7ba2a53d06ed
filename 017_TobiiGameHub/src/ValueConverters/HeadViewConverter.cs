/*
 * Picks one of three values set in markup, depending on which HeadView the binding supplies. The
 * closed subclasses give concrete non-generic types for double, Thickness, Rect and object values.
 * The binding is one-way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Tobii.GameHub.CustomControls.Components;

namespace Tobii.GameHub.ValueConverters
{
    public class HeadViewConverter<T> : IValueConverter
    {
        /// <summary>
        /// A value left unset in markup returns default(T), for example 0.0 for the double
        /// converter.
        /// </summary>
        public T Top { get; set; }
        public T Side { get; set; }
        public T Back { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is HeadView head)
            {
                switch (head)
                {
                    case HeadView.Top:
                        return Top;
                    case HeadView.Side:
                        return Side;
                    case HeadView.Back:
                        return Back;
                }
            }

            // Input that is not a HeadView, or a HeadView outside the three cases, yields
            // UnsetValue, so the binding uses its fallback value.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class HeadViewToDoubleConverter : HeadViewConverter<double> { }

    public class HeadViewToThicknessConverter : HeadViewConverter<Thickness> { }

    public class HeadViewToRectConverter : HeadViewConverter<Rect> { }

    public class HeadViewToObjectConverter : HeadViewConverter<object> { }
}
