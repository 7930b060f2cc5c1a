namespace Accelerator.Controls
{

    /// <summary>
	/// A delegate that are used when lists are updated
	/// </summary>
	/// <param name="data"></param>
    public delegate void LiveActionDelegate(object data);
}
