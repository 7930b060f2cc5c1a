/*
 * Checks that the SQL Server engine, Analysis Services and an in-memory server are reachable and
 * match the platform version held in AcceleratorRegistry, and derives the cube connection name.
 * Each check catches its own exceptions and reports failure as false or null instead of throwing.
 * Successful validations also write shared values into GlobalsRegistry.Data: max server memory,
 * the SSAS collation and two collation lists. InitializeCollations reads the SsasCollation that
 * ValidateSingleASInstanceServer stores, so the AS check should run before it.
 */
using Accelerator.Data;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using ASServer = Microsoft.AnalysisServices.Server;
using Accelerator.Registry;
using Accelerator.Utilities;

namespace Accelerator.MELMETIX_Settings
{
	/// <summary>
	/// Singleton built by the static constructor; DatabasePlatform is its only instance state and
	/// is assigned by callers.
	/// </summary>
	public class PlatformSettings
	{
		#region ######### Singleton #############

		private static PlatformSettings instance;
		private ErpDatabasePlatform databasePlatform;

		private PlatformSettings()
		{
		}

		static PlatformSettings()
		{
			instance = new PlatformSettings();
		}

		#endregion ######### Singleton #############

		public static PlatformSettings Instance
		{
			get { return instance; }
		}

		public ErpDatabasePlatform DatabasePlatform
		{
			get { return databasePlatform; }
			set { databasePlatform = value; }
		}

		/// <summary>
		/// Returns an empty string for any platform other than "SqlServer". Builds above 16516 get
		/// the fixed name "cubessas"; otherwise "cubeas" receives a version suffix, e.g.
		/// SqlServer2008 gives "cubeas2008", and a version outside the listed ones leaves plain
		/// "cubeas".
		/// </summary>
		public string GetCubeConnectionName()
		{
			string connName = "";
			if (AcceleratorRegistry.Instance.PlatformName == "SqlServer")
			{
				if (MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber > 16516)
				{
					connName = "cubessas";
				}
				else
				{
					connName = "cubeas";
					if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
						connName += "2005";
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
						connName += "2008";
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
						connName += "2012";
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
						connName += "2014";
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
						connName += "2016";
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
						connName += "2017";
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
						connName += "2017";
				}
			}
			return connName;
		}



		public bool IsSQLServerRunning(string instancename, bool integratedSecurity, string username, string password)
		{
			// Any exception while building or testing the connection is reported as not running.
			bool running = false;
			try
			{
				var server = new ErpSqlServerDatabase(instancename, "", integratedSecurity, username, password);
				running = server.TestServerConnection();
			}
			catch (Exception)
			{
				running = false;
			}

			return running;
		}

		public bool IsAnalysisServicesRunning(string instancename)
		{
			return ASHelper.TestAnalysisServicesConnection(instancename);
		}

		/// <summary>
		/// Connects with Windows or SQL login and accepts the server only when its major version
		/// matches the registry version: 2005→9, 2008→10, 2012→11, 2014→12, 2016→13, 2017→14,
		/// 2019→15. For example, VersionString "10.50.1600.1" has Major 10 and passes for
		/// SqlServer2008.
		/// </summary>
		public bool ValidateSingleSqlInstanceServer(string name, bool integratedSecurity, string username, string password)
		{
			bool isValid = false;
			try
			{
				Server server = null;
				if (integratedSecurity)
				{
					server = new Server(name);
				}
				else
				{
					server =
						new Server(new ServerConnection(name, username, password));
				}
				System.Version version =
				   new System.Version(server.Information.VersionString);
				if (AcceleratorRegistry.Instance.PlatformName == "SqlServer")
				{
					if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
					{
						isValid = version.Major == 9;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
					{
						isValid = version.Major == 10;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
					{
						isValid = version.Major == 11;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
					{
						isValid = version.Major == 12;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
					{
						isValid = version.Major == 13;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
					{
						isValid = version.Major == 14;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
					{
						isValid = version.Major == 15;
					}
				}
				// Only a matching server records its max server memory run value in the shared
				// settings.
				if (isValid)
				{
					if (server != null)
					{
						GlobalsRegistry.Data.SsdeInstanceMaxMemory = server.Configuration.MaxServerMemory.RunValue;
					}
				}
			}
			catch (Exception)
			{
				isValid = false;
			}

			return isValid;
		}


		/// <summary>
		/// Reads the engine's default collation and its full collation list, then builds one list
		/// for SQL databases around the engine collation and one for cubes around SsasCollation.
		/// Both lists also receive the first company's ERP database collation. Any failure returns
		/// false, and fields assigned before the failure keep their new values.
		/// </summary>
		public bool InitializeCollations()
		{
			bool isValid = true;
			try
			{
				Server server = null;
				if (GlobalsRegistry.Data.SsdeIntegratedSecurity)
				{
					server = new Server(GlobalsRegistry.Data.SsdeInstanceName);
				}
				else
				{
					server =
						new Server(new ServerConnection(GlobalsRegistry.Data.SsdeInstanceName, GlobalsRegistry.Data.SsdeUserName, GlobalsRegistry.Data.SsdePassword));
				}

				if (isValid)
				{
					if (server != null)
					{
						GlobalsRegistry.Data.SsdeCollation = server.Information.Collation;

						System.Data.DataTable collationTable = server.EnumCollations();
						List<string> collations = new List<string>();
						foreach (DataRow row in collationTable.Rows)
						{
							// Each row's Name column is collected as text.
							collations.Add(row[collationTable.Columns["Name"]].ToString());
						}

						GlobalsRegistry.Data.SQLCollations = new DatabaseCollationList(collations, GlobalsRegistry.Data.SsdeCollation, CompanyRegistry.Instance.Companies[0].ErpDatabase.Collation);
						GlobalsRegistry.Data.ASCollations = new DatabaseCollationList(collations, GlobalsRegistry.Data.SsasCollation, CompanyRegistry.Instance.Companies[0].ErpDatabase.Collation);
					}
				}
			}
			catch (Exception)
			{
				isValid = false;
			}

			return isValid;
		}

		/// <summary>
		/// Applies the same major-version rule as the engine check, but reads the version from the
		/// AS server over a "Data Source=" connection.
		/// </summary>
		public bool ValidateSingleASInstanceServer(string name)
		{
			bool isValid = false;
			ASServer server = null;
			try
			{
				string connStr = "Data Source=" + name;
				server = new ASServer();

				server.Connect(connStr);

				System.Version version =
				   new System.Version(server.Version);
				var serverProperties = server.ServerProperties;

				if (AcceleratorRegistry.Instance.PlatformName == "SqlServer")
				{

					if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
					{
						isValid = version.Major == 9;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
					{
						isValid = version.Major == 10;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
					{
						isValid = version.Major == 11;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
					{
						isValid = version.Major == 12;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
					{
						isValid = version.Major == 13;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
					{
						isValid = version.Major == 14;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
					{
						isValid = version.Major == 15;
					}
				}

				if (isValid)
				{
					if (server != null)
					{
						// A matching server stores its CollationName property, which
						// InitializeCollations later uses for the cube collation list.
						GlobalsRegistry.Data.SsasCollation = server.ServerProperties["CollationName"].Value;
					}
				}
			}
			catch
			{
				isValid = false;
			}
			finally
			{
				// Disconnects on every path, including after an exception, whenever a connection
				// was opened.
				if (server != null && server.Connected)
					server.Disconnect();
			}

			return isValid;
		}

		/// <summary>
		/// Finds the first cached SQL Server instance whose Instance equals name with an ordinal,
		/// case-sensitive comparison, then applies the version rule. An unknown name leaves
		/// instance null, which yields false.
		/// </summary>
		public bool ValidateSingleSqlInstance(string name)
		{
			bool isValid = false;
			int i = 0;
			InstanceInfo instance = null;
			while (!isValid && i < GlobalsRegistry.SqlServerInstanceInfos.Count)
			{
				if (GlobalsRegistry.SqlServerInstanceInfos[i].Instance == name)
				{
					isValid = true;
					instance = GlobalsRegistry.SqlServerInstanceInfos[i];
				}

				i++;
			}
			return ValidateSingleSqlInstance(instance);
		}

		/// <summary>
		/// Does the same lookup as the SQL overload, but over the cached Analysis Services
		/// instances.
		/// </summary>
		public bool ValidateSingleASInstance(string name)
		{
			bool isValid = false;
			int i = 0;
			InstanceInfo instance = null;
			while (!isValid && i < GlobalsRegistry.AnalysisServicesInstanceInfos.Count)
			{
				if (GlobalsRegistry.AnalysisServicesInstanceInfos[i].Instance == name)
				{
					isValid = true;
					instance = GlobalsRegistry.AnalysisServicesInstanceInfos[i];

				}
				i++;
			}
			return ValidateSingleASInstance(instance);
		}

		/// <summary>
		/// Checks a cached instance's Version string without connecting; a null instance or a
		/// non-SqlServer platform gives false. A Version string that System.Version cannot parse
		/// throws, because nothing in this method catches the exception.
		/// </summary>
		public bool ValidateSingleSqlInstance(InstanceInfo instance)
		{
			bool isValid = false;
			if (instance != null)
			{
				if (AcceleratorRegistry.Instance.PlatformName == "SqlServer")
				{
					System.Version version = new System.Version(instance.Version);
					if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
					{
						isValid = version.Major == 9;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
					{
						isValid = version.Major == 10;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
					{
						isValid = version.Major == 11;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
					{
						isValid = version.Major == 12;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
					{
						isValid = version.Major == 13;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
					{
						isValid = version.Major == 14;
					}
					else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
					{
						isValid = version.Major == 15;
					}
				}
			}
			return isValid;
		}

		public bool ValidateSingleASInstance(InstanceInfo instance)
		{
			bool isValid = false;

			if (instance != null && AcceleratorRegistry.Instance.PlatformName == "SqlServer")
			{
				System.Version version = new System.Version(instance.Version);
				if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
				{
					isValid = version.Major == 9;
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
				{
					isValid = version.Major == 10;
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
				{
					isValid = version.Major == 11;
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
				{
					isValid = version.Major == 12;
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
				{
					isValid = version.Major == 13;
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
				{
					isValid = version.Major == 14;
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
				{
					isValid = version.Major == 15;
				}
			}
			return isValid;
		}

		/// <summary>
		/// Returns true as soon as any instance passes; an empty list gives false.
		/// </summary>
		public bool ValidateSqlServerVersion(List<InstanceInfo> instances)
		{
			bool isValid = false;
			foreach (InstanceInfo info in instances)
			{
				isValid = ValidateSingleSqlInstance(info);
				if (isValid)
				{
					break;
				}
			}
			return isValid;
		}
		/// <summary>
		/// The IPClient constructor reports success through its out parameter, and a thrown
		/// exception also counts as invalid. The client is closed whenever one was created.
		/// </summary>
		public bool ValidateInMemoryServer(string servername, int port, string username, string password)
		{
			targitdb.IPClient ip = null;
			bool isvalid = true;
			try
			{
				ip = new targitdb.IPClient(servername, port, username, password, out isvalid, true);
				if (!isvalid)
				{
					isvalid = false;
				}
			}
			catch
			{
				isvalid = false;
			}
			finally
			{
				if (ip != null)
					ip.close();
			}
			return isvalid;
		}

		/// <summary>
		/// Returns the database object only if a test connection succeeds; failures and exceptions
		/// both yield null, so callers must check the result for null.
		/// </summary>
		public ErpSqlServerDatabase GetDatabase(string instancename, string databaseName, bool integratedSecurity, string userName, string password)
		{
			ErpSqlServerDatabase database = null;
			try
			{
				ErpSqlServerDatabase d = new ErpSqlServerDatabase(instancename, databaseName, integratedSecurity, userName, password);
				if (d.TestDatabaseConnection())
				{
					database = d;
				}
			}
			catch (Exception)
			{
			}
			return database;
		}

		/// <summary>
		/// Applies the same any-match rule as ValidateSqlServerVersion to Analysis Services
		/// instances.
		/// </summary>
		public bool ValidateASVersion(List<InstanceInfo> instances)
		{
			bool isValid = false;
			foreach (InstanceInfo info in instances)
			{
				isValid = ValidateSingleASInstance(info);
				if (isValid)
				{
					break;
				}
			}
			return isValid;
		}

		/// <summary>
		/// Takes the third dotted part of the version string as a build number and accepts it when
		/// it is 3042 or higher. For "9.00.3042.00", the lazy groups take "9" and "00", then
		/// "version" grows to "3042" because it must end at a dot, so the value 3042 passes.
		/// </summary>
		public bool ValidateSql2005ServicePack(string name, bool winSec, string username, string password)
		{
			bool isValid = false;
			try
			{
				Server server = null;
				if (winSec)
				{
					server = new Server(name);
				}
				else
				{
					server =
						new Server(new ServerConnection(name, username, password));
				}

				string version = server.Information.VersionString;

				Match match = Regex.Match(version, @"(.+?)\.(.+?)\.(?<version>.+?)\.(.+?)", RegexOptions.Singleline);

				// If the pattern does not match, the group value cannot be converted, and the
				// resulting exception is caught as false.
				int sp = Convert.ToInt32(match.Groups["version"].Value);
				if (sp >= 3042)
				{
					isValid = true;
				}
			}
			catch (Exception)
			{
				isValid = false;
			}

			return isValid;
		}

		/// <summary>
		/// Uses the same build extraction and 3042 threshold, read from the AS server's Version
		/// string, and disconnects in finally.
		/// </summary>
		public bool ValidateAS2005ServicePack(string name)
		{
			bool isValid = false;
			ASServer server = null;
			try
			{
				string connStr = "Data Source=" + name;
				server = new ASServer();

				server.Connect(connStr);

				var serverProperties = server.ServerProperties;

				string serverVersion = server.Version;

				Match match = Regex.Match(serverVersion, @"(.+?)\.(.+?)\.(?<version>.+?)\.(.+?)", RegexOptions.Singleline);

				int sp = Convert.ToInt32(match.Groups["version"].Value);
				if (sp >= 3042)
				{
					isValid = true;
				}
			}
			catch
			{
				isValid = false;
			}
			finally
			{
				if (server != null && server.Connected)
					server.Disconnect();
			}

			return isValid;
		}
	}
}
