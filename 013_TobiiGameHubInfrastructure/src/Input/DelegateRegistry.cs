/*
 * Keeps an ordered list of async callbacks that other code adds and removes. Duplicates are
 * allowed, and Remove drops only the first match.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tobii.GameHub.Infrastructure.Input
{
    public class DelegateRegistry : IDisposable
    {
        private readonly List<Func<Task>> _entries;
        
        public DelegateRegistry()
        {
            _entries = new List<Func<Task>>();
        }
        
        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public ICollection<Func<Task>> All => _entries;

        public void Dispose()
        {
            _entries.Clear();
        }
        
        public void Add(Func<Task> func)
        {
            _entries.Add(func);
        }
        
        public void Remove(Func<Task> func)
        {
            _entries.Remove(func);
        }
    } 
}
