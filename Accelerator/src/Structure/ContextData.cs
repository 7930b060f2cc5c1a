/*
 * Holds the translated header and description for one wizard step; PageGraphLoader.GetContextData
 * fills both, and a fresh instance has both as null.
 */
namespace Accelerator.Structure
{
    public class ContextData
    {
        private string header;
        private string description;
        public string Header
        {

            get
            {
                return header;
            }
            set
            {
                header = value;
            }
        }

        public string Description
        {

            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
    }
}
