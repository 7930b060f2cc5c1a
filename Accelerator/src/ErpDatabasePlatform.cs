/*
 * Serializable list of source platforms. None is zero, so SqlServer is 1 here.
 */
using System;

namespace Accelerator
{

	[Serializable()]
	public enum ErpDatabasePlatform
	{
		None,
		SqlServer,
		Oracle,
		Cside,
		CRMOnline,
		Google,
		Excel,
		DB2,
		D365FOCloud,
		D365BCCloud,
		DSV,
		ExcelDatasourceODBC
	}

}
