/*
 * A singleton that looks up a column's declared type in DataWarehouse.xml, which is located
 * through CascadingFolder on every call. Both methods run the same search: they walk the table
 * elements under datawarehouse in order, take the first table whose name equals the requested one,
 * then walk its column children until a name matches. GetColumnDataTypeString returns the raw type
 * attribute. GetColumnDataType turns that attribute into an SMO DataType. Each method also fetches
 * the SMO database named by GlobalsRegistry and builds a Table object from each XML table name,
 * which it then compares.
 */
namespace Accelerator.Core.Modifiers.GenericDimensions
{
    using System;
    using System.Linq;
    using Microsoft.SqlServer.Management.Smo;
    using Microsoft.SqlServer.Management.Common;
    using System.Data.SqlClient;
    using System.Xml;
    using MELMETIX.Corelib;

    public class DatabaseHelper
    {
        private static DatabaseHelper instance = null;

        /// <summary>
        /// The static constructor creates the single instance once, before Instance is first read.
        /// </summary>
        static DatabaseHelper()
        {
            instance = new DatabaseHelper();
        }

        private DatabaseHelper()
        {
        }

        public static DatabaseHelper Instance
        {
            get
            {
                return instance;
            }

        }

        /// <summary>
        /// Returns the type attribute exactly as written in the XML. It returns nvarchar when the
        /// table or column is not found.
        /// </summary>
        public string GetColumnDataTypeString(string tablename, string columnname)
        {
            string returnvalue = "nvarchar";

            Microsoft.SqlServer.Management.Smo.Database db = null;

            db = GlobalsRegistry.GetSmoServer().Databases[GlobalsRegistry.Data.SsdeDatabaseName];

            bool found = false;
            int count = 0;
            int innercount = 0;

            XmlDocument dwxml = new XmlDocument();
            dwxml.Load(CascadingFolder.Instance.GetFile("DataWarehouse.xml").FullName);

            XmlNodeList tables = dwxml.SelectNodes("/datawarehouse/table");

            while (found == false && count < tables.Count)
            {
                XmlNode table = tables[count];
                Table t = new Table(db, MELMETIX.Corelib.XmlEx.Value(table, "@name"));

                if (t.Name == tablename)
                {
                    XmlNodeList columns = table.SelectNodes("column");

                    while (found == false && innercount < columns.Count)
                    {
                        XmlNode column = columns[innercount];

                        // The name comparison is exact and case-sensitive. Setting found ends both
                        // loops.
                        if (MELMETIX.Corelib.XmlEx.Value(column, "@name") == columnname)
                        {
                            found = true;
                            returnvalue = MELMETIX.Corelib.XmlEx.Value(column, "@type");



                            break;

                        }

                        innercount++;
                    }


                }

                count++;
            }

            return returnvalue;
        }

        public DataType GetColumnDataType(string tablename, string columnname)
        {
            Microsoft.SqlServer.Management.Smo.Database db = null;

            db = GlobalsRegistry.GetSmoServer().Databases[GlobalsRegistry.Data.SsdeDatabaseName];

            bool found = false;
            int count = 0;
            int innercount = 0;

            XmlDocument dwxml = new XmlDocument();
            dwxml.Load(CascadingFolder.Instance.GetFile("DataWarehouse.xml").FullName);

            XmlNodeList tables = dwxml.SelectNodes("/datawarehouse/table");

            // When the table or column is not found, the result stays NVarChar(100).
            int len = 100;


            DataType d = DataType.NVarChar(len);

            while (found == false && count < tables.Count)
            {
                XmlNode table = tables[count];
                Table t = new Table(db, MELMETIX.Corelib.XmlEx.Value(table, "@name"));

                if (t.Name == tablename)
                {
                    XmlNodeList columns = table.SelectNodes("column");

                    while (found == false && innercount < columns.Count)
                    {
                        XmlNode column = columns[innercount];

                        if (MELMETIX.Corelib.XmlEx.Value(column, "@name") == columnname)
                        {
                            found = true;
                            string datatype = MELMETIX.Corelib.XmlEx.Value(column, "@type");

                            switch (datatype)
                            {
                                case "nvarchar":
                                case "varchar":
                                    d =  DataType.NVarChar(int.Parse(MELMETIX.Corelib.XmlEx.Value(column, "@length")));
                                    break;
                                case "decimal":
                                    d =  DataType.Decimal(int.Parse(MELMETIX.Corelib.XmlEx.Value(column, "@scale")), int.Parse(MELMETIX.Corelib.XmlEx.Value(column, "@precision")));
                                    break;
                                case "datetime":
                                    d =  DataType.DateTime;
                                    break;
                                case "int":
                                case "tinyint":
                                    d =  DataType.Int;
                                    break;
                                case "bigint":
                                    d =  DataType.BigInt;
                                    break;
                                default:
                                    throw new Exception("Unhandled data type: " + datatype);
                            }

                            break;

                        }

                        innercount++;
                    }


                }

                count++;
            }

            return d;

        }
    }
}
