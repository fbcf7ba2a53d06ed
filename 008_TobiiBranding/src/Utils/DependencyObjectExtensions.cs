using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;


namespace Tobii.Branding.Utils
{
    /// <summary> 
    /// Provides extensions for visual DependencyObjects. 
    /// </summary> 
    public static class DependencyObjectExtensions
    {
        /// <summary> 
        /// Finds all the childs of the given element. 
        /// </summary> 
        /// <remarks> 
        /// From: http://stackoverflow.com/questions/974598/find-all-controls-in-wpf-window-by-type, 
        /// but instead of recursive it's an iterator using queue and breadth-first search. 
        /// </remarks> 
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            // Breadth-first, so shallower matches are yielded first; FirstOrDefault on the result
            // finds the nearest match.
            var queue = new Queue<DependencyObject>(new[] { parent });
            while (queue.Any())
            {
                // The walk is lazy, so the tree is read while the caller enumerates and stopping
                // early skips the rest.
                DependencyObject reference = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(reference);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(reference, i);
                    if (child is T)
                    {
                        yield return (T)child;
                    }
                    // Matches are still enqueued, so descendants of a match are searched as well.
                    queue.Enqueue(child);
                }
            }
        }
    }
}
