using System;
using System.Xml.Serialization;

using Accelerator.Core.DSVModel;

namespace Accelerator.Core.ExtensionModel
{
    /// <summary>
    /// Represents a ERP table (but contains some Cube Document Builder related info also)
    /// </summary>
    [Serializable()]
    public class ExtensionTable
    {
        private string logicalName;
        private DSVModel.DSVTable dbTable;
        private ErpTable sourceTable;
        private bool isExtendable;
        private ExtensionType type;
        private ExternalTableState tableState;
        private ExtensionDataSource dataSource;
        private ExtensionOrigin extensionOrigin = ExtensionOrigin.AutoCreated;
        public ExtensionTable()
        {

        }

        /// <summary>
        /// Get or set the origin of the extension table
        /// </summary>
        public ExtensionOrigin Origin
        {
            get { return extensionOrigin; }
            set { extensionOrigin = value; }
        }

        public string ErpTableLogicalName
        {
            get
            {
                if (sourceTable != null)
                    return sourceTable.LogicalName;
                return "";
            }
        }

        /// <summary>
        /// Get or set the logical name.
        /// </summary>
        public string LogicalName
        {
            get { return logicalName; }
            set { logicalName = value; }
        }

        /// <summary>
        /// Get or set the database table.
        /// </summary>
        public DSVModel.DSVTable DSVTable
        {
            get { return dbTable; }
            set { dbTable = value; }
        }

        public ExternalTableState TableState
        {
            get { return tableState; }
            set { tableState = value; }
        }

        /// <summary>
        /// Get or set the source table.
        /// </summary>
        public ErpTable ErpSourceTable
        {
            get { return sourceTable; }
            set { sourceTable = value; }
        }

        /// <summary>
        /// Get or set IsExtendable flag.
        /// </summary>
        public bool IsExtendable
        {
            get { return isExtendable; }
            set { isExtendable = value; }
        }

        public ExtensionType Type
        {
            get { return type; }
            set { type = value; }
        }

        public ExtensionDataSource DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        public bool ErpColumnInUse(string columnName)
        {
            bool toReturn = false;
            // check among columns, if its columns are used.
            foreach (ErpColumn column in this.ErpSourceTable.Columns)
            {
                if (column is ErpCalculatedColumn)
                {
                    foreach (ExtensionColumn extColumn in ((ErpCalculatedColumn)column).Columns)
                    {
                        if (extColumn.ErpColumn != null && extColumn.ErpColumn.Name == columnName)
                        {
                            toReturn = true;
                            break;
                        }
                    }
                }
                if (toReturn) break;
            }
            return toReturn;
        }
    }
}
