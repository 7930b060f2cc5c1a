/*
 * Holds the settings of one attribute of an extension dimension: the ERP table it reads, its
 * columns, order-by column, key sources, enum values, display folder, usage type and visibility.
 * Equality depends on the name alone. Clone makes a shallow copy, so a clone shares its list and
 * object references with the source.
 */
using System;
using Accelerator.Utilities;
using System.Collections.Generic;

namespace Accelerator.Core.ExtensionModel
{
    public class ExtensionAttribute : ICloneable
    {
        private ErpTable table;
        /// <summary>
        /// Columns and keys start as empty lists rather than null, so callers can add to them on a
        /// new instance without creating the list first.
        /// </summary>
        private List<ExtensionColumn> attributeColumns = new List<ExtensionColumn>();
        private ExtensionColumn orderByColumn = new ExtensionColumn();
        private String name;
        private String displayName;
        private ExtensionSharedDimension extensionDimension;
        private ExtensionTable specificExtensionTable;
        /// <summary>
        /// A new attribute defaults to Regular usage and is visible, unlike ExtensionMeasure, whose
        /// visibility starts false.
        /// </summary>
        private UsageType usageType = UsageType.Regular;
        private Boolean visible = true;
        private ExtensionDisplayFolder displayFolder;
        private List<ExtensionAttributeSource> keys = new List<ExtensionAttributeSource>();
        private EnumContainer enums = new EnumContainer();

        public ErpTable Table
        {
            get { return table; }
            set { table = value; }
        }
        public Boolean Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        public ExtensionDisplayFolder DisplayFolder
        {
            get { return displayFolder; }
            set { displayFolder = value; }
        }
        public List<ExtensionAttributeSource> Keys
        {
            get { return keys; }
            set { keys = value; }
        }
        public ExtensionSharedDimension ExtensionDimension
        {
            get { return extensionDimension; }
            set { extensionDimension = value; }
        }
        public ExtensionTable SpecificExtensionTable
        {
            get
            {
                return specificExtensionTable;
            }
            set
            {
                specificExtensionTable = value;
            }
        }

        public List<ExtensionColumn> Columns
        {
            get { return attributeColumns; }
            set { attributeColumns = value; }
        }
        public ExtensionColumn OrderByColumn
        {
            get { return orderByColumn; }
            set { orderByColumn = value; }
        }
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public String DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// Compares only Name, using ordinal, case-sensitive string equality. The argument is cast
        /// without a type check, so it must be an ExtensionAttribute, and this instance's name must
        /// be non-null.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            ExtensionAttribute extensionAttribute = (ExtensionAttribute)obj;
            return name.Equals(extensionAttribute.name);
        }

        public UsageType UsageType
        {
            get { return usageType; }
            set { usageType = value; }
        }
        public EnumContainer Enums
        {
            get { return enums; }
            set { enums = value; }
        }
        /// <summary>
        /// The copy is shallow: Columns, Keys, Enums, OrderByColumn and the other reference fields
        /// point at the same objects as the source. Adding a column to the clone's Columns list
        /// therefore also adds it to the original's. Only reassigning a field, such as setting a
        /// new Name or Visible on the clone, leaves the source untouched.
        /// </summary>
        public Object Clone()
        {
            ExtensionAttribute newObject = new ExtensionAttribute();
            newObject.table = this.table;
            newObject.attributeColumns = this.attributeColumns;
            newObject.orderByColumn = this.orderByColumn;
            newObject.name = this.name;
            newObject.displayName = this.displayName;
            newObject.extensionDimension = this.extensionDimension;
            newObject.specificExtensionTable = this.specificExtensionTable;
            newObject.usageType = this.usageType;
            newObject.visible= this.visible;
            newObject.keys = this.keys;
            newObject.enums = this.enums;
            newObject.displayFolder = this.displayFolder;
            return newObject;
        }
    }
}
