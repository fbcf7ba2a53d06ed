using System.Windows.Controls;

namespace Tobii.GameHub.Views
{
    /// <summary>
    /// The localization checker: resource folders, rules to run, filters and the warnings found.
    /// </summary>
    public partial class LocalizationToolView : UserControl
    {
        public LocalizationToolView()
        {
            InitializeComponent();
        }
    }
}
