/*
 * Reads companies for a SQL Server source from its Company table. CheckDatabase counts the
 * database as valid when a zero-row query on Company runs without error. ReadCompanies takes the
 * distinct database and company rows and keeps only those whose database exists on the server.
 * Each kept company gets its own ErpSqlServerDatabase, built with the caller's server and
 * credentials.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;

using Accelerator.Registry;

namespace Accelerator
{
	public class SLAcceleratorData :AcceleratorData
	{
		public override bool CheckDatabase(ErpDatabase database)
		{
			bool retval = true;
			OleDbConnection conn = null;
			try
			{
				ErpSqlServerDatabase db = (ErpSqlServerDatabase)database;
				db.GetConnection();
				conn = (OleDbConnection)db.GetConnection();
				conn.Open();

				OleDbCommand cmd = conn.CreateCommand();
				// "where 1=0" returns no rows; only whether the query runs matters, and any
				// exception makes the result false.
				cmd.CommandText = "select * from Company where 1=0";
				OleDbDataReader dr = cmd.ExecuteReader();
				dr.Read();
			}
			catch
			{
				retval = false;
			}
			finally
			{
				if (conn != null)
					conn.Close();
			}
			return retval;
		}

		/// <summary>
		/// Matches case-insensitively and returns the server's own spelling, so "sales" finds
		/// "Sales". It returns null when no database matches.
		/// </summary>
		private string CheckIfDatabaseExists(string dbname, ErpSqlServerDatabase db)
		{
			bool FoundDB = false;
			int i = 0;

			List<string> databases = db.GetDatabaseNames();

			while (!FoundDB && i < databases.Count)
			{
				if (dbname.ToUpper() == databases[i].ToUpper())
				{
					FoundDB = true;
					break;
				}
				i++;
			}

			if (FoundDB)
				return databases[i];
			else
				return null;
		}

		public override List<AcceleratorCompany> ReadCompanies(ErpDatabase database)
		{
			List<AcceleratorCompany> comps = new List<AcceleratorCompany>();
			// The shared registry is cleared, but the companies go only into the returned list,
			// not into the registry.
			CompanyRegistry.Instance.Companies.Clear();
			OleDbConnection conn = null;
			try
			{
				ErpSqlServerDatabase db = (ErpSqlServerDatabase)database;

				DataTable dt = database.ExecuteSql("select DISTINCT DatabaseName, CpnyName, CpnyID from Company");

				int i = 0;

				foreach (DataRow r in dt.Rows)
				{
					//Because the databaseNames might start with a space, we trim the databaseName!
					string dbname = (string)r[0];
					string cpnyid = (string)r[2];
					dbname = dbname.Trim();

					string correctdbname = CheckIfDatabaseExists(dbname, db);

					if (correctdbname != null)
					{
						// The connection uses the trimmed name from Company, while DatabaseName
						// below holds the server's spelling of it.
						AcceleratorCompany ac = new AcceleratorCompany(
							new ErpSqlServerDatabase(
							db.ServerName,
							dbname,
							db.WindowsSecurity,
							db.Username,
							db.Password));
						// Id counts only the kept rows, so the ids run 0, 1, 2 with no gaps where
						// a database was skipped.
						ac.Id = i;
                        ac.Code=cpnyid;
						ac.DatabaseName = correctdbname;
						ac.Name = (string)r[1];
						ac.Name = ac.Name.Trim();
						comps.Add(ac);
						i++;
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (conn != null)
					conn.Close();
			}

			return comps;
		}
	}
}
