/*
 * Data source whose database check always succeeds and whose company list is always empty; it
 * leaves CompanyRegistry alone.
 */
using System.Collections.Generic;

namespace Accelerator
{
	public class GoogleAnalyticsAcceleratorData: AcceleratorData
	{
		public override bool CheckDatabase(ErpDatabase database)
		{
            return true;
		}
		public override List<AcceleratorCompany> ReadCompanies(ErpDatabase database)
		{
			return new List<AcceleratorCompany>();
		}
	}
}
