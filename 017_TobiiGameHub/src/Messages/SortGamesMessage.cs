/*
 * Immutable message carrying the chosen game sort order.
 */
namespace Tobii.GameHub.Messages
{
	public class SortGamesMessage
	{
		public SortGamesMessage(GameSortOrder sortOrder)
		{
			SortOrder = sortOrder;
		}

		public GameSortOrder SortOrder { get; }
	}
}
