/*
 * Checks that the supported applications view model lists games in the order the GUI displays
 * them, for both AllGames and InstalledGames. Each test builds the test container and swaps in an
 * InMemoryRepo of installed HID game stubs. It then resolves the view model and compares the
 * titles, taken in SortedLikeTheGUI order, with the expected position stored against each name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using NUnit.Framework;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Tests.Helpers;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    [TestFixture]
    public class SupportedApplicationsTest
    {
        [Test]
        public void AllGames_ShouldBeSortedInAlphabeticOrder()
        {
            // Each value is the title's expected position, and the entries are entered out of
            // order. "The Beginning" is expected at 3, between "Aragami" (2) and "Grow Home" (5),
            // and "The Way of Life" is last at 7. The expected order therefore ignores a leading
            // "The ", and titles starting with digits come first.
            var allGames = new Dictionary<string, int>
            {
                {"Salt", 6 },
                {"35mm", 0 },
                {"7 ways to die", 1},
                {"Aragami",2 },
                {"The Beginning",3 },
                {"The Forest",4 },
                {"Grow Home",5},
                {"The Way of Life",7 }
            };
            // HidGame defaults to installed, so all eight games should also appear among the
            // installed games.
            var repo = new InMemoryRepo(allGames.Select(s => CreateForTest.HidGame(s.Key)));
            var bb = new BootstrapperForTest();
            bb.ConfigureForTest();
            // This must follow ConfigureForTest(), because it updates the Container created there.
            bb.ReplaceInstance<ISupportedApplicationRepo>(repo);
            
            // Resolved after the replacement, so the view model loads from the in-memory repo.
            var sut = bb.Resolve<SupportedApplicationsViewModel>();
            
            int currentIndex = 0;
            foreach (var supportedApplication in sut.AllGames.SortedLikeTheGUI())
            {
                var title = supportedApplication.Title;
                // The lookup finds the name whose stored position equals currentIndex. With more
                // than eight games, First would throw because no entry matches.
                Assert.AreEqual(allGames.First(f => f.Value == currentIndex).Key, title);
                currentIndex++;
            }
        }

        [Test]
        public void InstalledGames_ShouldBeSortedInAlphabeticOrder()
        {
            var allGames = new Dictionary<string, int>
            {
                {"Salt", 6 },
                {"35mm", 0 },
                {"7 ways to die", 1},
                {"Aragami",2 },
                {"The Beginning",3 },
                {"The Forest",4 },
                {"Grow Home",5},
                {"The Way of Life",7 }
            };
            var repo = new InMemoryRepo(allGames.Select(s => CreateForTest.HidGame(s.Key)));
            var bb = new BootstrapperForTest();
            bb.ConfigureForTest();
            bb.ReplaceInstance<ISupportedApplicationRepo>(repo);
            
            var sut = bb.Resolve<SupportedApplicationsViewModel>();
           
            CollectionViewSource.GetDefaultView(sut.InstalledGames).MoveCurrentToFirst();

            int currentIndex = 0;
            foreach (var supportedApplication in sut.InstalledGames.SortedLikeTheGUI())
            {
                var title = supportedApplication.Title;
                Assert.AreEqual(allGames.First(f => f.Value == currentIndex).Key, title);
                currentIndex++;
            }
        }
    }
}
