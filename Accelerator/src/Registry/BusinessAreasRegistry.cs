/*
 * Loads the business areas listed in Accelerator.xml into a process-wide registry and answers
 * whether an area is active, included or licensed. The static constructor calls Reload, so a
 * missing or malformed Accelerator.xml surfaces as a type initialization error on first use of
 * Instance. A separate user-defined area is kept outside the list. Several checks fall back to
 * true when exactly one area is configured. The license checks read License.xml from the server
 * data directory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using MELMETIX.Corelib;

namespace Accelerator.Registry
{
	/// <summary>
	/// Summary description for BusinessAreasRegistry.
	/// </summary>
	public class BusinessAreasRegistry
	{
		private static BusinessAreasRegistry instance;
		private List<BusinessArea> businessAreas;
		private BusinessArea areaUserDefined;

		private BusinessAreasRegistry()
		{
			this.Reload();
		}

		/// <summary>
		/// Replaces both the user-defined area and the list with new objects, so references taken
		/// earlier no longer match UserDefinedBusinessArea.
		/// </summary>
		public void Reload()
		{
			// Default values
			this.areaUserDefined = new BusinessArea();
			this.areaUserDefined.Name = Translator.TranslateUI("summaryDimensionTypeUserCreated", new LangContext[1]);
			this.areaUserDefined.LicenseKey = "USERDEF";
			this.areaUserDefined.Included = true;

			// Load X-Ref config
			this.businessAreas = new List<BusinessArea>();
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
			foreach (XmlNode node in xmlDoc.SelectNodes("/accelerator/business/area"))
			{
				BusinessArea area = new BusinessArea();
                area.Name = XmlEx.Value(node, "@name");
                area.LicenseKey = XmlEx.Value(node, "@licensekey");
				// A missing or empty documentfolder falls back to the area name.
				area.DocumentsFolder = node.Attributes["documentfolder"] == null ? area.Name : node.Attributes["documentfolder"].Value.ToString();
				// A missing selecteddefault means true. Otherwise Convert.ToBoolean accepts only
				// "true" or "false" in any case and throws on other text.
				area.SelectedDefault = node.Attributes["selecteddefault"] == null || Convert.ToBoolean(node.Attributes["selecteddefault"].Value.ToString());
				if (area.DocumentsFolder == "")
				{
					area.DocumentsFolder = area.Name;
				}
				
				this.businessAreas.Add(area);
			}
		}

		public bool IsBusinessAreaActive(BusinessArea area)
		{
			bool result = false;

			// The user-defined area is recognized by reference, not by license key.
			if (area == this.areaUserDefined || IsBusinessAreaActive(area.LicenseKey))
			{
				result = true;
			}

			return result;
		}

		public bool IsBusinessAreaActive(string licenseKey)
		{
			// When the platform-independent version name equals "biacdk", ignoring case, every key
			// counts as active.
			if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
			{
				return true;
			}

			bool result = false;
			BusinessArea businessArea = FindBusinessArea(licenseKey);

			if (businessArea != null)
			{
				result = businessArea.Included;
			}

			// With exactly one area configured, any key is active, even one that is not in the
			// list.
			if (!result)
			{
				result = (this.businessAreas.Count == 1);
			}

			return result;
		}

		public bool IsBusinessAreaActiveByName(string name)
		{
			bool result = false;
			BusinessArea businessArea = FindBusinessAreaByName(name);

			if (businessArea != null)
			{
				result = businessArea.Included;
			}

			if (!result)
			{
				result = (this.businessAreas.Count == 1);
			}

			return result;
		}

		public bool IncludeDocumentsFolder(string name)
		{
			bool result = false;

			// Folder names are compared case-sensitively, and only included areas count.
			foreach (BusinessArea area in this.businessAreas)
			{
				if (area.DocumentsFolder == name && area.Included)
				{
					result = true;
					break;
				}
			}

			// For product id "businessone" every folder is included.
			if (!result && GlobalsRegistry.Product.Id == "businessone")
			{
				result = true;
			}

			return result;
		}

		public bool IsBusinessAreaLicensed(string name)
		{
			bool result = false;

			if (GlobalsRegistry.DemoMode || string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
			{
				result = true;
			}
			else
			{
                // Without a data directory or a License.xml file, only the single-area fallback
                // below can make the result true.
                if (Accelerator.MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerDataDirectory != null)
				{
					string areaLicense = Path.Combine(Accelerator.MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.FullName, "License.xml");

					if (File.Exists(areaLicense))
                    {
                        XmlDocument docLicense = new XmlDocument();
                        docLicense.Load(areaLicense);
                        // The option value is compared with "true" ignoring case, and it defaults
                        // to "false" when the node is absent, so value="True" gives true.
                        // Exceptions from loading License.xml are not caught here.
                        result = string.Compare(XmlEx.Value(docLicense, "/" + Accelerator.Utilities.BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/options/group[@name=\"" +
                            GlobalsRegistry.Instance.BusinessAreasProductId + "\"]/option[@name=\"" + name + "\"]/@value", "false"), "true", true) == 0;
                    }

				}

				if (!result)
				{
					result = (this.businessAreas.Count == 1);
				}
			}

			return result;
		}

		public int BusinessAreasLicensedCount()
		{
			int result = 0;

			try
			{
				if (Accelerator.MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerDataDirectory != null)
				{
					string areaLicense = Path.Combine(Accelerator.MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.FullName, "License.xml");
					if (File.Exists(areaLicense))
					{
						XmlDocument docLicense = new XmlDocument();
						docLicense.Load(areaLicense);
                        // Reads the AREA option's value as an integer. A missing directory or file
                        // gives 0. A missing node or non-numeric value is caught and also gives 0.
                        result = Convert.ToInt32(docLicense.SelectSingleNode("/" + Accelerator.Utilities.BIALicenseManager.Instance.GetLicenseNodeFormatString() + "/options/group[@name=\"" +
							GlobalsRegistry.Instance.BusinessAreasProductId + "\"]/option[@name=\"AREA\"]").Attributes["value"].Value.ToString()
						);
					}
				}
			}
			catch (Exception)
			{
				result = 0;
			}

			return result;
		}


		public static BusinessAreasRegistry Instance
		{
			get
			{
				return instance;
			}
		}

		static BusinessAreasRegistry()
		{
			instance = new BusinessAreasRegistry();
		}

		public List<BusinessArea> BusinessAreas 
		{ 
			get 
			{ 
				return this.businessAreas; 
			} 
		}

		public BusinessArea UserDefinedBusinessArea 
		{ 
			get 
			{ 
				return this.areaUserDefined; 
			} 
		}

		public List<string> BusinessAreasAsStrings
		{
			get
			{
				List<string> result = new List<string>();

				foreach (BusinessArea area in this.businessAreas)
				{
					if (area.Included)
					{
						result.Add(area.LicenseKey);
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Joins the license keys of included areas with ";", so included keys A and B give "A;B".
		/// The result is empty when no area is included.
		/// </summary>
		public string BusinessAreasAsString()
		{
			string result = "";
			int i = 0;

			foreach (BusinessArea area in this.businessAreas)
			{
				if (area.Included)
				{
					if (i > 0)
					{
						result += ";";
					}
					result += area.LicenseKey;
					i++;
				}
			}

			return result;
		}

		public BusinessArea FindBusinessArea(string licenseKey)
		{
			BusinessArea result = null;

			// The loop does not break, so with duplicate keys the last match is returned; null
			// means no match.
			foreach (BusinessArea area in this.businessAreas)
			{
				if (area.LicenseKey == licenseKey)
				{
					result = area;
				}
			}

			return result;
		}

		public BusinessArea FindBusinessAreaByName(string name)
		{
			BusinessArea result = null;

			// Works like FindBusinessArea but matches the name ignoring case, and it also returns
			// the last match.
			foreach (BusinessArea area in this.businessAreas)
			{
				if (area.Name.Equals(name,StringComparison.InvariantCultureIgnoreCase))
				{
					result = area;
				}
			}

			return result;
		}
	}
}
