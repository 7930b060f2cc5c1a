/*
 * A read of one Finance and Operations table: the columns wanted, the conditions rows must meet
 * (all of them) and, for a date-effective table, how validity dates are applied.
 */
using System.Collections.Generic;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models
{
    public class D365Query
    {
        public string TableName { get; set; }

        public List<TableColumn> Columns { get; set; }

        public List<FilterCondition> WhereConditions { get; set; }

        public ValidTimeState ValidTimeState { get; set; }
    }
}
