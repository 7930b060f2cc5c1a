/*
 * Delegate that receives the name of the selected database.
 */
namespace Accelerator.Pages.PageControls
{


    public delegate void DatabaseSelectedDelegate(string databaseName);
}
