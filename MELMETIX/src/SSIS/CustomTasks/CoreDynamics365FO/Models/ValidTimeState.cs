/*
 * How a date-effective table is read: QueryType "current" gives the rows valid today, "range" the
 * rows valid from RangeFromDate on, up to the date the package variable RangeToVariableQualifiedName
 * holds when the package runs (RangeToIsVariable). An empty QueryType reads all rows.
 */
namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models
{
    public class ValidTimeState
    {
        public string QueryType { get; set; }

        public bool RangeIsDateTime { get; set; }

        public string RangeFromDate { get; set; }

        public bool RangeToIsVariable { get; set; }

        public string RangeToVariableQualifiedName { get; set; }
    }
}
