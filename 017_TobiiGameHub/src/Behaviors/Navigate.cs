/*
 * Turns an attached To value into a Caliburn.Micro message attachment, so To="Games" on an element
 * attaches the action NavigateTo('Games').
 */
using System.Windows;
using Caliburn.Micro;

namespace Tobii.GameHub.Behaviors
{
    public static class Navigate
    {
        public const string Games = nameof(Games);

        private const string NavigationMethodName = "NavigateTo";

        /// <summary>
        /// A null new value yields NavigateTo('') because the null-conditional gives null inside
        /// the interpolation.
        /// </summary>
        public static readonly DependencyProperty ToProperty =
            DependencyProperty.RegisterAttached("To", typeof(string), typeof(Navigate),
                new PropertyMetadata(string.Empty,
                    (d, e) => Message.SetAttach(d, $"{NavigationMethodName}('{e.NewValue?.ToString()}')")));

        public static string GetTo(DependencyObject obj)
        {
            return (string) obj.GetValue(ToProperty);
        }

        public static void SetTo(DependencyObject obj, string value)
        {
            obj.SetValue(ToProperty, value);
        }
    }
}
