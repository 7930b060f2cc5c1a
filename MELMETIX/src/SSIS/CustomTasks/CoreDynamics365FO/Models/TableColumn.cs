/*
 * A column of a Finance and Operations table: its name, the CLR type name of its values (for
 * Type.GetType) and, for strings, the maximum length (0 when unbounded or unknown).
 */
using System;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models
{
    [Serializable]
    public class TableColumn
    {
        public TableColumn(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Type { get; set; }

        public int StringLength { get; set; }
    }
}
