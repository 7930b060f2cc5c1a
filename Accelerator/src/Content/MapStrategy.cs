/*
 * Installs sample content from the cascading "Content" folder into the suite's target directories,
 * and does so only when InstallSampleAnalysis is set. Execute works through the sections in a
 * fixed order: map subfolders first, then the Gauges, Images and MenuStyles files, then the Colors
 * and UserDimensions XML. For each map, the image named in content.xml is copied and its locations
 * are merged into MapLocations.xml. In the XML sections, database references are rewritten to
 * EMConnectionName. DeleteExistingAnalysis and AddNewConnection decide whether an existing target
 * file is replaced, merged or kept. Any exception ends the remaining work and is logged once.
 */
using System;
using Accelerator;
using Accelerator.Content;
using Accelerator.Utilities;
using System.IO;
using System.Xml;
using Accelerator.MELMETIX_Settings;
namespace Accelerator.Content
{
    public class MapStrategy : ContentStrategy
    {
        /// <summary>
        /// Passes "map" to the ContentStrategy base constructor.
        /// </summary>
        public MapStrategy()
            : base("map")
        {
        }

        public override void Execute()
        {
            if (GlobalsRegistry.Instance.InstallSampleAnalysis)
            {
                // One try block wraps every section. An exception in any map or file skips
                // everything after it, including the later Gauges, Images, MenuStyles, Colors and
                // UserDimensions sections.
                try
                {
                    GlobalsRegistry.XmlLog.Log("Installing maps", Utilities.LogType.Normal, false, false);
                    // When CascadingFolder finds no "Content" directory, nothing is installed and
                    // nothing further is logged.
                    DirectoryInfo contentDir = CascadingFolder.Instance.GetDirectory("Content");
                    if (contentDir != null)
                    {
                        DirectoryInfo mapsDir = new DirectoryInfo(Path.Combine(contentDir.FullName, "Maps"));
                        // If the Maps folder is missing, the "directory empty" message is logged
                        // and the later sections still run.
                        if (mapsDir.Exists)
                        {
                            // Each immediate subfolder of Maps is handled as one map package.
                            DirectoryInfo[] maps = mapsDir.GetDirectories();
                            foreach (DirectoryInfo mapDir in maps)
                            {
                                // This Log call passes true as its third argument, and the loop
                                // body always ends with PopEntry, so there is exactly one pop per
                                // map folder whatever branch was taken.
                                GlobalsRegistry.XmlLog.Log("Processing: " + mapDir.Name, LogType.Normal, true, false);
                                string contentFile = Path.Combine(mapDir.FullName, "content.xml");

                                // A folder without content.xml is skipped with a warning.
                                if (File.Exists(contentFile))
                                {
                                    // When ValidateContentFiles returns false, the folder is
                                    // skipped without a message here; only the PopEntry still
                                    // runs.
                                    if (ValidateContentFiles(mapDir))
                                    {
                                        // mapFile holds the copied image's file name. It stays
                                        // empty when no image item is found, and the locations
                                        // merge below still uses it to find an existing entry.
                                        string mapFile = "";
                                        XmlDocument contentXML = new XmlDocument();
                                        contentXML.Load(contentFile);
                                        // Only the first item whose type is image is used. Its
                                        // name attribute is a path relative to the map folder.
                                        XmlNode mapNode = contentXML.SelectSingleNode("content/items/item[@type='image']");
                                        if (mapNode != null)
                                        {
                                            // If the name attribute is absent, the indexer returns
                                            // null and reading Value throws, which ends the whole
                                            // run through the outer catch.
                                            string mapName = mapNode.Attributes["name"].Value;
                                            if (mapName != null && mapName != "")
                                            {
                                                string copySource = Path.Combine(mapDir.FullName, mapName);
                                                // GetFileName keeps only the last path segment, so a
                                                // name such as "sub/map.png" is copied into MapsDir
                                                // as "map.png".
                                                string fileName = Path.GetFileName(copySource);
                                                mapFile = fileName;
                                                string copyDestination = Path.Combine(MELMETIXSuiteSettings.Instance.MapsDir.FullName, fileName);
                                                // The existence check only adds a warning. The copy
                                                // below always overwrites, unlike gauges and images,
                                                // which are replaced only when
                                                // DeleteExistingAnalysis is set.
                                                if (File.Exists(copyDestination))
                                                {
                                                    GlobalsRegistry.XmlLog.Log("The map already exists, overwriting", LogType.Warning, false, false);
                                                }
                                                File.Copy(copySource, copyDestination, true);
                                            }
                                            else
                                            {
                                                GlobalsRegistry.XmlLog.Log("Could not locate the map", LogType.Error, false, false );
                                            }
                                        }
                                        else
                                        {
                                            GlobalsRegistry.XmlLog.Log("Could not locate the map", LogType.Error, false, false);
                                        }
                                        // The locations item is processed whether or not an image
                                        // was found above.
                                        XmlNode LocationsNode = contentXML.SelectSingleNode("content/items/item[@type='locations']");
                                        if (LocationsNode != null)
                                        {
                                            // A missing name attribute throws here in the same way
                                            // as for the image item.
                                            string locationsName = LocationsNode.Attributes["name"].Value;
                                            if (locationsName != null && locationsName != "")
                                            {
                                                string copySource = Path.Combine(mapDir.FullName, locationsName);
                                                XmlDocument localLocations = new XmlDocument();
                                                localLocations.Load(copySource);
                                                // Before import, the first maps/map/metadata node in
                                                // the source gets its database attribute set to
                                                // EMConnectionName. If that node or attribute is
                                                // absent, this throws.
                                                localLocations.SelectSingleNode("maps/map/metadata").Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;

                                                // Every map element anywhere in the source file is
                                                // imported in turn. The target file is reloaded and
                                                // saved on each pass, so each map is added to the
                                                // result of the previous one.
                                                foreach (XmlNode items in localLocations.SelectNodes("//map"))
                                                {
                                                    if (items != null)
                                                    {
                                                        // MapLocations.xml must already exist in ChartsDir;
                                                        // Load throws when it does not.
                                                        string locationsDestination = Path.Combine(MELMETIXSuiteSettings.Instance.ChartsDir.FullName, "MapLocations.xml");
                                                        XmlDocument existingLocations = new XmlDocument();
                                                        existingLocations.Load(locationsDestination);
                                                        // ImportNode makes a deep copy owned by the target
                                                        // document. A node from another XmlDocument cannot
                                                        // be appended directly.
                                                        XmlNode locationNode = existingLocations.ImportNode(items, true);
                                                        XmlNode locationsRoot = existingLocations.SelectSingleNode("maps");
                                                        if (locationsRoot != null)
                                                        {
                                                            // The lookup compares a filename child element, not
                                                            // an attribute, with mapFile. The first matching
                                                            // entry is removed before the new one is appended,
                                                            // so reinstalling a map replaces its entry instead
                                                            // of adding a second one.
                                                            XmlNode existingLocationNode = locationsRoot.SelectSingleNode("map[filename='" + mapFile + "']");
                                                            if (existingLocationNode != null)
                                                            {
                                                                locationsRoot.RemoveChild(existingLocationNode);
                                                            }
                                                            locationsRoot.AppendChild(locationNode);
                                                            existingLocations.Save(locationsDestination);
                                                        }
                                                        else
                                                        {
                                                            // Without a maps root, the target file is left
                                                            // untouched and this map's locations are not added.
                                                            GlobalsRegistry.XmlLog.Log("Error importing locations, the current document has an invalid format", Utilities.LogType.Warning, false, false);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        GlobalsRegistry.XmlLog.Log("Error importing locations, no locations present in source", Utilities.LogType.Warning, false, false);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                GlobalsRegistry.XmlLog.Log("Could not locate the locations file", LogType.Error, false, false);
                                            }
                                        }
                                        else
                                        {
                                            GlobalsRegistry.XmlLog.Log("Could not locate the locations file", LogType.Error, false, false);
                                        }
                                    }
                                }
                                else
                                {
                                    GlobalsRegistry.XmlLog.Log("Skipping maps in: " + mapDir.Name + ", no content.xml found", LogType.Warning, false, false);

                                }
                                GlobalsRegistry.XmlLog.PopEntry();
                            }
                        }
                        else
                        {
                            GlobalsRegistry.XmlLog.Log("No maps installed, directory empty", Utilities.LogType.Normal, false, false);
                        }
                        // The Gauges section runs whether or not a Maps folder existed.
                        DirectoryInfo gaugesDir = new DirectoryInfo(Path.Combine(contentDir.FullName, "Gauges"));

                        if (gaugesDir.Exists)
                        {
                            FileInfo[] gaugeFiles = gaugesDir.GetFiles();
                            foreach (FileInfo gauge in gaugeFiles)
                            {
                                string localGauge = Path.Combine(MELMETIXSuiteSettings.Instance.GaugesDir.FullName, gauge.Name);
                                // An existing gauge is replaced only when DeleteExistingAnalysis
                                // is set and is otherwise kept. A new gauge is always copied.
                                // GaugesDir is not created here, so File.Copy throws if it is
                                // missing.
                                if (File.Exists(localGauge))
                                {
                                    if (GlobalsRegistry.Instance.DeleteExistingAnalysis)
                                    {
                                        GlobalsRegistry.XmlLog.Log("The gauge already exists, overwriting", Utilities.LogType.Warning, false, false);
                                        File.Copy(gauge.FullName, localGauge, true);
                                    }
                                }
                                else
                                {
                                    File.Copy(gauge.FullName, localGauge, true);
                                }
                            }
                        }
                        DirectoryInfo imagesDir = new DirectoryInfo(Path.Combine(contentDir.FullName, "Images"));

                        if (imagesDir.Exists)
                        {
                            // ImagesDir is created when missing. The other target directories in
                            // this method are not created.
                            if (!MELMETIXSuiteSettings.Instance.ImagesDir.Exists)
                            {
                                MELMETIXSuiteSettings.Instance.ImagesDir.Create();
                            }
                            FileInfo[] imageFiles = imagesDir.GetFiles();
                            foreach (FileInfo image in imageFiles)
                            {
                                string localImage = Path.Combine(MELMETIXSuiteSettings.Instance.ImagesDir.FullName, image.Name);

                                // Images use the same rule as gauges: an existing file is
                                // overwritten only with DeleteExistingAnalysis, and new files are
                                // always copied.
                                if (File.Exists(localImage))
                                {
                                    if (GlobalsRegistry.Instance.DeleteExistingAnalysis)
                                    {
                                        GlobalsRegistry.XmlLog.Log("The image already exists, overwriting", Utilities.LogType.Warning, false, false);
                                        File.Copy(image.FullName, localImage, true);
                                    }
                                }
                                else
                                {
                                    File.Copy(image.FullName, localImage, true);
                                }
                            }
                        }

                        DirectoryInfo menuStylesDir = new DirectoryInfo(Path.Combine(contentDir.FullName, "MenuStyles"));

                        if (menuStylesDir.Exists)
                        {
                            FileInfo[] menuStyleFiles = menuStylesDir.GetFiles();
                            foreach (FileInfo menu in menuStyleFiles)
                            {
                                string newContent;

                                // Menu styles are read as text, not copied byte for byte, so that
                                // two view paths can be moved from the Global root into
                                // Global/General. Replace is an exact, case-sensitive match, and
                                // any other spelling is left unchanged.
                                using (StreamReader reader = new StreamReader(menu.FullName))
                                {
                                    newContent = reader.ReadToEnd();
                                    newContent = newContent.Replace("vfs://Global/Landing Page.xview", "vfs://Global/General/Landing Page.xview");
                                    newContent = newContent.Replace("vfs://Global/Home Page.xview", "vfs://Global/General/Home Page.xview");
                                }

                                // The rewritten text follows the same keep-or-overwrite rule as
                                // gauges. In both branches the StreamWriter is opened with append
                                // false, so the file is fully replaced.
                                string localMenuStyles = Path.Combine(MELMETIXSuiteSettings.Instance.MenuStylesDir.FullName, menu.Name);

                                if (File.Exists(localMenuStyles))
                                {
                                    if (GlobalsRegistry.Instance.DeleteExistingAnalysis)
                                    {
                                        GlobalsRegistry.XmlLog.Log("The Menu Style already exists, overwriting", Utilities.LogType.Warning, false, false);
                                        using (StreamWriter reader = new StreamWriter(localMenuStyles, false))
                                        {
                                            reader.Write(newContent);
                                        }
                                    }
                                }
                                else
                                {
                                    using (StreamWriter reader = new StreamWriter(localMenuStyles, false))
                                    {
                                        reader.Write(newContent);
                                    }
                                }
                            }
                        }

                        if (GlobalsRegistry.Instance.InstallSampleAnalysis)
                        {
                            DirectoryInfo colorsDir = new DirectoryInfo(Path.Combine(contentDir.FullName, "Colors"));
                            {
                                // Both the source Colors folder and the target ColorsDir must
                                // exist; the target is not created.
                                if (colorsDir.Exists && MELMETIXSuiteSettings.Instance.ColorsDir.Exists)
                                { 
                                    // colorXml and localColorCube are reused for every file. Each
                                    // Load replaces the previous content, so nothing carries over
                                    // between files.
                                    XmlDocument colorXml = new XmlDocument();
                                    XmlNodeList coloringNodes;
                                    string atribute = "";
                                    XmlDocument localColorCube = new XmlDocument();
                                    foreach (FileInfo coloringFile in colorsDir.GetFiles())
                                    {
                                        // The file name without extension chooses the nodes to
                                        // rewrite. "Colors" selects colors/color and sets its
                                        // database attribute. "Measures" selects measures/database
                                        // and sets its name attribute. Any other name selects a
                                        // root members element and sets its database attribute.
                                        // For example, Measures.xml is handled by the "Measures"
                                        // branch.
                                        string antype = Path.GetFileNameWithoutExtension(coloringFile.FullName);
                                        colorXml.Load(coloringFile.FullName);
                                        if (antype == "Colors")
                                        {
                                            atribute = "database";
                                            coloringNodes = colorXml.SelectNodes("colors/color");
                                        }
                                        else if (antype == "Measures")
                                        {
                                            atribute = "name";
                                            coloringNodes = colorXml.SelectNodes("measures/database");
                                        }
                                        else
                                        {
                                            atribute = "database";
                                            coloringNodes = colorXml.SelectNodes("members");
                                        }
                                        foreach (XmlNode colorCube in coloringNodes)
                                        {
                                            // Every selected node must carry the chosen attribute;
                                            // if it does not, the indexer yields null and this
                                            // throws.
                                            colorCube.Attributes[atribute].Value = GlobalsRegistry.Instance.EMConnectionName;
                                        }
                                        // When DeleteExistingAnalysis is set or AddNewConnection
                                        // is not set, the rewritten file replaces the target.
                                        // Otherwise Colors and Measures are merged into an
                                        // existing target, and any other file is written only when
                                        // no target exists.
                                        if(GlobalsRegistry.Instance.DeleteExistingAnalysis || !GlobalsRegistry.Instance.AddNewConnection)
                                        {
                                            colorXml.Save(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name));
                                        }
                                        else if (antype == "Colors")
                                        {
                                            if (File.Exists(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name)))
                                            {
                                                localColorCube.Load(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name));
                                                XmlNode colorCubeRoot = localColorCube.SelectSingleNode("colors");
                                                // If the existing file has no colors root, nothing
                                                // is saved and the file stays as it was.
                                                if (colorCubeRoot != null)
                                                {
                                                    // Colors merge: entries already tied to this
                                                    // connection are removed, walking backwards, and the
                                                    // source entries, which now all carry the connection
                                                    // name, are appended. For example, with existing
                                                    // entries for databases X and Y and connection Y,
                                                    // the Y entries are replaced and the X entries are
                                                    // kept.
                                                    XmlNodeList oldCubes = colorCubeRoot.SelectNodes("color[@database='" + GlobalsRegistry.Instance.EMConnectionName + "']");
                                                    for (int i = oldCubes.Count - 1; i >= 0; i--)
                                                    {
                                                        colorCubeRoot.RemoveChild(oldCubes[i]);
                                                    }
                                                    foreach (XmlNode localColorCubeNode in coloringNodes)
                                                    {
                                                        XmlNode importNode = localColorCube.ImportNode(localColorCubeNode, true);
                                                        colorCubeRoot.AppendChild(importNode);
                                                    }
                                                    localColorCube.Save(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name));
                                                }
                                            }
                                            else
                                            {
                                                colorXml.Save(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name));
                                            }
                                        }
                                        else if (antype == "Measures")
                                        {
                                            if (File.Exists(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name)))
                                            {
                                                localColorCube.Load(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name));
                                                XmlNode colorCubeRoot = localColorCube.SelectSingleNode("measures");
                                                // Measures merge: only the first database element
                                                // named after the connection is removed, and this
                                                // happens even when the measures root is missing.
                                                XmlNode cube = localColorCube.SelectSingleNode("measures/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']");
                                                if(cube != null)
                                                {
                                                    cube.ParentNode.RemoveChild(cube);
                                                }
                                                // Appending and saving happen only when a measures
                                                // root exists; without one the removal above is
                                                // never written.
                                                if (colorCubeRoot != null)
                                                {
                                                    foreach (XmlNode localColorCubeNode in coloringNodes)
                                                    {
                                                        XmlNode importNode = localColorCube.ImportNode(localColorCubeNode, true);
                                                        colorCubeRoot.AppendChild(importNode);
                                                    }
                                                    localColorCube.Save(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name));
                                                }
                                            }
                                            else
                                            {
                                                colorXml.Save(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name));
                                            }
                                        }
                                        else if (!File.Exists(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name)))
                                        {
                                            colorXml.Save(Path.Combine(MELMETIXSuiteSettings.Instance.ColorsDir.FullName, coloringFile.Name));
                                        }

                                    }
                                }
                            }
                            {
                                DirectoryInfo userDimensionsDir = new DirectoryInfo(Path.Combine(contentDir.FullName, "UserDimensions"));
                                // UserDimensionsDir must already exist, just as ColorsDir must for
                                // the colors section.
                                if (userDimensionsDir.Exists && MELMETIXSuiteSettings.Instance.UserDimensionsDir.Exists)
                                {
                                    XmlDocument userDimensionXml = new XmlDocument();
                                    XmlNodeList userDimensionNodes;
                                    XmlDocument sharedUserDimension = new XmlDocument();
                                    foreach (FileInfo userDimensionFile in userDimensionsDir.GetFiles())
                                    {
                                        string antype = Path.GetFileNameWithoutExtension(userDimensionFile.FullName);
                                        userDimensionXml.Load(userDimensionFile.FullName);
                                        // Index.xml holds many shareduserdimension elements under
                                        // a shareduserdimensions root. Every other file holds one
                                        // shareduserdimension root. In both cases the metadata
                                        // database attribute, directly and under targetcube, is
                                        // set to the connection name. Only the single-dimension
                                        // files also set member/database name.
                                        if (antype == "Index")
                                        {
                                            userDimensionNodes = userDimensionXml.SelectNodes("shareduserdimensions/shareduserdimension/metadata");
                                            foreach (XmlNode userDimension in userDimensionNodes)
                                            {
                                                userDimension.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                                            }
                                            userDimensionNodes = userDimensionXml.SelectNodes("shareduserdimensions/shareduserdimension/targetcube/metadata");
                                            foreach (XmlNode userDimension in userDimensionNodes)
                                            {
                                                userDimension.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                                            }
                                        }
                                        else
                                        {
                                            userDimensionNodes = userDimensionXml.SelectNodes("shareduserdimension/metadata");
                                            foreach (XmlNode userDimension in userDimensionNodes)
                                            {
                                                userDimension.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                                            }
                                            userDimensionNodes = userDimensionXml.SelectNodes("shareduserdimension/targetcube/metadata");
                                            foreach (XmlNode userDimension in userDimensionNodes)
                                            {
                                                userDimension.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                                            }
                                            userDimensionNodes = userDimensionXml.SelectNodes("shareduserdimension/member/database");
                                            foreach (XmlNode userDimension in userDimensionNodes)
                                            {
                                                userDimension.Attributes["name"].Value = GlobalsRegistry.Instance.EMConnectionName;
                                            }
                                        }
                                        // Uses the same replace-or-merge decision as the colors
                                        // section.
                                        if (GlobalsRegistry.Instance.DeleteExistingAnalysis || (!GlobalsRegistry.Instance.AddNewConnection))
                                        {
                                            userDimensionXml.Save(Path.Combine(MELMETIXSuiteSettings.Instance.UserDimensionsDir.FullName, userDimensionFile.Name));
                                        }
                                        else if (antype == "Index")
                                        {
                                            if (File.Exists(Path.Combine(MELMETIXSuiteSettings.Instance.UserDimensionsDir.FullName, userDimensionFile.Name)))
                                            {
                                                sharedUserDimension.Load(Path.Combine(MELMETIXSuiteSettings.Instance.UserDimensionsDir.FullName, userDimensionFile.Name));
                                                XmlNode userDimensionRoot = sharedUserDimension.SelectSingleNode("shareduserdimensions");
                                                if (userDimensionRoot != null)
                                                {
                                                    // Each shareduserdimension whose metadata names this
                                                    // connection is removed through the metadata node's
                                                    // parent, walking backwards. Then every source
                                                    // shareduserdimension is appended. Dimensions tied
                                                    // to other connections are kept.
                                                    XmlNodeList oldUserDimensions = userDimensionRoot.SelectNodes("shareduserdimension/metadata[@database='" + GlobalsRegistry.Instance.EMConnectionName + "']");
                                                    for (int i = oldUserDimensions.Count - 1; i >= 0; i--)
                                                    {
                                                        userDimensionRoot.RemoveChild(oldUserDimensions[i].ParentNode);
                                                    }
                                                    userDimensionNodes = userDimensionXml.SelectNodes("shareduserdimensions/shareduserdimension");
                                                    foreach (XmlNode localUserDimensionNode in userDimensionNodes)
                                                    {
                                                        XmlNode importNode = sharedUserDimension.ImportNode(localUserDimensionNode, true);
                                                        userDimensionRoot.AppendChild(importNode);
                                                    }
                                                }
                                                // Unlike the colors merge, the file is saved even
                                                // when the root is missing, so it is rewritten
                                                // without changes in that case.
                                                sharedUserDimension.Save(Path.Combine(MELMETIXSuiteSettings.Instance.UserDimensionsDir.FullName, userDimensionFile.Name));
                                            }
                                            else
                                            {
                                                userDimensionXml.Save(Path.Combine(MELMETIXSuiteSettings.Instance.UserDimensionsDir.FullName, userDimensionFile.Name));
                                            }
                                        }
                                        else if (!File.Exists(Path.Combine(MELMETIXSuiteSettings.Instance.UserDimensionsDir.FullName, userDimensionFile.Name)))
                                                {
                                                    userDimensionXml.Save(Path.Combine(MELMETIXSuiteSettings.Instance.UserDimensionsDir.FullName, userDimensionFile.Name));
                                                }

                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    GlobalsRegistry.XmlLog.LogException("Exception installing MELMETIX content", ex);

                }
            }
        }

    }
}
