/*
 * One condition in a where clause: a column name, an operator string, a value string and a
 * WhereType. Clone copies all four.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class ModelWhereItem : ICloneable
    {
        private string columnName;
        private string columnOperator;
        private WhereType whereType;
        private string columnValue;

        public string ColumnName { get => columnName; set => columnName = value; }
        public string ColumnOperator { get => columnOperator; set => columnOperator = value; }
        public WhereType WhereType { get => whereType; set => whereType = value; }
        public string ColumnValue { get => columnValue; set => columnValue = value; }

        /// <summary>
        /// All four members are strings or a WhereType, so copying them one by one is a full copy.
        /// </summary>
        public object Clone()
        {
            ModelWhereItem result = new ModelWhereItem();

            result.ColumnName = this.ColumnName;
            result.ColumnOperator = this.ColumnOperator;
            result.ColumnValue = this.ColumnValue;
            result.WhereType = this.WhereType;

            return result;
        }
    }
}
