using System.Windows;
using System.Windows.Controls;

namespace Tobii.Branding.ThemesExtensions
{
    /// <summary>
    /// Provides attached properties for customizing the appearance of <see cref="TabItem"/>.
    /// </summary>
    public static class TabItemExtension
    {
        /// <summary>
        /// Gets or sets the <see cref="ControlTemplate"/> to use for the icon of the <see cref="TabItem"/>.
        /// </summary>
        public static readonly DependencyProperty IconTemplateProperty = DependencyProperty.RegisterAttached
        (
          "IconTemplate",
          typeof(ControlTemplate),
          typeof(TabItemExtension),
          new FrameworkPropertyMetadata((object)null)
        );

        /// <summary>
        /// Gets the value of the <see cref="IconTemplateProperty"/> attached property for the specified
        /// <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> from which to get the value of the
        /// <see cref="IconTemplateProperty"/> attached property.
        /// </param>
        /// <returns>
        /// The value of the <see cref="IconTemplateProperty"/> attached property.
        /// </returns>
        public static ControlTemplate GetIconTemplate(DependencyObject obj)
        {
            return (ControlTemplate)obj.GetValue(IconTemplateProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="IconTemplateProperty"/> attached property to the specified value on
        /// the specified <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="DependencyObject"/> on which to set the value of the
        /// <see cref="IconTemplateProperty"/> attached property.
        /// </param>
        /// <param name="value">
        /// Value to set on the <see cref="IconTemplateProperty"/> attached property.
        /// </param>
        public static void SetIconTemplate(DependencyObject obj, ControlTemplate value)
        {
            // Null is allowed and leaves the tab item without an icon template.
            obj.SetValue(IconTemplateProperty, value);
        }
    }
}
