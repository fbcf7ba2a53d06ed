/*
 * Phase label an experimental item can carry: Alpha, Beta or Experimental.
 */
namespace Tobii.GameHub.Experimental
{
    public enum ExperimentalPhase
    {
        Alpha,
        Beta,
        Experimental
    }
}
