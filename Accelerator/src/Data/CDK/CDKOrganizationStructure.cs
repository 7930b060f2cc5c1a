/*
 * Builds a two-level tree of CDK companies and divisions from a flat list of Accelerator
 * companies, and searches that tree. Each company is placed first by its company code and then by
 * its division code. Nodes are created on first sight, so their order follows the input order. The
 * find methods scan linearly and return the first match, or null.
 */
using System.Collections.Generic;

namespace Accelerator.Data.CDK
{
    public class CDKOrganizationStructure
    {
        public List<CDKCompany> CDKCompanies;

        /// <summary>
        /// Companies sharing a company code end up under one CDKCompany, whose name comes from the
        /// first of them in the list.
        /// </summary>
        public CDKOrganizationStructure(List<AcceleratorCompany> companyList)
        {
            CDKCompanies = new List<CDKCompany>();
            foreach (AcceleratorCompany company in companyList)
            {
                AddOrUpdateCDKCompany(company);
            }
        }

        private void AddOrUpdateCDKCompany(AcceleratorCompany company)
        {
            CDKCompany cdkCompany = FindCDKCompany(company.intellidealerCompanyCode);
            if (cdkCompany == null)
            {
                cdkCompany = new CDKCompany(company.intellidealerCompanyCode, company.intellidealerCompanyName);
                CDKCompanies.Add(cdkCompany);
            }
            cdkCompany.AddOrUpdateCDKDivision(company);
        }

        public CDKCompany FindCDKCompany(string id)
        {
            CDKCompany cdkCompany = null;
            foreach (CDKCompany c in CDKCompanies)
            {
                if (c.ID == id)
                {
                    cdkCompany = c;
                    break;
                }
            }
            return cdkCompany;
        }

        /// <summary>
        /// Both IDs must match; a division ID that exists only under a different company is not
        /// returned.
        /// </summary>
        public CDKDivision FindCDKDivision(string companyId, string id)
        {
            CDKDivision cdkDivision = null;
            foreach (CDKCompany cdkCompany in CDKCompanies)
            {
                foreach (CDKDivision div in cdkCompany.CDKDivisions)
                {
                    if (cdkCompany.ID == companyId && div.ID == id)
                    {
                        cdkDivision = div;
                        break;
                    }
                }
                if (cdkDivision != null)
                    break;
            }
            return cdkDivision;
        }

        /// <summary>
        /// Matches on company ID, division ID and the company's Code; the first match ends all
        /// three loops.
        /// </summary>
        public AcceleratorCompany FindAcceleratorCompany(string companyId, string divisionId, string id)
        {
            AcceleratorCompany result = null;
            foreach (CDKCompany cdkCompany in CDKCompanies)
            {
                foreach (CDKDivision div in cdkCompany.CDKDivisions)
                {
                    foreach (AcceleratorCompany company in div.AcceleratorCompanies)
                    {
                        if (cdkCompany.ID == companyId && div.ID == divisionId && company.Code == id)
                        {
                            result = company;
                            break;
                        }
                    }
                    if (result != null)
                        break;
                }
                if (result != null)
                    break;
            }
            return result;
        }

    }
}
