/*
 * Table contract: a name, columns and indexes, lookup of a column by name, methods to ensure a
 * single-column index or a named index with included columns, a base-table flag, and business
 * areas.
 */
using System.Collections.Generic;

namespace Accelerator.Core.DW
{
public interface IDWTable
{
    List<IDWColumn> Columns { get; set; }

    IDWColumn FindColumn(string name);
    void EnsureSingleColumnIndex(string columnName);
    void EnsureIndex(List<string> columns, List<string> includes, string indexName);

    void AddColumn(IDWColumn column);

    List<IDWIndex> Indexes { get; set; }

    string Name { get; set; }

    bool BaseTable { get; set; }

    List<string> BusinessAreas { get; set; }
}


}
