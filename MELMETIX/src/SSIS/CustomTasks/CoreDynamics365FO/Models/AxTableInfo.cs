/*
 * A table of a Finance and Operations environment. IsValidTimeStateTable is true when the table
 * carries the validFrom and validTo columns of a date-effective table.
 */
using System;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models
{
    [Serializable]
    public class AxTableInfo
    {
        public string Name { get; set; }

        public bool IsValidTimeStateTable { get; set; }
    }
}
