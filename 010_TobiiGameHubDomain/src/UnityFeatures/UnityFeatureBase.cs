/*
 * Base for the Unity plugin features: each instance holds an id and one GamePluginSettings object,
 * and subclasses read and edit their own block of that object. UpdateFeatureSettings chooses which
 * block to replace by the runtime type of the incoming settings. GetFeatureSettings chooses which
 * block to report by the Id string, so a round trip only lines up when the Id matches the settings
 * type. Updates through either path end by raising Committed. Start and Stop do nothing, and
 * IsRunning is always true.
 */
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public abstract class UnityFeatureBase : IFeature
    {
        /// <summary>
        /// Set by the constructor; subclasses read and rewrite its blocks directly.
        /// </summary>
        protected GamePluginSettings Settings;

        public abstract bool IsEnabled { get; }

        public abstract void Enable();

        public abstract void Disable();

        public event System.Action Committed;

        public string Id { get; }

        /// <summary>
        /// By default a feature requires gaze but not head pose, unless a subclass overrides these.
        /// </summary>
        public virtual bool RequiresGaze { get; } = true;

        public virtual bool RequiresHeadPose { get; }

        public bool IsRunning { get; } = true;

        protected UnityFeatureBase(string id, GamePluginSettings settings)
        {
            this.Id = id;
            this.Settings = settings;
        }

        public void Start(IProcessInfo process)
        {
        }

        public void Stop()
        {
        }

        public void UpdateFeatureSettings(FeatureSettings settings)
        {
            // Each case builds a new block from the incoming values, so any field of that block
            // not listed here takes whatever a new block holds. A settings type that matches no
            // case changes nothing, but Committed is still raised below.
            switch (settings)
            {
                case FeatureSettings.UnityAimAtGaze aimAtGaze:
                    this.Settings.AimAtGaze = new AimAtGazeSettings()
                    {
                        Enabled = aimAtGaze.IsEnabled
                    };
                    break;
                case FeatureSettings.UnityCleanUi cleanUi:
                    this.Settings.CleanUi = new CleanUiSettings()
                    {
                        Enabled = cleanUi.IsEnabled
                    };
                    break;
                case FeatureSettings.UnityExtendedView extendedView:
                    this.Settings.ExtendedView = new ExtendedViewSettings()
                    {
                        Enabled = extendedView.IsEnabled,
                        GazeViewMinimumExtensionAngleDegrees = (float)extendedView.GazeViewMinimumExtensionAngleDegrees,
                        GazeViewResponsiveness = (float)extendedView.GazeViewResponsiveness,
                        HeadViewSensitivityScale = (float)extendedView.HeadViewSensitivityScale,
                    };
                    break;
                case FeatureSettings.UnityFireAtGaze fireAtGaze:
                    this.Settings.FireAtGaze = new FireAtGazeSettings()
                    {
                        Enabled = fireAtGaze.IsEnabled
                    };
                    break;
                case FeatureSettings.UnityInteractAtGaze interactAtGaze:
                    this.Settings.InteractAtGaze = new InteractAtGazeSettings()
                    {
                        Enabled = interactAtGaze.IsEnabled
                    };
                    break;
                case FeatureSettings.UnityCenterAtGaze centerAtGaze:
                    this.Settings.CenterAtGaze = new CenterAtGazeSettings()
                    {
                        Enabled = centerAtGaze.IsEnabled,
                        CenterKey = (centerAtGaze.Center ?? new UnassignedHotkeySettings()).ToUnityKeyCode()
                    };
                    break;
                case FeatureSettings.UnityRadialMenu radialMenu:
                    this.Settings.RadialMenus = new RadialMenusSettings()
                    {
                        Enabled = radialMenu.IsEnabled
                    };
                    break;
                case FeatureSettings.UnityGazeAware gazeAware:
                    this.Settings.GazeAware = new GazeAwareSettings()
                    {
                        Enabled = gazeAware.IsEnabled
                    };
                    break;
                case FeatureSettings.UnityFlashlightAtGaze flashlightAtGaze:
                    this.Settings.FlashlightAtGaze = new FlashlightAtGazeSettings()
                    {
                        Enabled = flashlightAtGaze.IsEnabled
                    };
                    break;
                case FeatureSettings.UnityZoomAtGaze zoomAtGaze:
                    this.Settings.ZoomAtGaze = new ZoomAtGazeSettings()
                    {
                        Enabled = zoomAtGaze.IsEnabled
                    };
                    break;
            }

            // Raised on every call, whether or not a case matched.
            this.OnCommitted();
        }

        public FeatureSettings GetFeatureSettings()
        {
            // Created on every call, although only the center-at-gaze case uses it.
            HotkeySettingsConverter converter = new HotkeySettingsConverter();
            // The switch keys on these literal ids, so a feature whose Id matches none of them
            // reaches the exception below. For example, an instance built with "UnityCenterAtGaze"
            // returns its enabled flag and its stored key code turned back into a hotkey.
            switch (this.Id)
            {
                case "UnityAimAtGaze":
                    return new FeatureSettings.UnityAimAtGaze(this.Settings.AimAtGaze.Enabled);
                case "UnityCleanUi":
                    return new FeatureSettings.UnityCleanUi(this.Settings.CleanUi.Enabled);
                case "UnityExtendedView":
                    // The arguments go in the order enabled, responsiveness, minimum angle, head
                    // scale, which is not the order used in the initializer in
                    // UpdateFeatureSettings.
                    return new FeatureSettings.UnityExtendedView(this.Settings.ExtendedView.Enabled,
                        this.Settings.ExtendedView.GazeViewResponsiveness, this.Settings.ExtendedView.GazeViewMinimumExtensionAngleDegrees, this.Settings.ExtendedView.HeadViewSensitivityScale);
                case "UnityFireAtGaze":
                    return new FeatureSettings.UnityFireAtGaze(this.Settings.FireAtGaze.Enabled);
                case "UnityInteractAtGaze":
                    return new FeatureSettings.UnityInteractAtGaze(this.Settings.InteractAtGaze.Enabled);
                case "UnityCenterAtGaze":
                    // Unlike UnityCenterAtGazeFeature.Center, no unassigned fallback is applied
                    // here, so the converter's result is passed on as it is.
                    return new FeatureSettings.UnityCenterAtGaze(this.Settings.CenterAtGaze.Enabled, converter.FromUntiyKeyCode(this.Settings.CenterAtGaze.CenterKey));
                case "UnityRadialMenu":
                    return new FeatureSettings.UnityRadialMenu(this.Settings.RadialMenus.Enabled);
                case "UnityGazeAware":
                    return new FeatureSettings.UnityGazeAware(this.Settings.GazeAware.Enabled);
                case "UnityFlashlightAtGaze":
                    return new FeatureSettings.UnityFlashlightAtGaze(this.Settings.FlashlightAtGaze.Enabled);
                case "UnityZoomAtGaze":
                    return new FeatureSettings.UnityZoomAtGaze(this.Settings.ZoomAtGaze.Enabled);
            }

            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// The null-conditional call lets subclasses commit even when nothing has subscribed.
        /// </summary>
        protected void OnCommitted()
        {
            this.Committed?.Invoke();
        }
    }
}
