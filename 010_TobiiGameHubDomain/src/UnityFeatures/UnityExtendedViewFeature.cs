/*
 * An extended-view feature that has three tuning values on top of its enabled flag, all stored as
 * floats in the ExtendedView block of the plugin settings. The double properties narrow to float
 * on write and widen back on read. Each setter, like Enable and Disable, assigns the whole block
 * back before raising Committed.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityExtendedViewFeature : UnityFeatureBase
    {
        public UnityExtendedViewFeature(GamePluginSettings settings) : base(FeatureId.UnityExtendedView.Value, settings)
        {
        }

        public double GazeViewResponsiveness
        {
            get => this.Settings.ExtendedView.GazeViewResponsiveness;
            set
            {
                var extendedViewSettings = this.Settings.ExtendedView;
                // Narrowing to float loses precision. For example, setting 0.1 stores 0.1f, and
                // the getter then returns about 0.10000000149.
                extendedViewSettings.GazeViewResponsiveness = (float)value;
                this.Settings.ExtendedView = extendedViewSettings;

                this.OnCommitted();
            }
        }

        public double GazeViewMinimumExtensionAngleDegrees
        {
            get => this.Settings.ExtendedView.GazeViewMinimumExtensionAngleDegrees;
            set
            {
                var extendedViewSettings = this.Settings.ExtendedView;
                extendedViewSettings.GazeViewMinimumExtensionAngleDegrees = (float)value;
                this.Settings.ExtendedView = extendedViewSettings;

                this.OnCommitted();
            }
        }

        public double HeadViewSensitivityScale
        {
            get => this.Settings.ExtendedView.HeadViewSensitivityScale;
            set
            {
                var extendedViewSettings = this.Settings.ExtendedView;
                extendedViewSettings.HeadViewSensitivityScale = (float)value;
                this.Settings.ExtendedView = extendedViewSettings;

                this.OnCommitted();
            }
        }

        /// <summary>
        /// Read directly from the block, so a change made through Enable, Disable or
        /// UpdateFeatureSettings shows here at once.
        /// </summary>
        public override bool IsEnabled => this.Settings.ExtendedView.Enabled;

        /// <summary>
        /// This override has no initializer, so it returns false where the base default is true.
        /// </summary>
        public override bool RequiresGaze { get; }

        /// <summary>
        /// This also returns false, the same as the base default.
        /// </summary>
        public override bool RequiresHeadPose { get; }

        public override void Enable()
        {
            var extendedViewSettings = this.Settings.ExtendedView;
            extendedViewSettings.Enabled = true;
            this.Settings.ExtendedView = extendedViewSettings;

            this.OnCommitted();
        }

        public override void Disable()
        {
            var extendedViewSettings = this.Settings.ExtendedView;
            extendedViewSettings.Enabled = false;
            this.Settings.ExtendedView = extendedViewSettings;

            this.OnCommitted();
        }
    }
}
