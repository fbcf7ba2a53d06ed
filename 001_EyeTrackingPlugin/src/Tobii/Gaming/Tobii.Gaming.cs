/*
 * Three-state user presence; Unknown is the zero default.
 */
using Tobii.G2OM;

namespace Tobii.Gaming
{
    public enum UserPresence
    {
        Unknown,
        Present,
        NotPresent
    }
}
