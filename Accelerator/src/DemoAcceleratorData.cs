/*
 * Demo data source: its database check always succeeds, and its company read clears the shared
 * CompanyRegistry and returns an empty list.
 */
using System.Collections.Generic;

using Accelerator.Registry;

namespace Accelerator
{
	public class DemoAcceleratorData : AcceleratorData
	{
		public override bool CheckDatabase(ErpDatabase database)
		{
			return true;
		}

		private bool CheckIfDatabaseExists(string dbname, ErpSqlServerDatabase db)
		{
			return true;
		}

		public override List<AcceleratorCompany> ReadCompanies(ErpDatabase database)
		{
			List<AcceleratorCompany> comps = new List<AcceleratorCompany>();
			CompanyRegistry.Instance.Companies.Clear();
			return comps;
		}
	}
}
