namespace Accelerator.Breadcrumb
{

    /// <summary>
	/// The different states a BreadCrumb can have
	/// </summary>
	public enum BreadCrumbState 
	{

        /// <summary>
        /// This page have already been visited
        /// </summary>
		Visited,
        
        /// <summary>
        /// The current page
        /// </summary>
        Current,
        
        /// <summary>
        /// This page has not been visited
        /// </summary>
        NotVisited
	}
}
