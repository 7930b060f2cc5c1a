/*
 * Exposes a single process-wide instance, created by the static constructor, that reports the
 * folder the running assembly was loaded from and lazily reads the build number of the SSIS server
 * executable.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Accelerator.Registry;
using Accelerator.Utilities;

namespace Accelerator.MELMETIX_Settings
{
	public class EnvironmentSettings
	{
		private static EnvironmentSettings instance;
		private DirectoryInfo acceleratorDirectory;

		private EnvironmentSettings()
		{
			// Set once from the executing assembly's file location, so it names that assembly's
			// folder, not the current working directory.
			acceleratorDirectory = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory;
		}

		static EnvironmentSettings()
		{
			instance = new EnvironmentSettings();
		}

		public static EnvironmentSettings Instance
		{
			get { return instance; }
		}

		public DirectoryInfo AcceleratorDirectory
		{
			get { return acceleratorDirectory; }
		}

		private int ssisBuildNumber = -1;
		public int SSISBuildNumber
		{
			get
			{
				// -1 means "not read yet"; when the file is missing the field stays -1, so every
				// later call probes the disk again and logs another warning.
				if(ssisBuildNumber == -1)
				{
					string file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), @"Microsoft SQL Server\90\DTS\Binn\MsDtsSrvr.exe");
					if(File.Exists(file))
					{
						FileVersionInfo version = FileVersionInfo.GetVersionInfo(file);
						ssisBuildNumber = version.FileBuildPart;
					}
					else
					{
						GlobalsRegistry.XmlLog.Log(string.Format("Cannot locate SSIS Server: {0}", file), LogType.Warning, false, false);
					}
				}

				return ssisBuildNumber;
			}
		}
	}
}
