/*
 * Serializable source-column description, a name plus a Preformatted flag, whose Clone copies both
 * values into a new instance.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class ModelColumn : ICloneable
    {
        private string name;
        private bool preformatted;

        public string Name { get => name; set => name = value; }
        public bool Preformatted { get => preformatted; set => preformatted = value; }

        public object Clone()
        {
            ModelColumn result = new ModelColumn();

            result.Name = this.Name;
            result.Preformatted = this.Preformatted;

            return result;
        }
    }
}
