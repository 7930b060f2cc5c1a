/*
 * A table of a Business Central company: its number and name.
 */
using System;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models
{
    [Serializable]
    public class D365BCTableInfo
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
