/*
 * Merges a second list of detected applications into the first in place, matching entries by
 * exact, case-sensitive name.
 */
using System.Collections.Generic;
using System.Linq;
using Tobii.GameHub.Domain.GameInstallDetection;

namespace Tobii.GameHub.Domain.Extensions
{
    public static class InstalledApplicationInformationCollectionExtensions
    {
        public static ICollection<IInstalledApplicationInformation> Merge(
            this ICollection<IInstalledApplicationInformation> self,
            ICollection<IInstalledApplicationInformation> other)
        {
            foreach (var infoToAdd in other)
            {
                // Every entry with the same name gains the new install paths without duplicates.
                // With no match, the other entry object itself is added, so both lists then share
                // it.
                var matchingInfo = self.Where(info => info.Name.Equals(infoToAdd.Name)).ToList();

                if (matchingInfo.Any())
                    matchingInfo.ForEach(info =>
                    {
                        info.InstallPath.AddUnique(infoToAdd.InstallPath);
                    });
                else
                    self.Add(infoToAdd);
            }

            // Returns the same collection it changed, which allows chaining.
            return self;
        }
    }
}
