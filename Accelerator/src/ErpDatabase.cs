/*
 * Provides the shared base for source databases. Subclasses supply table listing and reading.
 * Connection work, SQL and schema queries, and connection strings are passed to an ErpDriver,
 * which must be set with SetDriver before any of them run. Column types follow a fixed chain:
 * ConvertOleDbType or ConvertOdbcDbType maps a source type to an InternalDBDatatype with a
 * bucketed length or a fixed precision. RenameDataTypeNameToSSISType then turns its name into an
 * Integration Services type name, and Enum.Parse resolves that name to a DataType or
 * SSISVirtualRuntimeDataType. Types outside the known lists are written to the XML log and raise
 * an exception.
 */
namespace Accelerator
{
    using Accelerator.ERP_Database;
    using Accelerator.Utilities;
    using Microsoft.SqlServer.Dts.Runtime.Wrapper;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Diagnostics;

    /// <summary>
    /// Marked serializable, so the fields below, including the driver and connection references,
    /// form part of every subclass instance's serialized state.
    /// </summary>
    [Serializable]
    public abstract class ErpDatabase
    {
        /* Protected variables */
        protected System.Data.Common.DbConnection connection;
        /// <summary>
        /// Backing value for UniqueID. It stays empty until the getter first runs or a caller
        /// assigns a value.
        /// </summary>
        protected string uniqueID;
        protected string collation;
        /// <summary>
        /// Starts as an empty list, but the Tables setter accepts any value, including null, so
        /// readers cannot assume a non-null list after an assignment.
        /// </summary>
        protected List<ErpTable> tables = new List<ErpTable>();

        /// <summary>
        /// Null until SetDriver is called. Every member that delegates to the driver dereferences
        /// it without a check, so those members throw NullReferenceException before then.
        /// </summary>
        protected Accelerator.Drivers.ErpDriver driver;

        /// <summary>
        /// Only subclasses can construct an instance, and a new instance has no driver yet.
        /// </summary>
        protected ErpDatabase()
        {
        }

        /// <summary>
        /// Gets the driver used to connect to the ERP.
        /// </summary>

        public Accelerator.Drivers.ErpDriver Driver
        {
            get
            {
                return driver;
            }

        }
        /// <summary>
        /// Replaces the driver outright. Later calls such as GetConnection, ExecuteSql and
        /// TestConnection use the new driver's connection and queries.
        /// </summary>
        public void SetDriver(Accelerator.Drivers.ErpDriver driver)
        {
            this.driver = driver;
        }

        public List<ErpTable> Tables
        {
            get { return tables; }
            set { tables = value; }

        }
        /// <summary>
        /// </summary>
        /// Gets or sets the UniqueID used for Nodes etc...
        public string UniqueID
        {
            get
            {
                // Reading never yields null or empty: HandleUniqueID assigns a new GUID string on
                // the first read and returns that same value afterwards.
                return HandleUniqueID();
            }
            // Assigning null or empty makes the next read generate a fresh GUID instead of
            // returning the empty value.
            set { uniqueID = value; }
        }

        /// <summary>
        /// </summary>
        /// Gets or sets the collation.
        public string Collation
        {
            get { return collation; }
            set { collation = value; }
        }

        public System.Type ConnectionType
        {
            // Depends on the driver, so reading it before SetDriver throws.
            get { return driver.ConnectionType; }
        }

        public virtual System.Data.Common.DbConnection GetConnection()
        {
            // Returns the driver's connection object rather than the protected connection field;
            // overrides may supply a different connection.
            return driver.DatabaseConnection;
        }



        /// <summary>
        /// Writes an Information entry to the Windows Application log under a fixed source name,
        /// creating that source on first use.
        /// </summary>
        public void LogToEventViewer(string message)
        {
            try
            {
                string sourceName = "MELMETIX BI Accelerator";
                string logName = "Application";
                // SourceExists and CreateEventSource need rights to the event log registry. If
                // they or WriteEntry fail, the empty catch drops the message, so logging never
                // interrupts the caller.
                if (!EventLog.SourceExists(sourceName))
                {
                    EventLog.CreateEventSource(sourceName, logName);
                }
                EventLog.WriteEntry(sourceName, message, EventLogEntryType.Information);
            }
            catch
            {

            }

        }



        /// <summary>
        /// Subclasses return table names; includeViews asks for views as well.
        /// </summary>
        public abstract List<string> GetTables(bool includeViews);
        /// <summary>
        /// ColumnExists and TableAdoName both expect this to return null for an unknown table, or
        /// else an ErpTable carrying Catalog, Schema and Name.
        /// </summary>
        public abstract ErpTable ReadTable(string TableName);

        /// <summary>
        /// Reports reachability as a flag plus a message instead of throwing. The message stays
        /// empty on success and holds the exception text on failure.
        /// </summary>
        public virtual bool TestConnection(out string message)
        {
            message = "";
            bool success = true;
            try
            {
                driver.DatabaseConnection.Open();
            }

            catch (Exception ex)
            {
                success = false;
                message = ex.Message;
            }
            finally
            {
                // Runs whether or not Open succeeded, so the connection always ends up closed,
                // even if it was already open before the call.
                driver.DatabaseConnection.Close();
            }

            return success;
        }

        /// <summary>
        /// Reads the OLE DB "Catalogs" schema collection and returns each row's CATALOG_NAME, in
        /// the order the driver returns the rows.
        /// </summary>
        public virtual List<string> GetDatabaseNames()
        {
            DataTable dtSchema = driver.ExecuteSchemaQuery("Catalogs");
            // A null schema table becomes an exception with a translated UI message. Callers
            // therefore get either a list, possibly empty, or an exception, never null.
            if (dtSchema == null)
                throw new Exception(Translator.TranslateUI("QueryDataSourceError", new LangContext[1]));

            List<string> result = new List<string>();
            if (dtSchema != null)
            {

                foreach (System.Data.DataRow row in dtSchema.Rows)
                {
                    result.Add(row["CATALOG_NAME"].ToString());
                }

            }
            return result;
        }

        /// <summary>
        /// Calls ReadTable on every call, so checking several columns of one table repeats the
        /// table read. An unknown table gives false rather than an exception.
        /// </summary>
        public virtual bool ColumnExists(string TableName, string ColumnName)
        {
            bool exists = false;

            ErpTable table = ReadTable(TableName);
            if (table != null)
            {
                exists = table.ColumnExist(ColumnName);
            }

            return exists;
        }

        /// <summary>
        /// Builds a quoted three-part name from what ReadTable returns. For example, catalog SALES,
        /// schema dbo and table ORDERS give "SALES"."dbo"."ORDERS". If ReadTable returns null, the
        /// property access throws NullReferenceException.
        /// </summary>
        public virtual string TableAdoName(string TableName)
        {
            ErpTable table = ReadTable(TableName);
            return string.Format("\"{0}\".\"{1}\".\"{2}\"", table.Catalog, table.Schema, table.Name);
        }

        public virtual string ColumnAdoName(string ColumnName)
        {
            // Wraps the name in double quotes exactly as given, so Amount becomes "Amount",
            // matching the quoting TableAdoName uses.
            return "\"" + ColumnName + "\"";
        }

        public virtual System.Data.DataTable PreviewTable(string tableName, string columName)
        {
            // The base returns null and subclasses that support previews override it, so callers
            // must handle a null result.
            return null;
        }


        /* Static methods */
        public static System.Data.OleDb.OleDbType ConvertAttributeType(System.Type type)
        {
            // Maps a CLR column type to an OLE DB type by its full name. Int16 and Int32 both
            // become Integer, Decimal becomes Double, and TimeSpan shares Date with DateTime. Any
            // other type is logged and then rejected with an exception, so Empty is never
            // returned; a null type throws when FullName is read.
            System.Data.OleDb.OleDbType result = System.Data.OleDb.OleDbType.Empty;

            switch (type.FullName)
            {
                case "System.String":
                    result = System.Data.OleDb.OleDbType.WChar;
                    break;

                case "System.Int32":
                case "System.Int16":
                    result = System.Data.OleDb.OleDbType.Integer;
                    break;

                case "System.Int64":
                    result = System.Data.OleDb.OleDbType.BigInt;
                    break;

                case "System.Byte[]":
                    result = System.Data.OleDb.OleDbType.Binary;
                    break;

                case "System.Double":
                    result = System.Data.OleDb.OleDbType.Double;
                    break;

                case "System.DateTime":
                    result = System.Data.OleDb.OleDbType.Date;
                    break;

                case "System.Boolean":
                    result = System.Data.OleDb.OleDbType.Boolean;
                    break;

                case "System.TimeSpan":
                    result = System.Data.OleDb.OleDbType.Date;
                    break;

                case "System.Decimal":
                    result = System.Data.OleDb.OleDbType.Double;
                    break;

                case "System.GUID":
                case "System.Guid":
                    result = System.Data.OleDb.OleDbType.Guid;
                    break;

                default:
                    GlobalsRegistry.XmlLog.Log("Unknown data type: " + type.ToString(), LogType.Error, false, false);
                    throw new Exception("BIA: Unknown datatype: " + type.ToString());

            }

            return result;
        }

        /* Static methods */
        public static System.Data.OleDb.OleDbType ConvertInternalToOleDbType(InternalDBDatatype datatype)
        {
            // Maps an internal type name to an OLE DB type. Matching is case-sensitive, so
            // "NVARCHAR" falls to the default, which logs and throws.
            System.Data.OleDb.OleDbType result = System.Data.OleDb.OleDbType.Empty;

            switch (datatype.Datatype)
            {
                case "nvarchar":
                    result = System.Data.OleDb.OleDbType.WChar;
                    break;

                case "int":
                    result = System.Data.OleDb.OleDbType.Integer;
                    break;

                case "bigint":
                    result = System.Data.OleDb.OleDbType.BigInt;
                    break;

                case "binary":
                    result = System.Data.OleDb.OleDbType.Binary;
                    break;
                case "float":
                    result = System.Data.OleDb.OleDbType.Double;
                    break;

                case "datetime":
                    result = System.Data.OleDb.OleDbType.Date;
                    break;

                case "bit":
                    result = System.Data.OleDb.OleDbType.Boolean;
                    break;

                case "decimal":
                    result = System.Data.OleDb.OleDbType.Double;
                    break;
                case "uniqueidentifier":
                    result = System.Data.OleDb.OleDbType.Guid;
                    break;


                default:
                    GlobalsRegistry.XmlLog.Log("Unknown data type: " + datatype.Datatype.ToString(), LogType.Error, false, false);
                    throw new Exception("BIA: Unknown internal datatype: " + datatype.Datatype.ToString());

            }

            return result;
        }




        /// <summary>
        /// Turns a source column's OLE DB type into the warehouse type record. Strings are widened
        /// to fixed length buckets, exact numerics get a fixed decimal(38,20), and integer kinds
        /// collapse to int or bigint.
        /// </summary>
        public static InternalDBDatatype ConvertOleDbType(System.Data.OleDb.OleDbType type, int precision, int scale, int length)
        {
            InternalDBDatatype datatype = new InternalDBDatatype();

            switch (type)
            {
                // Char and WChar share one bucket rule. Lengths up to 100, including 0 or
                // negative, give 100; 101–256 give 256; 257–512 give 512; 513–1024 give 1024;
                // anything longer gives 4000. For example, a 300-character column becomes
                // nvarchar(512).
                case System.Data.OleDb.OleDbType.Char:// nvarchar
                    datatype.Datatype = "nvarchar";
                    datatype.Length = 100;
                    if (length <= 256 && length > 100)
                    {
                        datatype.Length = 256;
                    }
                    else if (length > 256 && length <= 512)
                    {
                        datatype.Length = 512;
                    }
                    else if (length > 512 && length <= 1024)
                    {
                        datatype.Length = 1024;
                    }
                    else if (length > 1024)
                    {
                        datatype.Length = 4000;
                    }
                    datatype.Precision = 0;
                    datatype.Scale = 0;
                    break;

                case System.Data.OleDb.OleDbType.WChar:// nvarchar
                    datatype.Datatype = "nvarchar";
                    datatype.Length = 100;
                    if (length <= 256 && length > 100)
                    {
                        datatype.Length = 256;
                    }
                    else if (length > 256 && length <= 512)
                    {
                        datatype.Length = 512;
                    }
                    else if (length > 512 && length <= 1024)
                    {
                        datatype.Length = 1024;
                    }
                    else if (length > 1024)
                    {
                        datatype.Length = 4000;
                    }
                    datatype.Precision = 0;
                    datatype.Scale = 0;
                    break;

                case System.Data.OleDb.OleDbType.SmallInt:
                case System.Data.OleDb.OleDbType.Integer:
                    datatype.Datatype = "int";
                    datatype.Length = 0;
                    datatype.Precision = 0;
                    datatype.Scale = 0;
                    break;

                case System.Data.OleDb.OleDbType.BigInt:
                    datatype.Datatype = "bigint";
                    datatype.Length = 0;
                    datatype.Precision = 0;
                    datatype.Scale = 0;
                    break;

                case System.Data.OleDb.OleDbType.Binary:
                    datatype.Datatype = "binary";
                    datatype.Length = length;
                    datatype.Precision = 0;
                    datatype.Scale = 0;
                    break;

                // Numeric and Currency always use precision 38 and scale 20, whatever the source
                // column declares, which DataTypeFormattedString renders as decimal(38,20).
                case System.Data.OleDb.OleDbType.Numeric:
                    datatype.Datatype = "decimal";
                    datatype.Length = 0;
                    datatype.Precision = 38;
                    datatype.Scale = 20;
                    break;

                case System.Data.OleDb.OleDbType.Currency:
                    datatype.Datatype = "decimal";
                    datatype.Length = 0;
                    datatype.Precision = 38;
                    datatype.Scale = 20;
                    break;
                case System.Data.OleDb.OleDbType.UnsignedTinyInt:
                    datatype.Datatype = "int";
                    datatype.Length = 0;
                    datatype.Precision = 0;
                    datatype.Scale = 0;
                    break;

                case System.Data.OleDb.OleDbType.DBTimeStamp:
                    datatype.Datatype = "datetime";
                    datatype.Length = 0;
                    datatype.Precision = 0;
                    datatype.Scale = 0;
                    break;

                case System.Data.OleDb.OleDbType.Guid:
                    datatype.Datatype = "uniqueidentifier";
                    datatype.Length = 0;
                    datatype.Precision = 0;
                    datatype.Scale = 0;
                    break;
                // Variant columns become a 100-character nvarchar. Precision and scale are not set
                // here, so they keep whatever a new InternalDBDatatype holds.
                case System.Data.OleDb.OleDbType.Variant:
                    datatype.Datatype = "nvarchar";
                    datatype.Length = 100;
                    break;

                // Double keeps the source length, so DataTypeFormattedString prints float(n)
                // whenever that length is positive.
                case System.Data.OleDb.OleDbType.Double:
                    datatype.Datatype = "float";
                    datatype.Length = length;
                    break;

                case System.Data.OleDb.OleDbType.Boolean:
                    datatype.Datatype = "bit";
                    break;
                // Every other OLE DB type, such as VarWChar or Date, is logged and rejected.
                default:
                    GlobalsRegistry.XmlLog.Log("Unknown data type: " + type.ToString(), LogType.Error, false, false);
                    throw new Exception("BIA: Unknown datatype: " + type.ToString());
            }

            return datatype;
        }

        /// <summary>
        /// Applies the same bucketing as the string branches of ConvertOleDbType and
        /// ConvertOdbcDbType, as an instance method: 80 gives 100, 200 gives 256, 1024 gives 1024,
        /// and 5000 gives 4000.
        /// </summary>
        public int StringLength(int length)
        {
            int lengthint = 100;
            if (length <= 256 && length > 100)
            {
                lengthint = 256;
            }
            else if (length > 256 && length <= 512)
            {
                lengthint = 512;
            }
            else if (length > 512 && length <= 1024)
            {
                lengthint = 1024;
            }
            else if (length > 1024)
            {
                lengthint = 4000;
            }

            return lengthint;
        }


        public static DataType ConvertToDataType(InternalDBDatatype dbType)
        {

            // Two-step mapping: the internal type name is renamed to an Integration Services name,
            // then Enum.Parse resolves it to a DataType member, so "datetime" becomes
            // DT_DBTIMESTAMP. Names the renamer does not list leave nothing Parse can resolve, and
            // it throws ArgumentException.
            string dataType = RenameDataTypeNameToSSISType(dbType);
            return (Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType)Enum.Parse(typeof(Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType), dataType);
        }
        public static SSISVirtualRuntimeDataType ConvertToRuntimeDataType(InternalDBDatatype dbType)
        {

            // Follows the same path but parses into SSISVirtualRuntimeDataType, so it works only
            // for names that enum declares with the same spelling.
            string dataType = RenameDataTypeNameToSSISType(dbType);
            return (SSISVirtualRuntimeDataType)Enum.Parse(typeof(SSISVirtualRuntimeDataType), dataType);
        }
        public static Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType ConvertFromVirtualRuntimeDataType(SSISVirtualRuntimeDataType type)
        {
            // Converts between the two enums by member name, so each value must exist under the
            // same name in the target enum or Enum.Parse throws.
            return (Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType)Enum.Parse(typeof(Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType), type.ToString());
        }
        public static SSISVirtualRuntimeDataType ConvertToVirtualRuntimeDataType(Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType type)
        {
            return (SSISVirtualRuntimeDataType)Enum.Parse(typeof(SSISVirtualRuntimeDataType), type.ToString());
        }
        public static string RenameDataTypeNameToSSISType(InternalDBDatatype internalDbType)
        {
            // Performs a case-sensitive rename from internal or source type names to Integration
            // Services names. Aliases collapse: nvarchar, wchar and uniqueidentifier become
            // DT_WSTR; decimal, numeric, money and float become DT_NUMERIC; binary and timestamp
            // become DT_BYTES. Unlisted names return the initial value unchanged.
            string renamed = "";
            switch (internalDbType.Datatype)
            {
                case "nvarchar":
                    renamed = "DT_WSTR";
                    break;

                case "wchar":
                    renamed = "DT_WSTR";
                    break;
                case "int":
                case "smallint":
                    renamed = "DT_I4";
                    break;

                case "bigint":
                    renamed = "DT_I8";
                    break;

                case "binary":
                    renamed = "DT_BYTES";
                    break;
                case "timestamp":
                    renamed = "DT_BYTES";
                    break;
                case "decimal":
                case "numeric":
                    renamed = "DT_NUMERIC";
                    break;
                case "money":
                    renamed = "DT_NUMERIC";
                    break;
                case "bit":
                    renamed = "DT_BOOL";
                    break;

                case "datetime":
                    renamed = "DT_DBTIMESTAMP";
                    break;
                case "uniqueidentifier":
                    // GUIDs travel through the data flow as Unicode strings rather than as a GUID
                    // type.
                    renamed = "DT_WSTR";
                    break;
                case "float":
                    // Float lands on DT_NUMERIC, the same data-flow type as decimal.
                    renamed = "DT_NUMERIC";
                    break;

            }
            return renamed;


        }
        public static DataType ConvertToDataType(string typeName)
        {

            // String form of the chain above, for callers that hold only a type name; for example,
            // "money" resolves to DataType.DT_NUMERIC.
            string dataType = RenameDataTypeNameToSSISType(typeName);
            return (DataType)Enum.Parse(typeof(DataType), dataType);
        }
        public static SSISVirtualRuntimeDataType ConvertToRuntimeDataType(string typeName)
        {

            string dataType = RenameDataTypeNameToSSISType(typeName);
            return (SSISVirtualRuntimeDataType)Enum.Parse(typeof(SSISVirtualRuntimeDataType), dataType);
        }
        public static string RenameDataTypeNameToSSISType(string typeName)
        {
            // Uses the same table as the InternalDBDatatype overload. A name added to one switch
            // must also be added to the other to keep both paths in step.
            string renamed = "";
            switch (typeName)
            {
                case "nvarchar":
                    renamed = "DT_WSTR";
                    break;

                case "wchar":
                    renamed = "DT_WSTR";
                    break;
                case "int":
                case "smallint":
                    renamed = "DT_I4";
                    break;

                case "bigint":
                    renamed = "DT_I8";
                    break;

                case "binary":
                    renamed = "DT_BYTES";
                    break;
                case "timestamp":
                    renamed = "DT_BYTES";
                    break;
                case "decimal":
                case "numeric":
                    renamed = "DT_NUMERIC";
                    break;
                case "money":
                    renamed = "DT_NUMERIC";
                    break;
                case "bit":
                    renamed = "DT_BOOL";
                    break;

                case "datetime":
                    renamed = "DT_DBTIMESTAMP";
                    break;
                case "uniqueidentifier":
                    renamed = "DT_WSTR";
                    break;
                case "float":
                    renamed = "DT_NUMERIC";
                    break;

            }
            return renamed;


        }
        public static InternalDBDatatype ConvertOdbcDbType(System.Type type, int precision, int scale, int length)
        {
            // CLR-type counterpart of ConvertOleDbType, for readers that report a column's .NET
            // type. A null type skips the switch and returns a new InternalDBDatatype with nothing
            // set; any other unknown type is logged and rejected.
            InternalDBDatatype datatype = new InternalDBDatatype();
            if (type != null)
            {
                switch (type.FullName)
                {
                    case "System.String": // nvarchar
                        // Strings use the same length buckets as the OLE DB path, so a length of
                        // 1000 becomes 1024.
                        datatype.Datatype = "nvarchar";
                        datatype.Length = 100;
                        if (length <= 256 && length > 100)
                        {
                            datatype.Length = 256;
                        }
                        else if (length > 256 && length <= 512)
                        {
                            datatype.Length = 512;
                        }
                        else if (length > 512 && length <= 1024)
                        {
                            datatype.Length = 1024;
                        }
                        else if (length > 1024)
                        {
                            datatype.Length = 4000;
                        }
                        datatype.Precision = 0;
                        datatype.Scale = 0;
                        break;

                    case "System.Byte":
                    case "System.Int16":
                    case "System.Int32":
                        datatype.Datatype = "int";
                        datatype.Length = 0;
                        datatype.Precision = 0;
                        datatype.Scale = 0;
                        break;

                    case "System.Int64":
                        datatype.Datatype = "bigint";
                        datatype.Length = 0;
                        datatype.Precision = 0;
                        datatype.Scale = 0;
                        break;

                    case "System.Byte[]":
                        datatype.Datatype = "binary";
                        datatype.Length = length;
                        datatype.Precision = 0;
                        datatype.Scale = 0;
                        break;

                    case "System.Double":
                    case "System.Decimal":
                        // Double and Decimal both become decimal(38,20) here, whereas the OLE DB
                        // path turns Double into float.
                        datatype.Datatype = "decimal";
                        datatype.Length = 0;
                        datatype.Precision = 38;
                        datatype.Scale = 20;
                        break;

                    case "System.DateTime":
                        datatype.Datatype = "datetime";
                        datatype.Length = 0;
                        datatype.Precision = 0;
                        datatype.Scale = 0;
                        break;

                    case "System.Boolean": // BIT
                        // Boolean values become bit.
                        datatype.Datatype = "bit";
                        datatype.Length = 0;
                        datatype.Precision = 0;
                        datatype.Scale = 0;
                        break;

                    case "System.TimeSpan":
                        // TimeSpan becomes datetime, just as ConvertAttributeType sends it to
                        // Date.
                        datatype.Datatype = "datetime";
                        datatype.Length = 0;
                        datatype.Precision = 0;
                        datatype.Scale = 0;
                        break;

                    case "System.GUID":
                    case "System.Guid":
                        datatype.Datatype = "uniqueidentifier";
                        datatype.Length = 0;
                        datatype.Precision = 0;
                        datatype.Scale = 0;
                        break;

                    default:
                        GlobalsRegistry.XmlLog.Log("Unknown data type: " + type.ToString(), LogType.Error, false, false);
                        throw new Exception("BIA: Unknown datatype: " + type.ToString());
                }
            }

            return datatype;
        }
        public static string DataTypeFormattedString(InternalDBDatatype dataType)
        {
            // Renders a type for DDL text. A positive length wins, so nvarchar with length 256
            // gives nvarchar(256). Otherwise precision and scale are appended only when both are
            // positive: 38 and 20 give decimal(38,20), while int with zeros stays int.
            string datatypeFormatted = dataType.Datatype;
            if (dataType.Length > 0)
            {
                datatypeFormatted += "(" + dataType.Length.ToString() + ")";
            }
            else if (dataType.Precision > 0 && dataType.Scale > 0)
            {
                datatypeFormatted += "(" + dataType.Precision.ToString() + "," + dataType.Scale.ToString() + ")";
            }

            return datatypeFormatted;
        }

        public virtual DataTable ExecuteSql(string sql)
        {
            // Delegates with int.MaxValue as the limit, the largest value the signature allows;
            // how the limit is applied is up to the driver.
            return ExecuteSql(sql, int.MaxValue);
        }
        public virtual InternalDBDatatype ExpressionDataType(string table, string expression)
        {
            // Asks the driver which warehouse type the expression would yield against the named
            // table.
            return driver.ExpressionDataType(table, expression);

        }
        public virtual InternalDBDatatype ExpressionDataType(ErpTable table, string expression)
        {
            return driver.ExpressionDataType(table, expression);

        }
        public virtual DataTable ExecuteSql(string sql, int limit)
        {
            // Overridable entry point for all SQL; the base passes sql and limit straight to the
            // driver.
            return driver.ExecuteSQL(sql, limit);
        }

        public virtual DataTable ExecuteSchemaQuery(string collectionName)
        {
            // Passes an ADO.NET schema collection name, such as "Catalogs", to the driver.
            return driver.ExecuteSchemaQuery(collectionName);
        }

        public virtual DataTable ExecuteSchemaQuery(string collectionName, params string[] restrictionValues)
        {
            // Restriction values filter the collection by position, in the order that collection
            // defines.
            return driver.ExecuteSchemaQuery(collectionName, restrictionValues);
        }

        public virtual string ServerConnectionString()
        {
            // Connection strings come only from the driver; the base keeps none of its own.
            return driver.ServerConnectionString();
        }

        public virtual string DatabaseConnectionString()
        {
            return driver.DatabaseConnectionString();
        }

        public virtual string InMemoryDatabaseConnectionString()
        {
            return driver.InMemoryDatabaseConnectionString();
        }

        public virtual string TranslateMeasure(string measure)
        {
            // Base hook that returns its input unchanged; subclasses can override it to rename
            // measures.
            return measure;
        }


        public virtual string TranslateDimension(string dimension)
        {
            // Base hook that returns its input unchanged; subclasses can override it to rename
            // dimensions.
            return dimension;
        }

        private string HandleUniqueID()
        {
            // Creates the GUID once and stores it, so later reads return the same string for the
            // life of the instance; it is also kept through serialization.
            if (string.IsNullOrEmpty(uniqueID))
                uniqueID = Guid.NewGuid().ToString();
            return uniqueID;
        }
    }
}
