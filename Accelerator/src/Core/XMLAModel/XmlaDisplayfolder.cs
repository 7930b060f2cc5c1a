/*
 * Names a display folder. DisplayName returns the display name that was set, or the plain name
 * when that display name is null or empty. The implicit public constructor stays available, so
 * going through CreateInstance is optional.
 */
namespace Accelerator.Core.XMLAModel
{
	public class XmlaDisplayfolder
	{
		string name;
		string displayName;

		public static XmlaDisplayfolder CreateInstance()
		{
			return new XmlaDisplayfolder();
		}

		string HandleDisplayName()
		{
			string result = name;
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
	}
}
