/*
 * Message carrying an optional game id; the parameterless constructor sets it to null.
 */
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Messages
{
	public class SelectGameMessage
	{
		public SelectGameMessage() : this(null)
		{
		}

		public SelectGameMessage(GameId? gameId)
		{
			GameId = gameId;
		}

		public GameId? GameId { get; }
	}
}
