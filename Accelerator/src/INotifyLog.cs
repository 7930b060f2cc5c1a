#region Using Directives


#endregion

namespace Accelerator
{
	/// <summary>
	/// This interface is used to let an object have a function which
	/// tells the main form to update its log view with a string
	/// </summary>
	public interface INotifyLog
	{
		void Notify (string text);
	}
}
