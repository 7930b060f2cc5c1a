/*
 * Builds and serves one shared model of analysis cubes: their dimensions, attributes, hierarchies,
 * measure groups, partitions, measures and calculations, plus the shared dimensions they use.
 * RefreshRepository picks the source. When the platform is "InMemory" it reads the in-memory model
 * XML from GlobalsRegistry; otherwise it parses CubeDatabase.xmla after registering the XPath
 * prefixes its queries need. Every path keeps only cubes listed in Accelerator.xml under an active
 * business area and takes localized names from MetaData.xml. Where a path builds shared
 * dimensions, it does so after the cube list and then tags each one with its cubes' business
 * areas. Lookup methods search only the lists filled by the last refresh.
 */
using Accelerator.Registry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Accelerator.Core.XMLAModel
{
    /// <summary>
    /// Holds the loaded model in two lists, cubes and sharedDimensions, plus the parsed XML
    /// documents and the namespace manager that the loading helpers share. The public
    /// LoadXmlaAttribute and LoadXmlaHierarchy read metadataXml, so they only give localized names
    /// after a refresh has loaded MetaData.xml. Each refresh assigns new list objects, so a caller
    /// still holding a list from the getters keeps seeing the previous model.
    /// </summary>
    public class XmlaModelRepository
    {
        /// <summary>
        /// Created by the static field initializer, so the constructor runs when the class is first
        /// initialized, before Instance can return. With the constructor comes a full
        /// RefreshRepository that reads the registry and the model files. An exception thrown
        /// during that work outside the loaders' own catch blocks surfaces as a
        /// TypeInitializationException on that first access.
        /// </summary>
        private static XmlaModelRepository instance = new XmlaModelRepository();
        /// <summary>
        /// Maps the xmla, xs, msprop and msdata prefixes used in the XPath queries against the cube
        /// database. It is assigned only on the file-based path of RefreshRepository.
        /// </summary>
        XmlNamespaceManager nsMgr;
        /// <summary>
        /// Parsed CubeDatabase.xmla. LoadCubes reads both the cube-level and the database-level
        /// definitions from it, so it must be loaded before LoadCubes runs.
        /// </summary>
        XmlDocument cubeDatabaseXml;
        /// <summary>
        /// Parsed MetaData.xml, which supplies localized display names. Each loader reloads it, and
        /// LoadXmlaAttribute and LoadXmlaHierarchy read it afterwards.
        /// </summary>
        XmlDocument metadataXml;
        /// <summary>
        /// File name resolved through CascadingFolder when the cube database is read.
        /// </summary>
        const string CUBEXMLFILE = "CubeDatabase.xmla";
        /// <summary>
        /// Shared dimensions kept after loading: only those whose internal name matches a dimension
        /// of at least one loaded cube.
        /// </summary>
        List<XmlaDimension> sharedDimensions;
        /// <summary>
        /// Cubes that passed the Accelerator.xml and business-area filter, in the order the source
        /// lists them. GetFirstLicensedCube depends on this order.
        /// </summary>
        List<XmlaCube> cubes;
        
        /// <summary>
        /// Private Constructor due to singleton pattern
        /// </summary>
        private XmlaModelRepository()
        {
            sharedDimensions = new List<XmlaDimension>();
            cubes = new List<XmlaCube>();
            // Runs a first load during construction, so Instance returns a repository that has
            // already attempted a refresh. RefreshRepository assigns new lists again, replacing
            // the two created just above.
            RefreshRepository();
        }
        
        /// <summary>
        /// Returns the XmlaModelRepository Singleton. This is the object in which all data regarding the xmla model for a generated cube is stored in.
        /// <br></br><br></br>
        /// <example>
        /// Example: <code>XmlaModelRepository.Instance.Cubes</code>
        /// Example: <code>XmlaModelRepository.Instance.SharedDimensions</code>
        /// </example>
        /// </summary>
        public static XmlaModelRepository Instance
        {
            // Returns the instance made by the static initializer; no lazy creation or locking
            // happens here.
            get { return instance; }
        }

        /// <summary>
        /// Represents all shared dimensions in the cube database.
        /// </summary>
        public List<XmlaDimension> SharedDimensions
        {
            // Returns the live list, so callers that add or remove entries change what
            // FindSharedDimension sees until the next refresh replaces the list.
            get { return sharedDimensions; }
            // A list assigned here is used until RefreshRepository overwrites it with a freshly
            // loaded one.
            set { sharedDimensions = value; }
        }

        /// <summary>
        /// Represents all cubes in the cube database.
        /// </summary>
        public List<XmlaCube> Cubes
        {
            // Live list searched by GetCube, IsCubeLicensed and GetFirstLicensedCube. A refresh
            // swaps in a new list, leaving earlier references pointing at the old cubes.
            get { return cubes; }
            // A list set here is used by the lookup methods until RefreshRepository assigns a
            // freshly loaded one.
            set { cubes = value; }
        }

        /// <summary>
        /// Refresh the entire XmlaModelRepository (used on selection changes and after cube generation)
        /// </summary>
        public void RefreshRepository()
        {
            // Starts from empty lists on every refresh, so nothing from the previous model
            // survives, even when a loader stops part way and only logs the exception.
            sharedDimensions = new List<XmlaDimension>();
            cubes = new List<XmlaCube>();
            // Exact, case-sensitive comparison. Only the platform name "InMemory" selects the
            // in-memory loader; any other value, including null, takes the CubeDatabase.xmla path.
            if (string.Equals(AcceleratorRegistry.Instance.PlatformName, "InMemory"))
            {
                // The in-memory loader reads GlobalsRegistry.Instance.InMemoryXml and assigns
                // neither nsMgr nor cubeDatabaseXml.
                this.LoadCubesFromInMemoryDataModel();
            }
            else
            {
                cubeDatabaseXml = new XmlDocument();
                FileInfo cubeXmlFile = CascadingFolder.Instance.GetFile(CUBEXMLFILE);
                // This load sits outside any try block. A missing or unreadable CubeDatabase.xmla
                // therefore throws out of RefreshRepository, instead of being written to the
                // console like errors inside LoadCubes.
                cubeDatabaseXml.Load(cubeXmlFile.FullName);

                nsMgr = new XmlNamespaceManager(cubeDatabaseXml.NameTable);
                // Binds the xmla prefix to whatever namespace the document element uses. XPath
                // needs a prefix to reach elements in a default namespace, and this lets the
                // queries in LoadCubes match without hard-coding one XMLA namespace URI.
                nsMgr.AddNamespace("xmla", cubeDatabaseXml.DocumentElement.NamespaceURI);
                // The xs prefix is needed by the data source view schema query that finds a
                // measure group's fact table.
                nsMgr.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
                nsMgr.AddNamespace("msprop", "urn:schemas-microsoft-com:xml-msprop");
                nsMgr.AddNamespace("msdata", "urn:schemas-microsoft-com:xml-msdata");

                // Must follow the namespace registrations above, because the XPath queries in
                // LoadCubes pass nsMgr.
                LoadCubes();

            }
        }
        
        /// <summary>
        /// Returns the shared dimensions which has an internal name that equals the param. If no shared dimension with that internal name exists in the model, this method returns null.
        /// </summary>
        /// <param name="internalName"></param>
        /// <returns></returns>
        public XmlaDimension FindSharedDimension(string internalName)
        {
            // Linear search for the first shared dimension whose InternalName equals the argument,
            // using an ordinal, case-sensitive comparison. A null argument matches only a
            // dimension whose InternalName is null.
            XmlaDimension dimension = null;
            foreach (XmlaDimension sharedDimension in sharedDimensions)
                if (string.Equals(sharedDimension.InternalName, internalName))
                {
                    dimension = sharedDimension;
                    break;
                }
            return dimension;
        }

        /// <summary>
        /// This private helper method loads all cubes into the repository from CubeDatabase.XMLA
        /// </summary>
        void LoadCubes()
        {
            // Everything below runs in one try block. Any exception, such as one caused by a
            // required element being absent, ends the whole load, is written to the console and is
            // not rethrown. The cubes and dimensions added before it stay in the lists.
            try
            {
                // Database-level dimensions carry the full attribute and hierarchy definitions.
                // They are turned into shared dimensions after the cubes are loaded.
                XmlNodeList sharedDimensionsNodes = cubeDatabaseXml.SelectNodes("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:Dimensions/xmla:Dimension", nsMgr);
                XmlNodeList cubeNodes = cubeDatabaseXml.SelectNodes("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:Cubes/xmla:Cube", nsMgr);

                XmlDocument acceleratorXmlDocument = new XmlDocument();
                metadataXml = new XmlDocument();
                // Accelerator.xml decides which cubes are loaded and gives each one its business
                // area and flags. MetaData.xml is kept in the field because LoadXmlaAttribute and
                // LoadXmlaHierarchy read display names from it later.
                acceleratorXmlDocument.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
                metadataXml.Load(CascadingFolder.Instance.GetFile("MetaData.xml").FullName);

                foreach (XmlNode cubeNode in cubeNodes)
                {
                    // Cube Name is required; a cube element without one throws on InnerText below
                    // and stops the load.
                    XmlNode cubeNameNode = cubeNode.SelectSingleNode("xmla:Name", nsMgr);

                    // Looks up the cube's entry in Accelerator.xml by name; a cube named Sales,
                    // for example, is matched by cube[@name='Sales']. Cubes with no entry are
                    // skipped entirely.
                    XmlNode cubeInfoNode = acceleratorXmlDocument.SelectSingleNode("accelerator/cubes/cube[@name='" + cubeNameNode.InnerText + "']");

                    // A listed cube must carry an area attribute, otherwise reading its Value
                    // throws. Cubes whose area the registry reports as inactive are not loaded.
                    if (cubeInfoNode != null && BusinessAreasRegistry.Instance.IsBusinessAreaActive(cubeInfoNode.Attributes["area"].Value))
                    {
                        // create cube instance
                        XmlaCube xmlaCube = XmlaCube.CreateInstance();
                        // The cube joins the list before it is filled. If a later step throws, the
                        // partly built cube remains in Cubes.
                        cubes.Add(xmlaCube);

                        xmlaCube.Name = cubeNameNode.InnerText;
                        // find measure groups
                        XmlNodeList measureGroupNodes = cubeNode.SelectNodes("xmla:MeasureGroups/xmla:MeasureGroup", nsMgr);
                        // Cube visibility defaults to true when there is no Visible text;
                        // otherwise it is true only for "true" in any letter case. Each measure
                        // group of the cube copies this value rather than reading its own.
                        bool cubeVisible = cubeNode.SelectSingleNode("xmla:Visible/text()", nsMgr) != null ? cubeNode.SelectSingleNode("xmla:Visible/text()", nsMgr).Value.ToLower() == "true" : true;
                        // Localized names for this cube and for its dimensions, measures and
                        // display folders come from this node. When it is absent, DisplayName
                        // values are left as created and measures fall back to their names.
                        XmlNode cubeMetaDataNode = metadataXml.SelectSingleNode("languagedriver/database/cube[@name='" + xmlaCube.Name + "']");
                        if (cubeMetaDataNode != null)
                        {
                            // The child element named after InstallationLocale holds the text for
                            // that locale; no other locale is tried.
                            XmlNode cubeDisplayNode = cubeMetaDataNode.SelectSingleNode(AcceleratorRegistry.Instance.InstallationLocale);
                            if (cubeDisplayNode != null)
                                xmlaCube.DisplayName = cubeDisplayNode.InnerText;
                        }

                        if (cubeInfoNode != null)
                        {
                            // BusinessArea is set from the same area value that passed the active
                            // check above.
                            xmlaCube.BusinessArea = BusinessAreasRegistry.Instance.FindBusinessArea(cubeInfoNode.Attributes["area"].Value);

                            XmlAttribute analyticalDimensionsAttribute = cubeInfoNode.Attributes["analyticaldimensions"];

                            // The flag follows the analyticaldimensions attribute when it is
                            // present: exactly "true" gives true, and any other text gives false.
                            // Without the attribute, it is true only when the product id is
                            // "dynamicsax". Example: the attribute value "True" gives false,
                            // because the comparison is case-sensitive.
                            if (analyticalDimensionsAttribute != null)
                                if (string.Equals(analyticalDimensionsAttribute.Value, "true"))
                                    xmlaCube.HasGenericDimensions = true;
                                else
                                    xmlaCube.HasGenericDimensions = false;
                            else
                                if (string.Equals(GlobalsRegistry.Product.Id, "dynamicsax"))
                                xmlaCube.HasGenericDimensions = true;
                            else
                                xmlaCube.HasGenericDimensions = false;

                            // Applies only to version names starting with "lsbi" in any case.
                            // HasLSBIVariants is true just when the variants attribute is exactly
                            // "true". For other versions the property keeps the value
                            // XmlaCube.CreateInstance gave it.
                            if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, CultureInfo.InvariantCulture))
                            {
                                XmlAttribute variantsAttribute = cubeInfoNode.Attributes["variants"];
                                if (variantsAttribute != null)
                                    if (string.Equals(variantsAttribute.Value, "true"))
                                        xmlaCube.HasLSBIVariants = true;
                                    else
                                        xmlaCube.HasLSBIVariants = false;
                                else
                                    xmlaCube.HasLSBIVariants = false;
                            }

                            // Cube dimensions reference database dimensions by DimensionID and
                            // list only IDs for their attributes and hierarchies.
                            XmlNodeList dimensionNodes = cubeNode.SelectNodes("xmla:Dimensions/xmla:Dimension", nsMgr);

                            foreach (XmlNode dimensionNode in dimensionNodes)
                            {
                                XmlaDimension xmlaDimension = XmlaDimension.CreateInstance();
                                // Visible defaults to true when there is no Visible text;
                                // otherwise it is true only for "true" in any case.
                                xmlaDimension.Visible = dimensionNode.SelectSingleNode("xmla:Visible/text()", nsMgr) != null ? dimensionNode.SelectSingleNode("xmla:Visible/text()", nsMgr).Value.ToLower() == "true" : true;
                                xmlaCube.Dimensions.Add(xmlaDimension);
                                // Name and DimensionID are both required. InternalName holds the
                                // DimensionID and is the key used to match database dimensions,
                                // shared dimensions and business areas.
                                xmlaDimension.Name = dimensionNode.SelectSingleNode("xmla:Name/text()", nsMgr).Value;
                                xmlaDimension.InternalName = dimensionNode.SelectSingleNode("xmla:DimensionID/text()", nsMgr).Value;

                                XmlNode dimensionTypeNode = dimensionNode.SelectSingleNode("xmla:Type", nsMgr);

                                // Type "Time" gives Time and any other Type text gives Regular.
                                // Without a Type element, DimensionType keeps the value from
                                // CreateInstance.
                                if (dimensionTypeNode != null)
                                    xmlaDimension.DimensionType = dimensionTypeNode.InnerText == "Time" ? BIADimensionType.Time : BIADimensionType.Regular;
                                
                                if (cubeMetaDataNode != null)
                                {
                                    // The display name path is the cube's metadata node, then
                                    // dimension[@name=Name], then the locale element. It uses the
                                    // cube-facing Name, not the internal ID.
                                    XmlNode dimensionDisplayNode = cubeMetaDataNode.SelectSingleNode("dimension[@name='" + xmlaDimension.Name + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                    if (dimensionDisplayNode != null)
                                        xmlaDimension.DisplayName = dimensionDisplayNode.InnerText;
                                }

                                foreach (XmlNode attributeNode in dimensionNode.SelectNodes("xmla:Attributes/xmla:Attribute", nsMgr))
                                {
                                    // Cube-level attributes only name an AttributeID, so the full
                                    // definition is taken from the database dimension whose ID
                                    // equals this dimension's InternalName. That dimension is
                                    // searched again for each attribute. If it or the attribute is
                                    // missing, the null reference throws and the load ends.
                                    XmlNode oldDimension = cubeDatabaseXml.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:Dimensions/xmla:Dimension[xmla:ID='" + xmlaDimension.InternalName + "']", nsMgr);
                                    string attributeId = attributeNode.SelectSingleNode("xmla:AttributeID", nsMgr).InnerText;
                                    XmlNode oldAttributeNode = oldDimension.SelectSingleNode("xmla:Attributes/xmla:Attribute[xmla:ID='" + attributeId + "']", nsMgr);
                                    xmlaDimension.Attributes.Add(LoadXmlaAttribute(xmlaDimension, oldAttributeNode, nsMgr));
                                }
                                foreach (XmlNode hierarchyNode in dimensionNode.SelectNodes("xmla:Hierarchies/xmla:Hierarchy", nsMgr))
                                {
                                    // Hierarchies resolve the same way: the HierarchyID comes from
                                    // the cube level and the full definition from the database
                                    // dimension, built by LoadXmlaHierarchy.
                                    XmlNode oldDimension = cubeDatabaseXml.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:Dimensions/xmla:Dimension[xmla:ID='" + xmlaDimension.InternalName + "']", nsMgr);
                                    string hierarchyId = hierarchyNode.SelectSingleNode("xmla:HierarchyID", nsMgr).InnerText;
                                    XmlNode oldHierarchyNode = oldDimension.SelectSingleNode("xmla:Hierarchies/xmla:Hierarchy[xmla:ID='" + hierarchyId + "']", nsMgr);
                                    xmlaDimension.Hierarchies.Add(LoadXmlaHierarchy(xmlaDimension, oldHierarchyNode, nsMgr));
                                }
                            }

                        }

                        // Measure groups are loaded even for a hidden cube; their Visible flag is
                        // the cube visibility computed above.
                        foreach (XmlNode measureGroupNode in measureGroupNodes)
                        {
                            XmlaMeasureGroup xmlaMeasureGroup = XmlaMeasureGroup.CreateInstance();
                            xmlaMeasureGroup.Visible = cubeVisible;
                            xmlaCube.MeasureGroups.Add(xmlaMeasureGroup);

                            XmlNode measureGroupNameNode = measureGroupNode.SelectSingleNode("xmla:Name", nsMgr);
                            xmlaMeasureGroup.Name = measureGroupNameNode.InnerText;

                            // The TableID of the first measure's column source identifies the fact
                            // table. A measure group with no such measure makes the InnerText
                            // access in the next statement throw, which ends the load.
                            XmlNode firsMeasureNode = measureGroupNode.SelectSingleNode("xmla:Measures/xmla:Measure/xmla:Source/xmla:Source/xmla:TableID", nsMgr);

                            // Searches the first data source view's XML schema for the xs:element
                            // named after that table ID. When it is found, DbFactTable and
                            // LogicalFactTableName are set from it; when it is not found, both
                            // stay unset.
                            XmlNode factTableSchema = cubeDatabaseXml.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:DataSourceViews/xmla:DataSourceView/xmla:Schema", nsMgr).SelectSingleNode("xs:schema/xs:element/xs:complexType/xs:choice/xs:element[@name='" + firsMeasureNode.InnerText + "']", nsMgr);
                            if (factTableSchema != null)
                            {
                                // The matched element must carry msprop:DbTableName, or reading
                                // Value throws.
                                xmlaMeasureGroup.DbFactTable = factTableSchema.Attributes["msprop:DbTableName"].Value;
                                xmlaMeasureGroup.LogicalFactTableName = factTableSchema.Attributes["name"].Value;
                            }
                            // Add partitions
                            XmlNodeList partitionNodes = measureGroupNode.SelectNodes("xmla:Partitions/xmla:Partition", nsMgr);
                            foreach (XmlNode partitionNode in partitionNodes)
                            {
                                // ID, Name and a Source with an xsi:type attribute are required
                                // for every partition.
                                string id = partitionNode.SelectSingleNode("xmla:ID", nsMgr).InnerText;
                                string name = partitionNode.SelectSingleNode("xmla:Name", nsMgr).InnerText;
                                string sourceType = partitionNode.SelectSingleNode("xmla:Source", nsMgr).Attributes["xsi:type"].Value;

                                string datasourceViewId = "";
                                string tableId = "";
                                // Only non-query bindings carry a data source view and a table.
                                // For QueryBinding, both IDs stay empty strings.
                                if (sourceType != "QueryBinding")
                                {
                                    datasourceViewId = partitionNode.SelectSingleNode("xmla:Source/xmla:DataSourceViewID", nsMgr).InnerText;
                                    tableId = partitionNode.SelectSingleNode("xmla:Source/xmla:TableID", nsMgr).InnerText;
                                }
                                else
                                {
                                    string queryDefinition = partitionNode.SelectSingleNode("xmla:Source/xmla:QueryDefinition", nsMgr).InnerText;
                                }

                                XmlaPartition xmlaPartition = XmlaPartition.CreatePartition();
                                xmlaPartition.Id = id;
                                xmlaPartition.Name = name;
                                xmlaPartition.DatasourceViewId = datasourceViewId;
                                // Maps "TableBinding" in any case to TableBinding. Every other
                                // xsi:type value, whatever it is, maps to QueryBinding.
                                xmlaPartition.SourceType = (string.Equals(sourceType.ToLower(), "tablebinding") ? SourceType.TableBinding : SourceType.QueryBinding);
                                xmlaPartition.TableId = tableId;

                                xmlaMeasureGroup.Partitions.Add(xmlaPartition);
                            }

                            // Add measures
                            XmlNodeList measureNodes = measureGroupNode.SelectNodes("xmla:Measures/xmla:Measure", nsMgr);
                            foreach (XmlNode measureNode in measureNodes)
                            {
                                // ID, Name, DataType, Source/DataType and the nested Source with
                                // its xsi:type and TableID are required; a measure lacking one
                                // stops the load. Display folder, column, format string and
                                // visibility are optional.
                                string id = measureNode.SelectSingleNode("xmla:ID", nsMgr).InnerText;
                                string name = measureNode.SelectSingleNode("xmla:Name", nsMgr).InnerText;
                                string dataType = measureNode.SelectSingleNode("xmla:DataType", nsMgr).InnerText;
                                string sourceDataType = measureNode.SelectSingleNode("xmla:Source/xmla:DataType", nsMgr).InnerText;
                                string sourceColumnMode = measureNode.SelectSingleNode("xmla:Source/xmla:Source", nsMgr).Attributes["xsi:type"].Value;
                                string sourceTableId = measureNode.SelectSingleNode("xmla:Source/xmla:Source/xmla:TableID", nsMgr).InnerText;
                                string displayFolder = measureNode.SelectSingleNode("xmla:DisplayFolder", nsMgr) != null ? measureNode.SelectSingleNode("xmla:DisplayFolder", nsMgr).InnerText : "";
                                string displayFolderDisplayName = "";

                                string sourceColumnId = null;
                                // SourceColumnId stays null when the nested source has no
                                // ColumnID.
                                if (measureNode.SelectSingleNode("xmla:Source/xmla:Source/xmla:ColumnID", nsMgr) != null)
                                    sourceColumnId = measureNode.SelectSingleNode("xmla:Source/xmla:Source/xmla:ColumnID", nsMgr).InnerText;

                                string formatString = measureNode.SelectSingleNode("xmla:FormatString", nsMgr) == null ? "" : measureNode.SelectSingleNode("xmla:FormatString", nsMgr).InnerText;
                                // This test is case-sensitive, unlike cube and dimension
                                // visibility: only "true" gives true, so "True" sets Visible to
                                // false. A missing Visible means visible.
                                bool visible = measureNode.SelectSingleNode("xmla:Visible", nsMgr) != null ? measureNode.SelectSingleNode("xmla:Visible", nsMgr).InnerText == "true" : true;

                                // The display name defaults to the measure Name and is replaced by
                                // the locale text from the metadata when present.
                                string measureDisplayName = name;
                                if (cubeMetaDataNode != null)
                                {
                                    XmlNode measureDisplayNode = cubeMetaDataNode.SelectSingleNode("measure[@name='" + name + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                    if (measureDisplayNode != null)
                                        measureDisplayName = measureDisplayNode.InnerText;

                                    // The display folder's localized name is looked up under the
                                    // cube's metadata. Without a match, the folder keeps an empty
                                    // display name.
                                    if (!String.IsNullOrEmpty(displayFolder))
                                    {
                                        XmlNode displayFolderDisplayNameNode = cubeMetaDataNode.SelectSingleNode("displayfolder[@name='" + displayFolder + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                        if (displayFolderDisplayNameNode != null)
                                            displayFolderDisplayName = displayFolderDisplayNameNode.InnerText;
                                    }
                                }

                                XmlaMeasure xmlaMeasure = XmlaMeasure.CreateInstance();
                                xmlaMeasure.Id = id;
                                xmlaMeasure.Name = name;
                                xmlaMeasure.DisplayName = measureDisplayName;
                                xmlaMeasure.DataType = dataType;
                                xmlaMeasure.SourceDataType = sourceDataType;
                                xmlaMeasure.SourceColumnMode = sourceColumnMode;
                                xmlaMeasure.SourceTableId = sourceTableId;
                                xmlaMeasure.SourceColumnId = sourceColumnId;
                                xmlaMeasure.FormatString = formatString;
                                xmlaMeasure.Visible = visible;
                                // A DisplayFolder object is created only when the measure has a
                                // non-empty DisplayFolder.
                                if (!String.IsNullOrEmpty(displayFolder))
                                {
                                    xmlaMeasure.DisplayFolder = new XmlaDisplayfolder();
                                    xmlaMeasure.DisplayFolder.Name = displayFolder;
                                    xmlaMeasure.DisplayFolder.DisplayName = displayFolderDisplayName;
                                }
                                xmlaMeasureGroup.Measures.Add(xmlaMeasure);
                            }
                        }

                        // Calculations come from the cube's MdxScripts element; LoadCalculations
                        // returns an empty list when it is missing.
                        XmlNode MDXCaclulationRootNode = cubeNode.SelectSingleNode("xmla:MdxScripts", nsMgr);
                        var calculations = LoadCalculations(MDXCaclulationRootNode, xmlaCube, nsMgr, cubeMetaDataNode);
                        xmlaCube.Calculations.AddRange(calculations);
                    }
                }

                // Runs after all cubes are loaded, because CubesContainSharedDimension searches
                // the cube list. Database dimensions that no loaded cube uses are dropped.
                foreach (XmlNode sharedDimensionNode in sharedDimensionsNodes)
                {
                    XmlaDimension xmlaDimension = XmlaDimension.CreateInstance();
                    // ID and Name are required. The ID becomes InternalName, which matches the
                    // DimensionID stored on cube dimensions.
                    xmlaDimension.InternalName = sharedDimensionNode.SelectSingleNode("xmla:ID/text()", nsMgr).Value;
                    xmlaDimension.Name = sharedDimensionNode.SelectSingleNode("xmla:Name/text()", nsMgr).Value;
                    XmlNode dimensionTypeNode = sharedDimensionNode.SelectSingleNode("xmla:Type", nsMgr);
                    if (dimensionTypeNode != null)
                        xmlaDimension.DimensionType = dimensionTypeNode.InnerText == "Time" ? BIADimensionType.Time : BIADimensionType.Regular;

                    // No cube name is available here, so the first dimension entry with this Name
                    // under any cube in MetaData.xml supplies the display name.
                    XmlNode dimensionDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/dimension[@name='" + xmlaDimension.Name + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                    if (dimensionDisplayNode != null)
                        xmlaDimension.DisplayName = dimensionDisplayNode.InnerText;

                    if (CubesContainSharedDimension(xmlaDimension))
                        if (!sharedDimensions.Contains(xmlaDimension))
                        {
                            // Attributes and hierarchies are loaded only for dimensions that are
                            // kept. The Attributes element is required; a missing Hierarchies
                            // element just leaves the list empty.
                            SharedDimensions.Add(xmlaDimension);
                            XmlNode attributesNode = sharedDimensionNode.SelectSingleNode("xmla:Attributes", nsMgr);
                            xmlaDimension.Attributes.AddRange(LoadAtttibutes(xmlaDimension, attributesNode, nsMgr));
                            XmlNode hierarchiesNode = sharedDimensionNode.SelectSingleNode("xmla:Hierarchies", nsMgr);
                            if (hierarchiesNode != null)
                                xmlaDimension.Hierarchies.AddRange(LoadHierarchies(xmlaDimension, hierarchiesNode, nsMgr));
                        }
                }

                // Collects, for each shared dimension, the business areas of all cubes that use
                // it, without repeats. Example: a dimension used by cubes in areas A, A and B ends
                // with the list A, B. This needs both lists complete, so it runs last.
                foreach (XmlaDimension sharedDimension in sharedDimensions)
                {
                    foreach (XmlaCube cube in cubes)
                    {
                        foreach (XmlaDimension cubeDimension in cube.Dimensions)
                        {
                            if (cubeDimension.InternalName == sharedDimension.InternalName)
                            {
                                if (!sharedDimension.BusinessAreas.Contains(cube.BusinessArea))
                                    sharedDimension.BusinessAreas.Add(cube.BusinessArea);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; callers of RefreshRepository get no sign
                // that loading stopped early.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the name of the first cube, in load order, whose business area is marked
        /// Included, or an empty string when there is none.
        /// </summary>
        public string GetFirstLicensedCube()
        {
            foreach (XmlaCube cube in cubes)
            {
                if (cube.BusinessArea.Included)
                {
                    return cube.Name;
                }
            }

            return "";
        }


        public bool IsCubeLicensed(string cubeName)
        {
            // Looks the cube up by exact name. An unknown name gives false, and so does a cube
            // whose business area is not Included.
            XmlaCube cube = GetCube(cubeName);
            
            if (cube != null)
            {
                if (cube.BusinessArea.Included)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles two layouts of the in-memory model. For versions starting with "biacdk", only
        /// cube entries with name, visibility, display name and business area are created.
        /// Otherwise, cubes are built with dimensions, measure groups, partitions, measures and
        /// calculations, followed by shared dimensions and their business areas. Each branch has
        /// its own try block that writes any exception to the console.
        /// </summary>
        private void LoadCubesFromInMemoryDataModel()
        {
            // A case-insensitive prefix test on the version name decides the layout.
            if (GlobalsRegistry.VersionName.StartsWith("biacdk", true, CultureInfo.InvariantCulture))
            {
                try
                {
                XmlNode tableRelationsNode = GlobalsRegistry.Instance.InMemoryXml.SelectSingleNode("inMemoryModel/datamodel/analysisDatabase/tablerelations");
                    XmlNode sharedDimensionsNode = GlobalsRegistry.Instance.InMemoryXml.SelectSingleNode("inMemoryModel/datamodel/analysisDatabase/shareddimensions");
                    XmlNode cubesNode = GlobalsRegistry.Instance.InMemoryXml.SelectSingleNode("inMemoryModel/datamodel/analysisDatabase/cubes");
                    XmlNodeList dimensionNodes = sharedDimensionsNode.SelectNodes("dimension");
                    // In this branch every cube element is a candidate. cubesNode must exist, or
                    // SelectNodes on it throws and the catch logs the exception.
                    XmlNodeList cubeNodes = cubesNode.SelectNodes("cube");

                    XmlDocument acceleratorXmlDocument = new XmlDocument();
                    metadataXml = new XmlDocument();
                    acceleratorXmlDocument.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
                    metadataXml.Load(CascadingFolder.Instance.GetFile("MetaData.xml").FullName);

                    foreach (XmlNode cubeNode in cubeNodes)
                    {
                        // A cube is taken when it has a virtual attribute at all, whatever its
                        // value, or when its visible attribute is "true" in any case. A
                        // non-virtual cube without a visible attribute throws and ends the branch.
                        if (cubeNode.Attributes["virtual"] != null || string.Equals(cubeNode.Attributes["visible"].Value.ToString().ToLower(), "true"))
                        {
                            string cubeName = cubeNode.Attributes["name"].Value.ToString();

                            XmlNode cubeInfoNode = acceleratorXmlDocument.SelectSingleNode("accelerator/cubes/cube[@name='" + cubeName + "']");

                            // Uses the same Accelerator.xml and active-area filter as the
                            // file-based path.
                            if (cubeInfoNode != null && BusinessAreasRegistry.Instance.IsBusinessAreaActive(cubeInfoNode.Attributes["area"].Value))
                            {
                                XmlaCube xmlaCube = XmlaCube.CreateInstance();
                                cubes.Add(xmlaCube);

                                xmlaCube.Name = cubeName;
                                // Visible is set to true; this branch reads no other visibility
                                // for the cube.
                                xmlaCube.Visible = true;
                                XmlNode cubeMetaDataNode = metadataXml.SelectSingleNode("languagedriver/database/cube[@name='" + xmlaCube.Name + "']");
                                if (cubeMetaDataNode != null)
                                {
                                    XmlNode cubeDisplayNode = cubeMetaDataNode.SelectSingleNode(AcceleratorRegistry.Instance.InstallationLocale);
                                    if (cubeDisplayNode != null)
                                        xmlaCube.DisplayName = cubeDisplayNode.InnerText;
                                }
                                if (cubeInfoNode != null)
                                {
                                    xmlaCube.BusinessArea = BusinessAreasRegistry.Instance.FindBusinessArea(cubeInfoNode.Attributes["area"].Value);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
            else
            {
                try
                {
                    XmlNode tableRelationsNode = GlobalsRegistry.Instance.InMemoryXml.SelectSingleNode("inMemoryModel/datamodel/analysisDatabase/tablerelations");
                    XmlNode sharedDimensionsNode = GlobalsRegistry.Instance.InMemoryXml.SelectSingleNode("inMemoryModel/datamodel/analysisDatabase/shareddimensions");
                    XmlNode cubesNode = GlobalsRegistry.Instance.InMemoryXml.SelectSingleNode("inMemoryModel/datamodel/analysisDatabase/cubes");
                    XmlNodeList dimensionNodes = sharedDimensionsNode.SelectNodes("dimension");
                    // Only cube elements with a virtual attribute become cubes here. The other
                    // cube elements act as measure groups, linked to a virtual cube by their
                    // bia-cube attribute further down.
                    XmlNodeList cubeNodes = cubesNode.SelectNodes("cube[@virtual]");

                    XmlDocument acceleratorXmlDocument = new XmlDocument();
                    metadataXml = new XmlDocument();
                    acceleratorXmlDocument.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
                    metadataXml.Load(CascadingFolder.Instance.GetFile("MetaData.xml").FullName);

                    foreach (XmlNode cubeNode in cubeNodes)
                    {
                        string cubeName = cubeNode.Attributes["name"].Value.ToString();
                        XmlNode cubeInfoNode;

                        cubeInfoNode = acceleratorXmlDocument.SelectSingleNode("accelerator/cubes/cube[@name='" + cubeName + "']");
                        if (cubeInfoNode != null && BusinessAreasRegistry.Instance.IsBusinessAreaActive(cubeInfoNode.Attributes["area"].Value))
                        {
                            // create cube instance
                            XmlaCube xmlaCube = XmlaCube.CreateInstance();
                            cubes.Add(xmlaCube);

                            xmlaCube.Name = cubeName;
                            // Visible is set to true for cubes built from the in-memory model.
                            xmlaCube.Visible = true;
                            XmlNode cubeMetaDataNode = metadataXml.SelectSingleNode("languagedriver/database/cube[@name='" + xmlaCube.Name + "']");
                            if (cubeMetaDataNode != null)
                            {
                                XmlNode cubeDisplayNode = cubeMetaDataNode.SelectSingleNode(AcceleratorRegistry.Instance.InstallationLocale);
                                if (cubeDisplayNode != null)
                                    xmlaCube.DisplayName = cubeDisplayNode.InnerText;
                            }
                            if (cubeInfoNode != null)
                            {
                                xmlaCube.BusinessArea = BusinessAreasRegistry.Instance.FindBusinessArea(cubeInfoNode.Attributes["area"].Value);
                                // The analyticaldimensions and variants rules match the file-based
                                // loader: exact "true" text, a "dynamicsax" product default, and
                                // the variants flag only for lsbi versions.
                                XmlAttribute analyticalDimensionsAttribute = cubeInfoNode.Attributes["analyticaldimensions"];
                                if (analyticalDimensionsAttribute != null)
                                    if (string.Equals(analyticalDimensionsAttribute.Value, "true"))
                                        xmlaCube.HasGenericDimensions = true;
                                    else
                                        xmlaCube.HasGenericDimensions = false;
                                else
                                    if (string.Equals(GlobalsRegistry.Product.Id, "dynamicsax"))
                                    xmlaCube.HasGenericDimensions = true;
                                else
                                    xmlaCube.HasGenericDimensions = false;
                                if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, CultureInfo.InvariantCulture))
                                {
                                    XmlAttribute variantsAttribute = cubeInfoNode.Attributes["variants"];
                                    if (variantsAttribute != null)
                                        if (string.Equals(variantsAttribute.Value, "true"))
                                            xmlaCube.HasLSBIVariants = true;
                                        else
                                            xmlaCube.HasLSBIVariants = false;
                                    else
                                        xmlaCube.HasLSBIVariants = false;
                                }
                            }

                            // Creates one dimension per distinct bia-dimension value among the
                            // cube's dimension children, in first-seen order. For example,
                            // children tagged Customer, Customer, Item give the dimensions
                            // Customer and Item. Name and InternalName are both that value.
                            List<string> dimensionNames = UniqueChildAttributeValues(cubeNode, "bia-dimension", "dimension");
                            foreach (string dimensionName in dimensionNames)
                            {
                                XmlaDimension xmlaDimension = XmlaDimension.CreateInstance();
                                xmlaDimension.Visible = true;
                                xmlaCube.Dimensions.Add(xmlaDimension);
                                xmlaDimension.Name = dimensionName;
                                xmlaDimension.InternalName = dimensionName;
                                // Starts as Regular. Any attribute element whose shared definition
                                // has type "time" turns it into Time below, and nothing turns it
                                // back.
                                xmlaDimension.DimensionType = BIADimensionType.Regular;
                                if (cubeMetaDataNode != null)
                                {
                                    XmlNode dimensionDisplayNode = cubeMetaDataNode.SelectSingleNode("dimension[@name='" + xmlaDimension.Name + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                    if (dimensionDisplayNode != null)
                                        xmlaDimension.DisplayName = dimensionDisplayNode.InnerText;
                                }
                                // A bia-primarykey entry for the dimension adds a hidden Key-usage
                                // attribute named after the dimension plus "_KEY", for example
                                // Customer_KEY. It gets one key column per keycolumn element, all
                                // from the table named in its bia-table attribute.
                                XmlNode primaryKeyNode = sharedDimensionsNode.SelectSingleNode("bia-dimensionproperties/bia-primarykey[@dimension='" + xmlaDimension.Name + "']");
                                if (primaryKeyNode != null)
                                {
                                    XmlaAttribute xmlaAttribute = XmlaAttribute.CreateInstance();
                                    xmlaAttribute.Name = xmlaDimension.Name + "_KEY";
                                    xmlaAttribute.DisplayName = xmlaDimension.Name + "_KEY";
                                    xmlaAttribute.Description = "";
                                    xmlaAttribute.Visible = false;
                                    xmlaAttribute.Usage = Accelerator.Core.ExtensionModel.UsageType.Key;
                                    xmlaAttribute.Type = "unknown";
                                    xmlaDimension.Attributes.Add(xmlaAttribute);
                                    foreach (XmlNode keyColumnNode in primaryKeyNode.SelectNodes("keycolumns/keycolumn"))
                                    {
                                        XmlaAttributeSource xmlaAttributeSource = XmlaAttributeSource.CreateInstance();
                                        xmlaAttribute.KeyColumns.Add(xmlaAttributeSource);
                                        xmlaAttributeSource.SourceTableName = primaryKeyNode.Attributes["bia-table"].Value.ToString();
                                        xmlaAttributeSource.SourceColumnName = keyColumnNode.InnerText;
                                        xmlaAttributeSource.Type = "ColumnBinding";
                                    }
                                }
                                // Each cube dimension element tagged with this bia-dimension names
                                // a shared element through its name attribute, and that shared
                                // element must exist. Its bia-attributetype decides the result:
                                // "attribute" adds one attribute, and any other value adds a
                                // hierarchy plus one hidden attribute per level.
                                XmlNodeList xmlDimensionNodes = cubeNode.SelectNodes("dimension[@bia-dimension='" + xmlaDimension.Name + "']");
                                foreach (XmlNode xmlDimensionNode in xmlDimensionNodes)
                                {
                                    XmlNode sharedDimensionNode = sharedDimensionsNode.SelectSingleNode("dimension[@name='" + xmlDimensionNode.Attributes["name"].Value.ToString() + "']");
                                    if (string.Equals(sharedDimensionNode.Attributes["bia-attributetype"].Value.ToString(), "attribute"))
                                    {
                                        // Every attribute-type element needs a type attribute;
                                        // only "time" changes the dimension type.
                                        xmlaDimension.DimensionType = sharedDimensionNode.Attributes["type"].Value.ToString() == "time" ? BIADimensionType.Time : xmlaDimension.DimensionType;
                                        string attributeName = xmlDimensionNode.Attributes["bia-element"].Value.ToString();
                                        // Attribute display names are looked up as hierarchy
                                        // entries under the dimension in any cube of MetaData.xml.
                                        // Without a match, DisplayName stays null.
                                        XmlNode attributeDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/dimension[@name='" + xmlaDimension.Name + "']/hierarchy[@name='" + attributeName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                        string attributeDisplayName = null;
                                        if (attributeDisplayNode != null)
                                            attributeDisplayName = attributeDisplayNode.InnerText;
                                        XmlaAttribute xmlaAttribute = XmlaAttribute.CreateInstance();
                                        xmlaAttribute.Name = attributeName;
                                        xmlaAttribute.DisplayName = attributeDisplayName;
                                        xmlaAttribute.Description = "";
                                        xmlaAttribute.Visible = true;
                                        // Visibility comes from bia-visible through
                                        // Convert.ToBoolean, which accepts "true" or "false" in
                                        // any case. It throws FormatException for any other text,
                                        // which ends the load.
                                        xmlaAttribute.Visible = System.Convert.ToBoolean(xmlDimensionNode.Attributes["bia-visible"].Value.ToString());
                                        xmlaAttribute.Usage = Accelerator.Core.ExtensionModel.UsageType.Regular;
                                        xmlaAttribute.Type = "unknown";
                                        // The folder name comes from the shared element's
                                        // bia-displayfolder. Its display name defaults to the same
                                        // text and is localized from this cube's displayfolder
                                        // metadata when found.
                                        string displayFolderName = sharedDimensionNode.Attributes["bia-displayfolder"] != null ? sharedDimensionNode.Attributes["bia-displayfolder"].Value.ToString() : "";
                                        if (displayFolderName != "")
                                        {
                                            xmlaAttribute.DisplayFolder = XmlaDisplayfolder.CreateInstance();
                                            xmlaAttribute.DisplayFolder.Name = displayFolderName;
                                            xmlaAttribute.DisplayFolder.DisplayName = displayFolderName;
                                            XmlNode displayFolderDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube[@name='" + xmlaCube.Name + "']/displayfolder[@name='" + displayFolderName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                            if (displayFolderDisplayNode != null)
                                                xmlaAttribute.DisplayFolder.DisplayName = displayFolderDisplayNode.InnerText;
                                        }
                                        XmlaAttributeSource xmlaKeyAttributeSource = XmlaAttributeSource.CreateInstance();
                                        xmlaAttribute.KeyColumns.Add(xmlaKeyAttributeSource);
                                        // Key and name columns both come from the first level
                                        // child: the bia-table of its table element, and the text
                                        // of its keycolumn and namecolumn.
                                        xmlaKeyAttributeSource.SourceTableName = sharedDimensionNode.SelectSingleNode("level/table").Attributes["bia-table"].Value.ToString();
                                        xmlaKeyAttributeSource.SourceColumnName = sharedDimensionNode.SelectSingleNode("level/keycolumn").InnerText;
                                        xmlaKeyAttributeSource.Type = "ColumnBinding";
                                        XmlaAttributeSource xmlaNameAttributeSource = XmlaAttributeSource.CreateInstance();
                                        xmlaAttribute.NameColumn = xmlaNameAttributeSource;
                                        xmlaNameAttributeSource.SourceTableName = sharedDimensionNode.SelectSingleNode("level/table").Attributes["bia-table"].Value.ToString();
                                        xmlaNameAttributeSource.SourceColumnName = sharedDimensionNode.SelectSingleNode("level/namecolumn").InnerText;
                                        xmlaNameAttributeSource.Type = "ColumnBinding";
                                        xmlaDimension.Attributes.Add(xmlaAttribute);
                                    }
                                    else
                                    {
                                        // In this branch the hierarchy object gets no levels
                                        // itself; its levels become separate hidden attributes on
                                        // the dimension.
                                        string hierarchyName = xmlDimensionNode.Attributes["bia-element"].Value.ToString();
                                        XmlNode hierarchyDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/dimension[@name='" + xmlaDimension.Name + "']/hierarchy[@name='" + hierarchyName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                        string hierarchyDisplayName = null;
                                        if (hierarchyDisplayNode != null)
                                            hierarchyDisplayName = hierarchyDisplayNode.InnerText;
                                        XmlaHierarchy xmlaHierarchy = XmlaHierarchy.CreateInstance();
                                        xmlaHierarchy.Name = hierarchyName;
                                        xmlaHierarchy.DisplayName = hierarchyDisplayName;
                                        xmlaHierarchy.Description = "";
                                        string displayFolderName = sharedDimensionNode.Attributes["bia-displayfolder"] != null ? sharedDimensionNode.Attributes["bia-displayfolder"].Value.ToString() : "";
                                        if (displayFolderName != "")
                                        {
                                            xmlaHierarchy.DisplayFolder = XmlaDisplayfolder.CreateInstance();
                                            xmlaHierarchy.DisplayFolder.Name = displayFolderName;
                                            xmlaHierarchy.DisplayFolder.DisplayName = displayFolderName;
                                            XmlNode displayFolderDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube[@name='" + xmlaCube.Name + "']/displayfolder[@name='" + displayFolderName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                            if (displayFolderDisplayNode != null)
                                                xmlaHierarchy.DisplayFolder.DisplayName = displayFolderDisplayNode.InnerText;
                                        }
                                        foreach (XmlNode hierarchyLevelNode in sharedDimensionNode.SelectNodes("level"))
                                        {
                                            XmlaAttribute xmlaAttribute = XmlaAttribute.CreateInstance();
                                            // Level attributes are named
                                            // hierarchylevel_<hierarchy>_<level>, so hierarchy
                                            // Geography with level City gives
                                            // hierarchylevel_Geography_City. Each level supplies
                                            // its own table, key column and name column.
                                            xmlaAttribute.Name = "hierarchylevel_" + xmlaHierarchy.Name + "_" + hierarchyLevelNode.Attributes["name"].Value;
                                            xmlaAttribute.DisplayName = "hierarchylevel_" + xmlaHierarchy.Name + "_" + hierarchyLevelNode.Attributes["name"].Value;
                                            xmlaAttribute.Description = "";
                                            xmlaAttribute.Visible = false;
                                            xmlaAttribute.Usage = Accelerator.Core.ExtensionModel.UsageType.Regular;
                                            xmlaAttribute.Type = "unknown";
                                            XmlaAttributeSource xmlaKeyAttributeSource = XmlaAttributeSource.CreateInstance();
                                            xmlaAttribute.KeyColumns.Add(xmlaKeyAttributeSource);
                                            xmlaKeyAttributeSource.SourceTableName = hierarchyLevelNode.SelectSingleNode("table").Attributes["bia-table"].Value.ToString();
                                            xmlaKeyAttributeSource.SourceColumnName = hierarchyLevelNode.SelectSingleNode("keycolumn").InnerText;
                                            xmlaKeyAttributeSource.Type = "ColumnBinding";
                                            XmlaAttributeSource xmlaNameAttributeSource = XmlaAttributeSource.CreateInstance();
                                            xmlaAttribute.NameColumn = xmlaNameAttributeSource;
                                            xmlaNameAttributeSource.SourceTableName = hierarchyLevelNode.SelectSingleNode("table").Attributes["bia-table"].Value.ToString();
                                            xmlaNameAttributeSource.SourceColumnName = hierarchyLevelNode.SelectSingleNode("namecolumn").InnerText;
                                            xmlaNameAttributeSource.Type = "ColumnBinding";
                                            xmlaDimension.Attributes.Add(xmlaAttribute);
                                        }
                                        xmlaDimension.Hierarchies.Add(xmlaHierarchy);
                                    }
                                }
                            }
                            // Measure groups are the cube elements whose bia-cube equals this
                            // cube's name, so one virtual cube gathers several other cube
                            // elements.
                            XmlNodeList measureGroupNodes = cubesNode.SelectNodes("cube[@bia-cube='" + xmlaCube.Name + "']");
                            foreach (XmlNode measureGroupNode in measureGroupNodes)
                            {
                                // Create Measuregroup
                                XmlaMeasureGroup xmlaMeasureGroup = XmlaMeasureGroup.CreateInstance();
                                // The measure group's visible, name and fact attributes are
                                // required. The fact value is used as the database table, the
                                // logical table, and the partition ID, name and table ID.
                                xmlaMeasureGroup.Visible = System.Convert.ToBoolean(measureGroupNode.Attributes["visible"].Value.ToString());
                                xmlaCube.MeasureGroups.Add(xmlaMeasureGroup);
                                xmlaMeasureGroup.Name = measureGroupNode.Attributes["name"].Value.ToString();
                                xmlaMeasureGroup.DbFactTable = measureGroupNode.Attributes["fact"].Value.ToString();
                                xmlaMeasureGroup.LogicalFactTableName = measureGroupNode.Attributes["fact"].Value.ToString();

                                // Add partition
                                XmlaPartition xmlaPartition = XmlaPartition.CreatePartition();
                                xmlaPartition.Id = measureGroupNode.Attributes["fact"].Value.ToString();
                                xmlaPartition.Name = measureGroupNode.Attributes["fact"].Value.ToString();
                                // Each measure group gets one TableBinding partition; its
                                // DatasourceViewId is not set in this branch.
                                xmlaPartition.SourceType = SourceType.TableBinding;
                                xmlaPartition.TableId = measureGroupNode.Attributes["fact"].Value.ToString();
                                xmlaMeasureGroup.Partitions.Add(xmlaPartition);

                                XmlNodeList measureNodes = measureGroupNode.SelectNodes("measure", nsMgr);
                                foreach (XmlNode measureNode in measureNodes)
                                {
                                    // Get measure features
                                    string id = measureNode.Attributes["name"].Value.ToString();
                                    // The name attribute serves as both ID and Name, and datatype
                                    // fills both DataType and SourceDataType. The group's fact
                                    // table is the source table.
                                    string name = measureNode.Attributes["name"].Value.ToString();
                                    string dataType = measureNode.Attributes["datatype"].Value.ToString();
                                    string sourceDataType = measureNode.Attributes["datatype"].Value.ToString();
                                    string sourceColumnMode = "ColumnBinding";
                                    string sourceTableId = measureGroupNode.Attributes["fact"].Value.ToString();
                                    string displayFolder = measureNode.SelectSingleNode("bia-displayfolder", nsMgr) != null ? measureNode.SelectSingleNode("bia-displayfolder", nsMgr).InnerText : "";
                                    string displayFolderDisplayName = "";
                                    string sourceColumnId = null;

                                    // The text of the measure element is the source column.
                                    sourceColumnId = measureNode.InnerText;

                                    // The format string is taken from the measure group, so every
                                    // measure in the group shares it; a missing attribute gives an
                                    // empty string.
                                    string formatString = measureGroupNode.Attributes["format"] != null ? measureGroupNode.Attributes["format"].Value.ToString() : "";
                                    // Each measure needs a visible attribute, parsed with
                                    // Convert.ToBoolean.
                                    bool visible = System.Convert.ToBoolean(measureNode.Attributes["visible"].Value.ToString());

                                    // Now find the display name in metadata.xml
                                    string measureDisplayName = name;
                                    // Localized names use the same lookups as the file-based
                                    // loader, under this cube's metadata node.
                                    if (cubeMetaDataNode != null)
                                    {
                                        XmlNode measureDisplayNode = cubeMetaDataNode.SelectSingleNode("measure[@name='" + name + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                        if (measureDisplayNode != null)
                                            measureDisplayName = measureDisplayNode.InnerText;

                                        if (!String.IsNullOrEmpty(displayFolder))
                                        {
                                            XmlNode displayFolderDisplayNameNode = cubeMetaDataNode.SelectSingleNode("displayfolder[@name='" + displayFolder + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                            if (displayFolderDisplayNameNode != null)
                                                displayFolderDisplayName = displayFolderDisplayNameNode.InnerText;
                                        }
                                    }
                                    XmlaMeasure xmlaMeasure = XmlaMeasure.CreateInstance();
                                    xmlaMeasure.Id = id;
                                    xmlaMeasure.Name = name;
                                    xmlaMeasure.DisplayName = measureDisplayName;
                                    xmlaMeasure.DataType = dataType;
                                    xmlaMeasure.SourceDataType = sourceDataType;
                                    xmlaMeasure.SourceColumnMode = sourceColumnMode;
                                    xmlaMeasure.SourceTableId = sourceTableId;
                                    xmlaMeasure.SourceColumnId = sourceColumnId;
                                    xmlaMeasure.FormatString = formatString;
                                    xmlaMeasure.Visible = visible;
                                    if (!String.IsNullOrEmpty(displayFolder))
                                    {
                                        xmlaMeasure.DisplayFolder = new XmlaDisplayfolder();
                                        xmlaMeasure.DisplayFolder.Name = displayFolder;
                                        xmlaMeasure.DisplayFolder.DisplayName = displayFolderDisplayName;
                                    }
                                    xmlaMeasureGroup.Measures.Add(xmlaMeasure);
                                }
                            }
                            // Load Calculations
                            XmlNodeList calculationNodes = cubeNode.SelectNodes("calculation");
                            foreach (XmlNode calculationNode in calculationNodes)
                            {
                                // The display name starts as the name attribute. It is replaced by
                                // the locale text of the matching measure entry in the cube's
                                // metadata when present.
                                string calculationName = calculationNode.Attributes["name"].Value.ToString();
                                XmlNode calculationDisplayNode;
                                if (cubeMetaDataNode != null)
                                {
                                    calculationDisplayNode = cubeMetaDataNode.SelectSingleNode("measure[@name='" + calculationNode.Attributes["name"].Value.ToString() + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                    if (calculationDisplayNode != null)
                                        calculationName = calculationDisplayNode.InnerText;
                                }

                                XmlaCalculation calculation = new XmlaCalculation();
                                calculation.Name = calculationNode.Attributes["name"].Value.ToString();
                                calculation.DisplayName = calculationName;
                                // The calculation text becomes Expression unchanged; Function and
                                // ModifiedExpression start empty.
                                calculation.Visible = System.Convert.ToBoolean(calculationNode.Attributes["visible"].Value.ToString());
                                calculation.Function = "";
                                calculation.Expression = calculationNode.InnerText;
                                calculation.ModifiedExpression = "";
                                // Unlike measures, every calculation gets a DisplayFolder, with an
                                // empty Name when bia-displayfolder is absent. Its DisplayName is
                                // the localized folder text when found, otherwise the raw folder
                                // name.
                                string displayFolderName = calculationNode.Attributes["bia-displayfolder"] != null ? calculationNode.Attributes["bia-displayfolder"].Value.ToString() : "";
                                if (cubeMetaDataNode != null)
                                {
                                    XmlNode displayFolderDisplayNode = cubeMetaDataNode.SelectSingleNode("displayfolder[@name='" + displayFolderName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                    if (displayFolderDisplayNode != null)
                                        displayFolderName = displayFolderDisplayNode.InnerText;
                                }
                                calculation.DisplayFolder = new XmlaDisplayfolder();
                                calculation.DisplayFolder.Name = calculationNode.Attributes["bia-displayfolder"] != null ? calculationNode.Attributes["bia-displayfolder"].Value.ToString() : "";
                                calculation.DisplayFolder.DisplayName = displayFolderName;

                                xmlaCube.Calculations.Add(calculation);
                            }
                        }
                    }
                    //InMemory Model Database refers a single shared dimension to multiple cubes if the dimension is used across multiple cubes. There is no “Cube” specific link between them like there is in XMLA, Therefore we need to identify these dimensions by looping through the “cube” list.
                    List<string> sharedDimensionNames = UniqueChildAttributeValues(sharedDimensionsNode, "bia-dimension", "dimension");
                    foreach (string sharedDimensionName in sharedDimensionNames)
                    {
                        XmlaDimension xmlaDimension = XmlaDimension.CreateInstance();
                        xmlaDimension.InternalName = sharedDimensionName;
                        xmlaDimension.Name = sharedDimensionName;
                        xmlaDimension.DimensionType = BIADimensionType.Regular;
                        XmlNode dimensionDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/dimension[@name='" + xmlaDimension.Name + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                        if (dimensionDisplayNode != null)
                            xmlaDimension.DisplayName = dimensionDisplayNode.InnerText;
                        // A dimension is kept only when a loaded cube has a dimension with this
                        // InternalName. Cube dimensions in this path also use the bia-dimension
                        // value as InternalName, so both sides match on that value.
                        if (CubesContainSharedDimension(xmlaDimension))
                            if (!sharedDimensions.Contains(xmlaDimension))
                            {
                                SharedDimensions.Add(xmlaDimension);
                                XmlNode primaryKeyNode = sharedDimensionsNode.SelectSingleNode("bia-dimensionproperties/bia-primarykey[@dimension='" + xmlaDimension.Name + "']");
                                if (primaryKeyNode != null)
                                {
                                    XmlaAttribute xmlaAttribute = XmlaAttribute.CreateInstance();
                                    xmlaAttribute.Name = xmlaDimension.Name + "_KEY";
                                    xmlaAttribute.DisplayName = xmlaDimension.Name + "_KEY";
                                    xmlaAttribute.Description = "";
                                    xmlaAttribute.Visible = false;
                                    xmlaAttribute.Usage = Accelerator.Core.ExtensionModel.UsageType.Key;
                                    xmlaAttribute.Type = "unknown";
                                    xmlaDimension.Attributes.Add(xmlaAttribute);
                                    foreach (XmlNode keyColumnNode in primaryKeyNode.SelectNodes("keycolumns/keycolumn"))
                                    {
                                        var xmlaAttributeSource = XmlaAttributeSource.CreateInstance();
                                        xmlaAttribute.KeyColumns.Add(xmlaAttributeSource);
                                        xmlaAttributeSource.SourceTableName = primaryKeyNode.Attributes["bia-table"].Value.ToString();
                                        xmlaAttributeSource.SourceColumnName = keyColumnNode.InnerText;
                                        xmlaAttributeSource.Type = "ColumnBinding";
                                    }
                                }
                                // Builds each dimension the same way as the cube dimensions above,
                                // but driven by every shared element tagged with this dimension
                                // rather than by one cube's elements.
                                XmlNodeList xmlDimensionNodes = sharedDimensionsNode.SelectNodes("dimension[@bia-dimension='" + xmlaDimension.Name + "']");
                                foreach (XmlNode xmlDimensionNode in xmlDimensionNodes)
                                {
                                    XmlNode sharedDimensionNode = sharedDimensionsNode.SelectSingleNode("dimension[@name='" + xmlDimensionNode.Attributes["name"].Value.ToString() + "']");
                                    if (string.Equals(sharedDimensionNode.Attributes["bia-attributetype"].Value.ToString(), "attribute"))
                                    {
                                        xmlaDimension.DimensionType = sharedDimensionNode.Attributes["type"].Value.ToString() == "time" ? BIADimensionType.Time : xmlaDimension.DimensionType;
                                        // The first attribute element with a non-empty
                                        // bia-tablenamemodifier sets InMemoryTableModifier, as
                                        // long as that property is still empty. That element must
                                        // then carry both displayfolder and bia-displayfolder.
                                        if (xmlaDimension.InMemoryTableModifier == "" && sharedDimensionNode.Attributes["bia-tablenamemodifier"] != null && sharedDimensionNode.Attributes["bia-tablenamemodifier"].Value.ToString() != "")
                                        {
                                            xmlaDimension.InMemoryTableModifier = sharedDimensionNode.Attributes["bia-tablenamemodifier"].Value.ToString();
                                            string displayFolder = sharedDimensionNode.Attributes["displayfolder"].Value.ToString();
                                            string biaDisplayFolder = sharedDimensionNode.Attributes["bia-displayfolder"].Value.ToString();
                                            // Keeps the part of displayfolder after the
                                            // bia-displayfolder prefix and its backslash, so
                                            // "Sales\Extra" with the prefix "Sales" gives "Extra".
                                            // Without that prefix, the folder modifier is not set.
                                            if (displayFolder.StartsWith(biaDisplayFolder + "\\"))
                                                xmlaDimension.InMemoryDisplayFolderModifier = displayFolder.Remove(0, biaDisplayFolder.Length + 1);
                                        }
                                        string attributeName = xmlDimensionNode.Attributes["bia-element"].Value.ToString();
                                        XmlNode attributeDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/dimension[@name='" + xmlaDimension.Name + "']/hierarchy[@name='" + attributeName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                        string attributeDisplayName = null;
                                        if (attributeDisplayNode != null)
                                            attributeDisplayName = attributeDisplayNode.InnerText;
                                        XmlaAttribute xmlaAttribute = XmlaAttribute.CreateInstance();
                                        xmlaAttribute.Name = attributeName;
                                        xmlaAttribute.DisplayName = attributeDisplayName;
                                        xmlaAttribute.Description = "";
                                        xmlaAttribute.Visible = true;
                                        xmlaAttribute.Visible = System.Convert.ToBoolean(xmlDimensionNode.Attributes["bia-visible"].Value.ToString());
                                        xmlaAttribute.Usage = Accelerator.Core.ExtensionModel.UsageType.Regular;
                                        xmlaAttribute.Type = "unknown";
                                        string displayFolderName = sharedDimensionNode.Attributes["bia-displayfolder"] != null ? sharedDimensionNode.Attributes["bia-displayfolder"].Value.ToString() : "";
                                        if (displayFolderName != "")
                                        {
                                            xmlaAttribute.DisplayFolder = XmlaDisplayfolder.CreateInstance();
                                            xmlaAttribute.DisplayFolder.Name = displayFolderName;
                                            xmlaAttribute.DisplayFolder.DisplayName = displayFolderName;
                                            // This lookup is not tied to one cube, so the first
                                            // displayfolder entry with this name in any cube of
                                            // MetaData.xml is used. The hierarchy branch below
                                            // does the same.
                                            XmlNode displayFolderDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/displayfolder[@name='" + displayFolderName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                            if (displayFolderDisplayNode != null)
                                                xmlaAttribute.DisplayFolder.DisplayName = displayFolderDisplayNode.InnerText;
                                        }
                                        XmlaAttributeSource xmlaKeyAttributeSource = XmlaAttributeSource.CreateInstance();
                                        xmlaAttribute.KeyColumns.Add(xmlaKeyAttributeSource);
                                        xmlaKeyAttributeSource.SourceTableName = sharedDimensionNode.SelectSingleNode("level/table").Attributes["bia-table"].Value.ToString();
                                        xmlaKeyAttributeSource.SourceColumnName = sharedDimensionNode.SelectSingleNode("level/keycolumn").InnerText;
                                        xmlaKeyAttributeSource.Type = "ColumnBinding";
                                        XmlaAttributeSource xmlaNameAttributeSource = XmlaAttributeSource.CreateInstance();
                                        xmlaAttribute.NameColumn = xmlaNameAttributeSource;
                                        xmlaNameAttributeSource.SourceTableName = sharedDimensionNode.SelectSingleNode("level/table").Attributes["bia-table"].Value.ToString();
                                        xmlaNameAttributeSource.SourceColumnName = sharedDimensionNode.SelectSingleNode("level/namecolumn").InnerText;
                                        xmlaNameAttributeSource.Type = "ColumnBinding";
                                        xmlaDimension.Attributes.Add(xmlaAttribute);
                                    }
                                    else
                                    {
                                        string hierarchyName = xmlDimensionNode.Attributes["bia-element"].Value.ToString();
                                        XmlNode hierarchyDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/dimension[@name='" + xmlaDimension.Name + "']/hierarchy[@name='" + hierarchyName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                        string hierarchyDisplayName = null;
                                        if (hierarchyDisplayNode != null)
                                            hierarchyDisplayName = hierarchyDisplayNode.InnerText;
                                        XmlaHierarchy xmlaHierarchy = XmlaHierarchy.CreateInstance();
                                        xmlaHierarchy.Name = hierarchyName;
                                        xmlaHierarchy.DisplayName = hierarchyDisplayName;
                                        xmlaHierarchy.Description = "";
                                        string displayFolderName = sharedDimensionNode.Attributes["bia-displayfolder"] != null ? sharedDimensionNode.Attributes["bia-displayfolder"].Value.ToString() : "";
                                        if (displayFolderName != "")
                                        {
                                            xmlaHierarchy.DisplayFolder = XmlaDisplayfolder.CreateInstance();
                                            xmlaHierarchy.DisplayFolder.Name = displayFolderName;
                                            xmlaHierarchy.DisplayFolder.DisplayName = displayFolderName;
                                            XmlNode displayFolderDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/displayfolder[@name='" + displayFolderName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                            if (displayFolderDisplayNode != null)
                                                xmlaHierarchy.DisplayFolder.DisplayName = displayFolderDisplayNode.InnerText;
                                        }
                                        foreach (XmlNode hierarchyLevelNode in sharedDimensionNode.SelectNodes("level"))
                                        {
                                            XmlaAttribute xmlaAttribute = XmlaAttribute.CreateInstance();
                                            xmlaAttribute.Name = "hierarchylevel_" + xmlaHierarchy.Name + "_" + hierarchyLevelNode.Attributes["name"].Value;
                                            xmlaAttribute.DisplayName = "hierarchylevel_" + xmlaHierarchy.Name + "_" + hierarchyLevelNode.Attributes["name"].Value;
                                            xmlaAttribute.Description = "";
                                            xmlaAttribute.Visible = false;
                                            xmlaAttribute.Usage = Accelerator.Core.ExtensionModel.UsageType.Regular;
                                            xmlaAttribute.Type = "unknown";
                                            XmlaAttributeSource xmlaKeyAttributeSource = XmlaAttributeSource.CreateInstance();
                                            xmlaAttribute.KeyColumns.Add(xmlaKeyAttributeSource);
                                            xmlaKeyAttributeSource.SourceTableName = hierarchyLevelNode.SelectSingleNode("table").Attributes["bia-table"].Value.ToString();
                                            xmlaKeyAttributeSource.SourceColumnName = hierarchyLevelNode.SelectSingleNode("keycolumn").InnerText;
                                            xmlaKeyAttributeSource.Type = "ColumnBinding";
                                            XmlaAttributeSource xmlaNameAttributeSource = XmlaAttributeSource.CreateInstance();
                                            xmlaAttribute.NameColumn = xmlaNameAttributeSource;
                                            xmlaNameAttributeSource.SourceTableName = hierarchyLevelNode.SelectSingleNode("table").Attributes["bia-table"].Value.ToString();
                                            xmlaNameAttributeSource.SourceColumnName = hierarchyLevelNode.SelectSingleNode("namecolumn").InnerText;
                                            xmlaNameAttributeSource.Type = "ColumnBinding";
                                            xmlaDimension.Attributes.Add(xmlaAttribute);
                                        }
                                        xmlaDimension.Hierarchies.Add(xmlaHierarchy);
                                    }
                                }
                            }
                    }
                    // Collects business areas the same way as the file-based path, once shared
                    // dimensions and cubes are both complete.
                    foreach (XmlaDimension sharedDimension in sharedDimensions)
                    {
                        foreach (XmlaCube cube in cubes)
                        {
                            foreach (XmlaDimension cubeDimension in cube.Dimensions)
                            {
                                if (cubeDimension.InternalName == sharedDimension.InternalName)
                                {
                                    if (!sharedDimension.BusinessAreas.Contains(cube.BusinessArea))
                                        sharedDimension.BusinessAreas.Add(cube.BusinessArea);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // As in the other branch, the exception is only written to the console, and
                    // whatever was built before the failure stays in the lists.
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the distinct values of attributeName over the children selected by
        /// childNodeType, in first-seen order, using ordinal case-sensitive matching; for example,
        /// the values A, B, A give A, B. Every selected child must carry the attribute, otherwise
        /// reading Value throws.
        /// </summary>
        private List<string> UniqueChildAttributeValues(XmlNode topNode, string attributeName, string childNodeType)
        {
            List<string> uniqueValues = new List<string>();

            foreach (XmlNode childNode in topNode.SelectNodes(childNodeType))
            {
                string value = childNode.Attributes[attributeName].Value.ToString();
                if (!uniqueValues.Contains(value))
                    uniqueValues.Add(value);
            }

            return uniqueValues;
        }
        private bool ChildNodeAttributeContainsValue(XmlNode topNode, string attributeName, string searchValue)
        {
            bool containsValue = false;

            foreach (XmlNode childNode in topNode.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    if (childNode.Attributes[attributeName].Value.ToString() == searchValue)
                    {
                        containsValue = true;
                        break;
                    }
                }
            }
            return containsValue;
        }

        private List<XmlaCalculation> LoadCalculations(XmlNode MDXCalculationsNode, XmlaCube cube, XmlNamespaceManager nsmgr, XmlNode cubeMetaDataNode)
        {
            List<XmlaCalculation> calculations = new List<XmlaCalculation>();
            if (MDXCalculationsNode != null)
            {
                foreach (XmlNode mdxNodeScript in MDXCalculationsNode.SelectNodes("xmla:MdxScript", nsmgr))
                {
                    // Calculation properties are read once per script and searched for each
                    // calculation to find its display folder.
                    XmlNodeList calcPropertyNodes = mdxNodeScript.SelectNodes("xmla:CalculationProperties/xmla:CalculationProperty", nsmgr);
                    foreach (XmlNode commandNode in mdxNodeScript.SelectNodes("xmla:Commands/xmla:Command", nsmgr))
                    {
                        // Every command must have a Text element.
                        string text = commandNode.SelectSingleNode("xmla:Text", nsmgr).InnerText;

                        // Vi vil gerne nemmere maskere kommentarer i MDX'en, så evt. funktionsnavne i IIF udtryk sat ind i kommentarerne insat af SSAS, filtreres korrekt fra i næste step, når funktions navnet søges.
                        // Vi fjerner her blot alle kommentarer inden vi går i gang med at tolke MDX'en.
                        for (int pos = 0; pos < text.Length;)
                        {
                            // Vi søger efter starten af ​​en kommentar i MDX.
                            int commentStart = text.IndexOf("/*");

                            // Stod SSAS ikke for noget, så bryder vi ud af løkken.
                            if (commentStart < 0) break;

                            // Vi gør så klar til at søge efter slutningen på EN kommentar.
                            // Det er meget vigtigt at huske, at der for kommentarer indsat af SSAS automatisk bydes op med
                            // at staret og slutingen på de indsatte kommentarer, matcher hinanden korrekt.
                            // Vi behøver derfor ikke at bøvle med nested kommentarer. Når start og slutmarkørerne
                            // indsat af SSAS matcher korrekt, kan slutningen på kommentaren søges som den første forekomst
                            // af slutmarkøren efter første forekomst af startmarkøren.
                            int commentEnd = text.IndexOf("*/");

                            // Kunne vi finde en kommentar, og den liggr korrekt med hensyn til start og slut, så filterere vi kommentaren fra.
                            if (commentStart >= 0 && commentEnd > commentStart)
                                text = text.Remove(commentStart, (commentEnd - commentStart) + 2);
                            else
                                break;
                        }

                        // The name is the text inside the member's brackets up to the first ]. The
                        // content is everything after the first AS that follows it, up to the next
                        // semicolon. IgnoreCase and Singleline let keywords in any case and
                        // statements spanning lines match. Example: CREATE MEMBER
                        // CURRENTCUBE.[Measures].[Margin] AS [Measures].[Sales]-[Measures].[Cost],
                        // FORMAT_STRING = "#,0", VISIBLE = 1; gives the name Margin and content
                        // starting at [Measures].[Sales].
                        string regExPattern = @"CREATE MEMBER CURRENTCUBE.\[MEASURES\].\[(?<name>.+?)\].*?AS.*?(?<content>.*?)\;";
                        Regex regEx = new Regex(regExPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                        var matches = regEx.Matches(text);
                        foreach (Match match in matches)
                        {
                            if (match.Success)
                            {
                                // The calculation is visible only when the content contains
                                // "visible = 1" in any case, with exactly one space on each side
                                // of the equals sign.
                                bool visible = match.Groups["content"].Value.ToLower().Contains("visible = 1");
                                string name = match.Groups["name"].Value;

                                string content = match.Groups["content"].Value;
                                // Continuing the example, removing VISIBLE = 1 and the
                                // FORMAT_STRING = "#,0", clause, trimming, and dropping the
                                // trailing comma leaves [Measures].[Sales]-[Measures].[Cost].
                                // These removals are case-sensitive. A NON_EMPTY_BEHAVIOR { ... },
                                // clause is cut the same way.
                                content = content.Replace("VISIBLE = 0", "");
                                content = content.Replace("VISIBLE = 1", "");
                                content = Regex.Replace(content, @"FORMAT_STRING.*?"".*?"",", "");
                                content = Regex.Replace(content, @"NON_EMPTY_BEHAVIOR.*?\{.*?\},", "");

                                content = content.Trim();
                                if (content.EndsWith(","))
                                    content = content.Substring(0, content.Length - 1);

                                Regex regExFunction = new Regex(@"\/\*func:(?<function>.+?);", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                                var matchFunctions = regExFunction.Matches(content);
                                string function = "";
                                Regex regExExpression = new Regex(@"expr:(?<expression>.+?)\*\/", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                                var matchExpressions = regExExpression.Matches(content);
                                string expression = "";
                                if (String.IsNullOrEmpty(expression))
                                {
                                    try
                                    {
                                        expression = content;
                                    }
                                    catch (Exception)
                                    {
                                        expression = "";
                                    }

                                }

                                // The display name defaults to the member name and takes the
                                // locale text from the cube's measure metadata when found.
                                string displayName = name;
                                if (cubeMetaDataNode != null)
                                {
                                    XmlNode calculationDisplayNode = cubeMetaDataNode.SelectSingleNode("measure[@name='" + name + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                    if (calculationDisplayNode != null)
                                        displayName = calculationDisplayNode.InnerText;
                                }

                                XmlaCalculation calc = new XmlaCalculation();

                                calc.Name = name;
                                calc.DisplayName = displayName;
                                calc.Visible = visible;
                                calc.Function = function;
                                calc.Expression = expression;
                                calc.ModifiedExpression = string.Empty;

                                foreach (XmlNode calcPropertyNode in calcPropertyNodes)
                                {
                                    XmlNode calculationReferenceNode = calcPropertyNode.SelectSingleNode("xmla:CalculationReference", nsmgr);
                                    XmlNode displayFolderNode = calcPropertyNode.SelectSingleNode("xmla:DisplayFolder", nsmgr);
                                    // The first calculation property whose reference matches the
                                    // name sets the folder. The reference is compared after
                                    // dropping its first 12 characters and all ] characters, so
                                    // [Measures].[Margin] becomes Margin. References shorter than
                                    // 12 characters throw, which ends the load in LoadCubes.
                                    if (calculationReferenceNode != null && displayFolderNode != null && calculationReferenceNode.InnerText.Substring(12).Replace("]", "") == calc.Name)
                                    {
                                        string displayFolderName = displayFolderNode.InnerText;

                                        if (cubeMetaDataNode != null)
                                        {
                                            XmlNode displayFolderDisplayNode = cubeMetaDataNode.SelectSingleNode("displayfolder[@name='" + displayFolderNode.InnerText + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                                            if (displayFolderDisplayNode != null)
                                                displayFolderName = displayFolderDisplayNode.InnerText;
                                        }

                                        // The folder Name keeps the raw DisplayFolder text, while
                                        // DisplayName uses the localized text when the cube's
                                        // metadata has it.
                                        calc.DisplayFolder = new XmlaDisplayfolder();
                                        calc.DisplayFolder.Name = displayFolderNode.InnerText;
                                        calc.DisplayFolder.DisplayName = displayFolderName;
                                        break;
                                    }
                                }

                                calculations.Add(calc);
                            }
                        }
                    }
                }
            }
            return calculations;
        }

        /// <summary>
        /// Returns the first cube whose Name equals cubeName under an ordinal, case-sensitive
        /// comparison, or null when none does.
        /// </summary>
        public XmlaCube GetCube(string cubeName)
        {
            XmlaCube cube = null;

            foreach (XmlaCube someCube in cubes)
                if (string.Equals(someCube.Name, cubeName))
                {
                    cube = someCube;
                    break;
                }

            return cube;
        }

        /// <summary>
        /// Reports whether any loaded cube has a dimension whose InternalName equals this
        /// dimension's; the search stops at the first match. It is only meaningful once the cube
        /// list is filled.
        /// </summary>
        private bool CubesContainSharedDimension(XmlaDimension dimension)
        {
            bool cubesContainsSharedDimension = false;
            foreach (XmlaCube cube in cubes)
            {
                foreach (XmlaDimension cubeDimension in cube.Dimensions)
                {
                    if (cubeDimension.InternalName == dimension.InternalName)
                    {
                        cubesContainsSharedDimension = true;
                        break;
                    }
                }
                if (cubesContainsSharedDimension)
                    break;
            }
            return cubesContainsSharedDimension;
        }

        /// <summary>
        /// Builds one attribute per xmla:Attribute child through LoadXmlaAttribute, in document
        /// order. attributesNode must not be null.
        /// </summary>
        List<XmlaAttribute> LoadAtttibutes(XmlaDimension dimension, XmlNode attributesNode, XmlNamespaceManager nsmgr)
        {
            List<XmlaAttribute> attributes = new List<XmlaAttribute>();

            foreach (XmlNode attributeNode in attributesNode.SelectNodes("xmla:Attribute", nsmgr))
            {
                attributes.Add(LoadXmlaAttribute(dimension, attributeNode, nsmgr));
            }

            return attributes;
        }

        /// <summary>
        /// Builds one hierarchy per xmla:Hierarchy child through LoadXmlaHierarchy, in document
        /// order.
        /// </summary>
        List<XmlaHierarchy> LoadHierarchies(XmlaDimension dimension, XmlNode hierarchiesNode, XmlNamespaceManager nsmgr)
        {
            List<XmlaHierarchy> hierarchies = new List<XmlaHierarchy>();

            foreach (XmlNode hierarchyNode in hierarchiesNode.SelectNodes("xmla:Hierarchy", nsmgr))
            {
                hierarchies.Add(LoadXmlaHierarchy(dimension, hierarchyNode, nsmgr));
            }

            return hierarchies;
        }
        
        /// <summary>
        /// This method provides an XmlaHierarchy for a given XmlaDimension from an xml representation.
        /// </summary>
        /// <param name="hierarchyNode"></param>
        /// <param name="nsmgr"></param>
        /// <returns></returns>
        public XmlaHierarchy LoadXmlaHierarchy(XmlaDimension dimension, XmlNode hierarchyNode, XmlNamespaceManager nsmgr)
        {
            XmlaHierarchy hierarchy = null;
            try
            {
                // Name is required. Its text also keys the display-name lookup under the
                // dimension's Name in any cube of MetaData.xml; without a match, DisplayName stays
                // null, and Description is always empty. metadataXml must already be loaded, so
                // this relies on an earlier refresh.
                string hierarchyName = hierarchyNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                XmlNode hierarchyDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/dimension[@name='" + dimension.Name + "']/hierarchy[@name='" + hierarchyName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                string hierarchyDisplayName = null;
                if (hierarchyDisplayNode != null)
                    hierarchyDisplayName = hierarchyDisplayNode.InnerText;
                string hierarchyDescription = "";

                hierarchy = XmlaHierarchy.CreateInstance();
                hierarchy.Name = hierarchyName;
                hierarchy.DisplayName = hierarchyDisplayName;
                hierarchy.Description = hierarchyDescription;
            }
            catch (Exception)
            {
                throw;
            }
            return hierarchy;
        }

        /// <summary>
        /// This method provides an XmlaAttribute from an xml representation.
        /// </summary>
        /// <param name="attributeNode"></param>
        /// <param name="nsmgr"></param>
        /// <returns></returns>
        public XmlaAttribute LoadXmlaAttribute(XmlaDimension dimension, XmlNode attributeNode, XmlNamespaceManager nsmgr)
        {
            XmlaAttribute attribute = null;
            try
            {
                // Uses the same display-name lookup as hierarchies: attribute names are stored as
                // hierarchy entries under the dimension in MetaData.xml.
                string attributeName = attributeNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                XmlNode attributeDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/dimension[@name='" + dimension.Name + "']/hierarchy[@name='" + attributeName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                string attributeDisplayName = null;
                if (attributeDisplayNode != null)
                    attributeDisplayName = attributeDisplayNode.InnerText;

                string attributeDescription = "";
                // AttributeHierarchyVisible defaults to true when absent; otherwise it is true
                // only for "true" in any case.
                bool attributeVisible = attributeNode.SelectSingleNode("xmla:AttributeHierarchyVisible/text()", nsmgr) != null ? attributeNode.SelectSingleNode("xmla:AttributeHierarchyVisible/text()", nsmgr).Value.ToLower() == "true" : true;
                string attributeUsage = attributeNode.SelectSingleNode("xmla:Usage/text()", nsmgr) != null ? attributeNode.SelectSingleNode("xmla:Usage/text()", nsmgr).Value : "N/A";
                string attributeDisplayFolder = attributeNode.SelectSingleNode("xmla:AttributeHierarchyDisplayFolder/text()", nsmgr) != null ? attributeNode.SelectSingleNode("xmla:AttributeHierarchyDisplayFolder/text()", nsmgr).Value : "";

                attribute = XmlaAttribute.CreateInstance();
                attribute.Name = attributeName;
                attribute.DisplayName = attributeDisplayName;
                attribute.Description = attributeDescription;
                attribute.Visible = attributeVisible;
                // Usage "Key" and "Parent" map to their own types. Any other value, including the
                // "N/A" used when Usage is absent, maps to Regular.
                attribute.Usage = attributeUsage == "Key" ? Accelerator.Core.ExtensionModel.UsageType.Key : attributeUsage == "Parent" ? Accelerator.Core.ExtensionModel.UsageType.Parent : Accelerator.Core.ExtensionModel.UsageType.Regular;
                attribute.Type = "unknown";
                if (attributeDisplayFolder != "")
                {
                    attribute.DisplayFolder = XmlaDisplayfolder.CreateInstance();
                    attribute.DisplayFolder.Name = attributeDisplayFolder;
                    attribute.DisplayFolder.DisplayName = attributeDisplayFolder;
                    // The folder display name defaults to the folder text. It is localized from a
                    // hierarchy entry nested under the matching displayfolder in any cube of
                    // MetaData.xml.
                    XmlNode attributeHierarchyDisplayFolderDisplayNode = metadataXml.SelectSingleNode("languagedriver/database/cube/displayfolder[@name='" + attributeDisplayFolder + "']/hierarchy[@name='" + attributeName + "']/" + AcceleratorRegistry.Instance.InstallationLocale);
                    if (attributeHierarchyDisplayFolderDisplayNode != null)
                        attribute.DisplayFolder.DisplayName = attributeHierarchyDisplayFolderDisplayNode.InnerText;
                }
                // Each key column needs DataType, Source/TableID, Source/ColumnID and a Source
                // xsi:type. Type records that binding type, such as ColumnBinding.
                foreach (XmlNode keyColumnNode in attributeNode.SelectNodes("xmla:KeyColumns/xmla:KeyColumn", nsmgr))
                {
                    XmlaAttributeSource keySource = XmlaAttributeSource.CreateInstance();
                    attribute.KeyColumns.Add(keySource);
                    keySource.DataType = keyColumnNode.SelectSingleNode("xmla:DataType", nsmgr).InnerText;
                    keySource.SourceTableName = keyColumnNode.SelectSingleNode("xmla:Source/xmla:TableID", nsmgr).InnerText;
                    keySource.SourceColumnName = keyColumnNode.SelectSingleNode("xmla:Source/xmla:ColumnID", nsmgr).InnerText;
                    keySource.Type = keyColumnNode.SelectSingleNode("xmla:Source", nsmgr).Attributes["xsi:type"].Value;
                }

                // NameColumn is optional and stays unset when absent. When present, it needs the
                // same child elements as a key column.
                XmlNode nameColumnNode = attributeNode.SelectSingleNode("xmla:NameColumn", nsmgr);
                if (nameColumnNode != null)
                {
                    XmlaAttributeSource nameSource = XmlaAttributeSource.CreateInstance();
                    attribute.NameColumn = nameSource;
                    nameSource.DataType = nameColumnNode.SelectSingleNode("xmla:DataType", nsmgr).InnerText;
                    nameSource.SourceTableName = nameColumnNode.SelectSingleNode("xmla:Source/xmla:TableID", nsmgr).InnerText;
                    nameSource.SourceColumnName = nameColumnNode.SelectSingleNode("xmla:Source/xmla:ColumnID", nsmgr).InnerText;
                    nameSource.Type = nameColumnNode.SelectSingleNode("xmla:Source", nsmgr).Attributes["xsi:type"].Value;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return attribute;
        }
    }
}
