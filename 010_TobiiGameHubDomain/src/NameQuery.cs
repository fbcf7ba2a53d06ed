using System.Collections.Generic;
using Tobii.GameHub.Domain.GameInstallDetection;

namespace Tobii.GameHub.Domain
{
    /// <summary>
    /// Install query by name: the game's title, then any other names it is installed under.
    /// </summary>
    public class NameQuery : IInstallQuery
    {
        private readonly Queue<string> _names;

        public NameQuery(params string[] names)
        {
            _names = new Queue<string>(names);
        }

        public string Next() => _names.Dequeue();

        public bool IsEmpty() => _names.Count == 0;
    }
}
