/*
 * Code-behind for a settings user control whose constructor only loads its XAML layout through
 * InitializeComponent, with no further logic.
 */
using System.Windows.Controls;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews
{
    /// <summary>
    /// Interaction logic for InfiniteScreenSettingsView.xaml
    /// </summary>
    public partial class InfiniteScreenSettingsView : UserControl
    {
        public InfiniteScreenSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
