/*
 * Holds one selectable filter value with its match count. Changing Enabled through the setter runs
 * the apply action, while Clear turns it off without running it.
 */
using System;
using Caliburn.Micro;

namespace Tobii.GameHub.ViewModels
{
    public class GameFilterItemViewModel : Screen
    {
        private readonly Action _apply;
        private int _count;
        private bool _enabled;

        public GameFilterItemViewModel(string name, Action apply)
        {
            _apply = apply;
            ItemName = name;
        }

        public string ItemName { get; }

        public int Count
        {
            get => _count;

            // Only CountString is named in the change notice, so bindings to Count itself are not
            // notified.
            set => Set(ref _count, value, "CountString");
        }

        public string CountString => Count.ToString();

        public bool Enabled
        {
            get => _enabled;

            // Set returns true only when the value actually differs, so assigning the same value
            // does not call apply.
            set { if (Set(ref _enabled, value)) _apply(); }
        }

        /// <summary>
        /// Bypasses the setter so apply is not called; the list's Clear resets every item this way
        /// and then publishes once.
        /// </summary>
        public void Clear() => Set(ref _enabled, false, "Enabled");

        public delegate GameFilterItemViewModel Factory(string name, Action apply);
    }
}
