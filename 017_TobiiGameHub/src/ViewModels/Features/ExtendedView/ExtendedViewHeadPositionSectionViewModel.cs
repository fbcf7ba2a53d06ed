/*
 * Builds the head-position section of the extended view settings, holding one axis view model for
 * each head axis (X, Y, Z) that the feature configuration reports as supported, plus three on/off
 * flags. Every value lives in the feature's settings record: getters read _feature.Settings, and
 * setters pass a with-expression to UpdateSettings, so the section keeps no copy of its own. The
 * axis view models are added to Items, so the AllActive conductor activates them together with the
 * section, and their PropertyChanged events are re-raised here. Reset restores the defaults, and
 * Refresh then makes every binding re-read the settings.
 */
using Caliburn.Micro;
using Tobii.GameHub.CustomControls.Components;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    public class ExtendedViewHeadPositionSectionViewModel : Conductor<IScreen>.Collection.AllActive
    {
        private readonly ExtendedViewFeature _feature;
        /// <summary>
        /// Starts at 0 and is moved forward past each leading unsupported axis in the constructor.
        /// ResetSelectedAxis reads 0, 1 and 2 as X, Y and Z.
        /// </summary>
        private int _selectedTabIndex;

        #region Constructor

        public ExtendedViewHeadPositionSectionViewModel(ExtendedViewFeature feature)
        {
            _feature = feature;

            // Each axis gets its limit range, its default settings, a getter over the live
            // settings, and an updater. The updater takes a function from old to new axis settings
            // and writes the result back through UpdateSettings. The limit range is dereferenced
            // with !.Value only inside the supported branch.
            if (IsHeadXSupported)
            {
                Items.Add(XAxis = new ExtendedViewHeadAxisViewModel(Resources.X, _feature.Configuration.HeadXLimitRange!.Value, HeadView.Back,
                    ExtendedViewHeadAxisTooltips.X, _feature.Configuration.DefaultSettings.HeadXSettings,
                    () => _feature.Settings.HeadXSettings,
                    update => _feature.UpdateSettings(s => s with {HeadXSettings = update(_feature.Settings.HeadXSettings)}), feature));
                // Re-raises each change from the X axis under the same property name on this
                // section.
                XAxis.PropertyChanged += RelayPropertyChanged;
            }
            else
            {
                // An unsupported X moves the initial tab forward by one, to Y. If X and Y are both
                // missing, the index reaches 2 and the section opens on the Z tab.
                SelectedTabIndex++;
            }

            if (IsHeadYSupported)
            {
                Items.Add(YAxis = new ExtendedViewHeadAxisViewModel(Resources.Y, _feature.Configuration.HeadYLimitRange!.Value, HeadView.Side,
                    ExtendedViewHeadAxisTooltips.Y, _feature.Configuration.DefaultSettings.HeadYSettings,
                    () => _feature.Settings.HeadYSettings,
                    update => _feature.UpdateSettings(s => s with {HeadYSettings = update(_feature.Settings.HeadYSettings)}), feature));
                YAxis.PropertyChanged += RelayPropertyChanged;
            }
            else
            {
                SelectedTabIndex++;
            }

            if (IsHeadZSupported)
            {
                Items.Add(ZAxis = new ExtendedViewHeadAxisViewModel(Resources.Z, _feature.Configuration.HeadZLimitRange!.Value, HeadView.Top,
                    ExtendedViewHeadAxisTooltips.Z, _feature.Configuration.DefaultSettings.HeadZSettings,
                    () => _feature.Settings.HeadZSettings,
                    update => _feature.UpdateSettings(s => s with {HeadZSettings = update(_feature.Settings.HeadZSettings)}), feature));
                ZAxis.PropertyChanged += RelayPropertyChanged;
            }
        }

        #endregion

        #region Properties

        public bool IsHeadXSupported => _feature.Configuration.SupportsHeadX;
        public bool IsHeadYSupported => _feature.Configuration.SupportsHeadY;
        public bool IsHeadZSupported => _feature.Configuration.SupportsHeadZ;

        public bool IsHeadPositionEnabled
        {
            get => _feature.Settings.IsHeadPositionEnabled;
            set
            {
                // An equal value makes no settings write and raises no change notification.
                if (value != _feature.Settings.IsHeadPositionEnabled)
                {
                    _feature.UpdateSettings(s => s with {IsHeadPositionEnabled = value});
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsRelativeHeadPositionEnabled
        {
            get => _feature.Settings.IsRelativeHeadPositionEnabled;
            set
            {
                if (value != _feature.Settings.IsRelativeHeadPositionEnabled)
                {
                    _feature.UpdateSettings(s => s with {IsRelativeHeadPositionEnabled = value});
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsRotateAxisSettingsWithHeadEnabled
        {
            get => _feature.Settings.IsRotateAxisSettingsWithHeadEnabled;
            set
            {
                if (value != _feature.Settings.IsRotateAxisSettingsWithHeadEnabled)
                {
                    _feature.UpdateSettings(s => s with {IsRotateAxisSettingsWithHeadEnabled = value});
                    NotifyOfPropertyChange();
                }
            }
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => Set(ref _selectedTabIndex, value);
        }

        #endregion

        #region Axes

        public ExtendedViewHeadAxisViewModel? XAxis { get; }
        public ExtendedViewHeadAxisViewModel? YAxis { get; }
        public ExtendedViewHeadAxisViewModel? ZAxis { get; }

        #endregion

        public void Reset()
        {
            // The three flags are restored in a single UpdateSettings call, and then each axis
            // that was built resets its own settings. Refresh runs last because the flag writes
            // bypass the property setters, which are what call NotifyOfPropertyChange.
            _feature.UpdateSettings(s => s with
            {
                IsHeadPositionEnabled = _feature.Configuration.DefaultSettings.IsHeadPositionEnabled,
                IsRelativeHeadPositionEnabled = _feature.Configuration.DefaultSettings.IsRelativeHeadPositionEnabled,
                IsRotateAxisSettingsWithHeadEnabled = _feature.Configuration.DefaultSettings.IsRotateAxisSettingsWithHeadEnabled
            });
            XAxis?.Reset();
            YAxis?.Reset();
            ZAxis?.Reset();

            Refresh();
        }

        public void ResetSelectedAxis()
        {
            // Tab indexes 0, 1 and 2 map to X, Y and Z. An axis that is null is skipped by ?., and
            // any other index does nothing.
            switch (SelectedTabIndex)
            {
                case 0:
                    XAxis?.Reset();
                    break;

                case 1:
                    YAxis?.Reset();
                    break;

                case 2:
                    ZAxis?.Reset();
                    break;

                default:
                    break;
            }
        }

        public override void Refresh()
        {
            // The base call notifies the bindings on this section itself. Each axis that exists is
            // then refreshed so that its own bindings re-read the settings.
            base.Refresh();

            XAxis?.Refresh();
            YAxis?.Refresh();
            ZAxis?.Refresh();
        }

        /// <summary>
        /// The sender is ignored, so a change from any axis raises the same name here with no
        /// record of which axis it came from.
        /// </summary>
        private void RelayPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(e.PropertyName);
        }
    }
}
