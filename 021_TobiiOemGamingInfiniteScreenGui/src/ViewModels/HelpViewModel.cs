/*
 * Help tab screen whose title comes from the resource strings and whose icon is identified by the
 * key HelpTabIcon.
 */
using Caliburn.Micro;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public class HelpViewModel : Screen, IMainScreenViewModelItem
    {
        public HelpViewModel()
        {
            DisplayName = Resources.HelpTab;
        }

        public string Icon
        {
            get { return "HelpTabIcon"; }
        }
    }
}
