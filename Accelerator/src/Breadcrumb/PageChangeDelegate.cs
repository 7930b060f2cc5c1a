using MELMETIX.Corelib;

namespace Accelerator.Breadcrumb
{

    /// <summary>
	/// A delegate that is executing when the the page is changing
	/// </summary>
	/// <param name="newPage"></param>
    public delegate void PageChangeDelegate(WizardPage newPage);
}
