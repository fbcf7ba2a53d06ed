/*
 * Code-behind for the Experiments user control; its constructor only loads the layout defined in
 * XAML.
 */
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for Experiments.xaml
    /// </summary>
    public partial class Experiments : UserControl
    {
        public Experiments()
        {
            InitializeComponent();
        }
    }
}
