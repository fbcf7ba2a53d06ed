/*
 * Builds one child view model per non-null feature of a supported application through the factory
 * and keeps all of them active together. While this list is active, a property change on any child
 * calls the supplied callback, and a user-data change on the application makes every child
 * refresh. Both subscriptions are added in OnActivate and removed in OnDeactivate, so neither
 * event has any effect outside that window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.ViewModels.Features;

namespace Tobii.GameHub.ViewModels
{
    public class FeatureSettingsListViewModel : Conductor<FeatureBaseViewModel>.Collection.AllActive
    {
        private readonly ISupportedApplication _supportedApplication;
        private readonly Action _onSettingChanged;

        public FeatureSettingsListViewModel(ISupportedApplication supportedApplication, IFeatureViewModelFactory featureViewModelFactory, Action onSettingChanged)
        {
            _supportedApplication = supportedApplication;
            _onSettingChanged = onSettingChanged;
            // Null features are filtered out before the factory runs, so the factory is never
            // asked to create a view model for null.
            this.Items.AddRange(supportedApplication.SupportedFeatures.Where(f => f != null).Select(s => featureViewModelFactory.Create(s)));
        }

        public IEnumerable<FeatureBaseViewModel> FeatureViewModels => Items;

        protected override void OnActivate()
        {
            base.OnActivate();
            foreach(var featureVm in FeatureViewModels)
            {
                featureVm.PropertyChanged += OnSettingChanged;
            }
            _supportedApplication.UserDataChanged += OnApplicationUserDataChanged;
        }

        protected override void OnDeactivate(bool close)
        {
            _supportedApplication.UserDataChanged -= OnApplicationUserDataChanged;
            foreach (var featureVm in FeatureViewModels)
            {
                featureVm.PropertyChanged -= OnSettingChanged;
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// The isDirty flag is not read; every child is refreshed on each notification.
        /// </summary>
        private void OnApplicationUserDataChanged(bool isDirty)
        {
            foreach (var featureVm in FeatureViewModels)
            {
                featureVm.Refresh();
            }
        }

        /// <summary>
        /// Sender and property name are ignored, so a change to any property of any child triggers
        /// the callback.
        /// </summary>
        private void OnSettingChanged(object sender, PropertyChangedEventArgs args)
        {
            _onSettingChanged();
        }
    }
}
