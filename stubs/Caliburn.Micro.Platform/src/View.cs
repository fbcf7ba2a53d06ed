// Stand-in for Caliburn.Micro.Platform 3.x: View (the Model attached property that hosts a view
// model's view).
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        internal static readonly DependencyProperty IsGeneratedProperty = DependencyProperty.RegisterAttached(
            "IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        /// <summary>
        /// Locates and binds the view for the new model and shows it as the host's content.
        /// </summary>
        private static void OnModelChanged(DependencyObject targetLocation, DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue == args.NewValue)
            {
                return;
            }

            object content = null;
            if (args.NewValue != null)
            {
                var view = ViewLocator.LocateForModel(args.NewValue, targetLocation, null);
                ViewModelBinder.Bind(args.NewValue, view, null);
                content = view;
            }

            switch (targetLocation)
            {
                case ContentControl contentControl:
                    contentControl.Content = content;
                    break;
                case Border border:
                    border.Child = content as UIElement;
                    break;
                case Decorator decorator:
                    decorator.Child = content as UIElement;
                    break;
            }
        }
    }
}
