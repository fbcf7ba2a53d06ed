/*
 * WPF application class whose constructor applies the markup declared in App.xaml.
 */
using System.Windows;

namespace Tobii.GameHub
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
