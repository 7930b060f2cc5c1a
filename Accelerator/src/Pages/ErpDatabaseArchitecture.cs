namespace Accelerator.Pages
{
public enum ErpDatabaseArchitecture
{
    /// <summary>
	/// Not specified
	/// </summary>
	None = 0,
	/// <summary>
	/// SingleDatabase
	/// </summary>
	SingleDatabase = 1,
    /// <summary>
    /// MultiTenant
    /// </summary>
    MultiTenant = 2,
	/// <summary>
	/// MultipleDatabases
	/// </summary>
	MultipleDatabases = 3
}


}
