/*
 * Exposes one IFeature to bindings as a Caliburn.Micro screen. It offers the feature's name, with
 * null shown as empty, and an on/off switch that enables or disables the feature and then raises a
 * change notification.
 */
using System.Windows;
using Caliburn.Micro;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public class FeatureViewModel : Screen, ISettingsViewModel, ISupportCustomView
    {
        private readonly IFeature _feature;

        public string FeatureName
        {
            get { return _feature.Name ?? ""; }
        }

        public bool Enabled
        {
            // The value is read from the feature on every get, so the binding shows whatever state
            // the feature reports after Enable or Disable.
            get { return _feature.IsEnabled; }
            set
            {
                if (value)
                {
                    _feature.Enable();
                }
                else
                {
                    _feature.Disable();
                }

                NotifyOfPropertyChange("Enabled");
            }
        }

        public FeatureViewModel(IFeature feature)
        {
            _feature = feature;
        }

        public string CustomViewTag { get { return FeatureName; } }
    }
}
