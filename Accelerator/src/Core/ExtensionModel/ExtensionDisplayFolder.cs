/*
 * Describes a display folder by an internal name, an optional display name and an origin, and is
 * marked serializable.
 */
using System;

namespace Accelerator.Core.ExtensionModel
{
    [Serializable]
    public class ExtensionDisplayFolder
    {
        private string name;
        private string displayName;
        private ExtensionOrigin extensionOrigin;
        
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

        /// <summary>
        /// Falls back to the name when no display name is set or it is empty; for example, new
        /// ExtensionDisplayFolder("Sales", "") reports "Sales".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!String.IsNullOrEmpty(displayName))
                    return displayName;
                else
                    return name;
            }
            set
            {
                displayName = value;
            }
        }

        public ExtensionOrigin Origin
        {
            get
            {
                return extensionOrigin;
            }
            set
            {
                extensionOrigin = value;
            }
        }

        public ExtensionDisplayFolder()
        {

        }

        public ExtensionDisplayFolder(string name, string displayName)
        {
            this.name = name;
            this.displayName = displayName;
            
        }
        /// <summary>
        /// The single-name form copies the name into the display name as well, so both read the
        /// same until one of them is changed.
        /// </summary>
        public ExtensionDisplayFolder(string name)
        {
            this.name = name;
            this.displayName = name;
        }
    }
}
