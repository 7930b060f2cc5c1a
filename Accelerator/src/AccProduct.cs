using System.Globalization;
using System.IO;

namespace Accelerator
{
	
	/// <summary>
	/// Accelerator Product Meta Data
	/// </summary>
	public class AccProduct
	{
		private string id;
		private string version;
		private string name;
		private string versionName;
		private string folder;
		private string subFolder;
		/// <summary>
		/// id of the Product in the .xml
		/// </summary>
		public string Id
		{
			get{ return id; }
			set{ 
				this.id = value; 
			}
		}
		/// <summary>
		/// version of the Product in the .xml
		/// </summary>
		public string Version
		{
			get{ return version; }
			set{ 
				this.version = value; 
				}
		}
		
		/// <summary>
		/// name of the Product in the .xml
		/// </summary>
		public string Name
		{
			get{ return name; }
			set{ 
				this.name = value; 
				}
		}
		
		/// <summary>
		/// versionName of the Product in the .xml
		/// </summary>
		public string VersionName
		{
			get{ return versionName; }
			set{ 
				this.versionName = value; 
			}
		}
		/// <summary>
		/// Folder holding product definitions
		/// </summary>
		public string Folder
		{
			get{ return folder; }
			set{ 
				this.folder = value; 
				}
		}
		
		/// <summary>
		/// Sub Folder holding product definitions
		/// </summary>
		public string SubFolder
		{
			get{ return subFolder; }
			set{ 
				this.subFolder = value; 
				}
		}
		
        /// <summary>
        /// Returns the generation of the product based on the version.
        /// dynamicsax: 4 for 7 and D365FO, 3 for 2012R2 and 2012R3, 2 for 2012, otherwise 1.
        /// dynamicsnav: 5 for 365BCv2, 4 for 2013R2 to 2019 and 365BC, 3 for 2013, 1 for 2.60, otherwise 2.
        /// Other products: 1.
		/// </summary>
		public int Generation{
			get{return generation();}
		}

		/// <summary>
		/// Gets the DataModelVersion of the Global Settings based on the product ID
		/// </summary>
		public int DataModelVersion{
			get{return dataModelVersion();}
		}

		/// <summary>
		/// If this product required a datawarehouse.
		/// </summary>
		public bool RequireDatawarehouse{
			get{return requireDatawarehouse();}
		}
        #region _ performance Handles _
        /// <summary>
        /// Whether a datawarehouse is required, depending on the version name.
        /// </summary>
        /// <returns>bool</returns>
		private bool requireDatawarehouse() {
			return !GlobalsRegistry.VersionName.StartsWith("biacdk", true, CultureInfo.InvariantCulture);
		}

		private int dataModelVersion(){
			int result = 1;
			//Datawarehouse model version 2 is for intellidealer, version 1 for all others
			if(this.id == "intellidealer"){
				result = 2;
			}
			return result;
		}

        private int generation()
        {
            int result = 1;

            if (this.id == "dynamicsax")
            {
                switch (this.version)
                {
                    case "7":
                    case "D365FO":
                        result = 4;
                        break;
                    case "2012R2":
                    case "2012R3":
                        result = 3;
                        break;
                    case "2012":
                        result = 2;
                        break;
                    default:
                        result = 1;
                        break;
                }
            }
            else if (this.id == "dynamicsnav")
            {
                switch (this.version)
                {
                    case "365BCv2":
                        result = 5;
                        break;
                    case "2013R2":
                    case "2015":
                    case "2016":
                    case "2017":
                    case "2018":
                    case "2019":
                    case "365BC":
                        result = 4;
                        break;
                    case "2013":
                        result = 3;
                        break;
                    case "2.60":
                        result = 1;
                        break;
                    default:
                        result = 2;
                        break;
                }
            }

            return result;
        }
        #endregion
        /// <summary>
        /// Slightly formatted name of the product based name and versionName
        /// </summary>
		public string DisplayName{
			get{
				if(GlobalsRegistry.DemoMode || GlobalsRegistry.VersionName.StartsWith("biagoogleanalytics", true, CultureInfo.InvariantCulture)){
					return Name;
				} else{
					return Name + " " + VersionName;
				}
			}
		}

		/// <summary>
		/// Returns the source directory part of the product. When running only the parent should be chosen with the name of the product
		/// </summary>
		public DirectoryInfo VersionDirectory{
			get{return new DirectoryInfo(Path.Combine(Path.Combine(Path.Combine(MELMETIX_Settings.EnvironmentSettings.Instance.AcceleratorDirectory.FullName,"Versions"),folder),SubFolder));}
		}
	}
}
