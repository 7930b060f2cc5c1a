/*
 * A read of one Business Central table: the fields wanted and the conditions rows must meet (all
 * of them).
 */
using System.Collections.Generic;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models
{
    public class D365BCQuery
    {
        public string TableName { get; set; }

        public List<TableColumn> Columns { get; set; }

        public List<FilterCondition> WhereConditions { get; set; }
    }
}
