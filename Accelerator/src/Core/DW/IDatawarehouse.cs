/*
 * Contract for a data warehouse model: load it, optionally forcing a reload, and reset it. It
 * holds tables and views, looks them up and adds them, checks for base or any tables and views by
 * name, and sets a column's length by table and column name.
 */
using System.Collections.Generic;

namespace Accelerator.Core.DW
{


public interface IDatawarehouse
{
    void LoadDatawarehouse();
    void LoadDatawarehouse(bool forceReload);

    List<IDWTable> Tables { get; set; }
    List<IDWView> Views { get; set; }

    IDWTable FindTable(string tableName);
        bool ExistsBaseTableOrView(string name);
    bool ExistsBaseTable(string name);
    bool ExistsTable(string name);
    void UpdateColumnLength(string tableName, string columnName, int newLength);
    void AddTable(IDWTable table);
    void AddView(IDWView view);
    void ResetDatawarehouse();
}


}
