using System.ComponentModel;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// The Description texts are what the type converter shows instead of the member names.
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum EnableMode
	{
		[Description("Toggle")]
		Toggle,
		[Description("Hold to enable")]
		HoldToEnable,
		[Description("Hold to disable")]
		HoldToDisable,
		HoldAndRelease,
		// The hotkey handler reads the modes under these names.
		ToggleHotkeyToEnable = Toggle,
		HoldHotkeyToEnable = HoldToEnable,
		HoldHotkeyToDisable = HoldToDisable
	}
}
