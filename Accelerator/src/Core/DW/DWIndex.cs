/*
 * Holds a named index whose one Columns list mixes key columns and included columns, and splits
 * them on demand by each column's IsIncluded flag. IndexColumns takes the columns whose flag is
 * null or false, and IncludedColumns those whose flag is true, so every column lands in exactly
 * one of the two. Both build a new list on each read, so adding to those results leaves the index
 * unchanged; changes must go through Columns.
 */
#region using

using System.Collections.Generic;
using Accelerator.Core.Datawarehouse;

#endregion

namespace Accelerator.Core.DW
{
    public class DWIndex : IDWIndex
    {
        private string name;
        private List<IDWIndexColumn> columns;

        public DWIndex()
        {
            // Starting with an empty list lets callers add columns right after construction.
            this.columns = new List<IDWIndexColumn>();
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public List<IDWIndexColumn> Columns
        {
            get { return this.columns; }
            set { this.columns = value; }
        }

        public List<IDWIndexColumn> IndexColumns
        {
            get { return GetIndexColumns(); }
        }

        public List<IDWIndexColumn> IncludedColumns
        {
            get { return GetIncludedColumns(); }
        }

        /// <summary>
        ///     Gets all the index columns
        /// </summary>
        /// <returns>A list of IndexColumns</returns>
        private List<IDWIndexColumn> GetIndexColumns()
        {
            var indexColumns = new List<IDWIndexColumn>();
            foreach(var column in this.columns)
            {
                // A null flag counts as a key column, not an included one.
                if(column.IsIncluded == null || !(bool) column.IsIncluded)
                {
                    indexColumns.Add(column);
                }
            }

            return indexColumns;
        }

        /// <summary>
        ///     Gets all the included columns
        /// </summary>
        /// <returns>A list of IncludedColumns</returns>
        private List<IDWIndexColumn> GetIncludedColumns()
        {
            var indexColumns = new List<IDWIndexColumn>();
            foreach(var column in this.columns)
            {
                // Only an explicit true marks an included column, the exact complement of the
                // key-column test above.
                if(column.IsIncluded != null && (bool) column.IsIncluded)
                {
                    indexColumns.Add(column);
                }
            }

            return indexColumns;
        }
    }
}
