using System.Runtime.InteropServices;

namespace Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings
{
    /// <summary>
    /// The settings the desktop app shares with the game plug-in. The desktop side marshals it into
    /// a named shared memory block (Marshal.StructureToPtr); the plug-in reads the block back with
    /// Marshal.PtrToStructure, so both sides must use this one layout. Each feature block is a
    /// property of its own struct type, found by type through reflection by the desktop features.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class GamePluginSettings
    {
        public AimAtGazeSettings AimAtGaze { get; set; }

        public CenterAtGazeSettings CenterAtGaze { get; set; }

        public CleanUiSettings CleanUi { get; set; }

        public ExtendedViewSettings ExtendedView { get; set; }

        public FireAtGazeSettings FireAtGaze { get; set; }

        public FlashlightAtGazeSettings FlashlightAtGaze { get; set; }

        public GazeAwareSettings GazeAware { get; set; }

        public InteractAtGazeSettings InteractAtGaze { get; set; }

        public RadialMenusSettings RadialMenus { get; set; }

        public ZoomAtGazeSettings ZoomAtGaze { get; set; }

        // Blocks only the older desktop app (023) reads and writes.
        public HighlightAtGazeSettings HighlightAtGaze { get; set; }

        public KeyboardLightSettings KeyboardLight { get; set; }

        public KeyboardSettings Keyboard { get; set; }

        public MiscSettings Misc { get; set; }

        public DwellSettings Dwell { get; set; }
    }
}
