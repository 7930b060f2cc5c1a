namespace Accelerator
{
	/// <summary>
	/// Language identified by its code and name.
	/// </summary>
	public class AccLanguage
	{
		private string code;
		private string name;
        
    	/// <summary>
    	/// Code of the language
    	/// </summary>
		public string Code
		{
			get{ return code; }
			set{ code = value; }
		}
    	
    	/// <summary>
    	/// Name of the language
    	/// </summary>
		public string Name
		{
			get{ return name; }
			set{ name = value; }
		}
	}
}
