/*
 * Serializable description of a dimension hierarchy: its name, display name, type, origin, display
 * folder, selection flag and level names. Levels starts as an empty list, and DisplayName falls
 * back to Name when no display name is set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Accelerator.Core.ExtensionModel
{
    [Serializable]
    public class ExtensionHierarchy
    {
        private String name;
        private String displayName;
        private Boolean selected;
        private ExtensionType type;
        private ExtensionDisplayFolder displayFolder;
        private ExtensionOrigin origin;
        private List<String> levels;
        public ExtensionHierarchy()
        {
            this.levels = new List<String>();
        }
		/// <summary>
		/// Returns displayName unless it is null or empty, and otherwise returns name. For example,
		/// Name "CalendarHierarchy" with DisplayName "" reads back as "CalendarHierarchy".
		/// </summary>
		private String HandleDisplayName()
		{
			String returnValue = this.name;
			if (!String.IsNullOrEmpty(this.displayName))
			{
				returnValue = this.displayName;
			}
			return returnValue;
		}
		public String Name
		{
			get { return name; }
			set { name = value; }
		}
		public String DisplayName
		{
			get { return HandleDisplayName(); }
			// The setter stores the raw value, so a null or empty value set here reads back as
			// Name.
			set { displayName = value; }
		}

		public Boolean Selected
		{
			get { return selected; }
			set { selected = value; }
		}

		public ExtensionType Type
		{
			get { return type; }
			set { type = value; }
		}

		public ExtensionOrigin Origin
		{
			get { return origin; }
			set { origin = value; }
		}
        public ExtensionDisplayFolder DisplayFolder
        {
            get { return displayFolder; }
            set { displayFolder = value; }
        }
		public List<String> Levels
		{
			get { return levels; }
			set { levels = value; }
		}

		
    }
}
