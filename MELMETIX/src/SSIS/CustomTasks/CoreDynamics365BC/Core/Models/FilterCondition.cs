/*
 * One condition of a query: field, comparison operator (=, <>, <, <=, >, >=) and value. A constant
 * value is a number, a quoted text ('text') or plain text; a variable condition names a package
 * variable ("User::Name") that the package fills in when it runs.
 */
namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models
{
    public class FilterCondition
    {
        public FilterCondition(bool isVariable)
        {
            IsVariable = isVariable;
        }

        public bool IsVariable { get; set; }

        public string ColumnName { get; set; }

        public string Operator { get; set; }

        public string ColumnValue { get; set; }

        public static FilterCondition CreateConstFilterCondition(string columnName, string op, string value)
        {
            return new FilterCondition(false) { ColumnName = columnName, Operator = op, ColumnValue = value };
        }

        public static FilterCondition CreateVariableFilterCondition(string columnName, string op, string variableName)
        {
            return new FilterCondition(true) { ColumnName = columnName, Operator = op, ColumnValue = variableName };
        }
    }
}
