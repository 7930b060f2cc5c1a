/*
 * A field of a Business Central table: its name, field number, the CLR type name of its values
 * (for Type.GetType) and, for text and code fields, the maximum length.
 */
using System;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models
{
    [Serializable]
    public class TableColumn
    {
        public TableColumn(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public int Id { get; set; }

        public string Type { get; set; }

        public int StringLength { get; set; }
    }
}
