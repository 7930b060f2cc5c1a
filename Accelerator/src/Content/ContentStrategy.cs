/*
 * Base for content handlers that each carry a content type string. Subclasses implement Execute.
 * ValidateContentFiles checks that a folder's content.xml declares that type and that every file
 * it lists is present, and it logs each problem through the XML log.
 */
using System;
using System.IO;
using Accelerator.Registry;
using Accelerator.Utilities;

namespace Accelerator.Content
{
    public abstract class ContentStrategy
    {
        protected string contentType = string.Empty;

        public ContentStrategy(string contentType)
        {
            this.contentType = contentType;
        }

        public abstract void Execute();

        /// <summary>
        /// Returns false in these cases: content.xml is missing or unreadable, its root content
        /// element has no type attribute exactly equal to contentType, or any item has no name or
        /// names a missing file.
        /// </summary>
        protected bool ValidateContentFiles(DirectoryInfo directory)
        {
            bool result = true;

            try
            {
                var doc = new System.Xml.XmlDocument();
                string contentFile = Path.Combine(directory.FullName, "content.xml");
                doc.Load(contentFile);
                System.Xml.XmlNode contentMap = doc.SelectSingleNode("content");
                //if it's the right content file
                if (contentMap != null && contentMap.Attributes["type"] != null && contentMap.Attributes["type"].Value == contentType)
                {
                    // A matching file with no items element still returns true; only a warning is
                    // logged.
                    if (doc.SelectSingleNode("content/items") != null)
                    {
                        // The loop does not stop at the first failure, so every missing file gets
                        // its own warning.
                        foreach (System.Xml.XmlNode item in doc.SelectNodes("content/items/item"))
                        {
                            if (item.Attributes["name"] != null)
                            {
                                string name = item.Attributes["name"].Value;
                                // Names are resolved against the folder, so an item named
                                // "maps/a.xml" is looked up under directory.FullName.
                                if (!File.Exists(Path.Combine(directory.FullName, name)))
                                {
                                    result = false;
                                    GlobalsRegistry.XmlLog.Log("Failed to find one or more files [" + name + "]", LogType.Warning, false, false);
                                }
                            }
                            else
                            {
                                GlobalsRegistry.XmlLog.Log("Failed to find one or more files", LogType.Warning, false, false);
                                result = false;
                            }
                        }
                    }
                    else
                    {
                        GlobalsRegistry.XmlLog.Log("Content not of the right type", LogType.Warning, false, false);
                    }
                }
                else
                {
                    GlobalsRegistry.XmlLog.Log("Content not of the right type.", LogType.Error, false, false);
                    result = false;
                }
            }
            catch (Exception)
            {
                GlobalsRegistry.XmlLog.Log("Exception validating content map", LogType.Warning, false, false);
                result = false;
            }

            return result;
        }

    }
}
