namespace MELMETIX.CubeDocumentation
{
    /// <summary>
    /// Defines a many-to-many relation between a MetaDataDimension and a measure. This object represents one of the relations.
    /// </summary>
    public class DocumentationDimensionMeasureRelation
    {
        public string MeasureName;
        public bool Used;

        /// <summary>
        /// Initializes a new instance of the
        ///  class.
        /// </summary>
        /// <param name="measureName">Name of the measure.</param>
        public DocumentationDimensionMeasureRelation(string measureName)
        {
            MeasureName = measureName;
            Used = true;
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// class.
        /// </summary>
        /// <param name="measureName">Name of the measure.</param>
        /// <param name="used">if set to <c>true</c> [used].</param>
        public DocumentationDimensionMeasureRelation(string measureName, bool used)
        {
            MeasureName = measureName;
            Used = used;
        }
    }
}
