/*
 * Hands the given string to Process.Start on a thread-pool task, so Show returns without waiting
 * for the launch.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Tobii.GameHub.Core;

namespace Tobii.GameHub.Services
{
    public class BrowseTo : IShowUserInfo
    {
        public void Show(string url) => Task.Run(() => Process.Start(url));
    }
}
