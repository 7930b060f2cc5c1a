/*
 * Plain data holder for a calculation's name, display name, visibility and display folder, all as
 * auto-properties with no checks.
 */
namespace Accelerator.Core.ExtensionModel
{
    public class ExtensionCalculation
    {
        #region Properties

        public string Name
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public bool Visible
        {
            get;
            set;
        }

        public ExtensionDisplayFolder DisplayFolder
        {
            get;
            set;
        }

        #endregion
    }
}
