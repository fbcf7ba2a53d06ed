/*
 * Immutable message carrying the filter list view model that sent it and the current filter
 * strings.
 */
using System.Collections.Generic;
using Tobii.GameHub.ViewModels;

namespace Tobii.GameHub.Messages
{
	public class GameFilterMessage
	{
		public GameFilterMessage(GameFilterListViewModel source, IReadOnlyList<string> filterStrings)
		{
			Source = source;
			FilterStrings = filterStrings;
		}

		public GameFilterListViewModel Source { get; }
		public IReadOnlyList<string> FilterStrings { get; }
		
	}
}
