/*
 * Wraps a DB2 connection through an ErpDB2Driver built from a DSN, user, password and schema.
 * GetTables lists the base tables of the schema named in AcceleratorRegistry. ReadTable returns a
 * table already held in Tables. Otherwise it builds the table from the column metadata of a
 * zero-row query and adds it to Tables. TableAdoName and ColumnAdoName form the names used in SQL
 * text. Failures while reading a table are written to the Windows Application event log.
 */
using System;

using System.Data;
using System.Data.Common;

using System.Management.Instrumentation;

using Accelerator.Drivers;
using Accelerator.Registry;
using System.Collections.Generic;

namespace Accelerator
{
	public class ErpDB2Database : ErpDatabase
	{
        public ErpDB2Database(string Server, string UserName, string Password, string Schema)
        {
			ErpDB2Driver driver = new ErpDB2Driver();
			driver.DSN = Server;
			driver.UserName = UserName;
			driver.Password = Password;

			driver.Schema = Schema;

			this.SetDriver(driver);
        }



		/// <summary>
		/// Restriction slot 1 is the schema filter; the other slots stay null and match anything.
		/// Column 3 of each row is tested, and only rows whose value contains "TABLE" are kept.
		/// </summary>
		public override List<string> GetTables(bool includeViews)
		{
			List<string> tables = new List<string>();
			string[] restrictions = new string[4];
			restrictions[1] = AcceleratorRegistry.Instance.DatabaseSchema;

			DataTable dataTable = ExecuteSchemaQuery("Tables", restrictions);

			foreach (DataRow dataRow in dataTable.Rows)
			{
				string tablename = dataRow["TABLE_NAME"].ToString();
				if (dataRow[3].ToString().Contains("TABLE"))	// views are skipped, as they cannot be read for CDK
				{
					tables.Add(tablename);
				}
			}
			tables.Sort();
			return tables;
		}




		public override ErpTable ReadTable(string TableName)
		{
			ErpTable erpTable = null;

			string errortext = "";

			// Tables works as a cache: a name read once is returned later without querying again.
			foreach (ErpTable t in Tables)
			{
				if (t.Name == TableName)
				{
					erpTable = t;
					break;
				}
			}

			if (erpTable == null)
			{
				try
				{
					//The following is an ugly way of getting schema information about a table.
					//Not everything is actual a table some are select statements and some are views.
					//With select statements we cannot find indexes nor primary keys, this is a flaw don't know how to fix it.
					string sqlCommand = string.Format(
						"select * from {0}.{1} where 1=0",
						((ErpDB2Driver)this.Driver).Schema,
						TableName);


					DataTable dataTable;
					using (DbCommand dbCommand = this.GetConnection().CreateCommand())
					{
						dbCommand.CommandText = sqlCommand;

						this.GetConnection().Open();

						// With "where 1=0" and SchemaOnly the reader returns no rows;
						// GetSchemaTable still gives one metadata row per result column.
						using (DbDataReader dataReader = dbCommand.ExecuteReader(CommandBehavior.SchemaOnly))
						{
							dataTable = dataReader.GetSchemaTable();
						}
					}

					// If the metadata has no rows, erpTable stays null and the caller gets null,
					// with no log entry.
					if (dataTable.Rows.Count > 0)
					{
						erpTable = new ErpTable();
						erpTable.Id = -1;

						erpTable.Name = TableName;
						erpTable.LogicalName = erpTable.Name;
						// The table is added to the cache before its columns are filled; the same
						// object receives them below.
						this.Tables.Add(erpTable);

						foreach (DataRow dataRow in dataTable.Rows)
						{
							ErpSourceColumn erpColumn = new ErpSourceColumn();
							erpColumn.Id = -1;
							erpColumn.Name = dataRow["ColumnName"].ToString();
							erpColumn.BaseName = dataRow["ColumnName"].ToString();

							Type dataType = (Type)dataRow["DataType"];
							// Precision and scale that come back as DBNull count as 0, and the
							// length passed on is the precision. A column without a numeric
							// precision therefore gets length 0.
							int precision = dataRow["NumericPrecision"] is System.DBNull ? 0 : Convert.ToInt32(dataRow["NumericPrecision"]);
							int scale = dataRow["NumericScale"] is System.DBNull ? 0 : Convert.ToInt32(dataRow["NumericScale"]);
							int aLength = precision;

							erpColumn.DataType = ConvertOdbcDbType(dataType, precision, scale, aLength);
							erpTable.Columns.Add(erpColumn);
						}

					}


				} 
				catch (Exception ex)
				{
					// Returns null; the finally block below still closes the connection and logs
					// the message first.
					errortext += "\n\nInfo 9: Exception reading table. " + ex.Message;
					return null;
				}
				finally
				{
					// Closes the connection on success and on failure. The connection was opened
					// inside the try, so every path through the table read closes it.
					this.GetConnection().Close();

					if(!string.IsNullOrEmpty(errortext))
					{
						logToEventViewer(errortext);
					}


				}

			}

			
			if(!string.IsNullOrEmpty(errortext))
			{
				logToEventViewer(errortext);
			}


			return erpTable;
		}

		/// <summary>
		/// Creates the event source under the Application log the first time it is needed, then
		/// writes an Information entry. Any exception, such as lacking the rights to create the
		/// source, is swallowed.
		/// </summary>
		private void logToEventViewer(string message)
		{
			try
			{
				string sourceName = "MELMETIX BI Accelerator";
				string logName = "Application";

				if (!System.Diagnostics.EventLog.SourceExists(sourceName))
				{
					System.Diagnostics.EventLog.CreateEventSource(sourceName, logName);
				}

				System.Diagnostics.EventLog.WriteEntry(sourceName, message, System.Diagnostics.EventLogEntryType.Information);
			}

			catch
			{
			}
		}



		/// <summary>
		/// Returns schema.name for the table ReadTable finds. If ReadTable returns null, it uses
		/// the driver's schema with the given name, so schema "LIB" and "PFWTAB" give "LIB.PFWTAB".
		/// </summary>
		public override string TableAdoName(string TableName)
		{
			ErpTable erpTable = ReadTable(TableName);
			if (erpTable == null)
			{
				return string.Format("{0}.{1}", ((ErpDB2Driver)this.Driver).Schema, TableName);
			}
			return string.Format("{0}.{1}", erpTable.Schema, erpTable.Name);
		}

		/// <summary>
		/// Column names are used exactly as given, with no quoting.
		/// </summary>
		public override string ColumnAdoName(string ColumnName)
		{
			return ColumnName;
		}
	}
}
