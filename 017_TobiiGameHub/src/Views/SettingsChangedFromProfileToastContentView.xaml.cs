using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Settings differ from the profile: save them to it or discard them.
    /// </summary>
    public partial class SettingsChangedFromProfileToastContentView : UserControl
    {
        public SettingsChangedFromProfileToastContentView()
        {
            InitializeComponent();
        }
    }
}
