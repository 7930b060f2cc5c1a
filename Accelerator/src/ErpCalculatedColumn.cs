/*
 * Builds the SQL select-list expression for a calculated column. Each question-mark placeholder in
 * Expression is replaced, left to right, by the matching entry of Columns, and the result is
 * aliased with the column's name.
 */
using System;
using System.Collections.Generic;
using MELMETIX.SSIS.CustomTasks.Models;
using Accelerator.Core.ExtensionModel;

namespace Accelerator
{
    public class ErpCalculatedColumn : ErpColumn
    {


        public string Expression
        {
            get;

            set;

        }

        private List<ExtensionColumn> columns = new List<ExtensionColumn>();

        public List<ExtensionColumn> Columns
        {
            get { return columns; }
            set { columns = value; }
        }




        public override string DatabaseColumnExpression()
        {
            string resultExpression = Expression;

            // The nth placeholder takes Columns[n], so Columns must hold at least as many entries
            // as Expression has question marks. Example: Expression ? + ? with a source column A,
            // a denormalized column B of type int, and name Total becomes "A" + (cast(null as
            // int)) as "Total".
            int columnPos = resultExpression.IndexOf("?");
            int columnCounter = 0;
            while (columnPos >= 0)
            {
                resultExpression = resultExpression.Remove(columnPos, "?".Length);
                // A denormalized column is replaced by a null cast to its data type rather than by
                // its quoted name.
                if (columns[columnCounter].ErpColumn is ErpDenormalizedColumn || columns[columnCounter].ErpColumn is ErpDenormalizedColumn)
                {
                    resultExpression = resultExpression.Insert(columnPos, "(cast(null as " + columns[columnCounter].ErpColumn.DataType.Datatype + "))");
                }
                else
                {
                    resultExpression = resultExpression.Insert(columnPos, string.Format("\"{0}\"", columns[columnCounter].ErpColumn.Name));
                }
                columnCounter++;
                columnPos = resultExpression.IndexOf("?", columnPos + 1);
            }

            resultExpression = resultExpression + " as \"" + name + "\"";

            return resultExpression;
        }
    }
}
