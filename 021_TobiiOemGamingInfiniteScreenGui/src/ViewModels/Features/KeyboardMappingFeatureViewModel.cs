/*
 * Lists a keyboard mapping feature's hotkeys as editable hotkey view models. The list is rebuilt
 * from the feature's visible settings when the view model is created and again each time the
 * feature raises Committed. Each entry writes the hotkey the user picks straight back onto the
 * matching feature property.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using System.Linq;
    using Caliburn.Micro;
    using Common;
    using Common.Input.Hotkeys;
    using GameHub.Domain.Features;
    using Properties;

    public class KeyboardMappingFeatureViewModel : FeatureBaseViewModel
    {
        private readonly KeyboardMappingFeature _feature;
        private IHotkeySpawner _hotkeySpawner;
        private IUIPauser _uiPauser;

        public KeyboardMappingFeatureViewModel(KeyboardMappingFeature feature, IHotkeySpawner hotkeySpawner, IUIPauser uiPauser) : base(feature)
        {
            _uiPauser = uiPauser;
            _hotkeySpawner = hotkeySpawner;
            _feature = feature;
            _feature.Committed += FeatureOnCommitted;

            // The first build runs here so that HotkeySettings is filled before any Committed
            // event has fired.
            FeatureOnCommitted();
        }

        public BindableCollection<HotkeySettingsViewModel> HotkeySettings { get; private set; }

        private void FeatureOnCommitted()
        {
            var hotkeys = new BindableCollection<HotkeySettingsViewModel>();
            // An editor is added only for settings named in VisibleSettings. If only "Zoom" is
            // listed, the list holds one entry.
            if (_feature.VisibleSettings.Contains("Interact"))
            {
                // The callback stores the chosen hotkey on the feature's Interact property.
                hotkeys.Add(new HotkeySettingsViewModel(_feature.Interact, _hotkeySpawner, _uiPauser, hotkey => _feature.Interact = hotkey)
                {
                    Description = Resources.PrimaryKey
                });
            }
            if (_feature.VisibleSettings.Contains("Zoom"))
            {
                hotkeys.Add(new HotkeySettingsViewModel(_feature.Zoom, _hotkeySpawner, _uiPauser, hotkey => _feature.Zoom = hotkey)
                {
                    Description = Resources.ZoomAtGazeWhenPressed
                });
            }

            // A fresh collection replaces the old one instead of being edited in place. The
            // private setter raises no notification, so Refresh announces all properties and the
            // bindings pick up the new list.
            HotkeySettings = hotkeys;
            Refresh();
        }
    }
}
