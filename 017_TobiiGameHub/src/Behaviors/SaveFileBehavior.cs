/*
 * Turns a Button click into a save-file dialog whose chosen path is passed to a bound ICommand.
 * CanExecute is checked before the dialog opens. The command's CanExecuteChanged event, rewired
 * whenever Command changes, keeps the button's IsEnabled in sync. Name seeds the suggested file
 * name and DefaultExtension the extension added when the user types none.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Microsoft.Win32;

namespace Tobii.GameHub.Behaviors
{
    public class SaveFileBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(SaveFileBehavior), new FrameworkPropertyMetadata(null,
                OnCommandPropertyChanged));

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(SaveFileBehavior));

        public static readonly DependencyProperty DefaultExtensionProperty =
            DependencyProperty.Register("DefaultExtension", typeof(string), typeof(SaveFileBehavior));

        public string DefaultExtension
        {
            get => (string) GetValue(DefaultExtensionProperty);
            set => SetValue(DefaultExtensionProperty, value);
        }

        public string Name
        {
            get => (string) GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.Click += OnClicked;
        }

        void OnClicked(object sender, RoutedEventArgs e)
        {
            // Only an explicit false stops the dialog; with no command bound the dialog still
            // opens and the result goes nowhere. CanExecute here receives Name, while the
            // enabled-state refresh below passes null.
            if (Command?.CanExecute(Name) == false)
            {
                return;
            }

            // Name, path and existence checks are off, so the dialog accepts whatever path is
            // typed.
            var saveFileDialog = new SaveFileDialog
            {
                ValidateNames = false,
                CheckFileExists = false,
                CheckPathExists = false,
                FileName = Name,
                DefaultExt = DefaultExtension
            };

            // ShowDialog returns a nullable bool, and cancel or close gives false, so Execute runs
            // only on confirmation.
            if (saveFileDialog.ShowDialog() == true)
            {
                Command?.Execute(saveFileDialog.FileName);
            }
        }

        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SaveFileBehavior self)
            {
                // Dropping the old command's subscription keeps a replaced command from still
                // toggling this button.
                if (e.OldValue is ICommand oldCommand)
                {
                    oldCommand.CanExecuteChanged -= self.OnCanExecuteChanged;
                }

                if (e.NewValue is ICommand newCommand)
                {
                    newCommand.CanExecuteChanged += self.OnCanExecuteChanged;
                }
            }
        }

        private void OnCanExecuteChanged(object sender, System.EventArgs e)
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.IsEnabled = Command?.CanExecute(null) == true;
            }
        }
    }
}
