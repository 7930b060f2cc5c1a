/*
 * Holds two process-wide settings singletons, each built once by its static constructor and read
 * through Instance. DebugRegistry keeps a row limit, which starts at -1, and a flag, both freely
 * settable. AcceleratorRegistry keeps platform, schema, locale and company table details that
 * callers set. At construction, and only in x86 mode, it also checks the 32-bit registry view for
 * three ODBC driver keys and records which exist. ReplaceSingletonInstance swaps the shared
 * object, so later Instance reads see the new one while earlier references keep the old.
 */
using Microsoft.Win32;
using Accelerator.Utilities;

namespace Accelerator.Registry
{
	public class DebugRegistry
	{
		private static DebugRegistry instance;

		static DebugRegistry()
		{
			instance = new DebugRegistry();
		}

		public static DebugRegistry Instance
		{
			get
			{
				return instance;
			}
		}

		private DebugRegistry()
		{

		}
		private int tableFetchRowLimit = -1;
		private bool disableMELMETIXConfig = false;

		public int TableFetchRowLimit
		{
			get { return tableFetchRowLimit; }
			set { tableFetchRowLimit = value; }
		}

		public bool DisableMELMETIXConfig
		{
			get { return disableMELMETIXConfig; }
			set { disableMELMETIXConfig = value; }
		}


	}

	public class AcceleratorRegistry
	{

		private static AcceleratorRegistry instance;

		private bool forceNODBC;
		private bool forceDODBC;
		private bool codbcDetected;
		private bool nodbcDetected;
		private bool dodbcDetected;
		public bool ForceNODBC
		{
			get { return forceNODBC; }
			set { forceNODBC = value; }
		}
		public bool ForceDODBC
		{
			get { return forceDODBC; }
			set { forceDODBC = value; }
		}
		public bool CodbcDetected
		{
			get { return codbcDetected; }
			set { codbcDetected = value; }
		}
		public bool NodbcDetected
		{
			get { return nodbcDetected; }
			set { nodbcDetected = value; }
		}
		public bool DodbcDetected
		{
			get { return dodbcDetected; }
			set { dodbcDetected = value; }
		}
		/// <summary>
		/// The static constructor runs before Instance is first read. The private constructor it
		/// calls reads GlobalsRegistry.Instance.x86Mode, so that value must be ready when
		/// AcceleratorRegistry is first touched; changing it later never reruns the driver
		/// detection.
		/// </summary>
		static AcceleratorRegistry()
		{
			instance = new AcceleratorRegistry();
		}

		public static AcceleratorRegistry Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Replaces the singleton instance.
		/// </summary>
		/// <param name="newRegistry"></param>
		public static void ReplaceSingletonInstance(AcceleratorRegistry newRegistry)
		{
			// No check is made on the argument, so passing null makes every later Instance read
			// return null.
			instance = newRegistry;
		}

		
		private AcceleratorRegistry()
		{
			// When x86Mode is false, no key is opened and all three Detected flags stay false
			// unless a caller sets them.
			if (GlobalsRegistry.Instance.x86Mode)
			{
				// Registry32 forces the 32-bit view, so on 64-bit Windows the lookups go to where
				// 32-bit ODBC drivers register rather than the native view.
				RegistryKey localMachine = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);
				// OpenSubKey returns null for a missing key, which leaves the matching flag false.
				// A found key is closed at once, and the same variable is reused for the next
				// lookup.
				RegistryKey navODBC = localMachine.OpenSubKey(@"Software\ODBC\ODBCINST.INI\" + "Microsoft Navision Driver");
				if (navODBC != null)
				{
					NodbcDetected = true;
					navODBC.Close();
				}

				navODBC = localMachine.OpenSubKey(@"Software\ODBC\ODBCINST.INI\" + "Microsoft Dynamics NAV Driver");
				if (navODBC != null)
				{
					DodbcDetected = true;
					navODBC.Close();
				}

				navODBC = localMachine.OpenSubKey(@"Software\ODBC\ODBCINST.INI\" + "C/ODBC 32 bit");
				if (navODBC != null)
				{
					CodbcDetected = true;
					navODBC.Close();
				}

				localMachine.Close();
			}

		}



		private string platformName;

		/// <summary>
		/// The platform/ERP system that we are connecting to
		/// </summary>
		public string PlatformName
		{
			get { return platformName; }
			set { platformName = value; }
		}

		private string databaseSchema;

		public string DatabaseSchema
		{
			get { return databaseSchema; }
			set { databaseSchema = value; }
		}

		private int platformVersion = 0;

		public int PlatformVersion
		{
			get { return platformVersion; }
			set { platformVersion = value; }
		}

		private bool alreadyInstalled;
		/// <summary>
		/// Only the installation locale starts as null. Solution and report locales default to
		/// "w1", so readers of InstallationLocale must handle null until it is set.
		/// </summary>
		private string installationLocale = null;
		private string solutionLocale = "w1";
		private string reportLocale = "w1";
		public bool AlreadyInstalled
		{
			get
			{
				return alreadyInstalled;
			}
			set
			{
				alreadyInstalled = value;
			}
		}


		public string InstallationLocale
		{
			set
			{
				installationLocale = value;
			}
			get
			{
				return installationLocale;
			}
		}

		/// <summary>
		/// May differ from installation locale, defaults to w1
		/// </summary>
		public string SolutionLocale
		{
			set
			{
				solutionLocale = value;
			}
			get
			{
				return solutionLocale;
			}
		}

		/// <summary>
		/// May differ from installation locale, defaults to w1
		/// </summary>
		public string ReportLocale
		{
			set
			{
				reportLocale = value;
			}
			get
			{
				return reportLocale;
			}
		}

		private string companyTableName;

		public string CompanyTableName
		{
			get { return companyTableName; }
			set { companyTableName = value; }
		}
		private string companyIdColumnName;

		public string CompanyIdColumnName
		{
			get { return companyIdColumnName; }
			set { companyIdColumnName = value; }
		}
		private string companyNameColumnName;

		public string CompanyNameColumnName
		{
			get { return companyNameColumnName; }
			set { companyNameColumnName = value; }
		}
		private string companyDimensionName;

		public string CompanyDimensionName
		{
			get { return companyDimensionName; }
			set { companyDimensionName = value; }
		}

	}
}
