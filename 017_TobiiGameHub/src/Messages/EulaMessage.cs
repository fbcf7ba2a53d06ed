/*
 * Message carrying whether the EULA was accepted; the default is false.
 */
namespace Tobii.GameHub.Messages
{
	public class EulaMessage
	{
		public bool EulaAccepted { get; set; } 
	}
}
