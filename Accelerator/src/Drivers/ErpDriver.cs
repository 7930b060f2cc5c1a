/*
 * Wraps one lazily created ADO.NET connection of a type chosen by the subclass, and runs text
 * queries, schema lookups and expression type probes through it. The connection string comes from
 * the virtual DatabaseConnectionString, so a subclass decides where the connection points by
 * overriding it, and that string is read only once, when the connection is first created. Each
 * query method opens the shared connection, reads what it needs and closes it again in a finally
 * block. Most failures become a null result rather than an exception.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.Odbc;
using System.Windows.Forms;
using Accelerator.ERP_Database;
using Accelerator.Registry;

namespace Accelerator.Drivers
{
    [Serializable]
    public class ErpDriver
    {
        /// <summary>
        /// Must be a DbConnection subclass with a public parameterless constructor, because
        /// DatabaseConnection builds it through Activator.CreateInstance.
        /// </summary>
        private Type connectionType;
        /// <summary>
        /// Cached connection shared by every query method; null until DatabaseConnection is first
        /// read, or again after creation failed.
        /// </summary>
        private DbConnection connection = null;

        public ErpDriver(Type drivertype)
        {
            this.connectionType = drivertype;

        }

        /// <summary>
        /// Creates the connection on first access and returns the same object afterwards, so later
        /// changes to fields that feed the connection string do not reach it. If creation or
        /// setting the string throws, the cache is reset to null before rethrowing, so the next
        /// read tries again.
        /// </summary>
        public DbConnection DatabaseConnection
        {
            get
            {
                DbConnection dbconnection = null;
                try
                {
                    if(connection != null)
                    {
                        dbconnection = connection;
                    } else {

                        connection = (DbConnection)Activator.CreateInstance(connectionType);
                        connection.ConnectionString = DatabaseConnectionString();

                        dbconnection = connection;
                    }
                } catch
                {
                    connection = null;
                    throw;
                    
                }
                return dbconnection;
            }
        }

        public Type ConnectionType
        {
            get { return connectionType; }
        }

        /// <summary>
        /// Runs sql as plain text and copies at most limit rows into a DataTable. Any exception
        /// while opening or reading is swallowed and gives null, so null means failure rather than
        /// an empty result.
        /// </summary>
        public virtual DataTable ExecuteSQL(string sql, int limit)
        {
            DataTable result = null;
            DbCommand cmd = this.DatabaseConnection.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandType = CommandType.Text;
            try
            {
                // The field is set at this point because reading DatabaseConnection above fills
                // the cache.
                connection.Open();
                DbDataReader reader = cmd.ExecuteReader();
                result = ConvertReaderToDataTable(reader,limit);

            } catch
            {
                
            } finally 
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                
            }
            return result;
        }

        /// <summary>
        /// Finds the type of an expression by running select top 1 of it and reading the reader's
        /// schema rather than any row. Exactly one schema row is expected: "a + b" gives one column
        /// and a type, while "a, b" gives two rows and null. Missing precision, scale or size count
        /// as 0 before ErpDatabase.ConvertOdbcDbType maps them.
        /// </summary>
        public virtual InternalDBDatatype ExpressionDataType(string table, string expression)
        {
            InternalDBDatatype result = null;
            DbCommand cmd = this.DatabaseConnection.CreateCommand();
            cmd.CommandText = "select top 1 " + expression + " from " + table;
            cmd.CommandType = CommandType.Text;
            try
            {
                connection.Open();
                DbDataReader reader = cmd.ExecuteReader();
                DataTable schema = reader.GetSchemaTable();
                if (schema.Rows.Count == 1)
                {
                    DataRow row = schema.Rows[0];
                    Type systemType = (Type)row["DataType"];
                    int precision = (row["NumericPrecision"] is DBNull ? 0 : Convert.ToInt32(row["NumericPrecision"].ToString()));
                    int scale = (row["NumericScale"] is DBNull ? 0 : Convert.ToInt32(row["NumericScale"].ToString()));
                    int length = (row["ColumnSize"] is DBNull ? 0 : Convert.ToInt32(row["ColumnSize"].ToString()));
                    return ErpDatabase.ConvertOdbcDbType(systemType, precision, scale, length);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }

            }
        }

        /// <summary>
        /// Same probe for a table that may not exist in the database: the batch first creates an
        /// empty table with the same source columns under a #-prefixed name, which SQL Server keeps
        /// as a session-local temporary table, then selects the expression from it. The schema
        /// still describes the result column although the table holds no rows.
        /// </summary>
        public virtual InternalDBDatatype ExpressionDataType(ErpTable table, string expression)
        {
            InternalDBDatatype result = null;
            DbCommand cmd = this.DatabaseConnection.CreateCommand();
            // If CreateTableScript returns null for an unsupported column type, concatenation
            // treats it as empty and only the select is sent.
            cmd.CommandText = CreateTableScript(table,"#TARGITEXPRESSIONTEMPTABLE")
                + "\n"
                + "select top 1 " + expression + " from [#TARGITEXPRESSIONTEMPTABLE]";
            cmd.CommandType = CommandType.Text;
            try
            {
                connection.Open();
                DbDataReader reader = cmd.ExecuteReader();
                DataTable schema = reader.GetSchemaTable();
                if (schema.Rows.Count == 1)
                {
                    DataRow row = schema.Rows[0];
                    Type systemType = (Type)row["DataType"];
                    int precision = (row["NumericPrecision"] is DBNull ? 0 : Convert.ToInt32(row["NumericPrecision"].ToString()));
                    int scale = (row["NumericScale"] is DBNull ? 0 : Convert.ToInt32(row["NumericScale"].ToString()));
                    int length = (row["ColumnSize"] is DBNull ? 0 : Convert.ToInt32(row["ColumnSize"].ToString()));
                    return ErpDatabase.ConvertOdbcDbType(systemType, precision, scale, length);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }

            }
        }

        /// <summary>
        /// Builds a bracket-quoted create table statement from the source and denormalized columns;
        /// other column kinds are left out without disturbing the comma separators. nvarchar gets
        /// its length and decimal its precision and scale, the other listed types stand alone, and
        /// any unlisted type makes the whole result null. Example: nvarchar Name of length 50 and
        /// decimal Amount of 18,2 give "create table [T]\n([Name] nvarchar(50),\n[Amount]
        /// decimal(18,2))". A given tableName replaces table.Name.
        /// </summary>
        public string CreateTableScript(ErpTable table, string tableName = null)
        {
            string result = "";

            result = result + "create table ";
            // table
            result = result + ((tableName == null) ? "[" + table.Name + "]" : "[" + tableName + "]");
            result = result + "\n(";
            int count = 0;
            foreach (var column in table.Columns)
            {
                if (column is ErpSourceColumn || column is ErpDenormalizedColumn)
                {
                    result = result + ((count > 0) ? ",\n" : "");
                    result = result + "[" + column.Name + "] " + column.DataType.Datatype;
                    switch (column.DataType.Datatype)
                    {
                        case("nvarchar"):
                            result = result +  "(" + column.DataType.Length.ToString() + ")";
                            break;
                        case("decimal"):
                            result = result + "(" + column.DataType.Precision.ToString() + "," + column.DataType.Scale.ToString() + ")";
                            break;
                        case("binary"):
                            break;
                        case("datetime"):
                            break;
                        case("uniqueidentifier"):
                            break;
                        case("bit"):
                            break;
                        case("int"):
                            break;
                        case("bigint"):
                            break;
                        case("float"):
                            break;
                        default:
                            return null;
                    }
                    count++;
                }
            }
            result = result + ")";
            
            return result;
        }

        public virtual DataTable ExecuteSchemaQuery(string collectionname)
        {
            return ExecuteSchemaQuery(collectionname, null);
        }

        /// <summary>
        /// Opens the connection only if it is closed, fetches the named schema collection and
        /// always closes afterwards; any exception yields null.
        /// </summary>
        public virtual DataTable ExecuteSchemaQuery(string collectionname, string[] restrictionValues)
        {
            DataTable result = null;
            var conn = this.DatabaseConnection;
            try
            {
                if(this.DatabaseConnection.State == ConnectionState.Closed)
                {
                    this.DatabaseConnection.Open();
                }
                result = this.DatabaseConnection.GetSchema(collectionname, restrictionValues);
            } catch
            {
                
            } finally
            {
                this.DatabaseConnection.Close();
            }

            return result;
        }

        public virtual string ServerConnectionString()
        {
            return string.Empty;
        }

        public virtual string InMemoryServerConnectionString()
        {
            return string.Empty;
        }

        public virtual string DatabaseConnectionString()
        {
            return string.Empty;
        }
        public virtual string InMemoryDatabaseConnectionString()
        {
            return string.Empty;
        }
        /// <summary>
        /// Columns are added by name only, so they take the DataTable default string type;
        /// duplicate column names make Columns.Add throw.
        /// </summary>
        protected DataTable ConvertReaderToDataTable(DbDataReader reader, int limit)
        {
            DataTable result = null;
            // This datatable is used for building the datatable rows
            DataTable schema = reader.GetSchemaTable();
            // create a generic datatable with enough columns
            result = new DataTable();
            foreach (DataRow schemarow in schema.Rows)
            {
                result.Columns.Add(schemarow["ColumnName"].ToString());
            }
            // Add all the rows from the adodb recordset
            int count = 0;
            // Read runs before the limit test, so with limit 2 and five rows the third row is read
            // but not copied; limit 0 gives a table with columns and no rows.
            while (reader.Read() && count < limit)
            {

                DataRow newrow = result.NewRow();

                for (int a = 0; a < result.Columns.Count; a++)
                {
                    newrow[a] = reader[a];
                }
                result.Rows.Add(newrow);
                count++;

            }
            return result;
        }
    }
}
