/*
 * Loads a resource XML file of root/data elements with value and comment children and turns each
 * element into a LocalizationResource. After review it can rewrite the loaded document, clearing
 * NEW and CHANGED markers and dropping deleted entries. The document is kept in a property, so
 * SaveXmlFile writes whatever the last ReadAllLocalizationsText or Reset call loaded and edited.
 * Calling SaveXmlFile before either of them throws, because the document is still null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Tobii.GameHub.Tools.Localization
{
    public class LocalizationResourceManager
    {
        public XmlDocument XmlDocument { get; set; }

        public IList<LocalizationResource> ReadAllLocalizationsText(string resourceFile)
        {
            // A blank path returns null rather than an empty list, and nothing is loaded.
            if (string.IsNullOrWhiteSpace(resourceFile))
                return null;
            var resources = new List<LocalizationResource>();

            XmlDocument = new XmlDocument();
            XmlDocument.Load(resourceFile);

            var nodes = XmlDocument.SelectNodes("//root/data");
            ReadAllLocalizationsWord(nodes, resources);

            return resources;
        }

        public void Reset(string resourceFile, IList<LocalizationResource> resources)
        {
            XmlDocument = new XmlDocument();
            XmlDocument.Load(resourceFile);

            var nodes = XmlDocument.SelectNodes("//root/data");
            // The node list is copied first because matching nodes are removed from the document
            // during the loop.
            foreach (XmlNode node in nodes.Cast<XmlNode>().ToList())
            {
                
                if (node.Attributes != null)
                {
                    var name = node.Attributes["name"]?.Value;
                    // SingleOrDefault throws if two resources share a name; a data element with no
                    // matching resource is left untouched.
                    var resource = resources.SingleOrDefault(x=>x.Name == name);

                    if (resource != null)
                    {
                        for (var i = 0; i < node.ChildNodes.Count; i++)
                        {
                            if (node.ChildNodes[i].Name == "comment")
                            {
                                // A NEW or CHANGED entry is accepted: its status is cleared and
                                // the comment is rebuilt from the remaining parts, so
                                // "MaxLength=20 : NEW : Title" becomes "MaxLength=20 : Title".
                                if (resource.Status == "NEW" || resource.Status == "CHANGED")
                                {
                                    resource.Status = "";
                                    node.ChildNodes[i].InnerText = resource.FormatComment();
                                }
                                // Deleted entries are removed from both the passed-in list and the
                                // XML, so the list stays in step with the file that is saved.
                                if (resource.IsDeleted || resource.Status == "DELETE")
                                {
                                    resources.Remove(resource);
                                    node.ParentNode?.RemoveChild(node);
                                }
                            }
                        }
                    }
                }
            }

        }

        public void SaveXmlFile(string xmlFileName)
        {
            XmlDocument.Save(xmlFileName);
        }

        private void ReadAllLocalizationsWord(XmlNodeList nodes, List<LocalizationResource> resources)
        {
            foreach (XmlNode node in nodes)
            {
                var value = string.Empty;
                var comment = string.Empty;
                // If a data element repeats value or comment, the last one wins; a missing child
                // leaves an empty string.
                for (var i = 0; i < node.ChildNodes.Count; i++)
                {
                    if (node.ChildNodes[i].Name == "value")
                    {
                        value = node.ChildNodes[i].InnerText;
                    }
                    if (node.ChildNodes[i].Name == "comment")
                    {
                        comment = node.ChildNodes[i].InnerText;
                    }
                }
                // A data element without a name attribute makes the Name lookup throw a
                // NullReferenceException.
                if (node.Attributes != null) 
                    resources.Add(new LocalizationResource { Name = node.Attributes["name"].Value, Value = value, Comment = comment });
            }
        }
    }
}
