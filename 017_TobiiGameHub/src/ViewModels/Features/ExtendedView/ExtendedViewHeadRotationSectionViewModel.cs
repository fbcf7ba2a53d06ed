/*
 * Builds the head-rotation section, which always holds yaw and pitch axis view models and holds a
 * roll axis only when the configuration supplies a roll limit range. Each axis reads its values
 * from _feature.Settings through a getter and writes them back by applying an update function
 * inside a with-expression passed to UpdateSettings. The axes are conductor items activated with
 * the section, and their PropertyChanged events are re-raised here. Reset and ResetSelectedAxis
 * restore defaults for each axis.
 */
using Caliburn.Micro;
using Tobii.GameHub.CustomControls.Components;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    public class ExtendedViewHeadRotationSectionViewModel : Conductor<IScreen>.Collection.AllActive
    {
        private readonly ExtendedViewFeature _feature;
        private int _selectedTabIndex;

        #region Constructor

        public ExtendedViewHeadRotationSectionViewModel(ExtendedViewFeature feature)
        {
            _feature = feature;

            // The yaw and pitch ranges are used directly, while roll's range needs `!.Value` and
            // is read only under IsHeadRollSupported.
            Items.Add(Yaw = new ExtendedViewHeadAxisViewModel(Resources.Yaw, _feature.Configuration.HeadYawLimitRange, HeadView.Top,
                ExtendedViewHeadAxisTooltips.Yaw, _feature.Configuration.DefaultSettings.HeadYawSettings,
                () => _feature.Settings.HeadYawSettings,
                update => _feature.UpdateSettings(s => s with {HeadYawSettings = update(_feature.Settings.HeadYawSettings)}), feature));
            Yaw.PropertyChanged += RelayPropertyChanged;

            Items.Add(Pitch = new ExtendedViewHeadAxisViewModel(Resources.Pitch, _feature.Configuration.HeadPitchLimitRange, HeadView.Side,
                ExtendedViewHeadAxisTooltips.Pitch, _feature.Configuration.DefaultSettings.HeadPitchSettings,
                () => _feature.Settings.HeadPitchSettings,
                update => _feature.UpdateSettings(s => s with {HeadPitchSettings = update(_feature.Settings.HeadPitchSettings)}), feature));
            Pitch.PropertyChanged += RelayPropertyChanged;

            // Roll support comes from HeadRollLimitRange being non-null rather than from a
            // Supports flag, so the !.Value below cannot meet null.
            if (IsHeadRollSupported)
            {
                // Roll passes one more trailing argument, true, which the yaw and pitch
                // constructors leave out.
                Items.Add(Roll = new ExtendedViewHeadAxisViewModel(Resources.Roll, _feature.Configuration.HeadRollLimitRange!.Value, HeadView.Back,
                    ExtendedViewHeadAxisTooltips.Roll, _feature.Configuration.DefaultSettings.HeadRollSettings,
                    () => _feature.Settings.HeadRollSettings,
                    update => _feature.UpdateSettings(s => s with {HeadRollSettings = update(_feature.Settings.HeadRollSettings)}), feature, true));
                Roll.PropertyChanged += RelayPropertyChanged;
            }
        }

        #endregion

        public bool IsHeadRollSupported => _feature.Configuration.HeadRollLimitRange != null;

        /// <summary>
        /// The index starts at 0, on yaw, because no axis before roll can be missing. Indexes 0, 1
        /// and 2 map to yaw, pitch and roll.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => Set(ref _selectedTabIndex, value);
        }

        #region Axes

        public ExtendedViewHeadAxisViewModel Yaw { get; }
        public ExtendedViewHeadAxisViewModel Pitch { get; }
        public ExtendedViewHeadAxisViewModel? Roll { get; }

        #endregion

        /// <summary>
        /// Unlike the position section, this Reset changes no section-level flags. It only resets
        /// the axes and then refreshes so that the bindings re-read the settings.
        /// </summary>
        public void Reset()
        {
            Yaw.Reset();
            Pitch.Reset();
            Roll?.Reset();

            Refresh();
        }

        public void ResetSelectedAxis()
        {
            switch (SelectedTabIndex)
            {
                case 0:
                    Yaw.Reset();
                    break;

                case 1:
                    Pitch.Reset();
                    break;

                case 2:
                    // With no roll axis, index 2 does nothing because of ?.
                    Roll?.Reset();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The base call notifies this section's bindings, and then each axis that exists refreshes
        /// its own.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            Yaw.Refresh();
            Pitch.Refresh();
            Roll?.Refresh();
        }

        /// <summary>
        /// The sender is ignored, so the same name is raised whichever axis changed.
        /// </summary>
        private void RelayPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(e.PropertyName);
        }
    }
}
