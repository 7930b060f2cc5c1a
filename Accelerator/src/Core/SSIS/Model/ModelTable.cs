/*
 * Serializable holder for a table name, with a Clone that copies it.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class ModelTable : ICloneable
    {
        private string name;

        public string Name { get => name; set => name = value; }

        public object Clone()
        {
            ModelTable result = new ModelTable();

            result.Name = this.Name;
            return result;
        }
    }
}
