/*
 * Draws attention to an element: setting the attached Info text puts it into the element's tooltip
 * and subscribes to visibility changes. Whenever the element becomes visible, a red one-pixel
 * outline adorner is added to its adorner layer, and whenever it becomes hidden those outline
 * adorners are removed. Nothing is done in the designer.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Tobii.GameHub.Behaviors
{
    /// <summary>
    /// The NotImplemented is a attached Dependency property that will highlight a element in the UI if the attached
    /// element IsVisible property is true and the named element has a ToolTip property.
    /// </summary>
    /// 
    /// <example>
    /// Using NotImplemented as a attached Dependency property.
    /// <code xaml>
    ///<![CDATA[
    ///   <Button behavior:NotImplemented.Info="Terms of Date" />
    ///]]>
    /// </code>
    /// </example>
    public static class NotImplemented
    {
        /// <summary>
        /// The default text is never applied by the handler, because only an actual change of Info
        /// invokes the callback.
        /// </summary>
        public static readonly DependencyProperty InfoProperty = DependencyProperty.RegisterAttached("Info",
            typeof(string), typeof(NotImplemented),
            new PropertyMetadata("Feature not implemented", InfoPropertyChanged));

        public static string GetInfo(DependencyObject obj)
        {
            return (string) obj.GetValue(InfoProperty);
        }

        public static void SetInfo(DependencyObject obj, string value)
        {
            obj.SetValue(InfoProperty, value);
        }

        private static void InfoPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement target))
                return;

            if (DesignerProperties.GetIsInDesignMode(target))
                return;

            target.ToolTip = e.NewValue;
            target.IsVisibleChanged += Target_IsVisibleChanged;
        }

        private static void Target_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is FrameworkElement target))
                return;

            if ((bool) e.NewValue)
            {
                // GetAdornerLayer returns null when no ancestor provides an adorner layer; then no
                // outline is drawn.
                var adornerLayer = AdornerLayer.GetAdornerLayer(target);
                adornerLayer?.Add(new NotImplAdorner(target));
            }
            else
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(target);

                if (adornerLayer is null)
                    return;

                // GetAdorners returns null when the element has no adorners, hence the null
                // checks.
                var adds = adornerLayer.GetAdorners(target);

                // Only NotImplAdorner instances are removed; adorners added by other code stay.
                var adorners = adds?.OfType<NotImplAdorner>();
                if (adorners == null)
                    return;

                foreach (var adorner in adorners)
                {
                    adornerLayer.Remove(adorner);
                }
            }
        }

        public class NotImplAdorner : Adorner
        {
            Rect _adornedElementRect;

            public NotImplAdorner(FrameworkElement targetElement) : base(targetElement)
            {
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                // The rectangle starts at the origin and uses the adorned element's size at render
                // time.
                _adornedElementRect = new Rect(AdornedElement.RenderSize);
                // A null brush leaves the inside unfilled, so only the one-pixel red border is
                // drawn.
                drawingContext.DrawRectangle(null, new Pen(Brushes.Red, 1.0), _adornedElementRect);
            }
        }
    }
}
