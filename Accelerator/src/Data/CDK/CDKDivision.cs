/*
 * Represents one division under a CDK company, holding the Accelerator companies assigned to it
 * and the owning company's ID.
 */
using System.Collections.Generic;

namespace Accelerator.Data.CDK
{
    public class CDKDivision
    {
        public string ID = "";
        public string Name = "";
        public string CDKUIDisplayName
        {
            get
            {
                // An ID of "10" with the Name "Parts" displays as "Division: 10 - Parts".
                return "Division: " + ID + " - " + Name;
            }
        }
        public List<AcceleratorCompany> AcceleratorCompanies;
        public bool Active = true;
        public string CompanyID = "";

        public CDKDivision(string id, string name, string companyID)
        {
            ID = id;
            Name = name;
            CompanyID = companyID;
            AcceleratorCompanies = new List<AcceleratorCompany>();
        }
    }
}
