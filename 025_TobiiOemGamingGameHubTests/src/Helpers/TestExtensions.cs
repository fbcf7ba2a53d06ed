/*
 * Test helpers that read items back in the order the GUI shows them and pull the applications list
 * out of a MainViewModel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    public static class TestExtensions
    {
        public static IEnumerable<T> SortedLikeTheGUI<T>(this IEnumerable<T> collection)
        {
            var sortedCollection = new List<T>();
            // The default view is the one WPF bindings share for this collection, so any sort the
            // GUI set on it also governs this walk.
            var collectionView = CollectionViewSource.GetDefaultView(collection);
            collectionView.MoveCurrentToFirst();
            // The first current item is added before the loop, because MoveCurrentToNext already
            // advances past it.
            sortedCollection.Add((T) collectionView.CurrentItem);
            while (collectionView.MoveCurrentToNext())
            {
                sortedCollection.Add((T) collectionView.CurrentItem);
            }

            return sortedCollection;
        }

        public static IEnumerable<SupportedApplicationsViewModel> CurrentShownApplication(this MainViewModel mainViewModel)
        {
            // The as-cast yields null when Items is not a sequence of
            // SupportedApplicationsViewModel.
            return mainViewModel.SupportedApplications.Items as IEnumerable<SupportedApplicationsViewModel>;
        }
    }


}
