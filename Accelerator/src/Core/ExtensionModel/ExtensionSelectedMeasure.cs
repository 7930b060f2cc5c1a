/*
 * Records a measure the user picked for a cube: its function, format string, source table and
 * column, DSV column, owning cube and display settings.
 */
using System;
using Accelerator.Core.TransferModels;

namespace Accelerator.Core.ExtensionModel
{
    public class ExtensionSelectedMeasure
    {
        public String Name { get; set; }
        public String DisplayName {get;set;}
        public String Function { get; set; }
        public String FormatString { get; set; }
        public String DSVColumn { get; set; }
        public ExtensionTable SourceTable { get; set; }
        public ErpColumn SourceColumn { get; set; }
        public ExtensionCube Cube { get; set; }
        public ExtensionDisplayFolder DisplayFolder { get; set; }
        public Boolean Visible { get; set; }

        /// <summary>
        /// Two selected measures are equal when their names match exactly (ordinal,
        /// case-sensitive). Null or another type gives false, and this instance's Name must be
        /// non-null.
        /// </summary>
        public override bool Equals(object obj)
        {
            ExtensionSelectedMeasure esm = obj as ExtensionSelectedMeasure;
            if (esm == null)
                return false;
            return this.Name.Equals(esm.Name);
        }
    }
}
