/*
 * Builds a list of data source view tables, each holding the relationships in which it is the
 * source, and shares it through one static instance created when the type is first used.
 * RefreshRepository chooses its input by the registry's platform name. The InMemory platform reads
 * the table relations in the global in-memory model XML. Any other platform reads the data source
 * view schema inside the cube database XMLA file. Both branches produce the same table and
 * relationship shape, so name lookups over Tables work the same for either input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Accelerator.Registry;
using System.IO;
using Accelerator.Utilities;

namespace Accelerator.Core.DSVModel
{
    // This class has been added as a fix to enable the ability to determine wether or not a dimension is snowflake or not.
    // Snowflake dimensions have the ability to contain two DimensionRelations i.e. a dimension can have relations to tablename1 and tablename2
    // This has required the introduction of DSVTable.cs and DSVRelationship.cs classes in addition to this class.
    public class DSVModelRepository
    {
        /// <summary>
        /// File name passed to CascadingFolder to locate the cube database definition; it is only
        /// read when the platform name is not InMemory.
        /// </summary>
        private const string CUBEXMLFILE = "CubeDatabase.xmla";

        /// <summary>
        /// Set only by the XMLA branch of RefreshRepository; the InMemory branch leaves these two
        /// fields as they were.
        /// </summary>
        private XmlNamespaceManager nsMgr;
        private XmlDocument cubeDatabaseXml;

        /// <summary>
        /// RefreshRepository assigns a new list on every call, so a reference taken earlier from
        /// Tables keeps the old contents.
        /// </summary>
        private List<DSVTable> tables;

        private static DSVModelRepository instance;

        private DSVModelRepository()
        {
            this.RefreshRepository();
        }

        /// <summary>
        /// Runs once before the first use of the type; because the private constructor loads the
        /// model, any file or XML error raised here reaches callers wrapped in a
        /// TypeInitializationException.
        /// </summary>
        static DSVModelRepository() //static constructor
        {
            instance = new DSVModelRepository();
        }

        public List<DSVTable> Tables
        {
            get { return tables; }
        }

        public static DSVModelRepository Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Linear scan with an exact, case-sensitive string comparison; the first table whose
        /// DSVName equals name wins.
        /// </summary>
        public DSVTable FindTableFromDestination(string name)
        {
            DSVTable foundTable = new DSVTable();
            foreach (DSVTable table in tables)
            {
                if (table.DSVName == name)
                {
                    foundTable = table;
                    break;
                }
            }
            if (foundTable.DSVName == null)
                return null;
            else
                return foundTable;
        }

        /// <summary>
        /// Each table is appended to the list before its relationships are read and attached, so
        /// the list follows the document order of the table elements in both branches.
        /// </summary>
        public void RefreshRepository()
        {
            tables = new List<DSVTable>();
            // Exact, case-sensitive comparison; every other platform name takes the XMLA branch
            // below.
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                // Each table element becomes one DSVTable whose DSV, friendly and database names
                // all come from its name attribute, with an empty schema name; a missing name
                // attribute throws on .Value.
                foreach (XmlNode tableNode in GlobalsRegistry.Instance.InMemoryXml.SelectNodes("inMemoryModel/datamodel/analysisDatabase/tablerelations/table"))
                {
                    DSVTable table = new DSVTable();
                    table.DSVName = tableNode.Attributes["name"].Value.ToString();
                    table.FriendlyName = tableNode.Attributes["name"].Value.ToString();
                    table.SchemaName = "";
                    table.DBTableName = tableNode.Attributes["name"].Value.ToString();
                    table.TableType = "Table";

                    tables.Add(table);

                    // Each join becomes a relationship from this table to its detailtable, named
                    // by joining the two names with an underscore, so table sales joined to
                    // detailtable customer gives "sales_customer".
                    foreach (XmlNode relationNode in tableNode.SelectNodes("join"))
                    {
                        DSVRelationship relationship = new DSVRelationship();
                        relationship.Name = tableNode.Attributes["name"].Value.ToString()+"_"+relationNode.Attributes["detailtable"].Value.ToString();
                        relationship.SourceTable = tableNode.Attributes["name"].Value.ToString();
                        relationship.DestinationTable = relationNode.Attributes["detailtable"].Value.ToString();
                        XmlNodeList columns = relationNode.SelectNodes("joincolumn");
                        relationship.IsLogical = true;// Relationships that were in Analysis Result Sets "table_s_" i.e. dim_date are reversed prior to 7.4.0 but the other ARS add them in their original forward relationship creating duplicate relations. For this reason DSVs from 7.3.4 or lower are to be duplicated within the same accelerator model meaning that the relation PRKeys can no longer be reversed.
                        // Master and detail columns are appended together, so SourceKeys[i] and
                        // DestinationKeys[i] always describe the same column pair.
                        foreach (XmlNode columnNode in columns)
                        {
                            relationship.SourceKeys.Add(columnNode.Attributes["master"].Value.ToString());
                            relationship.DestinationKeys.Add(columnNode.Attributes["detail"].Value.ToString());
                        }
                        table.Relationships.Add(relationship);
                    }
                }
            }
            else
            {
                cubeDatabaseXml = new XmlDocument();
                // The located file is loaded by its full path, so it must exist where
                // CascadingFolder points or Load throws.
                FileInfo cubeXmlFile = CascadingFolder.Instance.GetFile(CUBEXMLFILE);

                cubeDatabaseXml.Load(cubeXmlFile.FullName);

                nsMgr = new XmlNamespaceManager(cubeDatabaseXml.NameTable);
                // Binding the xmla prefix to the root element's own namespace lets the XPath below
                // match whatever namespace the document declares; the other three prefixes map
                // fixed URIs used by the schema and property attributes.
                nsMgr.AddNamespace("xmla", cubeDatabaseXml.DocumentElement.NamespaceURI);
                nsMgr.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
                nsMgr.AddNamespace("msprop", "urn:schemas-microsoft-com:xml-msprop");
                nsMgr.AddNamespace("msdata", "urn:schemas-microsoft-com:xml-msdata");
                // Selects each table element declared in the data source view's embedded XML
                // schema; each one needs name plus the four msprop attributes read below, or
                // reading .Value throws.
                XmlNodeList dsvLogicalTableNodes = cubeDatabaseXml.SelectNodes("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:DataSourceViews/xmla:DataSourceView/xmla:Schema/xs:schema/xs:element/xs:complexType/xs:choice/xs:element", nsMgr);

                foreach (XmlNode logicalTableNode in dsvLogicalTableNodes)
                {
                    DSVTable table = new DSVTable();
                    table.DSVName = logicalTableNode.Attributes["name"].Value;
                    table.FriendlyName = logicalTableNode.Attributes["msprop:FriendlyName"].Value;
                    table.SchemaName = logicalTableNode.Attributes["msprop:DbSchemaName"].Value;
                    table.DBTableName = logicalTableNode.Attributes["msprop:DbTableName"].Value;
                    table.TableType = logicalTableNode.Attributes["msprop:TableType"].Value;
                    tables.Add(table);
                    // Go back to root document
                    XmlNodeList dsvRelationship = cubeDatabaseXml.SelectNodes("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:DataSourceViews/xmla:DataSourceView/xmla:Schema/xs:schema/xs:annotation/xs:appinfo/msdata:Relationship[@msdata:child='" + table.DSVName + "']", nsMgr);
                    // The query above keeps only relationship annotations whose msdata:child
                    // equals this table's DSVName, so each relationship lands on its child table,
                    // with the child as source and the parent as destination.
                    foreach (XmlNode relationshipNode in dsvRelationship)
                    {
                        DSVRelationship relationship = new DSVRelationship();
                        relationship.Name = relationshipNode.Attributes["name"].Value;

                        relationship.SourceTable = relationshipNode.Attributes["msdata:child"].Value;
                        relationship.DestinationTable = relationshipNode.Attributes["msdata:parent"].Value;

                        // Compound keys are space-separated, so childkey "A B" with parentkey "X
                        // Y" gives SourceKeys [A, B] and DestinationKeys [X, Y], paired by
                        // position.
                        relationship.SourceKeys.AddRange(relationshipNode.Attributes["msdata:childkey"].Value.Split(' '));
                        relationship.DestinationKeys.AddRange(relationshipNode.Attributes["msdata:parentkey"].Value.Split(' '));
                        // Only the exact text "True" marks a relationship as logical; "true" or
                        // any other value gives false.
                        relationship.IsLogical = (relationshipNode.Attributes["msprop:IsLogical"].Value == "True");
                        table.Relationships.Add(relationship);
                    }
                }
            }
        }
    }
}
