/*
 * Links one source ModelColumn to one ModelDestinationColumn and tags the mapping as None,
 * Dimension or Measure.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class ModelColumnTransformation : ICloneable
    {
        public enum ModelColumnTranformationType
        {
            None,
            Dimension,
            Measure
        }

        private ModelColumnTranformationType type;
        private ModelColumn fromColumn;
        private ModelDestinationColumn toColumn;

        public ModelColumn FromColumn { get => fromColumn; set => fromColumn = value; }
        public ModelDestinationColumn ToColumn { get => toColumn; set => toColumn = value; }
        public ModelColumnTranformationType Type { get => type; set => type = value; }

        /// <summary>
        /// Deep copy: both column objects are cloned, so FromColumn and ToColumn must not be null
        /// here or a NullReferenceException is thrown.
        /// </summary>
        public object Clone()
        {
            ModelColumnTransformation result = new ModelColumnTransformation();

            result.FromColumn = (ModelColumn)this.FromColumn.Clone();
            result.ToColumn = (ModelDestinationColumn)this.ToColumn.Clone();
            result.Type = this.Type;

            return result;
        }
    }
}
