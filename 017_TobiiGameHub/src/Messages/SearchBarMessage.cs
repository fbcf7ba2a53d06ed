/*
 * Immutable message carrying the search terms as a read-only list.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Messages
{
	public class SearchBarMessage
	{
		public IReadOnlyList<string> SearchTerms { get; }

		public SearchBarMessage(IReadOnlyList<string> searchTerms)
		{
			SearchTerms = searchTerms;
		}
	}
}
