/*
 * Models a data source by name and ERP database, together with a list of table mappings that each
 * tie a source table name to a mapping type and value. Lookups scan the list in order and match
 * table names with ordinal, case-sensitive string equality, so "Sales" and "sales" are separate
 * entries. UpdateOrAddSourceMapping uses GetSourceMapping to edit an existing mapping in place,
 * and otherwise falls back to AddSourceMapping.
 */
using System;
using System.Collections.Generic;
using MELMETIX.Corelib;

namespace Accelerator.Core.ExtensionModel
{
    public class ExtensionDataSource
    {
        private string name;
        private ErpDatabase erpDatabase;
        private List<DataSourceTableMapping> sourceMappings;

        /// <summary>
        /// Starts with an empty mapping list, so lookups and adds work before any mapping has been
        /// set.
        /// </summary>
        public ExtensionDataSource(string dataSourceName, ErpDatabase database)
        {
            this.name = dataSourceName;
            this.erpDatabase = database;
            this.sourceMappings = new List<DataSourceTableMapping>();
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

        public ErpDatabase ErpDatabase
        {
            get
            {
                return erpDatabase;
            }
            set
            {
                erpDatabase = value;
            }
        }

        /// <summary>
        /// The setter replaces the whole list, and later lookups and adds work on the new list.
        /// </summary>
        public List<DataSourceTableMapping> SourceMappings
        {
            get
            {
                return sourceMappings;
            }
            set
            {
                sourceMappings = value;
            }

        }

        /// <summary>
        /// Returns the first mapping whose table name equals tableName, or null when none matches
        /// or the list is empty.
        /// </summary>
        public DataSourceTableMapping GetSourceMapping(string tableName)
        {
            DataSourceTableMapping result = null;
            foreach (DataSourceTableMapping dtm in sourceMappings)
            {
                if (dtm.DataSourceTable == tableName)
                {
                    result = dtm;
                    break;
                }
            }
            
            return result;
        }
        /// <summary>
        /// Adds a mapping only when no entry for the table exists yet, and otherwise ignores the
        /// call, so the first value stays. For example, adding table "T" with value "A" and then
        /// with "B" leaves one mapping holding "A".
        /// </summary>
        public void AddSourceMapping(DataSourceTableMappingType type, string dataSourceTable, string value)
        {
            bool exists = false;
            foreach (DataSourceTableMapping dtm in sourceMappings)
            {
                if (dtm.DataSourceTable == dataSourceTable)
                {
                    exists = true;
                    break;
                }
            }
            
            if (!exists)
            {
                sourceMappings.Add(new DataSourceTableMapping(type, dataSourceTable, value));
            }
        }

        /// <summary>
        /// Overwrites the type and value of an existing mapping for the table, so the same two
        /// calls made through this method leave "B". When nothing matches, it adds a new entry.
        /// </summary>
        public void UpdateOrAddSourceMapping(DataSourceTableMappingType type, string dataSourceTable, string value)
        {
            DataSourceTableMapping dtm = GetSourceMapping(dataSourceTable);

            if (dtm != null)
            {
                dtm.DataSourceTable = dataSourceTable;
                dtm.Type = type;
                dtm.MappingValue = value;
            }
            else
            {
                AddSourceMapping(type, dataSourceTable, value);
            }
        }
    }

    /// <summary>
    /// One entry of the mapping list; all three values can be changed, and ExtensionDataSource
    /// treats DataSourceTable as the key.
    /// </summary>
    public class DataSourceTableMapping
    {
        private string dataSourceTable;
        private DataSourceTableMappingType type;
        private string mappingValue;

        public DataSourceTableMapping(DataSourceTableMappingType type, string dataSourceTable, string value)
        {
            this.dataSourceTable = dataSourceTable;
            this.type = type;
            this.mappingValue = value;
        }

        public string DataSourceTable
        {
            get
            {
                return dataSourceTable;
            }
            set
            {
                dataSourceTable = value;
            }
        }

        public DataSourceTableMappingType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public string MappingValue
        {
            get
            {
                return mappingValue;
            }
            set
            {
                mappingValue = value;
            }
        }
    }

}
