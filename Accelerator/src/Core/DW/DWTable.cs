#region

using System;
using System.Collections.Generic;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.Datawarehouse.Implementation;

#endregion

namespace Accelerator.Core.DW
{
    /// <summary>
    ///     Struct representation of a datawarehouse table
    /// </summary>
    public class DWTable : IDWTable
    {
        #region Constructors

        /// <summary>
        ///     Default constructor
        /// </summary>
        public DWTable()
        {
            this.columns = new List<IDWColumn>();
            this.indexes = new List<IDWIndex>();
            this.businessAreas = new List<string>();
            this.baseTable = false;
        }

        #endregion

        /// <summary>
        ///     Interally used name object
        /// </summary>
        private string name;

        /// <summary>
        ///     Internally used indexed object
        /// </summary>
        private List<IDWIndex> indexes;

        /// <summary>
        ///     Internally used columns object
        /// </summary>
        private List<IDWColumn> columns;

        /// <summary>
        ///     Internally used businessareas object
        ///     The major area that the tables are associated with within the datawarehouse
        /// </summary>
        private List<string> businessAreas;

        /// <summary>
        ///     Internally used basetable object
        /// </summary>
        private bool baseTable;

        /// <summary>
        ///     Name of the table
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        ///     Determines if the table is a base table
        ///     Base tables are created by the data warehouse class. As opposed
        ///     to Extended ones that are created from a table modifier
        /// </summary>
        public bool BaseTable
        {
            get { return baseTable; }
            set { baseTable = value; }
        }

        /// <summary>
        ///     Collection of columns contained by the table
        /// </summary>
        public List<IDWColumn> Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        /// <summary>
        ///     Collection of indexes contained by the table
        /// </summary>
        public List<IDWIndex> Indexes
        {
            get { return indexes; }
            set { indexes = value; }
        }

        /// <summary>
        ///     Collection of business areas that the table is linked to
        /// </summary>
        public List<string> BusinessAreas
        {
            get { return businessAreas; }
            set { businessAreas = value; }
        }

        /// <summary>
        ///     Find a column from a given name
        /// </summary>
        /// <param name="name">Name of the column</param>
        /// <returns>A column object of the type DWColumn</returns>
        public IDWColumn FindColumn(string name)
        {
            IDWColumn col = null;
            foreach(IDWColumn column in columns)
            {
                if(column.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    col = column;
                    break;
                }
            }

            return col;
        }

        /// <summary>
        ///     Adds a column to the coloumns of the table
        /// </summary>
        /// <param name="column">The column to be add as DWColumn</param>
        public void AddColumn(IDWColumn column)
        {
            if(FindColumn(column.Name) == null)
            {
                columns.Add(column);
            }
        }

        /// <summary>
        ///     Ensures an index exists on a column
        /// </summary>
        /// <param name="columnName">Name of the column</param>
        /// <remarks>Checks for existent of the indexes whilst creating them</remarks>
        public void EnsureSingleColumnIndex(string columnName)
        {
            var alreadyExists = false;
            var column = FindColumn(columnName);
            if(column != null)
            {
                foreach(var index in indexes)
                {
                    if(index.Columns.Count == 1 && index.Columns[0].Name == column.Name)
                    {
                        // Index already exists
                        return;
                    }
                }

                if(!alreadyExists)
                {
                    var index = new DWIndex();
                    var indexName = name + "_" + column.Name + "_Index";
                    var i = 1;
                    while(IndexNameExists(indexName))
                    {
                        indexName = name + "_" + column.Name + "_Index_" + i.ToString();
                        ++i;
                    }

                    index.Name = indexName;
                    var converted = DWIndexColumn.Convert(column);
                    converted.IsIncluded = false;
                    index.Columns.Add(converted);
                    indexes.Add(index);
                }
            }
        }

        /// <summary>
        ///     Determines if a given index name already exists
        /// </summary>
        /// <param name="name">Name of the index</param>
        /// <returns>true if the index exists, otherwise false</returns>
        private bool IndexNameExists(string name)
        {
            var alreadyExists = false;

            foreach(var index in indexes)
            {
                if(index.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return alreadyExists;
        }

        /// <summary>
        ///     Ensures an index exists on the given columns with the given included columns
        /// </summary>
        /// <param name="columns">Names of the index columns</param>
        /// <param name="includes">Names of the included columns</param>
        /// <param name="indexName">Name of the index</param>
        /// <remarks>Checks for existent of the indexes whilst creating them</remarks>
        public void EnsureIndex(List<string> columns, List<string> includes, string indexName)
        {
            IDWIndex seek = null;
            foreach(var index in indexes)
            {
                var indexColumns = index.IndexColumns;
                var indexIncludes = index.IncludedColumns;
                if(columns.Count <= indexColumns.Count)
                {
                    int i = 0;
                    foreach(var indexColumn in columns)
                    {
                        if(!IndexColumnExistsByName(index, indexColumn, false))
                        {
                            break;
                        }

                        ++i;
                    }

                    if(columns.Count == i)
                    {
                        seek = index;
                        break;
                    }
                }
            }

            if(seek != null)
            {
                foreach(var include in includes)
                {
                    if(!IndexColumnExistsByName(seek, include, true) &&
                       !IndexColumnExistsByName(seek, include, false))
                    {
                        var converted = DWIndexColumn.Convert(FindColumn(include));
                        converted.IsIncluded = true;
                        seek.Columns.Add(converted);
                    }
                }
            }
            else
            {
                string ind = string.IsNullOrEmpty(indexName) ? "_" : "_" + indexName + "_";
                var indexname = name + ind + "Index";
                var i = 1;
                while(IndexNameExists(indexname))
                {
                    indexname = name + ind + "Index_" + i.ToString();
                    ++i;
                }

                seek = new DWIndex();
                seek.Name = indexname;
                foreach(var indexColumn in columns)
                {
                    var converted = DWIndexColumn.Convert(FindColumn(indexColumn));
                    converted.IsIncluded = false;
                    seek.Columns.Add(converted);
                }

                foreach(var include in includes)
                {
                    var converted = DWIndexColumn.Convert(FindColumn(include));
                    converted.IsIncluded = true;
                    seek.Columns.Add(converted);
                }

                indexes.Add(seek);
            }
        }

        private bool IndexColumnExistsByName(IDWIndex index, string name, bool included)
        {
            foreach(var column in index.Columns)
            {
                if(column.Name == name && column.IsIncluded.GetValueOrDefault() == included)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
