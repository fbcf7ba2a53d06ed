/*
 * Implements a collapsible settings section as an ItemsControl that implements IExpandable. It
 * exposes the expanded state, icon, title, reset visibility and command, a level number and a
 * feature switch as dependency properties. Each IsExpanded change is forwarded to the CLR event
 * IsExpandedChanged. Each IsFeatureEnabled change writes into IsExpanded, so turning a feature off
 * collapses the section and turning it on expands it. On each template application, the element
 * named PART_ResetButton is looked up, and its Click is turned into the direct routed Reset event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tobii.Branding.Controls.Accordion;

#pragma warning disable CS1591

namespace Tobii.GameHub.CustomControls.Components
{
    /// <summary>
    /// Tells template authors that a Button with this name is expected; a template without it still
    /// works, because OnApplyTemplate checks for null.
    /// </summary>
    [TemplatePart(Name = PART_ResetButton, Type = typeof(Button))]
    public class ExpandableSettingsSection : ItemsControl, IExpandable
    {
        /// <summary>
        /// Collapsed by default; its callback raises IsExpandedChanged for every change, whether
        /// from a binding, a style or IsFeatureEnabled.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(
                nameof(IsExpanded), typeof(bool),
                typeof(ExpandableSettingsSection),
                new FrameworkPropertyMetadata(false, 
                    OnIsExpandedPropertyChanged));

        public static readonly DependencyProperty IconProperty = 
            DependencyProperty.Register(nameof(Icon), typeof(object),
                typeof(ExpandableSettingsSection), 
                new FrameworkPropertyMetadata(null));
        
        public static readonly DependencyProperty TitleProperty = 
            DependencyProperty.Register(nameof(Title), typeof(string),
                typeof(ExpandableSettingsSection), 
                new FrameworkPropertyMetadata(string.Empty));
        
        /// <summary>
        /// Direct routing raises Reset on this section only, without bubbling, so handlers must be
        /// attached to the section itself.
        /// </summary>
        public static readonly RoutedEvent ResetEvent =  
            EventManager.RegisterRoutedEvent(
                "Reset", RoutingStrategy.Direct, 
                typeof(RoutedEventHandler), typeof(ExpandableSettingsSection));

        public static readonly DependencyProperty ResetVisibilityProperty =
            DependencyProperty.Register(nameof(ResetVisibility), 
                typeof(Visibility), typeof(ExpandableSettingsSection), 
                new FrameworkPropertyMetadata(Visibility.Collapsed));
        
        /// <summary>
        /// This class never runs the command itself; the only reset action it raises is the Reset
        /// routed event.
        /// </summary>
        public static readonly DependencyProperty ResetCommandProperty =
            DependencyProperty.Register(nameof(ResetCommand),
                typeof(ICommand), typeof(ExpandableSettingsSection),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register(nameof(Level), typeof(int), 
                typeof(ExpandableSettingsSection),
                new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Defaults to true while IsExpanded defaults to false, and the callback runs only on a
        /// change. A new section therefore stays collapsed until IsFeatureEnabled changes. For
        /// example, setting false and then true collapses it and then expands it.
        /// </summary>
        public static readonly DependencyProperty IsFeatureEnabledProperty =
            DependencyProperty.Register(nameof(IsFeatureEnabled),
                typeof(bool), 
                typeof(ExpandableSettingsSection),
                new FrameworkPropertyMetadata(true, 
                    OnIsFeatureEnabledPropertyChanged));
        
        /// <summary>
        /// No code here links this to IsFeatureEnabled; it changes only when it is set from
        /// outside.
        /// </summary>
        public static readonly DependencyProperty IsFeatureEnabledVisibilityProperty =
            DependencyProperty.Register(nameof(IsFeatureEnabledVisibility),
                typeof(Visibility),
                typeof(ExpandableSettingsSection),
                new FrameworkPropertyMetadata(Visibility.Collapsed));
        
        private const string PART_ResetButton = "PART_ResetButton";
        
        /// <summary>
        /// Kept so its Click handler can be detached if the template is applied again.
        /// </summary>
        private Button _resetButton;

        /// <summary>
        /// OnApplyTemplate can run more than once when the template is replaced. The old button is
        /// unhooked first so that it does not keep raising Reset, and so that a reused button does
        /// not end up with two handlers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            if (_resetButton != null)
            {
                _resetButton.Click -= OnResetClicked;
            }

            // The "as" cast gives null when the part is missing or is not a Button, which leaves
            // the reset click unhooked.
            _resetButton = Template.FindName(PART_ResetButton, this) as Button;
            if (_resetButton != null)
            {
                _resetButton.Click += OnResetClicked;
            }
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
        
        /// <summary>
        /// A plain CLR event, not a routed one, carrying the new expanded state in
        /// ExpandableEventArgs.
        /// </summary>
        public event EventHandler<ExpandableEventArgs> IsExpandedChanged;
        
        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public event RoutedEventHandler Reset
        {
            add => AddHandler(ResetEvent, value);
            remove => RemoveHandler(ResetEvent, value);
        }

        public Visibility ResetVisibility
        {
            get => (Visibility)GetValue(ResetVisibilityProperty);
            set => SetValue(ResetVisibilityProperty, value);
        }
        
        public ICommand ResetCommand
        {
            get => (ICommand)GetValue(ResetCommandProperty);
            set => SetValue(ResetCommandProperty, value);
        }

        public int Level
        {
            get => (int)GetValue(LevelProperty);
            set => SetValue(LevelProperty, value);
        }

        public bool IsFeatureEnabled
        {
            get => (bool)GetValue(IsFeatureEnabledProperty);
            set => SetValue(IsFeatureEnabledProperty, value);
        }
        
        public Visibility IsFeatureEnabledVisibility
        {
            get => (Visibility)GetValue(IsFeatureEnabledVisibilityProperty);
            set => SetValue(IsFeatureEnabledVisibilityProperty, value);
        }
        
        private static void OnIsExpandedPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ExpandableSettingsSection settingsSection)
            {
                // The pattern match yields false for a non-bool NewValue; the section itself is
                // passed as the sender.
                settingsSection.IsExpandedChanged?.Invoke(settingsSection, 
                    new(e.NewValue is bool b && b));
            }
        }

        private void OnResetClicked(object sender, RoutedEventArgs e)
        {
            // Raised with this section as the source, so handlers on Reset see the section, not
            // the inner button.
            RaiseEvent(new RoutedEventArgs(ResetEvent));
        }

        private static void OnIsFeatureEnabledPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ExpandableSettingsSection settingsSection)
            {
                // Writing IsExpanded goes through OnIsExpandedPropertyChanged, so
                // IsExpandedChanged fires as well; if the value is already equal, WPF reports no
                // change. IsExpanded can still be toggled independently afterwards.
                settingsSection.IsExpanded = settingsSection.IsFeatureEnabled;
            }
        }
    }
}
