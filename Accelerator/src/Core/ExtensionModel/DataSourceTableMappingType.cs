/*
 * Ways a data source table maps to companies, starting with None.
 */
namespace Accelerator.Core.ExtensionModel
{
public enum DataSourceTableMappingType
{
	None,
	OneCompany,
	ColumnWithCompanyName,
	AllCompanies
}


}
