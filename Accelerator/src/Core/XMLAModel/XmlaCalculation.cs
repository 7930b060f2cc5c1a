/*
 * Plain holder for one calculated member: its name, display name, description, visibility, display
 * folder, and its function, measure, expression and modified expression strings. Unlike most of
 * the XMLA types it keeps a public default constructor and has no factory. DisplayName returns the
 * stored value without falling back to Name.
 */
namespace Accelerator.Core.XMLAModel
{
	public class XmlaCalculation
	{
		string expression;
		string modifiedExpression;
		string function;
		string measure;
		string name;
		string displayName;
		string description;
		XmlaDisplayfolder displayFolder;
		bool visible;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}
		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		public string Function
		{
			get { return function; }
			set { function = value; }
		}
		public string Expression
		{
			get { return expression; }
			set { expression = value; }
		}
		public string ModifiedExpression
		{
			get { return modifiedExpression; }
			set { modifiedExpression = value; }
		}
		public string Measure
		{
			get { return measure; }
			set { measure = value; }
		}
		public XmlaDisplayfolder DisplayFolder
		{
			get { return displayFolder; }
			set { displayFolder = value; }
		}
	}
}
