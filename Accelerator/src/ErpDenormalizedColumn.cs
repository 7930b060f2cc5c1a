/*
 * Describes a column whose value is aggregated from another table. The function picks the SQL
 * aggregate wrapped around the source column's quoted name, and the key pairs describe how the two
 * tables are joined. ErpTable reads KeyPairs to order denormalized columns, so that any
 * denormalized column used as a join column by another is computed first.
 */
using System.Collections.Generic;
using Accelerator.Core.ExtensionModel;

namespace Accelerator
{
    public class ErpDenormalizedColumn : ErpColumn
    {
        public ExtensionTable FromTable;
        public ExtensionColumn FromColumn;
        public ErpDenormalizationFunction Function;
        public List<ErpDenormalizationKeyPair> KeyPairs = new List<ErpDenormalizationKeyPair>();

        /// <summary>
        /// Example: Sum over a source column named Amount yields sum("Amount"), and DistinctCount
        /// yields count(distinct("Amount")). Any function value not listed falls through to the
        /// plain quoted name with no aggregate.
        /// </summary>
        public override string DatabaseColumnExpression()
        {
            string resultExpression;

            switch (this.Function)
            {
                case ErpDenormalizationFunction.Average:
                    resultExpression = "avg(\"" + FromColumn.ErpColumn.Name + "\")";
                    break;
                case ErpDenormalizationFunction.Sum:
                    resultExpression = "sum(\"" + FromColumn.ErpColumn.Name + "\")";
                    break;
                case ErpDenormalizationFunction.Min:
                    resultExpression = "min(\"" + FromColumn.ErpColumn.Name + "\")";
                    break;
                case ErpDenormalizationFunction.Max:
                    resultExpression = "max(\"" + FromColumn.ErpColumn.Name + "\")";
                    break;
                case ErpDenormalizationFunction.Count:
                    resultExpression = "count(\"" + FromColumn.ErpColumn.Name + "\")";
                    break;
                case ErpDenormalizationFunction.DistinctCount:
                    resultExpression = "count(distinct(\"" + FromColumn.ErpColumn.Name + "\"))";
                    break;
                default:
                    resultExpression = "\"" + FromColumn.ErpColumn.Name + "\"";
                    break;
            }

            return resultExpression;
        }
    }

    public class ErpDenormalizationKeyPair
    {
        /// <summary>
        /// When JoinColumn's ErpColumn is itself a denormalized column, ErpTable treats this pair
        /// as a dependency on that column.
        /// </summary>
        public ExtensionColumn JoinColumn;
        public ExtensionColumn JoinFromColumn;
        public ErpDenormalizationOperator JoinOperator;

        public ErpDenormalizationKeyPair(ExtensionColumn joinColumn, ExtensionColumn joinFromColumn, ErpDenormalizationOperator joinOperator)
        {
            this.JoinColumn = joinColumn;
            this.JoinFromColumn = joinFromColumn;
            this.JoinOperator = joinOperator;
        }
    }
}
