/*
 * Gives Popup three opt-in behaviours, each switched by an attached bool with a change callback.
 * Each callback first runs the Action stored in its private attached property, which removes the
 * handlers added by the previous setting, and then, when the new value is true, subscribes new
 * handlers and stores a fresh Action. All three act only when the popup's PlacementTarget is a
 * FrameworkElement at the moment the flag changes. MoveWithTarget repositions the popup whenever
 * the target's layout updates. CenterHorizontally sets the offset each time the popup opens.
 * ClickOutsideToClose closes the popup on mouse-down outside it or when the owning window is
 * deactivated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Tobii.Branding.Utils;


namespace Tobii.Branding.ThemesExtensions
{
    public static class PopupExtension
    {
        public static readonly DependencyProperty MoveWithTargetProperty = DependencyProperty.RegisterAttached(
            "MoveWithTarget",
            typeof(bool),
            typeof(PopupExtension),
            new FrameworkPropertyMetadata(false, OnMoveWithTargetPropertyChanged));

        /// <summary>
        /// Holds the action that detaches the LayoutUpdated handler; it is private, so only the
        /// MoveWithTarget callback reads or writes it.
        /// </summary>
        private static readonly DependencyProperty UnsubscribeMoveWithTargetEventHandlersProperty =
            DependencyProperty.RegisterAttached(
                "UnsubscribeMoveWithTargetEventHandlers",
                typeof(Action),
                typeof(ExpanderExtension),
                new FrameworkPropertyMetadata(default(Action)));

        public static readonly DependencyProperty CenterHorizontallyProperty = DependencyProperty.RegisterAttached(
            "CenterHorizontally",
            typeof(bool),
            typeof(PopupExtension),
            new FrameworkPropertyMetadata(false, OnCenterHorizontallyPropertyChanged));

        private static readonly DependencyProperty UnsubscribeCenterHorizontallyEventHandlersProperty =
            DependencyProperty.RegisterAttached(
                "UnsubscribeCenterHorizontallyEventHandlers",
                typeof(Action),
                typeof(ExpanderExtension),
                new FrameworkPropertyMetadata(default(Action)));

        public static readonly DependencyProperty ClickOutsideToCloseProperty = DependencyProperty.RegisterAttached(
            "ClickOutsideToClose",
            typeof(bool),
            typeof(PopupExtension),
            new FrameworkPropertyMetadata(false, OnClickOutsideToClosePropertyChanged));

        private static readonly DependencyProperty UnsubscribeClickOutsideToCloseEventHandlersProperty =
            DependencyProperty.RegisterAttached(
                "UnsubscribeClickOutsideToCloseEventHandlers",
                typeof(Action),
                typeof(ExpanderExtension),
                new FrameworkPropertyMetadata(default(Action)));

        public static bool GetMoveWithTarget(DependencyObject obj)
        {
            return (bool)obj.GetValue(MoveWithTargetProperty);
        }

        public static void SetMoveWithTarget(DependencyObject obj, bool value)
        {
            obj.SetValue(MoveWithTargetProperty, value);
        }

        public static bool GetCenterHorizontally(DependencyObject obj)
        {
            return (bool)obj.GetValue(CenterHorizontallyProperty);
        }

        public static void SetCenterHorizontally(DependencyObject obj, bool value)
        {
            obj.SetValue(CenterHorizontallyProperty, value);
        }

        public static bool GetClickOutsideToClose(DependencyObject obj)
        {
            return (bool)obj.GetValue(ClickOutsideToCloseProperty);
        }

        public static void SetClickOutsideToClose(DependencyObject obj, bool value)
        {
            obj.SetValue(ClickOutsideToCloseProperty, value);
        }

        /// <summary>
        /// A little hack to get the popup to move with parent.
        /// </summary>
        private static void OnMoveWithTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // PlacementTarget is read only here, so a target assigned after the flag is set is not
            // picked up, and the handlers stay bound to the target captured now.
            if (!(d is Popup popup) || !(popup.PlacementTarget is FrameworkElement target))
                return;

            if (popup.GetValue(UnsubscribeMoveWithTargetEventHandlersProperty) is Action unsubscribeMoveWithTargetEventHandlers)
            {
                unsubscribeMoveWithTargetEventHandlers?.Invoke();
            }

            if (e.NewValue is bool moveWithTargetPropertyValue && moveWithTargetPropertyValue)
            {
                void LayoutUpdated(object sender, EventArgs eventArgs)
                {
                    // Moving HorizontalOffset away and back leaves it unchanged overall, but each
                    // assignment makes the popup recompute its position against the target's new
                    // layout. LayoutUpdated is raised after every layout pass, so this runs often.
                    popup.HorizontalOffset -= 0.01;
                    popup.HorizontalOffset += 0.01;
                }

                target.LayoutUpdated += LayoutUpdated;

                popup.SetValue(UnsubscribeMoveWithTargetEventHandlersProperty, (Action)Unsubscribe);

                void Unsubscribe()
                {
                    target.LayoutUpdated -= LayoutUpdated;
                }
            }
        }

        /// <summary>
        /// A little hack to get the popup to be centered with the parent horizontally.
        /// </summary>
        private static void OnCenterHorizontallyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Popup popup) || !(popup.PlacementTarget is FrameworkElement target))
                return;

            if (popup.GetValue(UnsubscribeCenterHorizontallyEventHandlersProperty) is Action unsubscribeCenterHorizontallyEventHandler)
            {
                unsubscribeCenterHorizontallyEventHandler?.Invoke();
            }

            if (e.NewValue is bool centerHorizontallyPropertyValue && centerHorizontallyPropertyValue)
            {
                void Popup_Opened(object sender, EventArgs eventArgs)
                {
                    // The offset is half the difference in widths; for example, a 200-wide target
                    // and a 120-wide child give 100 − 60 = 40. It is computed only on Opened, so
                    // later size changes do not re-centre the popup.
                    if (popup.Child is FrameworkElement child)
                        popup.HorizontalOffset = target.ActualWidth * 0.5 - child.ActualWidth * 0.5;
                }

                popup.Opened += Popup_Opened;

                popup.SetValue(UnsubscribeCenterHorizontallyEventHandlersProperty, (Action)Unsubscribe);

                void Unsubscribe()
                {
                    popup.Opened -= Popup_Opened;
                }
            }
        }

        private static void OnClickOutsideToClosePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Popup popup) || !(popup.PlacementTarget is FrameworkElement target))
                return;

            if (popup.GetValue(UnsubscribeClickOutsideToCloseEventHandlersProperty) is Action unsubscribeClickOutsideToCloseEventHandlers)
            {
                unsubscribeClickOutsideToCloseEventHandlers?.Invoke();
            }

            if (e.NewValue is bool clickOutsideToClosePropertyValue && clickOutsideToClosePropertyValue)
            {
                // Window.GetWindow needs the target to be inside a window's tree, so setup is
                // deferred until the target has loaded.
                if (!target.IsLoaded)
                {
                    target.Loaded += (_, _) => SetupClickOutsideToCloseEventHandlers(popup, target);
                }
                else
                {
                    SetupClickOutsideToCloseEventHandlers(popup, target);
                }
            }
        }

        private static void SetupClickOutsideToCloseEventHandlers(Popup popup, FrameworkElement target)
        {
            // If no window is found, nothing is subscribed and no unsubscribe action is stored.
            var window = Window.GetWindow(target);

            if (window != null)
            {
                void Popup_Unloaded(object c, RoutedEventArgs e)
                {
                    // Unloading the popup detaches both window handlers. Clearing the stored
                    // action prevents a later flag change from running the same unsubscribe again.
                    UnsubscribeAll();
                    popup.SetValue(UnsubscribeClickOutsideToCloseEventHandlersProperty, null);
                }

                void UnsubscribeAll()
                {
                    window.Deactivated -= Window_Deactivated;
                    window.PreviewMouseDown -= Window_PreviewMouseDown;
                }

                void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
                {
                    // A press inside the child's bounds, measured in the child's own coordinates
                    // from 0 to ActualWidth and ActualHeight, keeps the popup open. For example,
                    // with a 100×50 child, a point at (30, 60) is outside because Y exceeds 50.
                    if (popup.IsOpen && popup.Child is FrameworkElement child)
                    {
                        Point mousePoint = Mouse.GetPosition(child);
                        if (mousePoint.X >= 0 && mousePoint.Y >= 0 &&
                            mousePoint.X <= child.ActualWidth && mousePoint.Y <= child.ActualHeight)
                            return;

                        // An outside press is marked handled only while keyboard focus is inside
                        // the popup; otherwise it also reaches the window content.
                        e.Handled = popup.IsKeyboardFocusWithin;
                    }

                    // This line is also reached when the popup is already closed or its child is
                    // not a FrameworkElement, and then it only sets IsOpen to false.
                    popup.IsOpen = false;
                }

                window.PreviewMouseDown += Window_PreviewMouseDown;

                // Activating any other window closes the popup.
                void Window_Deactivated(object sender, EventArgs e)
                {
                    popup.IsOpen = false;
                }

                window.Deactivated += Window_Deactivated;

                Action unsubscribe = UnsubscribeAll;

                // The stored action removes both window handlers on the next flag change.
                popup.SetValue(UnsubscribeClickOutsideToCloseEventHandlersProperty, unsubscribe);
                popup.Unloaded += Popup_Unloaded;
            }
        }
    }
}
