/*
 * Caliburn.Micro screen contract that also exposes an Icon string.
 */
using System.ComponentModel;

using Caliburn.Micro;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    public interface IMainScreenViewModelItem : IScreen, IHaveDisplayName, IActivate, IDeactivate, IGuardClose, IClose, INotifyPropertyChangedEx, INotifyPropertyChanged
    {
        string Icon { get; }
    }
}
