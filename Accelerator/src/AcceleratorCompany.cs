/*
 * Holds one company as read from an ERP source: codes and names, a partition, Google account
 * fields, division and company fields, and the ErpDatabase it came from. Derived properties build
 * display strings and copies of Name or TenantName with a fixed set of characters replaced by
 * underscores. MakeQualifiedName and StripCompanyName convert between a bare table name and a
 * company-prefixed one in opposite directions. Both act only when the global data object is
 * DynamicsNAVAcceleratorData and this company's database is an ErpNAVSQLServerDatabase; otherwise
 * they return the table name unchanged.
 */
using System;



namespace Accelerator
{
	[Serializable]
	public class AcceleratorCompany
    {
        private string code;
		private int id;
		private string name;
		private string databaseName;
        public string InternalName { get; set; }
        public string Uid { get; set; }
        /// <summary>
        /// Database this company was read from; null when the parameterless constructor is used.
        /// MakeQualifiedName and StripCompanyName test its runtime type.
        /// </summary>
        private ErpDatabase erpDatabase;

		private string partitionID;
		private string partitionName;

		private bool isVirtual;

        private string googleAccountId;
		private string googleAccountName;
		/// <summary>
		/// Public field that also backs GoogleQuotaUser, so a write through either one is seen by
		/// both.
		/// </summary>
		public string googleQuotaUser;

		/// <summary>
		/// CDKIntelliDealerAcceleratorData fills these four when reading companies: the two codes
		/// come straight from the table row, and the two names are looked up from those codes.
		/// </summary>
		public string intellidealerDivisionCode;
		public string intellidealerCompanyCode;
		public string intellidealerDivisionName;
		public string intellidealerCompanyName;

		public ErpDatabase ErpDatabase
		{
			get
			{
				return erpDatabase;
			}
			set
			{
				erpDatabase = value;
			}
		}

		public string TenantName
		{
			get
			{
				return tenantName;
			}
			set
			{
				tenantName = value;
			}
		}

		/// <summary>
		/// Starts as an empty string rather than null, so SSISSafeTenantName can call Replace
		/// before any TenantName is set.
		/// </summary>
		private string tenantName = "";


		public AcceleratorCompany(ErpDatabase ErpDatabase)
		{
			this.ErpDatabase = ErpDatabase;
		}

		public AcceleratorCompany()
		{
			this.ErpDatabase = null;
		}

		/// <summary>
		/// Code "01" and Name "Main" give "Branch: 01 - Main".
		/// </summary>
		public string CDKUIDisplayName
		{
			get
			{
				return "Branch: " + code + " - " + name;
			}

		}


		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		/// <summary>
		/// Name "Sales" with PartitionName "P1" gives "Sales (P1)"; a null partition name gives
		/// "Sales ()", because concatenation treats null as empty.
		/// </summary>
		public string NameWithPartition
		{
			get
			{
				return name + " (" + partitionName + ")";
			}
		}

		public string PartitionID
		{
			get
			{
				return partitionID;
			}
			set
			{
				partitionID = value;
			}
		}

		public string PartitionName
		{
			get
			{
				return partitionName;
			}
			set
			{
				partitionName = value;
			}
		}

        public string GoogleAccountId
        {
            get
            {
                return googleAccountId;
            }
            set
            {
                googleAccountId = value;
            }
        }

        public string GoogleAccountName
        {
            get
            {
                return googleAccountName;
            }
            set
            {
                googleAccountName = value;
            }
        }

        public string GoogleQuotaUser
        {
            get
            {
                return googleQuotaUser;
            }
            set
            {
				googleQuotaUser = value;
            }
        }

        public bool IsVirtual
        {
            get
            {
                return isVirtual;
            }
			set
			{
				isVirtual = value;
			}
        }


        /// <summary>
        /// A backslash becomes two underscores, and each of / : [ ] . = &lt; &gt; * ? " | becomes
        /// one. Only the last character is then tested; once a trailing space has been replaced the
        /// string ends in "_", so the loop runs at most once. "A.B  " becomes "A_B _".
        /// </summary>
        public string SSISSafeName
        {
            get
            {
                string safeName = name;
                safeName = safeName.Replace(@"\", "__");
                safeName = safeName.Replace("/", "_");
                safeName = safeName.Replace(":", "_");
                safeName = safeName.Replace("[", "_");
                safeName = safeName.Replace("]", "_");
                safeName = safeName.Replace(".", "_");
                safeName = safeName.Replace("=", "_");
                safeName = safeName.Replace("<", "_");
                safeName = safeName.Replace(">", "_");
                safeName = safeName.Replace("*", "_");
                safeName = safeName.Replace("?", "_");
                safeName = safeName.Replace("\"", "_");
                safeName = safeName.Replace("|", "_");
                while (safeName.Substring(safeName.Length - 1, 1) == " ")
                {
                    int length = (safeName.Length) - 1;
                    char[] temp = safeName.ToCharArray();
                    temp[length] = Convert.ToChar("_");
                    safeName = new string(temp);
                }
                return safeName;
            }
        }

        /// <summary>
        /// Same replacements as SSISSafeName, applied to TenantName, with no trailing-space step.
        /// </summary>
        public string SSISSafeTenantName
        {
            get
            {
                string safeName = tenantName;
                safeName = safeName.Replace(@"\", "__");
                safeName = safeName.Replace("/", "_");
                safeName = safeName.Replace(":", "_");
                safeName = safeName.Replace("[", "_");
                safeName = safeName.Replace("]", "_");
                safeName = safeName.Replace(".", "_");
                safeName = safeName.Replace("=", "_");
                safeName = safeName.Replace("<", "_");
                safeName = safeName.Replace(">", "_");
                safeName = safeName.Replace("*", "_");
                safeName = safeName.Replace("?", "_");
                safeName = safeName.Replace("\"", "_");
                safeName = safeName.Replace("|", "_");
                return safeName;
            }
        }

        public string DatabaseName
		{
			get
			{
				return databaseName;
			}
			set
			{
				databaseName = value;
			}
		}

		/// <summary>
		/// Two companies are equal when their Name strings match exactly, which is an ordinal,
		/// case-sensitive comparison; all other fields are ignored. The argument is cast directly
		/// to AcceleratorCompany.
		/// </summary>
		public override bool Equals(object obj)
		{
			return this.name.Equals(((AcceleratorCompany)obj).Name);
		}

		/// <summary>
		/// For NAV on SQL Server it joins the company name and table with "$", so "Cronus" and
		/// "Item" give "Cronus$Item", and passes the result through RenameHelper.MakeSafeName. In
		/// any other case the table name is returned as given.
		/// </summary>
		public string MakeQualifiedName(string tablename)
		{
			string name = tablename;
            if ((GlobalsRegistry.Data is DynamicsNAVAcceleratorData) && (this.ErpDatabase is ErpNAVSQLServerDatabase))
            {
                name = Accelerator.Core.ProductRename.Service.NAV.RenameHelper.MakeSafeName(this, Name + "$" + tablename, true);
            }
			return name;
		}

        /// <summary>
        /// Removes the company prefix that MakeQualifiedName adds, under the same NAV and SQL
        /// Server condition.
        /// </summary>
        public string StripCompanyName(string tablename)
        {
            if ((GlobalsRegistry.Data is DynamicsNAVAcceleratorData)
                && (this.ErpDatabase is ErpNAVSQLServerDatabase))
            {
                int i;
                // From generation BC onward the prefix ends at the first "$"; before BC it ends at
                // the last one. So "Co$Item$Ext" leaves "Item$Ext" from BC onward and "Ext" before
                // it. A name with no "$" gets an index of -1 + 1 = 0 and is kept whole.
                if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
                {
                    //Find first occurrence of $!
                    i = tablename.IndexOf("$") + 1;
                }
                else
                {
                    //Find the last occurrence of $!
                    i = tablename.LastIndexOf("$") + 1;
                }
                return tablename.Substring(i);
            }

            return tablename;
        }

    }
}
