/*
 * Provides a settings row with a header, an optional description and a boolean value. It derives a
 * read-only DescriptionVisibility from Description through a change callback, so the description
 * area shows only when it has text.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.CustomControls.Components
{
    public partial class SettingsToggle : UserControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(SettingsToggle));
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(SettingsToggle),
                                        new FrameworkPropertyMetadata(null, OnDescriptionChanged));
        /// <summary>
        /// This is registered without metadata, so it defaults to false and binds one-way unless a
        /// binding asks for TwoWay.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(bool), typeof(SettingsToggle));
        /// <summary>
        /// It starts Collapsed, so with no description ever set the row takes no space. Once
        /// Description changes to null, empty or whitespace, it becomes Hidden, which still
        /// reserves layout space.
        /// </summary>
        private static readonly DependencyPropertyKey DescriptionVisibilityPropertyKey =
            DependencyProperty.RegisterReadOnly("DescriptionVisibility", typeof(Visibility), typeof(SettingsToggle),
                                                new FrameworkPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty DescriptionVisibilityProperty = DescriptionVisibilityPropertyKey.DependencyProperty;


        public SettingsToggle()
        {
            InitializeComponent();
        }
        

        public string Header
        {
            get => (string) GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        public string Description
        {
            get => (string) GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }
        public bool Value
        {
            get => (bool) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public Visibility DescriptionVisibility
        {
            get => (Visibility) GetValue(DescriptionVisibilityProperty);
            private set => SetValue(DescriptionVisibilityPropertyKey, value);
        }


        /// <summary>
        /// The visibility is recomputed from the new Description on every change. Whitespace-only
        /// text counts as empty, so "  " gives Hidden and "Text" gives Visible.
        /// </summary>
        private static void OnDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SettingsToggle control)
            {
                control.DescriptionVisibility = string.IsNullOrWhiteSpace(control.Description) ? Visibility.Hidden : Visibility.Visible;
            }
        }
    }
}
