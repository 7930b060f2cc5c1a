namespace Accelerator.Pages.UIForms
{

    /// <summary>
	/// Used in erp metadata where the options are either
	/// to save all projects that are general for any specific customer
	/// or save the projects for only that customer.
	/// </summary>
	public enum ProjectSaveOptions
	{
		None, General, Specific
	}
}
