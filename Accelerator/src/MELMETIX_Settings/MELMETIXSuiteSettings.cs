using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Accelerator;
using System.Xml;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Management;
using System.Data;
using Accelerator.Registry;
using Accelerator.Utilities;

namespace Accelerator.MELMETIX_Settings
{
	/// <summary>
	/// Summary description for MelmetixSuiteSettings.
	/// </summary>
	public class MELMETIXSuiteSettings
	{
		#region Singleton

		/// <summary>
		/// Singleton settings instance
		/// </summary>
		private static MELMETIXSuiteSettings instance;

		/// <summary>
		/// Initializes static members of the <see cref="MELMETIXSuiteSettings"/> class.
		/// </summary>
		static MELMETIXSuiteSettings()
		{
			// Init
			instance = new MELMETIXSuiteSettings();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MELMETIXSuiteSettings"/> class.
		/// </summary>
		private MELMETIXSuiteSettings()
		{
			// Get settings
			Initialize();
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static MELMETIXSuiteSettings Instance
		{
			get { return instance; }
		}

		#endregion Singleton

		/// <summary>
		/// Settings filename
		/// </summary>
		private string settingsFileName = "Settings.xml";

		/// <summary>
		/// Antsever data directory
		/// </summary>
		private DirectoryInfo antServerDataDirectory;

		/// <summary>
		/// MELMETIX client directory
		/// </summary>
		private DirectoryInfo clientDirectory;

		/// <summary>
		/// Settings directory
		/// </summary>
		private DirectoryInfo settingsDir;

		/// <summary>
		/// Antserver logon account
		/// </summary>
		private string antserverLogonAccount;

		/// <summary>
		/// MELMETIX version number
		/// </summary>
		private Version melmetixVersion;

		/// <summary>
		/// Gets the VFS dir.
		/// </summary>
		/// <value>The VFS dir.</value>
		public DirectoryInfo VFSDir
		{
			get
			{
				// Check dir
				if (antServerDataDirectory != null)
				{
					// Return
					return new DirectoryInfo(Path.Combine(antServerDataDirectory.FullName, "VFS"));
				}

				// Default
				return null;
			}
		}

		/// <summary>
		/// Gets the maps dir.
		/// </summary>
		/// <value>The maps dir.</value>
		public DirectoryInfo MapsDir
		{
			get
			{
				return new DirectoryInfo(Path.Combine(VFSDir.FullName, "MapImgs"));
			}
		}

		/// <summary>
		/// Gets the gauges dir.
		/// </summary>
		/// <value>The gauges dir.</value>
		public DirectoryInfo GaugesDir
		{
			get
			{
				return new DirectoryInfo(Path.Combine(VFSDir.FullName, "Gauges"));
			}
		}

		/// <summary>
		/// Gets the images dir.
		/// </summary>
		/// <value>The images dir.</value>
		public DirectoryInfo ImagesDir
		{
			get
			{
				return new DirectoryInfo(Path.Combine(VFSDir.FullName, "ChartImgs"));
			}
		}

		/// <summary>
		/// Gets the menu style dir.
		/// </summary>
		/// <value>The menu style dir.</value>
		public DirectoryInfo MenuStylesDir
		{
			get
			{
				return new DirectoryInfo(Path.Combine(VFSDir.FullName, "MenuStyles"));
			}
		}

		/// <summary>
		/// Gets the charts dir.
		/// </summary>
		/// <value>The charts dir.</value>
		public DirectoryInfo ChartsDir
		{
			get
			{
				return new DirectoryInfo(Path.Combine(settingsDir.FullName, "Charts"));
			}
		}

		/// <summary>
		/// Gets the colors dir.
		/// </summary>
		/// <value>The colors dir.</value>
		public DirectoryInfo ColorsDir
		{
			get
			{
				return new DirectoryInfo(Path.Combine(settingsDir.FullName, "Colors"));
			}
		}

		/// <summary>
		/// Gets the user dimensions dir.
		/// </summary>
		/// <value>The user dimensions dir.</value>
		public DirectoryInfo UserDimensionsDir
		{
			get
			{
				return new DirectoryInfo(Path.Combine(settingsDir.FullName, "UserDimensions"));
			}
		}

		/// <summary>
		/// Gets the roles dir.
		/// </summary>
		/// <value>The roles dir.</value>
		public DirectoryInfo RolesDir
		{
			get
			{
				return new DirectoryInfo(Path.Combine(settingsDir.FullName, "Roles"));
			}
		}

		/// <summary>
		/// Gets the melmetix major version.
		/// </summary>
		/// <value>The melmetix major version.</value>
		public int MELMETIXMajorVersion
		{
			get
			{
				switch (melmetixVersion.Major)
				{
					case 0:
						return melmetixVersion.Minor;

					case 1:
						return melmetixVersion.Minor;

					case 2:
						return melmetixVersion.Minor;

					case 3:
						return melmetixVersion.Minor;

					default:
						return melmetixVersion.Major;
				}
			}
		}

		/// <summary>
		/// Gets the MELMETIX version string.
		/// </summary>
		/// <value>The MELMETIX version string.</value>
		public string MELMETIXVersionString
		{
			get
			{
				return melmetixVersion.ToString();
			}
		}

		/// <summary>
		/// Gets the build number.
		/// </summary>
		/// <value>The build number.</value>
		public int MELMETIXBuildNumber
		{
			get
			{
				return melmetixVersion.Build;
			}
		}

		/// <summary>
		/// Gets the ANT server logon account.
		/// </summary>
		/// <value>The ANT server logon account.</value>
		public string ANTServerLogonAccount
		{
			get
			{
				return antserverLogonAccount;
			}
		}

		/// <summary>
		/// Gets the ANT server data directory.
		/// </summary>
		/// <value>The ANT server data directory.</value>
		public DirectoryInfo ANTServerDataDirectory
		{
			get
			{
				return antServerDataDirectory;
			}
		}

		/// <summary>
		/// Gets the client directory.
		/// </summary>
		/// <value>The client directory.</value>
		public DirectoryInfo ClientDirectory
		{
			get
			{
				return clientDirectory;
			}
		}

		/// <summary>
		/// Creates the connection dir.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="servername">The servername.</param>
		/// <param name="catalogname">The catalogname.</param>
		/// <param name="nonempty">If set to <c>true</c> [nonempty].</param>
		private void CreateConnectionDir(string id, string servername, string catalogname, bool nonempty)
		{
			string nonemptyCriteria;

			if (nonempty)
			{
				nonemptyCriteria = "<nonempty requests=\"true\" criteria=\"true\"/>";
			}
			else
			{
				nonemptyCriteria = "<nonempty requests=\"false\" criteria=\"true\"/>";
			}

			DirectoryInfo directory = new DirectoryInfo(settingsDir.FullName + @"\Connections" + @"\" + id);

			if (directory.Exists)
			{
				directory.Delete(true);
			}

			directory.Create();

			XmlDocument cubeConnection = new XmlDocument();

			if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
			{
                SymmetricKey crypto = new SymmetricKey("{00000000-0000-0000-0000-000000000000}");

                string isDataConsistentElement = string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0 ? "<isdataconsistent>true</isdataconsistent>" : "<isdataconsistent>false</isdataconsistent>";

                cubeConnection.LoadXml(@"<?xml version=""1.0"" encoding=""UTF-8""?><relationalinmemorydb>" 
                    + "<username>" + GlobalsRegistry.Data.InMemoryUserName + "</username>" + "<password>" + crypto.EncryptStringBase64(GlobalsRegistry.Data.InMemoryPassword) + "</password>" 
                    + "<maxactiveconnections>0</maxactiveconnections>" 
                    + "<cachestructure>false</cachestructure>" 
                    + "<maxcellsinanswer>0</maxcellsinanswer>"
                    + "<recyclecputime>0</recyclecputime>" 
                    + "<recyclememorylimit>0</recyclememorylimit>"
                    + "<discoverenabled>true</discoverenabled>"
                    + "<clientcacheenabled>false</clientcacheenabled>"
                    + "<servercacheenabled>false</servercacheenabled>"
                    + "<connectionstring>Port=" + GlobalsRegistry.Data.InMemoryPort.ToString() + ";Server=" + GlobalsRegistry.Data.InMemoryServer + ";Database=" + GlobalsRegistry.Data.SsdeDatabaseName + "</connectionstring>"
                    + "<selectintosql/>"
                    + isDataConsistentElement + "</relationalinmemorydb>");
                cubeConnection.Save(directory + @"\relationalinmemorydb.xml");

                //generate the datamodel.xml
                FinalizeAndWriteDatamodel(directory);
            }
			else
            {
                // Generate cubecconnection.xml
                cubeConnection.LoadXml(@"<?xml version=""1.0"" encoding=""UTF-8""?><" + PlatformSettings.Instance.GetCubeConnectionName() + "><maxactiveconnections>0</maxactiveconnections><datamining>true</datamining><cachestructure>false</cachestructure><maxcellsinanswer>0</maxcellsinanswer><recyclecputime>0</recyclecputime><recyclememorylimit>0</recyclememorylimit><connectionstring>Integrated Security=SSPI;Persist Security Info=False;Data source=" + System.Security.SecurityElement.Escape(servername) + ";MDX Compatibility=2;MDX Unique Name Style=3;Initial Catalog=" + System.Security.SecurityElement.Escape(catalogname) + "</connectionstring><visualtotals>true</visualtotals><impersonate>false</impersonate><cubefile>false</cubefile>" + nonemptyCriteria + "<usesubcubes>true</usesubcubes><as2000multiselect>false</as2000multiselect></" + PlatformSettings.Instance.GetCubeConnectionName() + ">");
                cubeConnection.Save(directory + "\\" + PlatformSettings.Instance.GetCubeConnectionName() + ".xml");
            }

		}

        public void FinalizeAndWriteDatamodel(DirectoryInfo directory)
        {
            //  Remodel tables
            ReorganizeTables(GlobalsRegistry.Instance.InMemoryDataModel);

            //  Remove bia- properties
            RemoveAllBiaPropertiesFromInMemoryDataModel(GlobalsRegistry.Instance.InMemoryDataModel);

            // Generate datamodel
            GlobalsRegistry.Instance.InMemoryDataModel.Save(directory + @"\DataModel.xml");

            // Save for later
            GlobalsRegistry.Instance.InMemoryDataModelFileName = directory + @"\DataModel.xml";
        }

       
        private void RemoveAllBiaPropertiesFromInMemoryDataModel(XmlDocument dataModel)
        {

            //Remove shared dimensions
            XmlNode sharedDimensions = dataModel.SelectSingleNode("analysisDatabase/shareddimensions/bia-dimensionproperties");

            if (sharedDimensions != null)
            {
                //remove shared dimensions
                sharedDimensions.ParentNode.RemoveChild(sharedDimensions);
            }

            //  Remove attributes
            XmlNode analysisDatabase = dataModel.SelectSingleNode("analysisDatabase");
            
            List<string> bialist = new List<string> { "bia-table", "bia-displayfolder", "bia-dimension", "bia-element", "bia-tablenamemodifier", "bia-attributetype", "bia-attribute", "bia-cube", "bia-visible", "bia-table" };

            foreach (string bianame in bialist)
            {
                RemoveAllChildNodeAttributes(analysisDatabase, bianame);
            }

        }

        private void RemoveAllChildNodeAttributes(XmlNode node, string attributeName)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                //// only element nodes
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    XmlAttribute attribute = childNode.Attributes[attributeName];

                    if (attribute != null)
                    {
                        childNode.Attributes.Remove(attribute);
                    }

                    RemoveAllChildNodeAttributes(childNode, attributeName);

                    
                }
            }
        }

        private void ReorganizeTables(XmlDocument dataModel)
        {
            try
            {
                inMemoryEtlOrganizeTables remodelTable = new inMemoryEtlOrganizeTables();
                remodelTable.OrganizeTables(dataModel);
            }
            catch {
                //remodel failed.
            }
        }



        public void ChangeSystemDatabase()
		{
			ConfigureSettings();
		}

		public bool IsBrightNavBarSkin()
		{
			bool retval = false;
			FileInfo settingsFile = new FileInfo(settingsDir.FullName + "\\" + settingsFileName);
			XmlDocument settingsXML = new XmlDocument();
			settingsXML.Load(settingsFile.FullName);
			XmlNode tool = settingsXML.SelectSingleNode("settings/skin/tool");
			if (tool != null)
			{
				if (tool.Attributes["background"] != null)
				{
					if (System.Drawing.Color.FromArgb(System.Int32.Parse(tool.Attributes["background"].Value, System.Globalization.NumberStyles.HexNumber)).GetBrightness() > 0.5)
					{
						retval = true;
					}
				}

			}
			return retval;
		}

		public void ConfigureSettings()
        {
			FileInfo settingsFile = new FileInfo(settingsDir.FullName + "\\" + settingsFileName);
			XmlDocument settingsXML = new XmlDocument();
			settingsXML.Load(settingsFile.FullName);

			// Analysis services
			XmlNode analysisServices = settingsXML.SelectSingleNode("settings/analysisservices");

			if (analysisServices != null)
			{
				// Upgrade attributes
				if (analysisServices.Attributes["criteriarequestcalculatedmembers"] != null)
				{
					analysisServices.Attributes["criteriarequestcalculatedmembers"].Value = "true";
				}
			}
			else
			{
				// Cretae holder
				XmlNode settingsNode = settingsXML.SelectSingleNode("settings");
				analysisServices = settingsXML.CreateElement("analysisservices");

				// multireq attribute
				XmlAttribute mrAttributeCMC = settingsXML.CreateAttribute("criteriarequestcalculatedmembers");
				mrAttributeCMC.Value = "true";
				analysisServices.Attributes.Append(mrAttributeCMC);

				// Retorm
				settingsNode.AppendChild(analysisServices);
			}

			// Save
			settingsXML.Save(settingsFile.FullName);
		}

		/// <summary>
		/// Removes all connections.
		/// </summary>
		/// <param name="connectionsDocument">The connections document.</param>
		/// <param name="connectionsDir">The connections dir.</param>
		private void RemoveAllConnections(XmlDocument connectionsDocument, DirectoryInfo connectionsDir)
		{
			foreach (XmlNode connection in connectionsDocument.SelectNodes("connections/connection").Cast<XmlNode>().ToList())
			{
				bool remove = true;

				if (connection.Attributes["type"].Value == "gis" ||
					(connection.Attributes["type"].Value == "relational" &&
					connection.Attributes["subtype"] != null &&
					connection.Attributes["subtype"].Value == "relationaltargitusagelog"))
				{
					remove = false;
				}


				if (remove)
				{
					// Remove from list
					connection.ParentNode.RemoveChild(connection);

					// Get ID
					string id = connection.Attributes["id"].Value.Replace("{", "").Replace("}", "");

					// Get dir
					DirectoryInfo dir = new DirectoryInfo(connectionsDir.FullName + @"\" + id);

					// Exists?
					if (dir.Exists)
					{
						// Remove
						dir.Delete(true);
					}
				}
			}
		}

		/// <summary>
		/// Determines whether [has connection] [the specified name].
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>
		/// 	<c>true</c> if [has connection] [the specified name]; otherwise, <c>false</c>.
		/// </returns>
		public bool ExistsConnection(string name)
		{
			FileInfo connectionsFile = new FileInfo(settingsDir.FullName + @"\Connections\Connections.xml");
			XmlDocument document = new XmlDocument();
			document.Load(connectionsFile.FullName);

			return document.SelectSingleNode("connections/connection [@name = " + XPathLiteral(name) + "]") != null;
		}

		/// <summary>
		/// Builds an XPath string literal for the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The XPath literal expression.</returns>
		private static string XPathLiteral(string value)
		{
			if (!value.Contains("'"))
			{
				return "'" + value + "'";
			}

			if (!value.Contains("\""))
			{
				return "\"" + value + "\"";
			}

			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		/// <summary>
		/// Frees the connections.
		/// </summary>
		/// <returns></returns>
		public bool FreeConnections()
		{
			FileInfo connectionsFile = new FileInfo(settingsDir.FullName + @"\Connections\Connections.xml");
			XmlDocument document = new XmlDocument();
			document.Load(connectionsFile.FullName);

			XmlNodeList nodes = document.SelectNodes("connections/connection");

			// Counter
			int cnt = 0;

			foreach (XmlNode connection in nodes)
			{
				if (connection.Attributes["type"].Value.ToString().ToLower() == "cube" || connection.Attributes["type"].Value.ToString().ToLower() == "relational")
				{
					if (connection.Attributes["type"].Value.ToString().ToLower() == "cube" && connection.Attributes["subtype"] != null && connection.Attributes["subtype"].Value.ToString().ToLower() == "cubedataservice")
					{
						continue;
					}

					cnt++;
				}
			}

			return ConnectionCount() > cnt;
		}

		/// <summary>
		/// Updates the connections.
		/// </summary>
		/// <param name="message">The error message.</param>
		public bool UpdateConnections(out string message)
		{
			// Default
			bool success = true;
			message = "";

			// Get the connections.xml file
			FileInfo connectionsFile = new FileInfo(settingsDir.FullName + @"\Connections\Connections.xml");

			// Exists?
			if (connectionsFile.Exists == false)
			{
				// Error
				success = false;
				message = "Could not locate the connection description file (Connections.xml)";
			}
			else
            {
				// Collect the connections to create
				List<MELMETIXConnection> connections = new List<MELMETIXConnection>();

				if (GlobalsRegistry.DemoMode)
				{
					XmlDocument acceleratorDocument = new XmlDocument();
					acceleratorDocument.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);

					foreach (XmlNode connectionNode in acceleratorDocument.SelectNodes("accelerator/connections/connection"))
					{
						bool nonEmpty = connectionNode.Attributes["nonempty"].Value.ToString() == "true";
						connections.Add(new MELMETIXConnection(connectionNode.Attributes["name"].Value.ToString(), connectionNode.Attributes["databasename"].Value.ToString(), GlobalsRegistry.Data.AnalysisServicesInstanceName, nonEmpty));
					}

					if (connections.Count == 0)
					{
						connections.Add(new MELMETIXConnection(GlobalsRegistry.Instance.EMConnectionName, GlobalsRegistry.Data.SsasDatabaseName, GlobalsRegistry.Data.AnalysisServicesInstanceName, true));
					}
				}
				else
				{
					connections.Add(new MELMETIXConnection(GlobalsRegistry.Instance.EMConnectionName, GlobalsRegistry.Data.SsasDatabaseName, GlobalsRegistry.Data.AnalysisServicesInstanceName, true));
				}

				// Create the MELMETIX document
				XmlDocument melmetixConnections = new XmlDocument();
				melmetixConnections.Load(connectionsFile.FullName);

				if (GlobalsRegistry.Instance.AddNewConnection == false)
				{
					// Remove any existing connections
					RemoveAllConnections(melmetixConnections, new DirectoryInfo(settingsDir.FullName + @"\Connections"));
				}

				// Iterate the connections
				foreach (MELMETIXConnection connection in connections)
				{
					// Create the connection entry
					XmlNode connNode = melmetixConnections.CreateElement("connection");

					// Get the connection ID
					XmlAttribute idAttribute = melmetixConnections.CreateAttribute("id");
					string connectionId = Guid.NewGuid().ToString().ToUpper();

					// Create the connection
					CreateConnectionDir(connectionId, connection.ServerName, connection.DatabaseName, connection.NonEmptyQueries);

					// Set on node
					idAttribute.Value = "{" + connectionId + "}";
					connNode.Attributes.Append(idAttribute);

					// Get the connection name
					XmlAttribute nameAttribute = melmetixConnections.CreateAttribute("name");
					nameAttribute.Value = connection.ConnectionName;
					connNode.Attributes.Append(nameAttribute);

					// Get the connection type
					XmlAttribute typeAttribute = melmetixConnections.CreateAttribute("type");
					connNode.Attributes.Append(typeAttribute);

					// Get the connection subtype
					XmlAttribute subTypeAttribute = melmetixConnections.CreateAttribute("subtype");
					connNode.Attributes.Append(subTypeAttribute);

					// Configure connection type
					if (AcceleratorRegistry.Instance.PlatformName == "InMemory") {
						typeAttribute.Value = "relational";
						subTypeAttribute.Value = "relationalinmemorydb";
					}
					else
					{
						typeAttribute.Value = "cube";
						subTypeAttribute.Value = PlatformSettings.Instance.GetCubeConnectionName();
					}

					// Enabled?
					XmlAttribute enabledAttribute = melmetixConnections.CreateAttribute("enabled");
					enabledAttribute.Value = "true";
					connNode.Attributes.Append(enabledAttribute);

					// Add
					XmlNode parent = melmetixConnections.SelectSingleNode("connections");

					// Root?
					if (parent != null)
					{
						// Insert
						parent.AppendChild(connNode);

						// Save changes
						melmetixConnections.Save(connectionsFile.FullName);
					}
					else
					{
						// Set default error
						GlobalsRegistry.XmlLog.Log("Unable to recognize the format of the connections.xml file", LogType.Error, false, false);
						success = false;
						message = "Unable to recognize the format of the connections.xml file";

						// Break
						break;
					}
				}
			}

			// Return
			return success;
		}




		/// <summary>
		/// Creates the LSBI decorations.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		public bool CreateLSBIDecorations(out string message)
		{
			DirectoryInfo decorationsFolder;
			XmlDocument decorationsXML = new XmlDocument();
			bool success = true;
			message = "";

			// Load decorations file
			string decorationsFile = System.IO.Path.Combine(GlobalsRegistry.Product.VersionDirectory.FullName, "Decorations.xml");
			if (File.Exists(decorationsFile))
			{
				try
				{
					// Create (if not created already) Decorations folder in Settings.
					DirectoryInfo settingsDirInfo = new DirectoryInfo(settingsDir.FullName);
					DirectoryInfo[] decorationDirs = new DirectoryInfo(settingsDir.FullName).GetDirectories("Decorations", SearchOption.TopDirectoryOnly);
					if (decorationDirs.Length > 0)
					{
						decorationsFolder = decorationDirs[0];
					}
					else
					{
						decorationsFolder = settingsDirInfo.CreateSubdirectory("Decorations");
					}

					// Check decorations file
					FileInfo[] decorationsFiles = decorationsFolder.GetFiles("Decorations.xml", SearchOption.TopDirectoryOnly);
					if (decorationsFiles.Length > 0) // Existing should be modified.
					{
						// Load decorations file
						decorationsXML.Load(decorationsFiles[0].FullName);

						XmlNode decorations = decorationsXML.SelectSingleNode("decorations");
						if (decorations != null) // Some decorations are defined - update them
						{
							// Check if a list of decorations exist - if not add it.
							XmlNode databases = decorations.SelectSingleNode("databases");
							if (databases == null)
							{
								XmlNode tmpDatabases = decorationsXML.CreateNode(XmlNodeType.Element, "databases", "");
								decorations.AppendChild(tmpDatabases);
								databases = decorations.SelectSingleNode("databases");
							}

							// Remove existing decorations with specified name, as new values are about to come...
							XmlNode databaseToRemove = databases.SelectSingleNode("database[@name=" + XPathLiteral(GlobalsRegistry.Instance.EMConnectionName) + "]");
							if (databaseToRemove != null)
							{
								databases.RemoveChild(databaseToRemove);
							}

							XmlDocument loadedDecorations = new XmlDocument();
							loadedDecorations.Load(System.IO.Path.Combine(GlobalsRegistry.Product.VersionDirectory.FullName, "Decorations.xml"));
							XmlNode newDatabase = loadedDecorations.SelectSingleNode("decorations/databases/database");

							// Get decorations, and import those decorations into the existing decorations file.
							XmlNode database = decorationsXML.ImportNode(newDatabase, true);
							database.Attributes["name"].Value = GlobalsRegistry.Instance.EMConnectionName;

							// Add the new decorations to end of decorations node.
							databases.AppendChild(database);

							// Save decorationsfile with updated decorations
							decorationsXML.Save(decorationsFiles[0].FullName);
						}
						else // No decorations are defined - create all from new
						{
							// Copies decorations file to settings folder
							CopyDefaultDecorations(decorationsXML, decorationsFolder);
						}
					}
					else // Decorations file does not exist in folder.
					{
						// Copies decorations file to settings folder
						CopyDefaultDecorations(decorationsXML, decorationsFolder);
					}
				}
				catch (Exception ex)
				{
					// Log
					GlobalsRegistry.XmlLog.Log("Unable to configure Decorations.xml: " + ex.Message, LogType.Error, false, false);

					// Operation has failed.
					success = false;
					message = "Unable to configure Decorations";
				}
			}

			return success;
		}

		/// <summary>
		/// Copies the default decorations.
		/// </summary>
		/// <param name="decorationsXML">The decorations XML.</param>
		/// <param name="decorationsDirectory">The decorations directory.</param>
		private void CopyDefaultDecorations(XmlDocument decorationsXML, DirectoryInfo decorationsDirectory)
		{
			// Not defined first time if file was not found.
			decorationsXML.Load(System.IO.Path.Combine(GlobalsRegistry.Product.VersionDirectory.FullName, "Decorations.xml"));
			XmlNode database = decorationsXML.SelectSingleNode("decorations/databases/database");
			if (database != null)
			{
				XmlAttribute aName = database.Attributes["name"];
				if (aName != null)
				{
					aName.Value = GlobalsRegistry.Instance.EMConnectionName;
					decorationsXML.Save(System.IO.Path.Combine(decorationsDirectory.FullName, "Decorations.xml"));
				}
			}
		}

		/// <summary>
		/// ANTs the server service account.
		/// </summary>
		/// <returns></returns>
		private string ANTServerServiceAccount()
		{
			string autServerAccount = "";

			// Get all services (mono has no service control manager outside Windows: no service is found)
			ServiceController[] services = new ServiceController[0];
			try
			{
				services = ServiceController.GetServices();
			}
			catch (NotImplementedException)
			{
			}

			foreach (ServiceController controller in services)
			{
				if (String.Compare(controller.ServiceName, "AntServer", true) == 0)
				{
					// Create ManagementObject to query Windows Management Instrumentation
					using (ManagementClass winServiceClass = new ManagementClass("Win32_Service"))
					using (ManagementObjectCollection instances = winServiceClass.GetInstances())
					{
						foreach (ManagementObject service in instances)
						{
							using (service)
							{
								if ((string)service.GetPropertyValue("Name") == controller.ServiceName)
								{
									autServerAccount = service.GetPropertyValue("StartName").ToString();
									break;
								}
							}
						}
					}
				}
			}
			return autServerAccount;
		}

		/// <summary>
		/// Returns the number of licensed connections and 0 if a license was not found
		/// </summary>
		/// <returns>The number of licensed connections or 0 if no license found</returns>
		public int ConnectionCount()
		{
			int connCount = 0;
			if (ANTServerDataDirectory != null)
			{
				String lic = Path.Combine(ANTServerDataDirectory.FullName, "License.xml");

				// Security
				if (File.Exists(lic))
				{
					XmlDocument licdoc = new XmlDocument();
					licdoc.Load(lic);

					XmlNode options = null;

					if ((MELMETIXMajorVersion == 13 && MELMETIXBuildNumber >= 5798) || MELMETIXMajorVersion == 14 || MELMETIXMajorVersion == 15 || MELMETIXMajorVersion == 17 || MELMETIXMajorVersion == 18 || MELMETIXMajorVersion == 19 || MELMETIXMajorVersion == 21)
					{
                        options = licdoc.SelectSingleNode(BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/options/option[@name = 'SERVER']/@value");
                        if (options != null)
						{
							bool enterprise = (options.Value == "ENT");
							connCount = options.Value == "ENT" ? 999 : 1;
							if (!enterprise)
							{
								XmlNode connOption = null;
								connOption = licdoc.SelectSingleNode(BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/options/option[@name = 'CONNECTIONCOUNT']/@value");
								if (connOption != null)
								{
									connCount = Convert.ToInt32(connOption.Value);
								}
							}
						}
					}
					else
					{
						options = licdoc.SelectSingleNode(BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/options/option[@name = 'ENTERPRISE']/@value");
						if (options != null)
						{
							connCount = options.Value == "true" ? 999 : 1;
						}
					}
				}
			}
			else
			{
				connCount = 0;
			}
			return connCount;
		}

		/// <summary>
		/// Check for customer license
		/// </summary>
		/// <returns>True if customer license, false otherwise</returns>
		public bool IsCustomerLicense()
		{
			string licType = LicenseType();
			return (licType == "Customer" || licType == "Subscription");
		}
		/// <summary>
		/// Check for partner license
		/// </summary>
		/// <returns>True if partner license, false otherwise</returns>
		public bool IsPartnerLicense()
		{
			return LicenseType() == "Partner";
		}

		/// <summary>
		/// Determines the license type.
		/// </summary>
		/// <returns>a string representing the license type</returns>
		private string LicenseType()
		{
			string type = "";
			if (ANTServerDataDirectory != null)
			{
				String lic = Path.Combine(ANTServerDataDirectory.FullName, "License.xml");

				// Security
				if (File.Exists(lic))
				{
					XmlDocument licdoc = new XmlDocument();
					licdoc.Load(lic);

					XmlNode typeNode = null;
					typeNode = licdoc.SelectSingleNode(BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/type");
					if (typeNode != null)
					{
						type = typeNode.InnerXml.ToString();
					}
				}
			}
			return type;
		}
		/// <summary>
		/// Check for Enterprise License
		/// </summary>
		/// <returns>True if an Enterprise license is found</returns>
		public bool IsEnterpriseLicense()
		{
			bool enterprise = false;
			if (ANTServerDataDirectory != null)
			{
				String lic = Path.Combine(ANTServerDataDirectory.FullName, "License.xml");

				// Security
				if (File.Exists(lic))
				{
					XmlDocument licdoc = new XmlDocument();
					licdoc.Load(lic);

					XmlNode options = null;
					if ((MELMETIXMajorVersion == 13 && MELMETIXBuildNumber >= 5798) || MELMETIXMajorVersion == 14 || MELMETIXMajorVersion == 15 || MELMETIXMajorVersion == 17 || MELMETIXMajorVersion == 18 || MELMETIXMajorVersion == 19 || MELMETIXMajorVersion == 21)
					{
						options = licdoc.SelectSingleNode(BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/options/option[@name = 'SERVER']/@value");
						if (options != null)
						{
							enterprise = options.Value == "ENT";
						}
					}
					else
					{
						options = licdoc.SelectSingleNode(BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/options/option[@name = 'ENTERPRISE']/@value");

						if (options != null)
						{
							enterprise = options.Value == "true";
						}
					}
				}
			}
			else
			{
				enterprise = false;
			}
			return enterprise;
		}

		/// <summary>
		/// Determines whether [is in memory license].
		/// </summary>
		/// <returns></returns>
		public bool IsInMemoryLicense()
		{
			bool inmemory = false;

			if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
			{
				if (ANTServerDataDirectory != null)
				{
					String lic = Path.Combine(ANTServerDataDirectory.FullName, "License.xml");

					// Security
					if (File.Exists(lic))
					{
						XmlDocument licdoc = new XmlDocument();
						licdoc.Load(lic);

						XmlNode options = null;
						if ((MELMETIXMajorVersion == 13 && MELMETIXBuildNumber >= 5798) || MELMETIXMajorVersion == 14 || MELMETIXMajorVersion == 15 || MELMETIXMajorVersion == 17 || MELMETIXMajorVersion == 18 || MELMETIXMajorVersion == 19 || MELMETIXMajorVersion == 21)
						{
							options = licdoc.SelectSingleNode(BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/options/option[@name = 'INMEMORY']/@value");
							if (options != null)
							{
								inmemory = options.Value == "true";
							}
						}
					}
				}
			}

			return inmemory;
		}




		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize()
		{
			// Set
			antserverLogonAccount = ANTServerServiceAccount();

			// Get location
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\ANTServer");

			// Exists?
			if (key != null)
			{
				// Release path
				string filePath = (string)key.GetValue("ImagePath");
				key.Close();

				// Remove leading backslash
				if (filePath[0] == '\\' || filePath[0] == '"')
				{
					filePath = filePath.Remove(0, 1);
				}

				// At end
				if (filePath[filePath.Length - 1] == '\\' || filePath[filePath.Length - 1] == '"')
				{
					filePath = filePath.Remove(filePath.Length - 1, 1);
				}

				// Set
				this.antServerDataDirectory = new FileInfo(filePath).Directory;
				this.clientDirectory = new FileInfo(filePath).Directory.Parent;
				this.clientDirectory = new DirectoryInfo(Path.Combine(clientDirectory.FullName, "Analysis"));
			}

			// Valid
			if (antServerDataDirectory != null)
			{
				FileInfo antServerExe = new FileInfo(Path.Combine(antServerDataDirectory.FullName, "Antserver.exe"));
				if (antServerExe != null)
				{
					FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(antServerExe.FullName);
					this.melmetixVersion = new Version(versionInfo.FileVersion);
				}

				// Find local settings
				FileInfo localSettings = new FileInfo(antServerDataDirectory.FullName + "\\LocalSettings.xml");

				// Exists?
				if (localSettings.Exists)
				{
					string settingsPath = "";

					try
					{
						// Detect data path
						XmlDocument document = new XmlDocument();
						document.Load(localSettings.FullName);

						// Get path
						XmlNode dataPath = null;
						string path = "";

						if (MELMETIXBuildNumber < 5711)
						{
							// Get data path
							dataPath = document.SelectSingleNode("localsettings/globalsettings");

							// Exists?
							if (dataPath == null)
							{
								path = "Settings";
							}
							else
							{
								path = dataPath.Attributes["path"].Value;
							}
						}
						else
						{
							// Get base dir
							dataPath = document.SelectSingleNode("localsettings/basedir");


							if (dataPath != null)
							{
								path = Path.Combine(dataPath.Attributes["path"].Value, "Settings");
								this.antServerDataDirectory = new DirectoryInfo(dataPath.Attributes["path"].Value);
							}
						}

						// Rooted or relative path?
						settingsPath = Path.IsPathRooted(path) ? path : Path.Combine(antServerDataDirectory.FullName, path);

						// Create
						this.settingsDir = new DirectoryInfo(settingsPath);
					}
					catch (Exception ex)
					{
						// Log
						GlobalsRegistry.XmlLog.Log(string.Format("Parsing of: {0} failed", settingsPath), LogType.Error, false, false);

						// Fail
						throw new Exception("Error loading: " + localSettings.FullName, ex);
					}
				}
				else
				{

					// Log
					GlobalsRegistry.XmlLog.Log(string.Format("Load of: {0} failed", localSettings.FullName), LogType.Error, false, false);

					// Throw
					throw new FileNotFoundException(localSettings.FullName);
				}
			}
		}
	}
}
