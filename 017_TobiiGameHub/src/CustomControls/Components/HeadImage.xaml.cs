/*
 * Wraps a head picture user control whose only setting is a HeadView dependency property.
 */
using System.Windows;
using System.Windows.Controls;

#pragma warning disable CS1591

namespace Tobii.GameHub.CustomControls.Components
{
    public partial class HeadImage : UserControl
    {
        /// <summary>
        /// Defaults to Side, whereas AngleLimitSetting defaults its own HeadView to Top.
        /// </summary>
        public static readonly DependencyProperty HeadViewProperty =
            DependencyProperty.Register("HeadView",
                typeof(HeadView), typeof(HeadImage),
                new FrameworkPropertyMetadata(HeadView.Side));
        
        public HeadView HeadView
        {
            get => (HeadView)GetValue(HeadViewProperty);
            set => SetValue(HeadViewProperty, value);
        }
        
        public HeadImage()
        {
            InitializeComponent();
        }
    }
}
