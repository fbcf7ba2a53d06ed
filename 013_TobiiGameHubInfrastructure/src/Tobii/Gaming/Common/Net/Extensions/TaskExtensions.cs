/*
 * Adds a Forget extension on Task whose body does nothing.
 */
using System.Threading.Tasks;

namespace Tobii.Gaming.Common.Net.Extensions
{
    public static class TaskExtensions
    {
        public static void Forget(this Task task)
        {
        }
    }
}
