/*
 * Delegate that receives the text of a newly added UI message.
 */
namespace Accelerator.Data
{


    public delegate void UIMessageAddedDelegate(string message);
}
