/*
 * Describes one hierarchy by name, description and display folder, and can only be created through
 * CreateInstance. DisplayName returns the stored display name, or Name when none is set, so
 * setting it to "" brings the fallback back.
 */
namespace Accelerator.Core.XMLAModel
{
	public class XmlaHierarchy
	{
		string name;
		string displayName;
		string description;
		XmlaDisplayfolder displayFolder;

		private XmlaHierarchy()
		{
		}

		public static XmlaHierarchy CreateInstance()
		{
			return new XmlaHierarchy();
		}

		string HandleDisplayName()
		{
			string result = this.name;
			if (!string.IsNullOrEmpty(this.displayName))
				result = this.displayName;
			return result;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public string DisplayName
		{
			get { return HandleDisplayName(); }
			set { displayName = value; }
		}
		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		public XmlaDisplayfolder DisplayFolder
		{
			get { return displayFolder; }
			set { displayFolder = value; }
		}
	}
}
