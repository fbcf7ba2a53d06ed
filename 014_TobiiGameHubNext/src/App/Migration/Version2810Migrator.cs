/*
 * Converts per-game settings and profile JSON files from an older folder layout into flat,
 * id-named JSON files, and converts single imported profile files. The bulk path walks each game
 * subdirectory of the source settings folder, maps the folder name to a numeric game id, and
 * writes one settings file plus one file per profile into the target folder. Both paths pass
 * feature arrays through a shared chain of private converters that rebuild each feature, axis and
 * hotkey as a new JObject with renamed keys and defaults. Profile ids are generated before
 * anything is written, so a settings file and its profile files name the same ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Tobii.GameHub.Next.Infrastructure.FileSystem;

namespace Tobii.GameHub.Next.App.Migration
{
    /// <summary>
    /// Its only fields are set in the constructor or at declaration, and the shown methods never
    /// modify the lookup tables, so one instance serves both the bulk migration and any number of
    /// imports.
    /// </summary>
    public class Version2810Migrator : IMigrator
    {
        /// <summary>
        /// One path used on both file systems: the source folder is read from it and the target
        /// folder is created at it, so the migrated files land at the same relative place.
        /// </summary>
        private readonly string _settingsDirectoryPath;
        /// <summary>
        /// Called once per source profile file in each migrated game. Returned ids must differ: two
        /// equal ids would produce the same target profile file name, and the later write would
        /// replace the earlier one.
        /// </summary>
        private readonly Func<Guid> _generateProfileId;

        /// <summary>
        /// Only source subdirectories whose name matches a key exactly (default, case-sensitive
        /// string comparison) are migrated; all others are skipped silently. The value becomes the
        /// game id in the new JSON and in the file names, e.g. a folder "123AllFeatures" maps to
        /// 999 and yields "999.settings.json".
        /// </summary>
        private readonly Dictionary<string, int> _gameIdsBySettingsDirectoryName = new Dictionary<string, int>
        {
            ["123AllFeatures"] = 999,
            ["7 Days to Die"] = 21962,
            ["35MM"] = 22271,
            ["Among The Sleep"] = 21990,
            ["Aragami"] = 21940,
            ["Arma 2"] = 29314,
            ["Arma 2 Operation Arrowhead"] = 21771,
            ["Arma 3"] = 21479,
            ["Clustertruck"] = 29317,
            ["Creativerse"] = 29320,
            ["DCS World"] = 21662,
            ["Dead Effect"] = 22608,
            ["Distance"] = 29315,
            ["Dr. Langeskov, The Tiger, and The Terribly Cursed Emerald_ A Whirlwind Heist"] = 32134,
            ["DreadOut"] = 22229,
            ["Dreamfall Chapters"] = 29333,
            ["Drift Streets Japan"] = 22441,
            ["Dungeons 2"] = 21915,
            ["Elite Dangerous"] = 29304,
            ["Event[0]"] = 21854,
            ["Flight Simulator X"] = 21878,
            ["FortressCraft Evolved!"] = 22644,
            ["Giant Machines 2017"] = 22215,
            ["Half dead"] = 22735,
            ["Heavy Bullets"] = 22411,
            ["Homeworld_ Deserts of Kharak"] = 29340,
            ["Iron Front_ Liberation 1944"] = 22467,
            ["Layers of Fear"] = 29318,
            ["Leaving Lyndow"] = 22470,
            ["Lifeless Planet"] = 22255,
            ["Mordheim_ City of the Damned"] = 31786,
            ["My Summer Car"] = 29344,
            ["Offworld Trading Company"] = 29339,
            ["Ori and the Blind Forest_ Definitive Edition"] = 22491,
            ["Oriental Empires"] = 29327,
            ["Polarity"] = 31796,
            ["Prepar3D"] = 29347,
            ["Quern - Undying Thoughts"] = 22417,
            ["Robot Roller-Derby Disco Dodgeball"] = 31724,
            ["Salt"] = 21945,
            ["Seum_ Speedrunners from Hell"] = 22715,
            ["Slime Rancher"] = 21904,
            ["Spirits of Xanadu"] = 29329,
            ["Stranded Deep"] = 31820,
            ["Sublevel Zero Redux"] = 29345,
            ["Take On Helicopters"] = 29350,
            ["The Forest"] = 29324,
            ["The Guest"] = 22197,
            ["The Magic Circle"] = 22208,
            ["The Signal From Tölva"] = 22236,
            ["The Way of Life Free Edition"] = 32181,
            ["Thea_ The Awakening"] = 29322,
            ["Through the Woods"] = 21956,
            ["Unturned"] = 21919,
            ["Valley"] = 29321,
            ["War for the Overworld"] = 21967,
            ["WASTED"] = 29348,
            ["We Were Here"] = 31514,
            ["We Were Here Too"] = 31663,
            ["White Noise 2"] = 21879,
            ["X-Plane 11"] = 92487,
            ["X-Plane 12"] = 96191,
            ["Ziggurat"] = 21756
        };

        /// <summary>
        /// For these game ids the extended view feature gets a null headRollSettings instead of
        /// migrated roll values. Each id here is also a value in the map above.
        /// </summary>
        private readonly List<int> _gameIdsForGamesNotSupportingHeadRoll = new List<int> {29314, 21771, 21479, 22467};

        /// <summary>
        /// Nothing is validated here; the path and generator are used only when a migration runs.
        /// </summary>
        public Version2810Migrator(string settingsDirectoryPath, Func<Guid> generateProfileId)
        {
            _settingsDirectoryPath = settingsDirectoryPath;
            _generateProfileId = generateProfileId;
        }

        public Version CutOffVersion => new Version("2.8.1.0");

        /// <summary>
        /// For each recognised game folder that has a settings.json, writes
        /// "{gameId}.settings.json" and one "{gameId}.{profileId}.profile.json" per file in its
        /// profiles subfolder. writeVersion, when not null, is stamped as "$version" into every
        /// written file.
        /// </summary>
        public async Task MigrateSettingsAndProfilesAsync(IReadOnlyFileSystem sourceFileSystem, IFileSystem targetFileSystem, Version writeVersion)
        {
            // With no source settings folder there is nothing to migrate, and the target folder is
            // not created.
            var sourceSettingsDirectory = sourceFileSystem.AccessDirectory(_settingsDirectoryPath).GetDirectory();
            if (sourceSettingsDirectory == null)
            {
                return;
            }

            var targetSettingsDirectoryAccessor = targetFileSystem.AccessDirectory(_settingsDirectoryPath);
            // Created before GetDirectory so the target directory exists for the writes below,
            // even when no game folder turns out to be migrated.
            targetSettingsDirectoryAccessor.EnsureExists();
            var targetSettingsDirectory = targetSettingsDirectoryAccessor.GetDirectory();

            // Snapshot of the subdirectory list taken up front; each entry is null-checked below
            // before use.
            foreach (var settingsDirectory in sourceSettingsDirectory.GetSubDirectories().ToList())
            {
                var sourceSettingsFile = settingsDirectory?.AccessContainedFile("settings.json").GetFile();
                // A folder is migrated only when it has a settings.json, a name, and that name is
                // a key of the game id map; missing any of these skips the folder without error.
                if (sourceSettingsFile != null && settingsDirectory?.Name != null && _gameIdsBySettingsDirectoryName.TryGetValue(settingsDirectory.Name, out var gameId))
                {
                    // The source settings text is parsed before the existence check below. Invalid
                    // JSON makes JObject.Parse throw, which ends the whole run; files already
                    // written for earlier folders stay in place.
                    var sourceSettingsJObject = JObject.Parse(await sourceSettingsFile.ReadAllTextAsync(Encoding.UTF8));

                    // A missing profiles subfolder gives an empty list, so the settings file is
                    // still written, with an empty profileIds array and no profile files.
                    var sourceProfileFiles = settingsDirectory.AccessSubDirectory("profiles").GetDirectory()?.GetContainedFiles().ToList() ?? new List<IReadOnlyFile>();
                    // Ids are created here, before writing, because MigrateSettings lists them and
                    // each profile file is named by them. Two profile files with the same name
                    // without extension make ToDictionary throw.
                    var profileIdsByName = sourceProfileFiles.ToDictionary(p => p.NameWithoutExtension, _ => _generateProfileId());

                    // One flat folder holds all games, so the game id prefix keeps each game's
                    // settings file distinct.
                    var targetSettingsFileAccessor = targetSettingsDirectory.AccessContainedFile($"{gameId}.settings.json");
                    // This check guards the profile writes as well, so when the settings file
                    // already exists, none of that game's profiles are written either, even ones
                    // absent from the target.
                    if (!targetSettingsFileAccessor.Exists)
                    {
                        // The parsed source settings object is not modified by this, so it can be
                        // passed again to MigrateProfile below.
                        var migratedSettingsJObject = MigrateSettings(sourceSettingsJObject, gameId, profileIdsByName);
                        if (writeVersion != null)
                        {
                            // Added after conversion, so "$version" ends up as the last property
                            // of the written object.
                            migratedSettingsJObject["$version"] = writeVersion.ToString();
                        }

                        var migratedSettingsJson = migratedSettingsJObject.ToString(Newtonsoft.Json.Formatting.Indented);
                        await targetSettingsFileAccessor.WriteAllTextAsync(migratedSettingsJson, Encoding.UTF8);

                        // Profiles are written only after the settings file, in the order the
                        // files were listed.
                        foreach (var sourceProfileFile in sourceProfileFiles)
                        {
                            // The lookup uses the same dictionary built from this list, so each
                            // listed file has an id here.
                            if (profileIdsByName.TryGetValue(sourceProfileFile.NameWithoutExtension, out var profileId))
                            {
                                var sourceProfileJObject = JObject.Parse(await sourceProfileFile.ReadAllTextAsync(Encoding.UTF8));
                                // The source settings object is passed too, because per-profile
                                // hotkeys are stored there under ProfileHotkeySettings, keyed by
                                // the profile's name.
                                var migratedProfileJObject = MigrateProfile(sourceProfileJObject, sourceSettingsJObject, sourceProfileFile.NameWithoutExtension, gameId, profileId);
                                if (writeVersion != null)
                                {
                                    migratedProfileJObject["$version"] = writeVersion.ToString();
                                }

                                var migratedProfileJson = migratedProfileJObject.ToString(Newtonsoft.Json.Formatting.Indented);
                                // Both ids appear in the name, e.g. game 999 and a new profile id
                                // give "999.{id}.profile.json", so profiles of different games
                                // never share a file.
                                var targetProfileFileAccessor = targetSettingsDirectory.AccessContainedFile($"{gameId}.{profileId}.profile.json");
                                await targetProfileFileAccessor.WriteAllTextAsync(migratedProfileJson, Encoding.UTF8);
                            }
                        }
                    }
                    // else: Don't overwrite existing migrated settings
                }
            }
        }

        /// <summary>
        /// Converts one profile file being imported into the target. Invalid JSON makes
        /// JObject.Parse throw before anything is written.
        /// </summary>
        public async Task MigrateProfileForImportAsync(IReadOnlyFile sourceFile, IFileAccessor targetFile)
        {
            var fileContent = await sourceFile.ReadAllTextAsync(Encoding.UTF8);
            var fileJson = JObject.Parse(fileContent);

            var versionString = fileJson.GetStringOrNull("Version");
            // Only a parseable Version string at or below CutOffVersion triggers conversion:
            // "2.8.0" is converted; "3.0", an unparseable string or a missing Version field fall
            // through to a plain copy.
            if (versionString != null && Version.TryParse(versionString, out var version) && version <= CutOffVersion)
            {
                var migratedProfileJson = MigrateExternalProfile(fileJson).ToString(Newtonsoft.Json.Formatting.Indented);
                await targetFile.WriteAllTextAsync(migratedProfileJson, Encoding.UTF8);
            }
            else
            {
                // The original text is written, not the parsed object, so a file copied through
                // this branch keeps its exact formatting.
                await targetFile.WriteAllTextAsync(fileContent, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Builds the new per-game settings object; source keys not read here are dropped.
        /// </summary>
        private JObject MigrateSettings(JObject oldSettings, int gameId, IReadOnlyDictionary<string, Guid> profileIdsByName)
        {
            // profileIds holds every generated id. currentProfileId is the id generated for the
            // CurrentProfile name; if that name has no matching profile file, or is absent, the
            // value is null.
            var newSettings = new JObject
            {
                ["id"] = gameId,
                ["gameExecutablePaths"] = oldSettings.GetArrayOrEmpty("GameExecutablePaths"),
                ["isEnabled"] = oldSettings.GetBooleanOrDefault("Enabled", true),
                ["featureSettings"] = MigrateFeatureSettings(oldSettings.GetArrayOrEmpty("Features"), gameId),
                ["profileIds"] = new JArray(profileIdsByName.Values),
                ["currentProfileId"] = oldSettings.GetStringOrNull("CurrentProfile") is { } currentProfileName && profileIdsByName.TryGetValue(currentProfileName, out var currentProfileId) ? (JToken)currentProfileId : null
            };

            return newSettings;
        }

        /// <summary>
        /// The profile's name is its source file name without extension; it is also the property
        /// read from ProfileHotkeySettings to find this profile's hotkey.
        /// </summary>
        private JObject MigrateProfile(JObject oldProfile, JObject oldSettings, string name, int gameId, Guid profileId)
        {
            return new JObject
            {
                ["id"] = profileId,
                ["gameId"] = gameId,
                ["name"] = name,
                ["hotkey"] = MigrateHotkeySettings(oldSettings.GetJObject("ProfileHotkeySettings"), name),
                ["featureSettings"] = MigrateFeatureSettings(oldProfile.GetArrayOrEmpty("Features"), gameId)
            };
        }

        /// <summary>
        /// Imported profiles carry only a game id and feature settings; no profile id, name or
        /// hotkey is produced here.
        /// </summary>
        private JObject MigrateExternalProfile(JObject oldProfile)
        {
            // A missing GameId becomes 0. That id is not in the no-head-roll list, so roll
            // settings are still migrated for such a file.
            var gameId = oldProfile.GetIntegerOrNull("GameId") ?? 0;
            return new JObject
            {
                ["gameId"] = gameId,
                ["featureSettings"] = MigrateFeatureSettings(oldProfile.GetArrayOrEmpty("Features"), gameId)
            };
        }

        /// <summary>
        /// Builds an object keyed by new feature name. Entries that are not objects or lack a
        /// string Id are skipped, and a later entry mapping to the same key replaces an earlier
        /// one.
        /// </summary>
        private JObject MigrateFeatureSettings(JArray oldFeatures, int gameId)
        {
            var newFeatureSettings = new JObject();
            foreach (var featureObject in oldFeatures.OfType<JObject>())
            {
                // The switch renames known ids, drops four ids by returning (null, null), and for
                // any other id adds a fixed prefix to the old id and keeps only its enabled flag.
                if (featureObject.GetStringOrNull("Id") is { } featureId)
                {
                    (string featureKey, JObject featureData) = featureId switch
                    {
                        "TGI Extended View" => ("ExtendedView", MigrateExtendedViewFeatureSettings(featureObject, gameId)),
                        "Third Person Camera" => ("ThirdPersonCamera", MigrateThirdPersonCameraFeatureSettings(featureObject)),
                        "Crosshair" => (null, null),
                        "GazeKey" => (null, null),
                        "Dwell" => (null, null),
                        "HighlightAtGaze" => (null, null),
                        "ExtendedView" => ("UnityExtendedView", MigrateUnityExtendedViewFeatureSettings(featureObject)),
                        "CenterAtGaze" => ("UnityCenterAtGaze", MigrateCenterAtGazeFeatureSettings(featureObject)),
                        _ => ($"Unity{featureId}", MigrateSimpleUnityFeatureSettings(featureObject)),
                    };

                    // Dropped features are left out entirely rather than written as null.
                    if (featureKey != null && featureData != null)
                    {
                        newFeatureSettings[featureKey] = featureData;
                    }
                }
            }

            return newFeatureSettings;
        }

        /// <summary>
        /// gameId is needed only to decide whether the roll axis is migrated. gazePitchMirrored
        /// reads GazeViewPitchMirrorLock, the same setting the pitch axis uses for isLimitMirrored.
        /// </summary>
        private JObject MigrateExtendedViewFeatureSettings(JObject oldFeature, int gameId)
        {
            // isHeadEnabled is false only when HeadViewMode has the integer value 0; a missing
            // setting or non-integer value yields null, and null != 0, so head tracking stays
            // enabled. The two relative and rotate-with-head flags are always written as false.
            var newFeature = new JObject
            {
                ["isEnabled"] = oldFeature.GetBooleanOrDefault("Enabled", true),

                ["gazeResponsiveness"] = oldFeature.GetFeatureSetting("GazeViewResponsiveness").GetFloatOrDefault("Value", 0.5f),
                ["gazeYawLimit"] = oldFeature.GetFeatureSetting("GazeViewCameraAngleYawRange").GetJObject("Value").GetFloatOrDefault("Maximum", 13.5f),
                ["gazePitchUpLimit"] = oldFeature.GetFeatureSetting("GazeViewCameraAnglePitchRange").GetJObject("Value").GetFloatOrDefault("Maximum", 10.5f),
                ["gazePitchDownLimit"] = oldFeature.GetFeatureSetting("GazeViewCameraAnglePitchRange").GetJObject("Value").GetFloatOrDefault("Minimum", -6f),
                ["gazePitchMirrored"] = oldFeature.GetFeatureSetting("GazeViewPitchMirrorLock").GetBooleanOrDefault("Value", true),

                ["isHeadEnabled"] = oldFeature.GetFeatureSetting("HeadViewMode")?.GetIntegerOrNull("Value") != 0,
                ["isHeadAutoCenterEnabled"] = oldFeature.GetFeatureSetting("HeadAutoCenter").GetBooleanOrDefault("Value", false),
                ["isHeadRollEnabled"] = oldFeature.GetFeatureSetting("EnableHeadRoll").GetBooleanOrDefault("Value", false),
                ["isHeadPositionEnabled"] = oldFeature.GetFeatureSetting("EnableHeadPosition").GetBooleanOrDefault("Value", false),

                ["isRelativeHeadPositionEnabled"] = false,

                ["isRotateAxisSettingsWithHeadEnabled"] = false,

                ["enableDisableHotkey"] = oldFeature.GetFeatureSetting("EnableDisableHotkeySettings") is { } enableDisableSetting ? MigrateHotkeySettings(enableDisableSetting, "Value") : null,
                ["enableDisableHotkeyMode"] = MigrateEnableDisableHotkeyMode(oldFeature.GetFeatureSetting("EnableDisableHotkeyMode")?.GetIntegerOrNull("Value")),
                ["shouldResetViewOnDisable"] = oldFeature.GetFeatureSetting("IsResetViewOnDisableEnabled").GetBooleanOrDefault("Value", true),
                ["resetViewHotkey"] = oldFeature.GetFeatureSetting("ResetViewHotkeySettings") is { } resetViewSetting ? MigrateHotkeySettings(resetViewSetting, "Value") : null,

                ["isGazeEnabled"] = oldFeature.GetFeatureSetting("EnableGaze").GetBooleanOrDefault("Value", true),

                ["headYawSettings"] = MigrateExtendedViewYawAxisSettings(oldFeature),
                ["headPitchSettings"] = MigrateExtendedViewPitchAxisSettings(oldFeature),
                ["headRollSettings"] = _gameIdsForGamesNotSupportingHeadRoll.Contains(gameId) ? null : MigrateExtendedViewRollAxisSettings(oldFeature),
                ["headXSettings"] = MigrateExtendedViewXAxisSettings(oldFeature),
                ["headYSettings"] = MigrateExtendedViewYAxisSettings(oldFeature),
                ["headZSettings"] = MigrateExtendedViewZAxisSettings(oldFeature)
            };

            return newFeature;
        }

        /// <summary>
        /// Yaw limits default to -180 and 180 and are always marked mirrored, whatever the stored
        /// range.
        /// </summary>
        private JObject MigrateExtendedViewYawAxisSettings(JObject oldFeature)
        {
            var rangeObject = oldFeature.GetFeatureSetting("HeadViewCameraAngleYawRange").GetJObject("Value");
            var negativeLimit = rangeObject.GetFloatOrDefault("Minimum", -180f);
            var positiveLimit = rangeObject.GetFloatOrDefault("Maximum", 180f);
            var sensitivity = oldFeature.GetFeatureSetting("HeadSensitivityYaw").GetFloatOrDefault("Value", 0.75f);
            return MigrateExtendedViewRotationAxisSettings(oldFeature, negativeLimit, positiveLimit, true, sensitivity);
        }

        /// <summary>
        /// Unlike yaw, pitch limit mirroring follows the stored GazeViewPitchMirrorLock flag,
        /// defaulting to true.
        /// </summary>
        private JObject MigrateExtendedViewPitchAxisSettings(JObject oldFeature)
        {
            var rangeObject = oldFeature.GetFeatureSetting("HeadViewCameraAnglePitchRange").GetJObject("Value");
            var negativeLimit = rangeObject.GetFloatOrDefault("Minimum", -90f);
            var positiveLimit = rangeObject.GetFloatOrDefault("Maximum", 90f);
            var limitMirrored = oldFeature.GetFeatureSetting("GazeViewPitchMirrorLock").GetBooleanOrDefault("Value", true);
            var sensitivity = oldFeature.GetFeatureSetting("HeadSensitivityPitch").GetFloatOrDefault("Value", 0.75f);
            return MigrateExtendedViewRotationAxisSettings(oldFeature, negativeLimit, positiveLimit, limitMirrored, sensitivity);
        }

        /// <summary>
        /// Roll has no stored range, so fixed limits of -76.5 and 76.5 are used before the end
        /// point scaling below.
        /// </summary>
        private JObject MigrateExtendedViewRollAxisSettings(JObject oldFeature)
        {
            var sensitivity = oldFeature.GetFeatureSetting("HeadSensitivityRoll").GetFloatOrDefault("Value", 1f);
            return MigrateExtendedViewRotationAxisSettings(oldFeature, -76.5f, 76.5f, true, sensitivity);
        }

        /// <summary>
        /// One sensitivity gradient from the feature applies to every rotation axis, so yaw, pitch
        /// and roll share the same curve values; both sides of each axis get the same sensitivity
        /// and curve.
        /// </summary>
        private JObject MigrateExtendedViewRotationAxisSettings(
            JObject oldFeature, 
            float negativeLimit,
            float positiveLimit,
            bool limitMirrored,
            float sensitivity)
        {
            var sensitivityGradientObject = oldFeature.GetFeatureSetting("HeadViewSensitivityGradient").GetJObject("Value");
            var sensitivityGradientStartPoint = sensitivityGradientObject.GetFloatOrDefault("StartPoint", 0f);
            var sensitivityGradientInflectionPoint = sensitivityGradientObject.GetFloatOrDefault("InflectionPoint", 0.5f);
            // The old exponent is rescaled to a strength: the default 1.25 gives (1.25 - 1) / 4 =
            // 0.0625, an exponent of 1 gives 0 and 5 gives 1.
            var sensitivityGradientExponent = (sensitivityGradientObject.GetFloatOrDefault("Exponent", 1.25f) - 1) / 4;
            var sensitivityGradientEndPoint = sensitivityGradientObject.GetFloatOrDefault("EndPoint", 1f);

            // The gradient's end point scales both limits, e.g. a yaw minimum of -180 with
            // EndPoint 0.5 becomes -90; the default end point of 1 leaves limits unchanged.
            var baseRotationScale = sensitivityGradientEndPoint;
            return new JObject
            {
                ["negativeLimit"] = negativeLimit * baseRotationScale,
                ["positiveLimit"] = positiveLimit * baseRotationScale,
                ["isLimitMirrored"] = limitMirrored,
                ["negativeSensitivity"] = sensitivity,
                ["positiveSensitivity"] = sensitivity,
                ["isSensitivityMirrored"] = true,
                ["negativeCurveDeadZone"] = sensitivityGradientStartPoint,
                ["negativeCurveMidPoint"] = sensitivityGradientInflectionPoint,
                ["negativeCurveStrength"] = sensitivityGradientExponent,
                ["positiveCurveDeadZone"] = sensitivityGradientStartPoint,
                ["positiveCurveMidPoint"] = sensitivityGradientInflectionPoint,
                ["positiveCurveStrength"] = sensitivityGradientExponent,
                ["isCurveMirrored"] = true
            };
        }

        /// <summary>
        /// Stored distances are positive, so the left distance is negated to become the negative
        /// limit; the defaults give -500 and 500. The Y and Z converters below follow the same
        /// pattern.
        /// </summary>
        private JObject MigrateExtendedViewXAxisSettings(JObject oldFeature)
        {
            var negativeLimit = -oldFeature.GetFeatureSetting("HeadViewMaxCameraPosXLeftMm").GetFloatOrDefault("Value", 500f);
            var positiveLimit = oldFeature.GetFeatureSetting("HeadViewMaxCameraPosXRightMm").GetFloatOrDefault("Value", 500f);
            var sensitivity = oldFeature.GetFeatureSetting("HeadSensitivityX").GetFloatOrDefault("Value", 0.75f);

            return MigrateExtendedViewPositionAxisSettings(negativeLimit, positiveLimit, sensitivity);
        }

        private JObject MigrateExtendedViewYAxisSettings(JObject oldFeature)
        {
            var negativeLimit = -oldFeature.GetFeatureSetting("HeadViewMaxCameraPosYDownMm").GetFloatOrDefault("Value", 500f);
            var positiveLimit = oldFeature.GetFeatureSetting("HeadViewMaxCameraPosYUpMm").GetFloatOrDefault("Value", 500f);
            var sensitivity = oldFeature.GetFeatureSetting("HeadSensitivityY").GetFloatOrDefault("Value", 0.75f);

            return MigrateExtendedViewPositionAxisSettings(negativeLimit, positiveLimit, sensitivity);
        }

        private JObject MigrateExtendedViewZAxisSettings(JObject oldFeature)
        {
            var negativeLimit = -oldFeature.GetFeatureSetting("HeadViewMaxCameraPosZBackMm").GetFloatOrDefault("Value", 500f);
            var positiveLimit = oldFeature.GetFeatureSetting("HeadViewMaxCameraPosZForwardMm").GetFloatOrDefault("Value", 500f);
            var sensitivity = oldFeature.GetFeatureSetting("HeadSensitivityZ").GetFloatOrDefault("Value", 0.75f);

            return MigrateExtendedViewPositionAxisSettings(negativeLimit, positiveLimit, sensitivity);
        }

        /// <summary>
        /// Position axes get a flat curve: dead zone 0, mid point 0.5, strength 0.
        /// </summary>
        private JObject MigrateExtendedViewPositionAxisSettings(float negativeLimit, float positiveLimit, float sensitivity)
        {
            return new JObject
            {
                ["negativeLimit"] = negativeLimit,
                ["positiveLimit"] = positiveLimit,
                ["isLimitMirrored"] = negativeLimit == -positiveLimit,
                ["negativeSensitivity"] = sensitivity,
                ["positiveSensitivity"] = sensitivity,
                ["isSensitivityMirrored"] = true,
                ["negativeCurveDeadZone"] = 0f,
                ["negativeCurveMidPoint"] = 0.5f,
                ["negativeCurveStrength"] = 0f,
                ["positiveCurveDeadZone"] = 0f,
                ["positiveCurveMidPoint"] = 0.5f,
                ["positiveCurveStrength"] = 0f,
                ["isCurveMirrored"] = true
            };
        }

        /// <summary>
        /// Each flag defaults to true when missing and the distance defaults to 75.
        /// </summary>
        private JObject MigrateThirdPersonCameraFeatureSettings(JObject oldFeature)
        {
            return new JObject {
                ["isEnabled"] = oldFeature.GetBooleanOrDefault("Enabled", true),
                ["isHeadPositionEnabled"] = oldFeature.GetFeatureSetting("IsThirdPersonCameraHeadPositionEnabled").GetBooleanOrDefault("Value", true),
                ["isRollEnabled"] = oldFeature.GetFeatureSetting("IsThirdPersonCameraRollEnabled").GetBooleanOrDefault("Value", true),
                ["isOrbital"] = oldFeature.GetFeatureSetting("IsThirdPersonCameraOrbital").GetBooleanOrDefault("Value", true),
                ["distance"] = oldFeature.GetFeatureSetting("ThirdPersonCameraDistance").GetFloatOrDefault("Value", 75f),
            };
        }

        /// <summary>
        /// Three float settings are copied under new names, each defaulting to 0.5.
        /// </summary>
        private JObject MigrateUnityExtendedViewFeatureSettings(JObject oldFeature)
        {
            return new JObject
            {
                ["isEnabled"] = oldFeature.GetBooleanOrDefault("Enabled", true),
                ["gazeViewResponsiveness"] = oldFeature.GetFeatureSetting("GazeViewResponsiveness").GetFloatOrDefault("Value", 0.5f),
                ["gazeViewMinimumExtensionAngleDegrees"] = oldFeature.GetFeatureSetting("GazeViewMinimumExtensionAngleDegrees").GetFloatOrDefault("Value", 0.5f),
                ["headViewSensitivityScale"] = oldFeature.GetFeatureSetting("HeadViewSensitivityScale").GetFloatOrDefault("Value", 0.5f),
            };
        }

        /// <summary>
        /// The Center setting's Value is converted as a hotkey; a missing setting or unusable
        /// hotkey leaves center null.
        /// </summary>
        private JObject MigrateCenterAtGazeFeatureSettings(JObject oldFeature)
        {
            return new JObject
            {
                ["isEnabled"] = oldFeature.GetBooleanOrDefault("Enabled", true),
                ["center"] = oldFeature.GetFeatureSetting("Center") is { } centerSetting ? MigrateHotkeySettings(centerSetting, "Value") : null,
            };
        }

        /// <summary>
        /// Only the enabled flag survives for features handled by the fallback branch of the
        /// feature switch.
        /// </summary>
        private JObject MigrateSimpleUnityFeatureSettings(JObject oldFeature)
        {
            return new JObject
            {
                ["isEnabled"] = oldFeature.GetBooleanOrDefault("Enabled", true),
            };
        }

        /// <summary>
        /// Reads the hotkey object stored under the given property of obj. Returns null when obj is
        /// null, the property is missing or not an object, or the hotkey type is not recognised.
        /// </summary>
        private JObject MigrateHotkeySettings(JObject obj, string property)
        {
            if (obj == null || !obj.TryGetValue(property, out var hotkeySetupToken) || !(hotkeySetupToken is JObject hotkeySetup))
            {
                return null;
            }

            // Modifiers are collected in a fixed order: keyboard keys, mouse buttons, joystick
            // buttons, then controller buttons. Integer entries are converted by the mappers below
            // and other entries skipped; joystick entries must be objects and are copied
            // unchanged.
            var modifiers = new JArray(hotkeySetup
                .GetArrayOrEmpty("ModifierKeys")
                .Where(key => key.Type == JTokenType.Integer)
                .Select(key => new JObject { ["keyboard"] = MigrateKeyboardKey((int)key) })
                .Concat(hotkeySetup
                    .GetArrayOrEmpty("ModifierMouseButtons")
                    .Where(mb => mb.Type == JTokenType.Integer)
                    .Select(mb => new JObject { ["mouse"] = MigrateMouseButton((int)mb) }))
                .Concat(hotkeySetup
                    .GetArrayOrEmpty("ModifierJoystickButtons")
                    .OfType<JObject>()
                    .Select(jb => new JObject { ["joystick"] = jb }))
                .Concat(hotkeySetup
                    .GetArrayOrEmpty("ModifierXboxButtons")
                    .Where(xb => xb.Type == JTokenType.Integer)
                    .Select(xb => new JObject { ["xInputController"] = MigrateXInputControllerButton((int)xb) })));

            // Missing flags default to firing on press only, without requiring the exact key
            // combination.
            var triggerOnPress = hotkeySetup.GetBooleanOrDefault("TriggerOnPress", true);
            var triggerOnRelease = hotkeySetup.GetBooleanOrDefault("TriggerOnRelease", false);
            var requireExactCombination = hotkeySetup.GetBooleanOrDefault("RequireExactCombination", false);
            
            // The activator comes from a different property per type: ActivationKey for keyboard,
            // ActivatorButton for the rest. Joystick activators are copied as raw JSON, possibly
            // null if absent.
            var activator = hotkeySetup.GetStringOrNull("HotkeyType") switch
            {
                "KeyboardHotkeySettings" => new JObject { ["keyboard"] = MigrateKeyboardKey(hotkeySetup.GetIntegerOrNull("ActivationKey")) },
                "MouseHotkeySettings" => new JObject { ["mouse"] = MigrateMouseButton(hotkeySetup.GetIntegerOrNull("ActivatorButton")) },
                "JoystickHotkeySettings" => new JObject { ["joystick"] = hotkeySetup["ActivatorButton"] },
                "XboxHotkeySettings" => new JObject { ["xInputController"] = MigrateXInputControllerButton(hotkeySetup.GetIntegerOrNull("ActivatorButton")) },
                _ => null
            };

            // Without a recognised activator the whole hotkey is discarded, including any
            // modifiers already converted.
            if (activator == null)
            {
                return null;
            }

            var newHotkey = new JObject
            {
                ["activator"] = activator,
                ["modifiers"] = modifiers,
                ["triggerOnPress"] = triggerOnPress,
                ["triggerOnRelease"] = triggerOnRelease,
                ["requireExactCombination"] = requireExactCombination
            };

            return newHotkey;
        }

        /// <summary>
        /// A missing (null) or unknown mode falls back to "Toggle", the same as 0.
        /// </summary>
        private string MigrateEnableDisableHotkeyMode(int? value) => value switch
        {
            0 => "Toggle",
            1 => "HoldToEnable",
            2 => "HoldToDisable",
            _ => "Toggle"
        };

        /// <summary>
        /// Maps stored integer key codes to key names. Codes not in the table, such as 84, or a
        /// null value give "Unknown" rather than failing.
        /// </summary>
        private string MigrateKeyboardKey(int? value) => value switch
        {
            1 => "Escape",
            2 => "D1",
            3 => "D2",
            4 => "D3",
            5 => "D4",
            6 => "D5",
            7 => "D6",
            8 => "D7",
            9 => "D8",
            10 => "D9",
            11 => "D0",
            12 => "Minus",
            13 => "Equals",
            14 => "Back",
            15 => "Tab",
            16 => "Q",
            17 => "W",
            18 => "E",
            19 => "R",
            20 => "T",
            21 => "Y",
            22 => "U",
            23 => "I",
            24 => "O",
            25 => "P",
            26 => "LeftBracket",
            27 => "RightBracket",
            28 => "Return",
            29 => "LeftControl",
            30 => "A",
            31 => "S",
            32 => "D",
            33 => "F",
            34 => "G",
            35 => "H",
            36 => "J",
            37 => "K",
            38 => "L",
            39 => "Semicolon",
            40 => "Apostrophe",
            41 => "Grave",
            42 => "LeftShift",
            43 => "Backslash",
            44 => "Z",
            45 => "X",
            46 => "C",
            47 => "V",
            48 => "B",
            49 => "N",
            50 => "M",
            51 => "Comma",
            52 => "Period",
            53 => "Slash",
            54 => "RightShift",
            55 => "Multiply",
            56 => "LeftAlt",
            57 => "Space",
            58 => "Capital",
            59 => "F1",
            60 => "F2",
            61 => "F3",
            62 => "F4",
            63 => "F5",
            64 => "F6",
            65 => "F7",
            66 => "F8",
            67 => "F9",
            68 => "F10",
            69 => "NumberLock",
            70 => "ScrollLock",
            71 => "NumberPad7",
            72 => "NumberPad8",
            73 => "NumberPad9",
            74 => "Subtract",
            75 => "NumberPad4",
            76 => "NumberPad5",
            77 => "NumberPad6",
            78 => "Add",
            79 => "NumberPad1",
            80 => "NumberPad2",
            81 => "NumberPad3",
            82 => "NumberPad0",
            83 => "Decimal",
            86 => "Oem102",
            87 => "F11",
            88 => "F12",
            100 => "F13",
            101 => "F14",
            102 => "F15",
            112 => "Kana",
            115 => "AbntC1",
            121 => "Convert",
            123 => "NoConvert",
            125 => "Yen",
            126 => "AbntC2",
            141 => "NumberPadEquals",
            144 => "PreviousTrack",
            145 => "AT",
            146 => "Colon",
            147 => "Underline",
            148 => "Kanji",
            149 => "Stop",
            150 => "AX",
            151 => "Unlabeled",
            153 => "NextTrack",
            156 => "NumberPadEnter",
            157 => "RightControl",
            160 => "Mute",
            161 => "Calculator",
            162 => "PlayPause",
            164 => "MediaStop",
            174 => "VolumeDown",
            176 => "VolumeUp",
            178 => "WebHome",
            179 => "NumberPadComma",
            181 => "Divide",
            183 => "PrintScreen",
            184 => "RightAlt",
            197 => "Pause",
            199 => "Home",
            200 => "Up",
            201 => "PageUp",
            203 => "Left",
            205 => "Right",
            207 => "End",
            208 => "Down",
            209 => "PageDown",
            210 => "Insert",
            211 => "Delete",
            219 => "LeftWindowsKey",
            220 => "RightWindowsKey",
            221 => "Applications",
            222 => "Power",
            223 => "Sleep",
            227 => "Wake",
            229 => "WebSearch",
            230 => "WebFavorites",
            231 => "WebRefresh",
            232 => "WebStop",
            233 => "WebForward",
            234 => "WebBack",
            235 => "MyComputer",
            236 => "Mail",
            237 => "MediaSelect",
            _ => "Unknown"
        };

        /// <summary>
        /// Codes outside 0 to 5 and null map to "None", as 0 does.
        /// </summary>
        private string MigrateMouseButton(int? value) => value switch
        {
            0 => "None",
            1 => "Left",
            2 => "Middle",
            3 => "Right",
            4 => "XButton1",
            5 => "XButton2",
            _ => "None"
        };

        /// <summary>
        /// Codes outside 0 to 20 and null map to "None", as 0 does.
        /// </summary>
        private string MigrateXInputControllerButton(int? value) => value switch
        {
            0 => "None",
            1 => "DPadUp",
            2 => "DPadLeft",
            3 => "DPadDown",
            4 => "DPadRight",
            5 => "DPadUpLeft",
            6 => "DPadRightUp",
            7 => "DPadDownLeft",
            8 => "DPadRightDown",
            9 => "LeftTrigger",
            10 => "RightTrigger",
            11 => "LeftBumper",
            12 => "RightBumper",
            13 => "A",
            14 => "B",
            15 => "X",
            16 => "Y",
            17 => "Back",
            18 => "Start",
            19 => "LeftStickButton",
            20 => "RightStickButton",
            _ => "None"
        };
    }
}
