/*
 * Process-wide holder for the list of companies and four settings: start date, daily increment,
 * batch size and the dynamic companies flag. The settings are stored as set, without checks. The
 * remaining methods look companies up in the list or strip a company prefix from a table name.
 */
using System;
using System.Collections.Generic;
using Accelerator;

namespace Accelerator.Registry
{
    /// <summary>
    /// Summary description for CompanyRegistry.
    /// </summary>
    public class CompanyRegistry
    {
        private static CompanyRegistry instance;
        private DateTime startDate;
        private List<AcceleratorCompany> companies;
        private bool dynamicCompanies;
        private int dailyIncrement;
        private int batchSize;

        private CompanyRegistry()
        {
            this.companies = new List<AcceleratorCompany>();
        }

        static CompanyRegistry()
        {
            CompanyRegistry.instance = new CompanyRegistry();
        }
        public static CompanyRegistry Instance
        {
            get
            {
                return CompanyRegistry.instance;
            }
        }

        /// <summary>
        /// The setter replaces the whole list, so later AddCompany calls add to the list last
        /// assigned.
        /// </summary>
        public List<AcceleratorCompany> Companies
        {
            get
            {
                return this.companies;
            }
            set
            {
                this.companies = value;
            }
        }
        public int DailyIncrement
        {
            get
            {
                return this.dailyIncrement;
            }
            set
            {
                this.dailyIncrement = value;
            }
        }
        public int BatchSize
        {
            get
            {
                return this.batchSize;
            }
            set
            {
                this.batchSize = value;
            }
        }

        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
            }
        }

        public bool DynamicCompanies
        {
            get
            {
                return this.dynamicCompanies;
            }
            set
            {
                this.dynamicCompanies = value;
            }
        }

        /// <summary>
        /// Adds without checking for duplicates; IsDuplicateCompanyName detects them afterwards.
        /// </summary>
        public void AddCompany(AcceleratorCompany company)
        {
            companies.Add(company);
        }

        /// <summary>
        /// Returns the text after a '$': the first one from generation BC on, the last one for
        /// older generations. For example, "Co$Sales$Line" gives "Sales$Line" from BC on and "Line"
        /// before. A name without '$' comes back whole, since IndexOf returns -1 and start becomes
        /// 0.
        /// </summary>
        public string StripCompanyName(string tableName)
        {
            int start;

            if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
            {
                start = tableName.IndexOf("$") + 1;
            }
            else
            {
                start = tableName.LastIndexOf("$") + 1;
            }

            return tableName.Substring(start);
        }

        /// <summary>
        /// Uses an exact, case-sensitive match. The first company with the name wins, and null
        /// means none.
        /// </summary>
        public AcceleratorCompany FindCompany(string name)
        {
            AcceleratorCompany result = null;
            bool found = false;

            for (int i = 0; !found && i < this.companies.Count; i++)
            {
                if (this.companies[i].Name == name)
                {
                    result = this.companies[i];
                    found = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true as soon as any stored company is virtual; an empty list gives false.
        /// </summary>
        public bool ContainsVirtualCompany()
        {
            bool result = false;

            foreach (AcceleratorCompany company in this.companies)
            {
                if (company.IsVirtual)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares ignoring case and returns true only when two or more stored companies share the
        /// name. A name stored once, or not at all, gives false.
        /// </summary>
        public bool IsDuplicateCompanyName(string name)
        {
            int matches = 0;

            foreach (AcceleratorCompany company in this.Companies)
            {
                if (company.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    matches += 1;

                    if (matches > 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
