/*
 * Runs every enabled localization rule against each resource of a component and collects the
 * warnings into a report. It can write that report as XML, and it can merge all XML reports in one
 * folder into a single file. SaveReport serializes whatever Report holds, so CreateReport or
 * CombineReports must run first; CombineReports replaces Report and then saves it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Tobii.GameHub.Tools.Localization.Rules;

namespace Tobii.GameHub.Tools.Localization
{
    public class LocalizationReportManager
    {
        public LocalizationReport Report { get; set; }
      public void CreateReport(IList<LocalizationResource> resources, IList<LocalizationResource> resourcesOld, IList<LocalizationResource> resourcesNew, 
          string component, string language, IEnumerable<ILocalizationRule> rules)
        {
            Report = new LocalizationReport();

            foreach (var resource in resources)
            {
                // Old and new values are looked up by name. For duplicate names the first match
                // wins, and a name missing from a list gives null, which the rule then receives. A
                // null old list is accepted and means there are no old values.
                var resourceOld = resourcesOld != null && resourcesOld.Any(x => x.Name == resource.Name) ? resourcesOld.First(x=>x.Name == resource.Name).Value : null; 
                var resourceNew = resourcesNew.Any(x => x.Name == resource.Name) ? resourcesNew.First(x=>x.Name == resource.Name).Value : null; 
                foreach (var rule in rules)
                {
                    // Disabled rules are skipped, and a rule that returns null adds nothing, so
                    // one resource adds at most one warning per enabled rule.
                    if (!rule.Enabled) continue;
                    var warning = rule.Check(resource, resourceOld, resourceNew, component, language);
                    if (warning != null)
                        Report.Warnings.Add(warning);
                }
            }
        }

        public void SaveReport(string fileName)
        {
            using (var sw = new StreamWriter(fileName))
            {
                var serializer = new XmlSerializer(typeof(LocalizationReport));
                serializer.Serialize(sw, Report);
            }
        }

        public void CombineReports(string fileName)
        {
            var path = Path.GetDirectoryName(fileName);
            // A bare file name has no directory part, so the current directory is searched
            // instead.
            if (string.IsNullOrEmpty(path))
                path = Directory.GetCurrentDirectory();

            Report = new LocalizationReport();
            // Each .xml file directly in that folder is deserialized as a report and its warnings
            // are appended in file order; a file that is not a serialized report makes Deserialize
            // throw.
            var reports = Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly);
            foreach (var report in reports)
            {
                using (var stream = new FileStream(report, FileMode.Open))
                using (var reader = XmlReader.Create(stream))
                {
                    var serializer = new XmlSerializer(typeof(LocalizationReport));
                    var tmpReport = (LocalizationReport)serializer.Deserialize(reader);
                    foreach (var warning in tmpReport.Warnings)
                    {
                        Report.Warnings.Add(warning);
                    }

                }
            }

            SaveReport(fileName);
        }
    }
}
