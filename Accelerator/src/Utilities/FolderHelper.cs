/*
 * Copies installation content from a source folder into a target folder and adjusts the copied
 * files for the current installation. CopyNavBar refreshes one flat folder of navigation bar
 * files, taking images from a Bright subfolder when that skin is active, and rewrites each
 * navigation XML for the connection name. CopyAll copies a folder tree recursively. It keeps or
 * replaces existing files according to the overwrite setting and passes copied view and report
 * files to a handler chosen by extension.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Accelerator.Registry;
using Accelerator.MELMETIX_Settings;
using MELMETIX.Corelib;

namespace Accelerator.Utilities
{
	public class FolderHelper
	{
		private static FolderHelper instance;

		static FolderHelper()
		{
			instance = new FolderHelper();
		}
		private FolderHelper()
		{

		}

		public static FolderHelper Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Deletes the files already in the target first, so it ends up with only this run's files.
		/// A file that cannot be deleted is logged and left in place. Only top-level source files
		/// and the Bright subfolder are read.
		/// </summary>
		public void CopyNavBar(DirectoryInfo source, DirectoryInfo target)
		{
			XmlDocument xdoc = new XmlDocument();
			xdoc.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
			XmlNodeList databaseNodes = xdoc.SelectNodes("accelerator/databases/database");
			bool addBright = MELMETIXSuiteSettings.Instance.IsBrightNavBarSkin();
			DirectoryInfo brightDir = null;
			if (addBright)
			{
				foreach (DirectoryInfo navContent in source.GetDirectories())
				{
					if (navContent.Name == "Bright")
					{
						brightDir = navContent;
						break;
					}
				}
			}
			if (!Directory.Exists(target.FullName))
			{
				Directory.CreateDirectory(target.FullName);
			}
			else
			{
				foreach (FileInfo existingFile in target.GetFiles())
				{
					try
					{
						existingFile.Delete();
					}
					catch (Exception ex)
					{
						GlobalsRegistry.XmlLog.LogException("Error deleting file" + existingFile.FullName, ex);
					}
				}
			}

			foreach (FileInfo fi in source.GetFiles())
			{
				string targetFile = Path.Combine(target.ToString(), fi.Name);


                // Png files are skipped when Bright images replace them, and Resources.xml is
                // copied as is. Every other XML file is copied and then rewritten.
                if ((Path.GetExtension(fi.Extension) == ".png" && (!addBright || brightDir == null)) || fi.Name == "Resources.xml")
				{
					fi.CopyTo(targetFile, true);
				}
				if (Path.GetExtension(fi.Extension) == ".xml" && fi.Name != "Resources.xml")
				{
					fi.CopyTo(targetFile, true);

					MELMETIXNavBarHandler nbHandler = new MELMETIXNavBarHandler(targetFile);
					nbHandler.RewriteFile(GlobalsRegistry.Instance.EMConnectionName);
				}
			}

			// Copied last with overwrite, so a Bright file sharing a name with a top-level file
			// replaces it.
			if (addBright && brightDir != null)
			{
				foreach (FileInfo fi in brightDir.GetFiles())
				{
					string targetFile = Path.Combine(target.ToString(), fi.Name);
					fi.CopyTo(targetFile, true);
				}
			}
		}

		/// <summary>
		/// Handles the files first, then copies each qualifying subfolder into a same-named target
		/// subfolder. Files with the .scc extension are never copied.
		/// </summary>
		public void CopyAll(DirectoryInfo source, DirectoryInfo target)
		{
			XmlDocument xdoc = new XmlDocument();
			xdoc.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
			XmlNodeList databaseNodes = xdoc.SelectNodes("accelerator/databases/database");
			if (!Directory.Exists(target.FullName))
			{
				Directory.CreateDirectory(target.FullName);
			}
			foreach (FileInfo fi in source.GetFiles())
			{
				//Dont copy .scc files
				if (fi.Extension != ".scc")
				{
					string targetFile = Path.Combine(target.ToString(), fi.Name);
					//Check if file exists in target folder
					if (File.Exists(targetFile))
					{
						//If we should overwrite existing analysis anyway - copy the files even if they exist.
						if (GlobalsRegistry.Instance.OverwriteExistingAnalysis)
						{
							fi.CopyTo(targetFile, true);
							MELMETIXViewAndAnalysisHandler tHandler = null;
							// When the version name lacks this prefix and Accelerator.xml lists no
							// database, .xview, .trp and .xrep files each get their own handler.
							// Otherwise only .xview files are rewritten, by the other view
							// handler. All other files are copied unchanged.
							if (!GlobalsRegistry.VersionName.StartsWith("melrivikdemo",
								true, System.Globalization.CultureInfo.InvariantCulture) && databaseNodes.Count == 0)
							{
								if (Path.GetExtension(targetFile) == ".xview")
								{
									tHandler = new TARGITXViewHandler(targetFile);
								}
								else if (Path.GetExtension(targetFile) == ".trp")
								{
									tHandler = new MELMETIXTrpHandler(targetFile);
								}
								else if (Path.GetExtension(targetFile) == ".xrep")
								{
									tHandler = new MELMETIXXrepHandler(targetFile);
								}
								else if (Path.GetExtension(targetFile) == ".trpt")
								{
								}
							}
							else
							{
								if (Path.GetExtension(targetFile) == ".xview")
								{
									tHandler = new TARGITMelriVikXViewHandler(targetFile);
								}
							}

							if (tHandler != null)
							{
								tHandler.RewriteFile(GlobalsRegistry.Instance.EMConnectionName);
							}
						}
						else
						{
							GlobalsRegistry.XmlLog.Log("Skipping install of: [" + fi.Name + "] file already exists", LogType.Normal, true, false);
							GlobalsRegistry.XmlLog.PopEntry();

						}

					}
					else
					{  //if file does not exist, copy the files and update their content in case of a local installation
						fi.CopyTo(targetFile, true);
						MELMETIXViewAndAnalysisHandler tHandler = null;
						if (!GlobalsRegistry.VersionName.StartsWith("melrivikdemo",
							true, System.Globalization.CultureInfo.InvariantCulture) && databaseNodes.Count == 0)
						{
							if (Path.GetExtension(targetFile) == ".xview")
							{
								tHandler = new TARGITXViewHandler(targetFile);
							}
							else if (Path.GetExtension(targetFile) == ".trp")
							{
								tHandler = new MELMETIXTrpHandler(targetFile);
							}
							else if (Path.GetExtension(targetFile) == ".xrep")
							{
								tHandler = new MELMETIXXrepHandler(targetFile);
							}
							else if (Path.GetExtension(targetFile) == ".trpt")
							{
							}
						}
						else
						{
							if (Path.GetExtension(targetFile) == ".xview")
							{
								tHandler = new TARGITMelriVikXViewHandler(targetFile);
							}
						}

						if (tHandler != null)
						{
							tHandler.RewriteFile(GlobalsRegistry.Instance.EMConnectionName);
						}
					}

				}
			}

			foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
			{
				// Other subfolders, and everything below them, are skipped.
				if (GlobalsRegistry.DemoMode || BusinessAreasRegistry.Instance.IncludeDocumentsFolder(diSourceSubDir.Name) || diSourceSubDir.Name == "General")
				{
					DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
					CopyAll(diSourceSubDir, nextTargetSubDir);
				}
			}

		}
	}
}
