/*
 * Describes a dimension as used in a cube: its name, display name, origin and the shared dimension
 * it is based on. Fields change only through the properties, which add no validation and no
 * fallback values.
 */
namespace Accelerator.Core.ExtensionModel
{
    public class ExtensionCubeDimension
    {
        private string name;
        private string displayName;
        private ExtensionOrigin dimensionOrigin;
        private ExtensionSharedDimension sharedDimension;

        /// <summary>
        /// The constructor is private, so other classes can create an instance only through this
        /// factory; the names and the shared dimension start as null.
        /// </summary>
        public static ExtensionCubeDimension CreateInstance()
        {
            return new ExtensionCubeDimension();
        }

        private ExtensionCubeDimension()
        {
        }

        public ExtensionSharedDimension SharedDimension
        {
            get
            {
                return sharedDimension;
            }
            set
            {
                sharedDimension = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string DisplayName 
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        public ExtensionOrigin DimensionOrigin
        {
            get
            {
                return dimensionOrigin;
            }
            set
            {
                dimensionOrigin = value;
            }
        }

       

    }
}
