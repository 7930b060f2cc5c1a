/*
 * A column read directly from the source table. It carries its field number Id and a second id,
 * SqlColId, both -1 until set, plus optional platform column models in D365FOColumn and
 * D365BCColumn.
 */
using MELMETIX.SSIS.CustomTasks.Models;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;

namespace Accelerator
{
    public class ErpSourceColumn : ErpColumn
    {
        private int id = -1;
        private int sqlcolid = -1;
        private TableColumn d365foColumn ; 
        private MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.TableColumn d365bcColumn;

        public TableColumn D365FOColumn { get => d365foColumn; set => d365foColumn = value; }

        public MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.TableColumn D365BCColumn { get => d365bcColumn; set => d365bcColumn = value; }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int SqlColId
        {
            get { return sqlcolid; }
            set { sqlcolid = value; }
        }

        /// <summary>
        /// Prefers the stored base name over Name, so ReadTable's source columns report the field
        /// name as stored while Name holds the converted form. A null baseName falls back to name.
        /// </summary>
        protected override string HandleBaseName()
        {
            string return_name = name;
            if (baseName != null)
            {
                return_name = baseName;
            }

            return return_name;
        }
    }
}
