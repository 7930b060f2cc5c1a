/*
 * Builds connection strings from the current GlobalsRegistry.Data settings each time one is read.
 * One is for Analysis Services and has only a data source. The other two are for the data mart
 * database: one for .NET SqlClient and one in OLE DB form with a provider name.
 */
namespace Accelerator.Registry
{
	/// <summary>
	/// Summary description for ConnectionStringRegistry.
	/// </summary>
	public class ConnectionStringRegistry
	{
		private static ConnectionStringRegistry instance;

		private ConnectionStringRegistry()
		{
		}

		public static ConnectionStringRegistry Instance
		{
			get 
			{
				return instance;
			}
		}

		static ConnectionStringRegistry()
		{
			instance = new ConnectionStringRegistry();
		}

		/// <summary>
		/// Only the instance name is set; no catalog or credentials are added.
		/// </summary>
		public string CubeConnectionString
		{
			get
			{
				return "Data Source=" + GlobalsRegistry.Data.AnalysisServicesInstanceName;
			}
		}

		public string DataMartConnectionStringNet
		{
			get
			{
				string result = "Data Source=" + GlobalsRegistry.Data.SsdeInstanceName;

				// Integrated security uses SSPI. Otherwise the user name and password are written
				// into the string itself.
				if (GlobalsRegistry.Data.SsdeIntegratedSecurity)
				{
					result += ";Integrated Security=SSPI";
				}
				else
				{
					result += ";User ID=" + GlobalsRegistry.Data.SsdeUserName;
					result += ";Password=" + GlobalsRegistry.Data.SsdePassword;
					result += ";Persist Security Info=True"; // To allow datamart to be opened
				}

				result += ";Initial Catalog=" + GlobalsRegistry.Data.SsdeDatabaseName;

				return result;
			}
		}

		public string DataMartConnectionString
		{
			get
			{
				// The provider gets a version suffix: 2008 gives "SQLNCLI10", and 2012 through
				// 2019 give "SQLNCLI11". Any other version keeps plain "SQLNCLI".
				string result = "Provider=SQLNCLI";

				if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
				{
					result += "10";
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
				{
					result += "11";
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
				{
					result += "11";
				}
				else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016 || AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017 || AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
				{
					result += "11";
				}

				if (GlobalsRegistry.Data.SsdeIntegratedSecurity)
				{
					result += ";Integrated Security=SSPI";
				}
				else
				{
					result += ";User ID=" + GlobalsRegistry.Data.SsdeUserName;
					result += ";Password=" + GlobalsRegistry.Data.SsdePassword;
					result += ";Persist Security Info=True"; // To allow datamart to be opened
				}

				// Data Source and Initial Catalog come after the security keys here, while the
				// SqlClient string puts Data Source first.
				result += ";Data Source=" + GlobalsRegistry.Data.SsdeInstanceName;
				result += ";Initial Catalog=" + GlobalsRegistry.Data.SsdeDatabaseName;
				
				return result;
			}
		}
	}
}
