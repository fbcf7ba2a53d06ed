/*
 * Passes every game while Enabled is false; once it is enabled, only games whose IsFree is true
 * pass.
 */
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.Filtering
{
    public class FreeGameFilter : IGameFilter
    {
        public bool Enabled { get; set; }

        public bool Filter(GameInfo info)
        {
            if (!Enabled)
            {
                return true;
            }

            return info.IsFree;
        }
    }
}
