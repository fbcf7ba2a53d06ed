/*
 * Checks translated .resx files against the original resource file and previous translations, and
 * writes an XML report per language plus a combined one. Run takes a fresh set of options and
 * managers and deletes the working folders under OutputFolder. It then validates the paths,
 * stopping with Warning set on failure. Next it copies the original file and matching translated
 * files into working folders and reads the original resources. Each translated file is then
 * compared with its previous version through the given rules. Finally the working copy of the
 * original file is rewritten.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tobii.GameHub.Tools.Localization.Rules;

namespace Tobii.GameHub.Tools.Localization
{
    public class LocalizationTool
    {
        /// <summary>
        /// Both managers are recreated on every Run, so nothing carries over from an earlier run.
        /// </summary>
        LocalizationResourceManager _resourceManager;
        LocalizationReportManager _reportManager;
        LocalizationOptions _options;

        private string _originalResourceFolderName = "Original Resource";
        private string _reportsFolderName = "Reports";
        private string _translatedResourcesFolderName = "Translated Resources";
        private string _combinedReportName = "AllReport.xml";

        /// <summary>
        /// With the default empty OutputFolder, this and the two folders below are plain relative
        /// names, resolved against the current directory.
        /// </summary>
        public string OriginalResourceFolderName => Path.Combine(OutputFolder, _originalResourceFolderName);

        public string ReportsFolderName => Path.Combine(OutputFolder, _reportsFolderName);

        public string TranslatedResourcesFolderName => Path.Combine(OutputFolder, _translatedResourcesFolderName);

        public string Warning { get; private set; }

        public string OutputFolder { get; set; } = string.Empty;

        public LocalizationReport Run(LocalizationOptions options, IEnumerable<ILocalizationRule> rules)
        {
            _options = options;
            _resourceManager = new LocalizationResourceManager();
            _reportManager = new LocalizationReportManager();   
            
            // Cleaning happens before validation, so even a run that fails validation removes the
            // previous run's output.
            CleanDirectories();

            // A null result means validation failed, and Warning then holds the reason.
            if (!IsValidArgs()) return null;            

            // Read original resources
            var originalResourceFileName = Path.GetFileName(_options.PathToOriginalResourceFile);
            CopyAllValidFilesToWorkingFolder(originalResourceFileName);
            var filePath = Path.Combine(OriginalResourceFolderName, originalResourceFileName);
            var originalResources = _resourceManager.ReadAllLocalizationsText(filePath);

            // Create reports
            CreateReports(originalResources, rules);

            // Save note and obsolete
            _resourceManager.Reset(filePath, originalResources);
            // Reset and save target the copy in the working folder, not the file at
            // PathToOriginalResourceFile.
            _resourceManager.SaveXmlFile(filePath);

            return _reportManager.Report;
        }

        /// <summary>
        /// To validate args: 
        ///     -	resource file exists
        ///     -   directory containing translated resource exists
        ///     -	directory containing previous resource
        /// </summary>
        private bool IsValidArgs()
        {
            // Every failing check overwrites Warning, so only the last failure's message survives.
            // The two file-count checks run only while all earlier checks have passed, so they
            // never scan a missing directory.
            bool isValid = true;

            // The extension comparison is ordinal, so "Strings.RESX" fails this check.
            if (!File.Exists(_options.PathToOriginalResourceFile) || Path.GetExtension(_options.PathToOriginalResourceFile) != ".resx")
            {
                Warning = "ERROR: Original resource file does not exist.";
                isValid = false;
            }

            if (!Directory.Exists(_options.PathToOldResourceFiles))
            {
                Warning = "ERROR: Directory with old resources does not exist";
                isValid = false;
            }

            if (isValid &&
                !Directory.GetFiles(_options.PathToOldResourceFiles, "*.resx", SearchOption.AllDirectories).Any())
            {
                Warning = "ERROR: Directory with old resources does not contain any language files";
                isValid = false;
            }

            if (!Directory.Exists(_options.PathToTranslatedResourceFiles))
            {
                Warning = "ERROR: Directory with translated resources does not exist";
                isValid = false;
            }

            if (isValid &&
                !Directory.GetFiles(_options.PathToTranslatedResourceFiles, "*.resx", SearchOption.AllDirectories).Any())
            {
                Warning = "ERROR: Directory with translated resources does not contain any language files";
                isValid = false;
            }

            return isValid;
        }       

        private void CreateReports(IList<LocalizationResource> originalResources, IEnumerable<ILocalizationRule> rules)
        {               
            Directory.CreateDirectory(ReportsFolderName);

            // Ignored entries are matched as substrings of the full path, so an entry can exclude
            // by folder name as well as by file name.
            var allTranslatedResourceFiles = Directory.GetFiles(TranslatedResourcesFolderName, "*.resx", SearchOption.AllDirectories)
                .Where(f => !_options.IgnoreResources.Any(o => f.Contains(o)));       // Removed ignored files

            foreach (var file in allTranslatedResourceFiles)
            {
                var translatedResourceFileName = Path.GetFileName(file);
                // The previous file is looked up by file name directly under the old-resources
                // folder, even though translated files were found recursively.
                var previousResourceFilePath = Path.Combine(_options.PathToOldResourceFiles, translatedResourceFileName);

                var translatedResources = _resourceManager.ReadAllLocalizationsText(file);
                var previousResources = _resourceManager.ReadAllLocalizationsText(previousResourceFilePath);

                // The *.resx pattern guarantees at least one dot, so index 1 exists.
                // "Strings.de.resx" yields "de", while an unsuffixed "Strings.resx" yields "resx".
                var language = translatedResourceFileName.Split('.')[1];
                var component = "Component";
                _reportManager.CreateReport(originalResources, previousResources, translatedResources, component, language, rules);
                // Each report is saved right after it is created, before the next language is
                // processed. With the fixed component, names look like
                // ReportFile_Component_de.xml.
                _reportManager.SaveReport(Path.Combine(ReportsFolderName, "ReportFile_" + component + "_" + language + ".xml"));                
            }

            // The combined report is written once, after all per-language reports.
            _reportManager.CombineReports(Path.Combine(ReportsFolderName, _combinedReportName));
        }

        private void CopyAllValidFilesToWorkingFolder(string originalResourceFileName)
        {
            // "Strings.resx" gives the prefix "Strings". This is a prefix test, so
            // "StringsExtra.de.resx" is copied as well.
            var resourceName = originalResourceFileName.Split('.')[0];

            Directory.CreateDirectory(OriginalResourceFolderName);
            Directory.CreateDirectory(TranslatedResourcesFolderName);

            File.Copy(_options.PathToOriginalResourceFile, Path.Combine(OriginalResourceFolderName, originalResourceFileName), true);
            // Files are found recursively but copied into one flat folder with overwrite on, so
            // same-named files in different subfolders replace each other and the last one copied
            // remains.
            foreach (var file in Directory.GetFiles(_options.PathToTranslatedResourceFiles, "*.resx", SearchOption.AllDirectories).Where(t => Path.GetFileName(t).StartsWith(resourceName)))
            {
                File.Copy(file, Path.Combine(TranslatedResourcesFolderName, Path.GetFileName(file)), true);
            }
        }

        private void CleanDirectories()
        {
            // Each working folder is deleted recursively, with all its contents.
            if (Directory.Exists(ReportsFolderName)) Directory.Delete(ReportsFolderName, true);
            if (Directory.Exists(OriginalResourceFolderName)) Directory.Delete(OriginalResourceFolderName, true);
            if (Directory.Exists(TranslatedResourcesFolderName)) Directory.Delete(TranslatedResourcesFolderName, true);
        }

        /// <summary>
        /// ForbiddenContentRule, GameHubNameRule and NewShouldNotAlreadyBeTranlsatedRule are not
        /// part of this list. TextShouldNotHaveChangedIfNotMarkedRule is the only one here whose
        /// Enabled starts false.
        /// </summary>
        public static List<ILocalizationRule> CreateStandardRules()
            => new List<ILocalizationRule>
            {
                new SpecialWordsShouldNotBeTranslatedRule(),
                new DeletedResourceShouldNotExistRule(),
                new NoTranslateResourcesShouldNotBeTranslatedRule(),
                new ReservedResourceTranslationShouldNotHaveBeenUpdatedRule(),
                new ResourceShouldHaveTranslationRule(),
                new ChangedResourceShouldHaveBeenTranslatedRule(),
                new TextShouldNotHaveChangedIfNotMarkedRule(), 
                new LocalizationTextShouldNotExceedMaxLengthRule(),
            };
    }
}
