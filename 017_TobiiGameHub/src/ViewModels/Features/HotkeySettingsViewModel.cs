/*
 * Holds one hotkey binding for the view and round-trips it through a capture flow.
 * ActivateCapturingHotkey publishes a HotkeySettingsMessage carrying this object as the
 * IHotkeyTarget, and a chosen key comes back through SetHotkey. SetHotkey normalizes the key,
 * hands it to the owner's callback and refreshes all bindings.
 */
using System;
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using Tobii.GameHub.Domain.UnityFeatures;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Properties;
using System.Collections.Immutable;

namespace Tobii.GameHub.ViewModels.Features
{
    public class HotkeySettingsViewModel : PropertyChangedBase, IHotkeyTarget
    {
	    private readonly Action<HotkeySettings> _callback;
        private readonly IEventAggregator _eventAggregator;

        public HotkeySettings HotkeySettings { get; private set; }

        public HotkeySettings Info => HotkeySettings;

        public string Description { get; set; }

        public HotkeySettingsViewModel(HotkeySettings model, Action<HotkeySettings> callback, IEventAggregator eventAggregator)
        {
	        HotkeySettings = model;
	        _callback = callback;
            _eventAggregator = eventAggregator;
        }

        public void ActivateCapturingHotkey()
        {
            var hotkeySettingsMessage = new HotkeySettingsMessage
                {Target = this, Message = Resources.ChooseHotkey, HotkeyInfo = Info, HotkeyDescription = Description};
			_eventAggregator.PublishOnUIThread(hotkeySettingsMessage);
        }

        public void SetHotkey(HotkeySettings hotkeySettings)
        {
	        // Verify drops any modifiers, so only the base key is kept; a key with no Unity key
	        // code (below 1) is stored as UnassignedHotkeySettings instead.
	        HotkeySettings = Verify(hotkeySettings, out _);
	        if (HotkeySettings.ToUnityKeyCode() < 1)
	        {
		        HotkeySettings = new UnassignedHotkeySettings();
	        }

			_callback(HotkeySettings);
	        // The notification is marshalled to the UI thread, and the empty name refreshes every
	        // property.
	        Execute.OnUIThread(() => NotifyOfPropertyChange(string.Empty));
        }

        public HotkeySettings Verify(HotkeySettings hotkeySettings, out string hotkeyWarning)
        {
	        hotkeyWarning = string.Empty;

			// Non-destructive record copy with Modifiers emptied; the warning is always empty.
			return hotkeySettings with {Modifiers = ImmutableArray<HotkeyComponent>.Empty};
		}
    }
}
