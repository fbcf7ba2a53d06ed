/*
 * Picks the rotation template when the container's inherited Mode is Rotation and the position
 * template for any other value, ignoring the item itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views.Features.ExtendedView
{
    public class HeadAxisdContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RotationTemplate { get; set; }
        public DataTemplate PositionTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return ExtendedViewHeadAxisView.GetMode(container) == HeadAxisMode.Rotation ? RotationTemplate : PositionTemplate;
        }
    }
}
