/*
 * Empty message type; only its arrival carries meaning.
 */
namespace Tobii.GameHub.Messages
{
	public class PrerequisiteMessage
	{
	}
}
