/*
 * Code-behind with no logic of its own; the list is declared entirely in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Interaction logic for FeatureSettingsListView.xaml
    /// </summary>
    public partial class FeatureSettingsListView : UserControl
    {
        public FeatureSettingsListView()
        {
            // Named XAML elements are assigned only after this call returns.
            InitializeComponent();
        }
    }
}
