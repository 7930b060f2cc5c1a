/*
 * Defines the objects that describe an extension project: dimensions with their tables, relations,
 * attributes, hierarchies and cube usages, plus fact tables and cubes. It also defines a
 * repository, shared through one static instance, that builds these objects from a project XML
 * node. Load reads fact tables and cubes first. It then walks each dimension element, resolving
 * its schema table and relations, its attributes and hierarchies, and the cubes that use it. Each
 * Load replaces the dimension, fact table and cube lists, which stay empty until Load has run. The
 * lookup methods then scan these lists by exact name. Reading attributes can also add column
 * elements to the source XML document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELMETIX.SSIS.CustomTasks;
using System.Windows.Forms;
using System.Xml;

namespace Accelerator.Core.ExtensionModel.ProjectModel
{
    /// <summary>
    /// Levels holds attribute names in the document order of the levels/level elements.
    /// </summary>
    public class ProjectHierarchy
    {
        private ProjectHierarchy(string name)
        {
            this.Name = name;
            this.Levels = new List<string>();
        }

        public static ProjectHierarchy CreateInstance(string name)
        {
            return new ProjectHierarchy(name);
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string DisplayFolder { get; set; }
        public List<string> Levels { get; set; }
    }

    /// <summary>
    /// Name is the key used by GetCube and IsCubeUserCreated; when read from XML, DisplayName falls
    /// back to Name if there is no displayname attribute.
    /// </summary>
    public class ProjectCube
    {
        private ProjectCube(string name, string displayname, ExtensionCubeOrigin origin)
        {
            this.Name = name;
            this.DisplayName = displayname;
            this.Origin = origin;
        }

        public static ProjectCube CreateInstance(string name, string displayname, ExtensionCubeOrigin origin)
        {
            return new ProjectCube(name, displayname, origin);
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public ExtensionCubeOrigin Origin { get; set; }
    }

    /// <summary>
    /// Id and SqlId stay null when the column element has no id or sqlcolid attribute.
    /// </summary>
    public class ProjectColumn
    {
        private string name;
        private int? id;
        private int? sqlId;

        private ProjectColumn(string name, int? id, int? sqlid)
        {
            this.Name = name;
            this.id = id;
            this.sqlId = sqlid;
        }

        public static ProjectColumn CreateInstance(string name, int? id, int? sqlid)
        {
            return new ProjectColumn(name, id, sqlid);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int? Id
        {
            get { return id; }
            set { id = value; }
        }

        public int? SqlId
        {
            get { return sqlId; }
            set { sqlId = value; }
        }
    }

    /// <summary>
    /// One instance per cubeusage element; ViaDimension is an empty string unless the usage is
    /// ViaDimension, and CubeDimension falls back to the owning dimension's name.
    /// </summary>
    public class ProjectCubeUsage
    {
        public ProjectCubeUsage()
        {
            this.Joins = new List<ProjectCubeUsageJoin>();
        }

        public string CubeName { get; set; }
        public ViaUsageType CubeUsage { get; set; }
        public string ViaDimension { get; set; }
        public string CubeDimension { get; set; } // Cube dimension might be named differently from the logical dimension
        public string FactTable { get; set; }     // Normally we use { dim}_fact table naming convention - but sometimes a deviation is necessary
        public string FactTableDataSource { get; set; } //Normally references mainerpmodel but in some cases the base fact table is included in extensionerpmodel. This is added for those cases.
        public List<ProjectCubeUsageJoin> Joins { get; set; }
    }

    public class ProjectCubeUsageColumnJoin
    {
        public string SourceErpColumn { get; set; }
    }

    /// <summary>
    /// SourceErpTableDataSource stays null when the join's table element has no datasource
    /// attribute.
    /// </summary>
    public class ProjectCubeUsageJoin
    {
        public ProjectCubeUsageJoin()
        {
            this.ColumnJoins = new List<ProjectCubeUsageColumnJoin>();
        }

        public string SourceErpTableName { get; set; }
        public string SourceErpTableDataSource { get; set; } /*Normally references mainerpmodel but in some cases tables not included in the mainmodel of the customer is used. This is added for those cases.*/
        public List<ProjectCubeUsageColumnJoin> ColumnJoins { get; set; }
    }

    /// <summary>
    /// Table stays null when the dimension XML has no schema/table element; the three lists start
    /// empty and are later replaced (attributes, hierarchies) or appended to (cube usages) by the
    /// repository's Load.
    /// </summary>
    public class ProjectDimension
    {
        private string name;
        private string displayName;
        private bool userAdded;
        private bool isTime;
        private ProjectTable table;
        private List<ProjectAttribute> attributes;
        private List<ProjectCubeUsage> cubeUsages;
        private List<ProjectHierarchy> hierarchies;

        private ProjectDimension(string name)
        {
            this.attributes = new List<ProjectAttribute>();
            this.cubeUsages = new List<ProjectCubeUsage>();
            this.hierarchies = new List<ProjectHierarchy>();
            this.name = name;
        }

        public static ProjectDimension CreateInstance(string name)
        {
            return new ProjectDimension(name);
        }

        public List<ProjectCubeUsage> CubeUsages
        {
            get { return cubeUsages; }
            set { cubeUsages = value; }
        }

        public bool UserAdded
        {
            get { return userAdded; }
            set { userAdded = value; }
        }

        public bool IsTime
        {
            get { return isTime; }
            set { isTime = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public ProjectTable Table
        {
            get { return table; }
            set { table = value; }
        }

        public List<ProjectAttribute> Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }

        public List<ProjectHierarchy> Hierarchies
        {
            get { return hierarchies; }
            set { hierarchies = value; }
        }

        /// <summary>
        /// Returns the first attribute in list order whose Type is Key, or null when the dimension
        /// has none.
        /// </summary>
        public ProjectAttribute GetKeyAttribute()
        {
            ProjectAttribute projectAttribute = null;
            foreach (ProjectAttribute a in this.attributes)
            {
                if (a.Type == UsageType.Key)
                {
                    projectAttribute = a;
                    break;
                }
            }
            return projectAttribute;
        }
    }

    /// <summary>
    /// Filled by LoadFactTables, which sets every property except DSVName; DataSource stays null
    /// when the facttable element has no datasource attribute.
    /// </summary>
    public class ProjectFactTable
    {
        public string DSVName { get; set; }
        public string ERPTableName { get; set; }
        public string Extendable { get; set; }
        public string LogicalName { get; set; }
        public string Origin { get; set; }
        public string State { get; set; }
        public string Type { get; set; }
        public string Cube { get; set; }
        public string DataSource { get; set; }
    }

    /// <summary>
    /// ForeignKeys are read as columns of the source side and PrimaryKeys as columns of the
    /// destination table; both lists keep XML order.
    /// </summary>
    public class ProjectRelation
    {
        private ProjectTable destinationTable;
        private ProjectTable sourceTable;
        private List<ProjectColumn> primaryKeys;
        private List<ProjectColumn> foreignKeys;

        private ProjectRelation()
        {
            this.primaryKeys = new List<ProjectColumn>();
            this.foreignKeys = new List<ProjectColumn>();
        }

        public static ProjectRelation CreateInstance()
        {
            return new ProjectRelation();
        }

        public ProjectTable DestinationTable
        {
            get { return destinationTable; }
            set { destinationTable = value; }
        }

        public ProjectTable SourceTable
        {
            get { return sourceTable; }
            set { sourceTable = value; }
        }

        public List<ProjectColumn> PrimaryKeys
        {
            get { return primaryKeys; }
            set { primaryKeys = value; }
        }

        public List<ProjectColumn> ForeignKeys
        {
            get { return foreignKeys; }
            set { foreignKeys = value; }
        }
    }

    /// <summary>
    /// DataSource stays null unless the table element carries a datasource attribute; a dimension
    /// table's Relations also collects relations nested deeper in its XML.
    /// </summary>
    public class ProjectTable
    {
        private string name;
        private int? id;
        private List<ProjectColumn> primaryKeys;
        private List<ProjectRelation> relations;
        private string dataSource;

        private ProjectTable(string name, int? id)
        {
            this.primaryKeys = new List<ProjectColumn>();
            this.relations = new List<ProjectRelation>();
            this.name = name;
            this.id = id;
            this.dataSource = null;
        }

        public static ProjectTable CreateInstance(string name, int? id)
        {
            return new ProjectTable(name, id);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        public int? Id
        {
            get { return id; }
            set { id = value; }
        }

        public List<ProjectColumn> PrimaryKeys
        {
            get { return primaryKeys; }
            set { primaryKeys = value; }
        }

        public List<ProjectRelation> Relations
        {
            get { return relations; }
            set { relations = value; }
        }
    }

    /// <summary>
    /// Enums and OrderByColumn are public fields; OrderByColumn is null unless the attribute XML
    /// has an orderby element.
    /// </summary>
    public class ProjectAttribute
    {
        public Accelerator.Utilities.EnumContainer Enums;
        public ProjectAttributeColumn OrderByColumn;

        private ProjectAttribute(string name)
        {
            this.Name = name;
            this.Columns = new List<ProjectAttributeColumn>();
            this.Enums = new Accelerator.Utilities.EnumContainer();
        }

        public static ProjectAttribute CreateInstance(string name)
        {
            return new ProjectAttribute(name);
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public UsageType Type { get; set; }
        public string ExtensionDimension { get; set; }
        public string ErpTableName { get; set; }
        public List<ProjectAttributeColumn> Columns { get; set; }
        public string DataSource { get; set; }
        public string DisplayFolder { get; set; }
        public Boolean Visible { get; set; }
    }

    /// <summary>
    /// The lists start empty and are replaced rather than cleared by Load, so lists obtained
    /// earlier through FactTables, Cubes or Dimensions keep their old contents.
    /// </summary>
    public class ProjectModelRepository
    {
        private static ProjectModelRepository instance;
        private List<ProjectDimension> projectDimensions;
        private List<ProjectFactTable> factTables;
        private List<ProjectCube> cubes;

        private ProjectModelRepository()
        {
            this.projectDimensions = new List<ProjectDimension>();
            this.factTables = new List<ProjectFactTable>();
            this.cubes = new List<ProjectCube>();
        }

        /// <summary>
        /// Construction only allocates empty lists, so nothing is read until Load is called.
        /// </summary>
        static ProjectModelRepository() //static constructor
        {
            instance = new ProjectModelRepository();
        }

        public static ProjectModelRepository Instance
        {
            get { return instance; }
        }

        public List<ProjectFactTable> FactTables
        {
            get { return factTables; }
        }

        public List<ProjectCube> Cubes
        {
            get { return cubes; }
        }

        /// <summary>
        /// Load assigns a fresh list before walking dimensions, so this finds only dimensions
        /// already added during the current Load.
        /// </summary>
        private ProjectDimension GetDimension(string name)
        {
            ProjectDimension projectDimension = this.projectDimensions.Where(x => x.Name == name).FirstOrDefault();

            return projectDimension;
        }

        /// <summary>
        /// Returns without changes when projectNode is null; otherwise the cube list is replaced
        /// even when no extensionmeasures element exists, which leaves it empty.
        /// </summary>
        private void LoadCubes(XmlNode projectNode)
        {
            if (projectNode != null)
            {
                cubes = new List<ProjectCube>();
                XmlNode cubesNode = projectNode.SelectSingleNode("extensionmeasures");
                if (cubesNode != null)
                {
                    foreach (XmlNode cubeNode in cubesNode.SelectNodes("cube"))
                    {
                        string name;
                        string displayName;
                        ExtensionCubeOrigin origin;

                        name = cubeNode.Attributes["name"].Value;

                        if (cubeNode.Attributes["displayname"] != null)
                        {
                            displayName = cubeNode.Attributes["displayname"].Value;
                        }
                        else
                        {
                            displayName = cubeNode.Attributes["name"].Value;
                        }

                        if (cubeNode.Attributes["origin"] != null)
                        {
                            // Only the exact text UserCreated selects UserCreated; every other
                            // value, including a different casing, becomes AutoCreated.
                            origin = cubeNode.Attributes["origin"].Value == ExtensionCubeOrigin.UserCreated.ToString() ? ExtensionCubeOrigin.UserCreated : ExtensionCubeOrigin.AutoCreated;
                        }
                        else
                        {
                            //ExtensionDocument will always create the "origin" attribute for cubes regardless of whether its predefined or user created.
                            //  However, during the upgrade we can get cubes that do not have the origin attribute (because the upgrade code doesn't change the document?)
                            //  In this case we have to assume its AutoCreated as this will be the most common scenario in upgrade cases.
                            origin = ExtensionCubeOrigin.AutoCreated;
                        }

                        ProjectCube projectCube = ProjectCube.CreateInstance(name, displayName, origin);
                        cubes.Add(projectCube);
                    }
                }
            }
        }

        /// <summary>
        /// Each facttable element must carry erptablename, extendable, logicalname, origin, state,
        /// type and cube attributes, or reading .Value throws; the list is replaced even when
        /// facttables is absent.
        /// </summary>
        private void LoadFactTables(XmlNode projectNode)
        {
            if (projectNode != null)
            {
                factTables = new List<ProjectFactTable>();
                XmlNode factTablesNode = projectNode.SelectSingleNode("facttables");
                if (factTablesNode != null)
                {
                    foreach (XmlNode factTableNode in factTablesNode.SelectNodes("facttable"))
                    {
                        string eRPTableName = factTableNode.Attributes["erptablename"].Value;
                        string extendable = factTableNode.Attributes["extendable"].Value;
                        string logicalName = factTableNode.Attributes["logicalname"].Value;
                        string origin = factTableNode.Attributes["origin"].Value;
                        string state = factTableNode.Attributes["state"].Value;
                        string type = factTableNode.Attributes["type"].Value;
                        string cube = factTableNode.Attributes["cube"].Value;

                        ProjectFactTable projectFactTable = new ProjectFactTable();
                        projectFactTable.ERPTableName = eRPTableName;
                        projectFactTable.Extendable = extendable;
                        projectFactTable.LogicalName = logicalName;
                        projectFactTable.Origin = origin;
                        projectFactTable.State = state;
                        projectFactTable.Type = type;
                        projectFactTable.Cube = cube;
                        projectFactTable.DataSource = factTableNode.Attributes["datasource"] != null ? factTableNode.Attributes["datasource"].Value.ToString() : null;

                        factTables.Add(projectFactTable);
                    }
                }
            }
        }

        /// <summary>
        /// Expects the project element itself, with an extensiondimensions child holding dimension
        /// elements that each have a cubeusages child; if either is missing, SelectNodes is called
        /// on null and throws.
        /// </summary>
        public void Load(XmlNode projectNode)
        {
            if (projectNode != null)
            {
                LoadFactTables(projectNode); // Load lookup list of fact tables
                LoadCubes(projectNode); // Load lookup list of cubes

                XmlNode dimensionsNode = projectNode.SelectSingleNode("extensiondimensions");
                // A second Load discards the first call's dimensions; a dimension name repeated in
                // one document reuses the earlier object and overwrites its flags.
                projectDimensions = new List<ProjectDimension>();
                foreach (XmlNode dimensionNode in dimensionsNode.SelectNodes("dimension"))
                {
                    bool relationsFound = false;
                    string name = dimensionNode.Attributes["name"].Value;
                    ProjectDimension projectDimension = GetDimension(name);
                    if (projectDimension == null)
                    {
                        projectDimension = ProjectDimension.CreateInstance(name);
                    }

                    // Both flags need exact text, origin "UserCreated" and type "Time"; a missing
                    // attribute gives false.
                    projectDimension.UserAdded = dimensionNode.Attributes["origin"] != null ? dimensionNode.Attributes["origin"].Value == "UserCreated" : false;
                    projectDimension.IsTime = dimensionNode.Attributes["type"] != null ? dimensionNode.Attributes["type"].Value == "Time" : false;

                    // displayname is required only for user-added dimensions; other dimensions
                    // keep a null DisplayName, or the earlier value when the object is reused.
                    if (projectDimension.UserAdded)
                    {
                        projectDimension.DisplayName = dimensionNode.Attributes["displayname"].Value;
                    }


                    // LoadTable returns null when schema/table is missing, which sends the
                    // dimension to the else branch, where it is listed without a table.
                    XmlNode schemaNode = dimensionNode.SelectSingleNode("schema/table");
                    ProjectTable projectTable = LoadTable(schemaNode);

                    if (projectTable != null)
                    {
                        if (projectTable.Name != null)
                        {
                            projectDimension.Table = projectTable;

                            // The descendant step picks relation elements at any depth below the
                            // schema table, so relations of joined tables in a snowflake chain are
                            // collected too, all into this dimension table's Relations list.
                            XmlNodeList relationNodes = schemaNode.SelectNodes("relations//relation");
                            foreach (XmlNode relationNode in relationNodes)
                            {
                                bool valid = true;
                                ProjectRelation projectRelation = ProjectRelation.CreateInstance();

                                
                                // A foreign key column without a name marks the whole relation
                                // invalid and stops reading its keys.
                                foreach (XmlNode fkNode in relationNode.SelectNodes("foreignkey/column"))
                                {
                                    ProjectColumn projectColumn = LoadColumn(fkNode, schemaNode.Attributes["name"].Value);
                                    if (projectColumn.Name == null)
                                    {
                                        valid = false;
                                        break;
                                    }
                                    projectRelation.ForeignKeys.Add(projectColumn);
                                }

                                if (valid)
                                {
                                    // The destination is the relation's own table child; if it is
                                    // missing, the relation is invalid.
                                    XmlNode destinationTableNode = relationNode.SelectSingleNode("table");
                                    ProjectTable destinationTable = LoadTable(destinationTableNode);
                                    if (destinationTable == null || destinationTable.Name == null)
                                    {
                                        valid = false;
                                    }
                                    else
                                    {
                                        projectRelation.DestinationTable = destinationTable;
                                        foreach (XmlNode pkNode in relationNode.SelectNodes("table/primarykey/column"))
                                        {
                                            ProjectColumn projectColumn = LoadColumn(pkNode, destinationTableNode.Attributes["name"].Value);
                                            if (projectColumn.Name == null)
                                            {
                                                valid = false;
                                                break;
                                            }
                                            projectRelation.PrimaryKeys.Add(projectColumn);
                                        }

                                        // Two levels up from a relation, through its relations
                                        // element, is the table that owns it: the dimension table
                                        // for direct relations, or the intermediate destination
                                        // table for a nested one, which becomes the chain's
                                        // source.
                                        XmlNode sourceTableNode = relationNode.ParentNode.ParentNode;

                                        ProjectTable sourceTable = LoadTable(sourceTableNode);
                                        if (sourceTable.Name == null)
                                        {
                                            valid = false;
                                        }
                                        else
                                        {
                                            projectRelation.SourceTable = sourceTable;
                                        }
                                    }
                                }

                                // Only fully resolved relations are kept; a relation that failed
                                // any check is dropped.
                                if (valid)
                                {
                                    relationsFound = true;
                                    projectTable.Relations.Add(projectRelation);
                                }

                            }

                            // Only add the dimension if we found actual relations - or there was no relations element in the first place producing a dimension with no relations.
                            if ((relationsFound == true || relationNodes.Count == 0) && ExistsProjectDimension(projectDimension.Name) == false)
                            {
                                // With two relation elements that both fail validation,
                                // relationsFound stays false and Count is 2, so the dimension is
                                // left out; the name check stops a repeated dimension element from
                                // being listed twice.
                                projectDimensions.Add(projectDimension);
                            }
                        }
                    }
                    else
                    {
                        // Dimensions without a schema table are listed once, whatever their
                        // relations.
                        if (ExistsProjectDimension(projectDimension.Name) == false)
                        {
                            projectDimensions.Add(projectDimension);
                        }
                    }

                    // Attributes and hierarchies are loaded even for dimensions left out of the
                    // list above; for a reused dimension they replace the earlier lists, while
                    // cube usages below are appended.
                    projectDimension.Attributes = LoadAttributes(dimensionNode);
                    projectDimension.Hierarchies = LoadHierarchies(dimensionNode);

                    XmlNodeList cubeUsageNodes = dimensionNode.SelectSingleNode("cubeusages").SelectNodes("cubeusage");
                    foreach (XmlNode cubeUsageNode in cubeUsageNodes)
                    {
                        string cubeName = cubeUsageNode.Attributes["cube"].Value;
                        // This Enum.Parse call is case-sensitive, so usage must match a
                        // ViaUsageType name exactly or it throws ArgumentException.
                        ViaUsageType viaUsage = (ViaUsageType)Enum.Parse(typeof(ViaUsageType), cubeUsageNode.Attributes["usage"].Value);
                        ProjectCubeUsage projectCubeUsage = new ProjectCubeUsage();
                        projectCubeUsage.CubeName = cubeName;
                        projectCubeUsage.CubeUsage = viaUsage;

                        //Currently there is introduced a new attribute called "facttable" on cubeusage element. If the cube dimension differs the naming convention {dim}_fact then this could be replaced by the correct name.
                        //This is not the complete solution though since the facttable relation, the measuregroup, and the dimensionrelation in the cube componentsmodel should also be added.
                        if (cubeUsageNode.Attributes["facttable"] != null)
                        {
                            projectCubeUsage.FactTable = cubeUsageNode.Attributes["facttable"].Value;
                        }
                        //Added for cases like lookup and binding tables - where data source actually comes from test model but we want to image same data building up model
                        //Also for cases where some erp data sits in maindata model, e.g. item and then we want to expand that without changing the basic model - this attribute could help off - see 822510-205 for an example
                        if (cubeUsageNode.Attributes["datasource"] != null)
                        {
                            projectCubeUsage.FactTableDataSource = cubeUsageNode.Attributes["datasource"].Value;
                        }


                        // If it is not set it is just empty - so we don't have to consider the case where via is not "via dimension"
                        projectCubeUsage.ViaDimension = viaUsage == ViaUsageType.ViaDimension ? cubeUsageNode.Attributes["localdimension"].Value : "";


                        if (cubeUsageNode.Attributes["cubedimension"] != null)
                        { // For backward compatibility we can only use the cubedimensions as an optional value
                            projectCubeUsage.CubeDimension = cubeUsageNode.Attributes["cubedimension"].Value;
                        }
                        else
                        {
                            projectCubeUsage.CubeDimension = dimensionNode.Attributes["name"].Value;
                        }

                        // Each join reads its first table child, which needs a sourceerpname
                        // attribute, and takes the column joins from that table's columnjoin
                        // children.
                        foreach (XmlNode joinNode in cubeUsageNode.SelectNodes("join"))
                        {
                            var joinTableNode = joinNode.SelectSingleNode("table");
                            string sourceErpTableName = joinTableNode.Attributes["sourceerpname"].Value;
                            ProjectCubeUsageJoin projectCubeUsageJoin = new ProjectCubeUsageJoin();
                            projectCubeUsageJoin.SourceErpTableName = sourceErpTableName;

                            if (joinTableNode.Attributes["datasource"] != null)
                            {
                                projectCubeUsageJoin.SourceErpTableDataSource = joinTableNode.Attributes["datasource"].Value;
                            }
                            // The join is added before its column joins are filled; since the list
                            // holds the same object, those additions still appear through Joins.
                            projectCubeUsage.Joins.Add(projectCubeUsageJoin);

                            foreach (XmlNode columnJoinNode in joinTableNode.SelectNodes("columnjoin"))
                            {
                                ProjectCubeUsageColumnJoin projectCubeUsageColumnJoin = new ProjectCubeUsageColumnJoin();
                                projectCubeUsageColumnJoin.SourceErpColumn = columnJoinNode.Attributes["sourceerpcolumn"].Value;
                                projectCubeUsageJoin.ColumnJoins.Add(projectCubeUsageColumnJoin);
                            }
                        }
                        projectDimension.CubeUsages.Add(projectCubeUsage);
                    }
                }
            }
        }

        /// <summary>
        /// Exact name match against the dimensions added so far in the current Load.
        /// </summary>
        private bool ExistsProjectDimension(string name)
        {
            ProjectDimension projectDimension = this.projectDimensions.Where(x => x.Name == name).FirstOrDefault();

            return projectDimension != null;
        }

        /// <summary>
        /// The name attribute is required; id and sqlcolid are optional, but when present they must
        /// parse as integers or int.Parse throws FormatException.
        /// </summary>
        private ProjectColumn LoadColumn(XmlNode columnNode, string tablename)
        {
            string name = columnNode.Attributes["name"].Value;
            int? id = columnNode.Attributes["id"] == null ? null : (int?)int.Parse(columnNode.Attributes["id"].Value);
            int? sqlId = columnNode.Attributes["sqlcolid"] == null ? null : (int?)int.Parse(columnNode.Attributes["sqlcolid"].Value);

            return ProjectColumn.CreateInstance(name, id, sqlId);


        }

        /// <summary>
        /// Returns null when tableNode is null; otherwise name is required, id is optional, and
        /// primary key columns are read from primarykey/column children in document order.
        /// </summary>
        private ProjectTable LoadTable(XmlNode tableNode)
        {
            if (tableNode != null)
            {
                string name = tableNode.Attributes["name"].Value;
                int? id = tableNode.Attributes["id"] == null ? null : (int?)int.Parse(tableNode.Attributes["id"].Value);
                ProjectTable projectTable = ProjectTable.CreateInstance(name, id);

                XmlAttribute dataSource = tableNode.Attributes["datasource"];
                if (dataSource != null)
                {
                    projectTable.DataSource = dataSource.Value;
                }

                XmlNode keyNode = tableNode;
                foreach (XmlNode columnNode in keyNode.SelectNodes("primarykey/column"))
                {
                    ProjectColumn projectColumn = LoadColumn(columnNode, name);
                    if (projectColumn == null)
                    {
                        projectTable = null;
                        break;
                    }
                    projectTable.PrimaryKeys.Add(projectColumn);
                }
                return projectTable;
            }
            return null;
        }

        public List<ProjectDimension> Dimensions
        {
            get { return projectDimensions; }
            set { projectDimensions = value; }
        }

        /// <summary>
        /// First dimension in the current list whose Name equals name exactly, or null.
        /// </summary>
        public ProjectDimension FindExternalDimension(string name)
        {
            ProjectDimension foundDimension = null;

            foreach (ProjectDimension dimension in this.projectDimensions)
            {
                if (dimension.Name == name)
                {
                    foundDimension = dimension;
                    break;
                }
            }
            return foundDimension;
        }

        
        /// <summary>
        /// Returns true if the cube is more two version 3.9.2, meaning that we have removed the cube rename option - where configuring the cube name it is possible - and replaced it with a display name option i.e. friendlyname
        /// Everything below 3.9.2 has no friendlyname and therefore can be renamed.
        /// </summary>
        /// <returns>true if the cube is a user created cube from version 3.9.2 and above</returns>
        public bool IsCubeUserCreated(string cubeName)
        {
            // True only when a cube with this exact name has UserCreated origin; an unknown name,
            // or a call before Load, gives false.
            bool isUserCreated = false;
                    foreach (ProjectCube _cube in cubes)
                    {
                        if (_cube.Name == cubeName && _cube.Origin == ExtensionCubeOrigin.UserCreated)
                        {
                            isUserCreated = true;
                            break;
                        }
                    }
            return isUserCreated;
        }

        /// <summary>
        /// Used to get the current cube opened as the parameter value should be ignored from now on - use cubename instead
        /// </summary>
        public ProjectCube GetCube(string cubeName)
        {
            // First cube with this exact name from the last LoadCubes, or null.
            ProjectCube pcube = null;
            foreach (ProjectCube cube in cubes)
            {
                if (cube.Name == cubeName)
                {
                    pcube = cube;
                    break;
                }
            }
            return pcube;
        }

        /// <summary>
        /// Each extensionattribute element needs name, displayname, erptable and extensiondimension
        /// attributes, or reading .Value throws.
        /// </summary>
        private List<ProjectAttribute> LoadAttributes(XmlNode dimensionNode)
        {
            List<ProjectAttribute> attributes = new List<ProjectAttribute>();
            if (dimensionNode != null)
            {
                foreach (XmlNode attributeNode in dimensionNode.SelectNodes("extensionattribute"))
                {
                    string name = attributeNode.Attributes["name"].Value;
                    string displayName = attributeNode.Attributes["displayname"].Value;
                    string erpTable = attributeNode.Attributes["erptable"].Value;

                    string extensionDimension = attributeNode.Attributes["extensiondimension"].Value;
                    XmlAttribute visible = attributeNode.Attributes["visible"];
                    // Visible is true when the attribute is absent or exactly "True"; "true" or
                    // "False" gives false.
                    Boolean isVisible = visible == null || visible.Value == "True" ? true : false;
                    XmlAttribute datasource = attributeNode.Attributes["datasource"];
                    XmlAttribute displayFolder = attributeNode.Attributes["displayfolder"];
                    UsageType attrType = UsageType.Regular;

                    ProjectAttribute projectAttribute = ProjectAttribute.CreateInstance(name);
                    projectAttribute.DisplayName = displayName;
                    projectAttribute.ErpTableName = erpTable;
                    projectAttribute.ExtensionDimension = extensionDimension;
                    projectAttribute.Visible = isVisible;

                    if (attributeNode.Attributes["type"] != null)
                    {
                        // The type is parsed ignoring case, so "key" gives Key; with no type
                        // attribute the attribute stays Regular.
                        attrType = (UsageType)Enum.Parse(typeof(UsageType), attributeNode.Attributes["type"].Value, true);
                    }
                    projectAttribute.Type = attrType;
                    if (datasource != null) { projectAttribute.DataSource = datasource.Value; };
                    if (displayFolder != null) { projectAttribute.DisplayFolder = displayFolder.Value; };

                    // The attribute is listed before its columns, enums and order-by are filled;
                    // since it is the same object, those values still reach the returned list.
                    attributes.Add(projectAttribute);

                    // Loading changes the source XML: a legacy column attribute, such as
                    // column="ItemId", becomes a columns/column element named ItemId when no
                    // column element exists yet, so the loop below picks it up; existing column
                    // elements take precedence and the attribute is then ignored.
                    XmlAttribute columnAttribute = attributeNode.Attributes["column"];
                    if (columnAttribute != null)
                    {
                        XmlNode newColumn = attributeNode.OwnerDocument.CreateElement("column");
                        XmlAttribute columnName = attributeNode.OwnerDocument.CreateAttribute("name");
                        columnName.Value = columnAttribute.Value;
                        newColumn.Attributes.Append(columnName);

                        if (attributeNode.SelectSingleNode("columns") == null)
                        {
                            XmlNode newColumns = attributeNode.OwnerDocument.CreateElement("columns");
                            newColumns.AppendChild(newColumn);
                            attributeNode.AppendChild(newColumns);
                        }
                        else if (attributeNode.SelectSingleNode("columns/column") == null)
                        {
                            attributeNode.SelectSingleNode("columns").AppendChild(newColumn);
                        }
                    }
                    
                    foreach (XmlNode columnNode in attributeNode.SelectNodes("columns/column"))
                    {
                        string colName = columnNode.Attributes["name"].Value;
                        ProjectAttributeColumn pcolumn = ProjectAttributeColumn.CreateInstance(colName);
                        projectAttribute.Columns.Add(pcolumn);
                    }

                    XmlNode enumNode = attributeNode.SelectSingleNode("enums");
                    if (enumNode != null)
                    {
                        foreach (XmlNode enumEntryNode in enumNode.SelectNodes("enum"))
                        {
                            // Each enum entry needs id and text; Convert.ToInt32 throws
                            // FormatException when id is not numeric.
                            projectAttribute.Enums.AddEnum(Convert.ToInt32(enumEntryNode.Attributes["id"].Value), enumEntryNode.Attributes["text"].Value);
                        }
                    }

                    projectAttribute.OrderByColumn = null;
                    XmlNode orderByNode = attributeNode.SelectSingleNode("orderby");
                    if (orderByNode != null)
                    {
                        // The orderby element must carry a name attribute, which becomes the
                        // single order-by column.
                        projectAttribute.OrderByColumn = ProjectAttributeColumn.CreateInstance(orderByNode.Attributes["name"].Value);
                    }
                }
            }
            return attributes;
        }


        /// <summary>
        /// Each extensionhierarchy element needs name and displayname; displayfolder is optional,
        /// and levels come from levels/level attributename values in document order.
        /// </summary>
        private List<ProjectHierarchy> LoadHierarchies(XmlNode dimensionNode)
        {
            List<ProjectHierarchy> hierarchies = new List<ProjectHierarchy>();
            if (dimensionNode != null)
            {
               
                foreach (XmlNode hierarchyNode in dimensionNode.SelectNodes("extensionhierarchy"))
                {
                    string name = hierarchyNode.Attributes["name"].Value;
                    string displayName = hierarchyNode.Attributes["displayname"].Value;

                    ProjectHierarchy projectHierarchy = ProjectHierarchy.CreateInstance(name);
                    projectHierarchy.DisplayName = displayName;


                    XmlAttribute displayFolder = hierarchyNode.Attributes["displayfolder"];
                    if (displayFolder != null)
                    {
                        projectHierarchy.DisplayFolder = displayFolder.Value;
                    }


                    foreach (XmlNode levelNode in hierarchyNode.SelectNodes("levels/level"))
                    {
                        projectHierarchy.Levels.Add(levelNode.Attributes["attributename"].Value);
                    }

                    hierarchies.Add(projectHierarchy);

                }
            }

            return hierarchies;
        }

        /// <summary>
        /// Matches on ERPTableName, not LogicalName, returning the first match from the last
        /// LoadFactTables, or null.
        /// </summary>
        public ProjectFactTable GetProjectFactTableByName(string name)
        {
            ProjectFactTable foundProjectFactTable = null;
            foreach (ProjectFactTable projectFactTable in factTables)
            {
                if (projectFactTable.ERPTableName == name)
                {
                    foundProjectFactTable = projectFactTable;
                    break;
                }
            }
            return foundProjectFactTable;
        }
    }
}
