/*
 * Holds the string keys used when recording usage statistics for game settings and profile
 * actions, each a dot-separated event name.
 */
namespace Tobii.GameHub.Next.App.Statistics
{
    public static class StatisticsKeys
    {
        /// <summary>
        /// These are const, so their values are copied into calling code at compile time. Renaming
        /// a constant is harmless, but changing a value changes the key that callers pass on, and
        /// callers in other assemblies only see it after they are recompiled.
        /// </summary>
        public const string SettingsChanged = "game.settings.changed";
        public const string GameStartSettings = "game.settings.start";

        public const string ProfileCreatePressed = "profile.create.pressed";
        public const string ProfileHotkeyAssigned = "profile.hotkey.assigned";
        public const string ProfileHotkeyUnassigned = "profile.hotkey.unassigned";
        public const string ProfileSavedPressed = "profile.saved.pressed";
        public const string ProfileToastSavedPressed = "profile.toast.saved.pressed";
        public const string ProfileToastDiscardPressed = "profile.toast.discard.pressed";
        public const string ProfiledSaveCancelPressed = "profile.save.cancel.pressed";
        public const string ProfileDeletePressed = "profile.delete.pressed";
        public const string ProfileToastDeletePressed = "profile.toast.delete.pressed";
        public const string ProfileToastCancelPressed = "profile.toast.cancel.pressed";
        public const string ProfileImportPressed = "profile.import.pressed";
        public const string ProfileExportPressed = "profile.export.pressed";
        public const string ProfileHotkeyPressed = "profile.hotkey.pressed";
        public const string ProfileSelected = "profile.selected";
    }
}
