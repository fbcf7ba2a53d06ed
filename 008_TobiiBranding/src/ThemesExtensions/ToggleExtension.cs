using System.Windows;

namespace Tobii.Branding.ThemesExtensions
{
    /// <summary>
    /// Provides attached properties for customizing the appearance of toggle button controls.
    /// </summary>
    public static class ToggleExtension
    {
        /// <summary>
        /// Gets or sets the text displayed in the toggle button when the button is in a checked
        /// state.
        /// </summary>
        public static readonly DependencyProperty IsOnTextProperty = DependencyProperty.RegisterAttached
        (
          "IsOnText", 
          typeof (string), 
          typeof (ToggleExtension), 
          new FrameworkPropertyMetadata 
            ("ON", FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits)
        );

        /// <summary>
        /// Gets the value of the <see cref="IsOnTextProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the <see cref="IsOnTextProperty"/>
        /// attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="IsOnTextProperty"/> attached property.
        /// </returns>
        public static string GetIsOnText(DependencyObject obj)
        {
            // Returns "ON" when nothing is set locally or inherited.
            return (string) obj.GetValue(IsOnTextProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="IsOnTextProperty"/> attached property to the specified value on the
        /// specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the <see cref="IsOnTextProperty"/>
        /// attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="IsOnTextProperty"/> attached property.
        /// </param>
        public static void SetIsOnText(DependencyObject obj, string value)
        {
            obj.SetValue (IsOnTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the text displayed in the toggle button when the button is not checked.
        /// </summary>
        public static readonly DependencyProperty IsOffTextProperty = DependencyProperty.RegisterAttached
        (
          "IsOffText", 
          typeof(string), 
          typeof(ToggleExtension),
          new FrameworkPropertyMetadata 
            ("OFF", FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits)
        );

        /// <summary>
        /// Gets the value of the <see cref="IsOffTextProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the <see cref="IsOffTextProperty"/>
        /// attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="IsOffTextProperty"/> attached property.
        /// </returns>
        public static string GetIsOffText(DependencyObject obj)
        {
            // Returns "OFF" when nothing is set locally or inherited.
            return (string) obj.GetValue (IsOffTextProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="IsOffTextProperty"/> attached property to the specified value on the
        /// specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the <see cref="IsOffTextProperty"/>
        /// attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="IsOffTextProperty"/> attached property.
        /// </param>
        public static void SetIsOffText(DependencyObject obj, string value)
        {
            obj.SetValue (IsOffTextProperty, value);
        }
    }
}
