/*
 * JSON-serialized saved state of a feature: its id, its enabled flag and its settings, whose
 * values are stored as untyped objects.
 */
using System.Collections.Generic;

namespace Tobii.Oem.Gaming.GameHub.Domain.Persistence
{
    public class FeatureSettingPersistentModel
    {
        public string Id { get; set; }

        public object Value { get; set; }
    }

    public class FeaturePersistentModel
    {
        public string Id { get; set; }

        public bool Enabled { get; set; }

        public IEnumerable<FeatureSettingPersistentModel> FeatureSettings { get; set; }
    }
}
