using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// Developer settings: show or un-accept the licence, show the onboarding again.
    /// </summary>
    public partial class SettingsToolView : UserControl
    {
        public SettingsToolView()
        {
            InitializeComponent();
        }
    }
}
