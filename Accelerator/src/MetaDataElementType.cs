namespace Accelerator
{

    /// <summary>
	/// Type of meta data trees in the Source view
	/// </summary>
	public enum MetaDataElementType
	{
        /// <summary>
        /// Cube
        /// </summary>
        Cube,
        /// <summary>
        /// Dimension
        /// </summary>
        Dimension,
        /// <summary>
        /// Measure
        /// </summary>
        Measure,
        /// <summary>
        /// Calculation
        /// </summary>
        Calculation,
        /// <summary>
        /// Hierarchy
        /// </summary>
        Hierarchy,
        /// <summary>
        /// Level
        /// </summary>
        HierarchyLevel,
	}
}
