/*
 * Search box model that turns each change of its text into lower-case terms split on spaces and
 * publishes them as a SearchBarMessage on the current thread.
 */
using System;
using Caliburn.Micro;
using Tobii.GameHub.Messages;

namespace Tobii.GameHub.ViewModels
{
    public class SearchBarViewModel : Screen
    {
        private readonly IEventAggregator _eventAggregator;
        private string _searchString;

        public delegate SearchBarViewModel Factory(string placeholder);

        public SearchBarViewModel(IEventAggregator eventAggregator, string placeholder)
        {
            _eventAggregator = eventAggregator;
            Placeholder = placeholder;
        }

        public string Placeholder { get; }

        public string SearchString
        {
            get => _searchString;
            set
            {
                // Publishes only when the text actually changed and is not null. For example, "
                // Half  Life " becomes ["half", "life"]; text of spaces alone publishes an empty
                // array.
                if (Set(ref _searchString, value) && value != null)
                {
                    var searchTerms = SearchString.ToLower().Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    _eventAggregator.PublishOnCurrentThread(new SearchBarMessage(searchTerms));
                }
            }
        }
    }
}
