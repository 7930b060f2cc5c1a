/*
 * Represents one company in the CDK organisation tree and groups Accelerator companies into its
 * divisions by their division code.
 */
using System.Collections.Generic;

namespace Accelerator.Data.CDK
{
    public class CDKCompany
    {
        public string ID;
        public string Name;
        public string CDKUIDisplayName
        {
            get
            {
                // An ID of "01" with the Name "Main" displays as "Company: 01 - Main".
                return "Company: " + ID + " - " + Name;
            }
        }
        public List<CDKDivision> CDKDivisions;
        public bool Active = true;

        public CDKCompany(string id, string name)
        {
            ID = id;
            Name = name;
            CDKDivisions = new List<CDKDivision>();
        }

        /// <summary>
        /// Keeps the passed list itself rather than a copy, so later changes through either
        /// reference are seen by both.
        /// </summary>
        public CDKCompany(string id, string name, List<CDKDivision> divisions)
        {
            ID = id;
            Name = name;
            CDKDivisions = divisions;
        }


        /// <summary>
        /// Finds the division by the company's division code, creating it from the company's
        /// division name and company code if it is absent, then appends the company. Adding the
        /// same company twice lists it twice.
        /// </summary>
        public void AddOrUpdateCDKDivision(AcceleratorCompany company)
        {
            CDKDivision div = FindCDKDivision(company.intellidealerDivisionCode);
            if(div == null)
            {
                div = new CDKDivision(company.intellidealerDivisionCode, company.intellidealerDivisionName, company.intellidealerCompanyCode);
                CDKDivisions.Add(div);
            }
            div.AcceleratorCompanies.Add(company);
        }

        private CDKDivision FindCDKDivision(string id)
        {
            CDKDivision cdkDivision = null;
            foreach(CDKDivision div in CDKDivisions)
            {
                if(div.ID == id)
                {
                    cdkDivision = div;
                    break;
                }
            }
            return cdkDivision;
        }
    }
}
