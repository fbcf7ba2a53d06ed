/*
 * Button behavior that opens a file dialog on click and passes the chosen path to a bound command.
 * The dialog filter is built from DefaultExtension. When Command changes, the behavior moves its
 * CanExecuteChanged subscription from the old command to the new one and sets the button's
 * IsEnabled from CanExecute(null).
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Tobii.GameHub.Behaviors
{
    public class SelectFileBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(SelectFileBehavior), new FrameworkPropertyMetadata(null, OnCommandPropertyChanged));

        public static readonly DependencyProperty DefaultExtensionProperty =
            DependencyProperty.Register("DefaultExtension", typeof(string), typeof(SelectFileBehavior));

        public string DefaultExtension
        {
            get
            {
                return (string)GetValue(DefaultExtensionProperty);
            }

            set
            {
                SetValue(DefaultExtensionProperty, value);
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }

            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public string Filter
        {
            get
            {
                // For DefaultExtension ".xml" this yields "Gamehub profiles (*.xml)|*.xml|All
                // files (*.*)|*.*"; a null extension interpolates as empty, giving "(*)|*".
                return $"Gamehub profiles (*{DefaultExtension})|*{DefaultExtension}|All files (*.*)|*.*";
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.Click += OnClicked;
        }

        private void OnClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = Filter };

            // ShowDialog returns bool?, so a cancelled or closed dialog (false or null) runs
            // nothing.
            if (dialog.ShowDialog() == true)
            {
                // The command receives the full file path as its parameter.
                Command?.Execute(dialog.FileName);
            }
        }

        /// <summary>
        /// Static callback: it reaches the instance through d and moves the handler so that only
        /// the current command drives IsEnabled.
        /// </summary>
        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectFileBehavior behavior)
            {
                if (e.OldValue is ICommand oldCommand)
                {
                    oldCommand.CanExecuteChanged -= behavior.OnCanExecuteChanged;
                }

                if (e.NewValue is ICommand newCommand)
                {
                    newCommand.CanExecuteChanged += behavior.OnCanExecuteChanged;
                }
            }
        }

        private void OnCanExecuteChanged(object sender, System.EventArgs e)
        {
            if (AssociatedObject != null)
            {
                // CanExecute is asked with a null parameter, and a null Command disables the
                // button. IsEnabled changes only when the command raises the event, not when the
                // command is first assigned.
                AssociatedObject.IsEnabled = Command?.CanExecute(null) == true;
            }
        }
    }
}
