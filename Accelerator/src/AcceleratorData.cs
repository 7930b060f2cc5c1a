using System;
using System.Collections.Generic;
using Accelerator;
using System.Xml;
using System.Management;
using Microsoft.SqlServer.Dts.Runtime;
using CoreSSIS = Accelerator.Core.SSIS;
using System.ServiceProcess;
using Accelerator.Registry;
using Accelerator.Core.InstallationActions;
using Accelerator.ERP_Database;
using Accelerator.Core.SSIS;
using Accelerator.Core.SSIS.Wrapper;
#if (SQL2005)
using MELMETIX.MelmetixDBLib;
#endif



namespace Accelerator
{
	/// <summary>
	/// Accelerator data base class
	/// </summary>
	public abstract class AcceleratorData
	{
        private bool incrementalUpdate;
        private string ssisSourcePackageName;
        private string ssisSourceConnectionName;
    	private string ssisTargetConnectionName;
		private string ssisTargetPackageName;
        private string ssasDatabaseName;
        private string ssasCollation;
        private string ssdeInstanceName;
	    private ErpSqlServerDatabase sourceSystemDatabase;
	    private ErpSqlServerDatabase tempdb;
        private int ssdeInstanceMaxMemory;
		private string analysisServicesInstanceName;
        private bool ssdeIntegratedSecurity;
        private string ssdeUserName;
        private string ssdePassword;
        private string ssdeDatabaseName;
        private string ssdeCollation;
        private int ssdeDbSize;
        private int ssdeLogSize;
        private string ssdeDataFolder;
        TimeSpan schedule;
        List<string> removeFiles = new List<string>();
        List<InstanceInfo> sqlServerInstanceInfos = new List<InstanceInfo>();
        List<InstanceInfo> analysisServicesInstanceInfos = new List<InstanceInfo>();
        DatabaseCollationList sqlCollations;
        DatabaseCollationList asCollations;
        string inMemoryServer = "";
        int inMemoryPort = 0;
        string inMemoryUserName = "";
        string inMemoryPassword = "";
        string inMemoryDataFolder = "";
        string inMemorySchedulerFolder = "";
        string inMemoryLogFolder = "";
        string inMemoryETLFolder = "";

        int tableLoadIntervalSizeIndex = 3;
        DateTime incrementalStartDate = new DateTime(1990, 1, 1);


        public List<string> IncrementalUpdateFactTables = new List<string>();
       
        
        public bool IncrementalUpdate 
        { 
            get { return incrementalUpdate; } 
            set { incrementalUpdate=value; } 
        }
        public string SsisSourcePackageName                 
        { 
            get { return ssisSourcePackageName; }     
            set { ssisSourcePackageName=value; }          
        }

        public string SsisSourceConnectionName              
        { 
            get { return ssisSourceConnectionName; }   
            set { ssisSourceConnectionName=value; }
        }       

        public string SsisTargetConnectionName              
        { 
            get { return ssisTargetConnectionName; }      
            set { ssisTargetConnectionName=value; }
        }       

        public string SsisTargetPackageName                 
        { 
            get { return ssisTargetPackageName; }         
            set { ssisTargetPackageName=value; }
        }       

        public string SsasDatabaseName                      
        { 
            get { return ssasDatabaseName; }              
            set { ssasDatabaseName = value; }
        }                  
            
        public string SsasCollation                         
        { 
            get { return ssasCollation; }                 
            set { ssasCollation=value; }
        }

        public string SsdeInstanceName                      
        { 
            get { return ssdeInstanceName; }              
            set { ssdeInstanceName=value; }
        }                  


        public ErpSqlServerDatabase SourceSystemDatabase
	    {
	        get { return sourceSystemDatabase; }
            set { sourceSystemDatabase = value; }
	    }
	    /// <summary>
        /// Get and set the Global tempdb of the accelerator
	    /// </summary>
        public ErpSqlServerDatabase Tempdb
        {
            get { return tempdb; }
            set { tempdb = value; }
        }

        public int SsdeInstanceMaxMemory
        {
            get { return ssdeInstanceMaxMemory; }
            set { ssdeInstanceMaxMemory = value; }
        }

	    public string AnalysisServicesInstanceName
	    {
	        get { return analysisServicesInstanceName; }
			set { analysisServicesInstanceName = value; }
		}

        public bool SsdeIntegratedSecurity
        { 
            get { return ssdeIntegratedSecurity; } 
            set { ssdeIntegratedSecurity = value;}
        }
        public string SsdeUserName
        {
            get { return ssdeUserName; }
            set { ssdeUserName = value; }
        }
        public string SsdePassword
        {
            get { return ssdePassword; }
            set { ssdePassword = value; }
        }
        public string SsdeDatabaseName
        {
            get { return ssdeDatabaseName; }
            set { ssdeDatabaseName = value; }
        }
        public string SsdeCollation
        {
            get { return ssdeCollation; }
            set { ssdeCollation = value; }
        }

        public int SsdeDbSize
        {
            get { return ssdeDbSize; }
            set { ssdeDbSize = value; }
        }
        public int SsdeLogSize
        {
            get { return ssdeLogSize; }
            set { ssdeLogSize = value; }
        }
        public string SsdeDataFolder
        {
            get { return ssdeDataFolder; }
            set { ssdeDataFolder = value; }
        }
        public TimeSpan Schedule
        {
            get { return schedule; }
            set { schedule = value; }
        }
        public List<string> RemoveFiles
        {
            get { return removeFiles; }
            set { removeFiles = value; }
        }
        public List<InstanceInfo> SqlServerInstanceInfos
        {
            get { return sqlServerInstanceInfos;}
            set { sqlServerInstanceInfos = value; }
        }
        public List<InstanceInfo> AnalysisServicesInstanceInfos
        { 
            get { return analysisServicesInstanceInfos; } 
            set { analysisServicesInstanceInfos = value; }
        }
        public DatabaseCollationList SQLCollations 
        { 
            get { return sqlCollations; } 
            set { sqlCollations = value; }
        }
        public DatabaseCollationList ASCollations 
        { 
            get { return asCollations; } 
            set { asCollations = value; }
        }
        public string InMemoryServer
        {
            get { return inMemoryServer; }
            set { inMemoryServer = value; }
        }

        public int InMemoryPort
        {
            get { return inMemoryPort; }
            set { inMemoryPort = value; }
        }
        public string InMemoryUserName
        {
            get { return inMemoryUserName; }
            set { inMemoryUserName = value; }
        }
        public string InMemoryPassword
        {
            get { return inMemoryPassword; }
            set { inMemoryPassword = value; }
        }
        public string InMemoryDataFolder
        {
            get { return inMemoryDataFolder; }
            set { inMemoryDataFolder = value; }
        }
        public string InMemorySchedulerFolder
        {
            get { return inMemorySchedulerFolder; }
            set { inMemorySchedulerFolder = value; }
        }
        public string InMemoryLogFolder
        {
            get { return inMemoryLogFolder; }
            set { inMemoryLogFolder = value; }
        }

        public string InMemoryETLFolder
        {
            get { return inMemoryETLFolder; }
            set { inMemoryETLFolder = value; }
        }
        public int TableLoadIntervalSizeIndex
        {
            get { return tableLoadIntervalSizeIndex; }
            set { tableLoadIntervalSizeIndex = value; }
        }

        public DateTime IncrementalStartDate
        {
            get { return incrementalStartDate; }
            set { incrementalStartDate = value; }
        }
       

		public AcceleratorData()
		{
            XmlDocument acceleratorXmlDocument = new XmlDocument();
            acceleratorXmlDocument.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
            if (acceleratorXmlDocument.SelectSingleNode("accelerator/company") != null)
            {
                Accelerator.Registry.AcceleratorRegistry.Instance.CompanyTableName = (acceleratorXmlDocument.SelectSingleNode("accelerator/company/table/@name") != null ? acceleratorXmlDocument.SelectSingleNode("accelerator/company/table/@name").Value : "ERROR");
                Accelerator.Registry.AcceleratorRegistry.Instance.CompanyIdColumnName = (acceleratorXmlDocument.SelectSingleNode("accelerator/company/table/column[@type='id']/@name") != null ? acceleratorXmlDocument.SelectSingleNode("accelerator/company/table/column[@type='id']/@name").Value : "ERROR");
                Accelerator.Registry.AcceleratorRegistry.Instance.CompanyNameColumnName = (acceleratorXmlDocument.SelectSingleNode("accelerator/company/table/column[@type='name']/@name") != null ? acceleratorXmlDocument.SelectSingleNode("accelerator/company/table/column[@type='name']/@name").Value : "ERROR");
                Accelerator.Registry.AcceleratorRegistry.Instance.CompanyDimensionName = (acceleratorXmlDocument.SelectSingleNode("accelerator/company/dimension/@name") != null ? acceleratorXmlDocument.SelectSingleNode("accelerator/company/dimension/@name").Value : "Company");
                
            }

	        IncrementalUpdate = string.Compare( MELMETIX.Corelib.XmlEx.Value( acceleratorXmlDocument, "/accelerator/incrementalupdate/@value" ), "true", true )==0;

            foreach (XmlNode accelnode in acceleratorXmlDocument.SelectNodes("/accelerator/schedule/time"))
            {
                string strschedule = MELMETIX.Corelib.XmlEx.Value(accelnode,"@value");
                Schedule = new TimeSpan( Int32.Parse( strschedule.Substring(0,2)), Int32.Parse( strschedule.Substring(3,2)), Int32.Parse( strschedule.Substring(6,2)) );
			}

			foreach (XmlNode xmlNode in acceleratorXmlDocument.SelectNodes("/accelerator/melmetix/remove"))
			{
                RemoveFiles.Add(MELMETIX.Corelib.XmlEx.Value(xmlNode,"@filespec"));
			}
            
            foreach ( XmlNode xmlNode in  acceleratorXmlDocument.SelectNodes("/accelerator/InrementalUpdateTables/table"))
            {
                IncrementalUpdateFactTables.Add(MELMETIX.Corelib.XmlEx.Value(xmlNode, "@name" ) );
            }

            GlobalsRegistry.Instance.BusinessAreasProductId = MELMETIX.Corelib.XmlEx.Value(acceleratorXmlDocument, "/accelerator/business/@productid");
        
            this.SsisSourcePackageName      = MELMETIX.Corelib.XmlEx.Value(acceleratorXmlDocument,"/accelerator/ssis/@name"  );
		    this.SsisTargetPackageName      = this.SsisSourcePackageName;
            this.SsisSourceConnectionName   = MELMETIX.Corelib.XmlEx.Value(acceleratorXmlDocument,"/accelerator/ssis/sourceconnection/@name"  );
            this.SsisTargetConnectionName   = MELMETIX.Corelib.XmlEx.Value(acceleratorXmlDocument,"/accelerator/ssis/targetconnection/@name"  );
            this.SsasDatabaseName           = MELMETIX.Corelib.XmlEx.Value(acceleratorXmlDocument,"/accelerator/ssas/@name"  );
			this.SsdeDatabaseName           = MELMETIX.Corelib.XmlEx.Value(acceleratorXmlDocument,"/accelerator/ssde/@name"  );
            this.SsdeDbSize                 = int.Parse(MELMETIX.Corelib.XmlEx.Value( acceleratorXmlDocument, "/accelerator/ssde/dbsize/@value"));
            this.SsdeLogSize                = int.Parse(MELMETIX.Corelib.XmlEx.Value( acceleratorXmlDocument, "/accelerator/ssde/logsize/@value"));
            GlobalsRegistry.Instance.SssaJobName = MELMETIX.Corelib.XmlEx.Value(acceleratorXmlDocument, "/accelerator/ssa/@name");
            GlobalsRegistry.Instance.EMConnectionName = MELMETIX.Corelib.XmlEx.Value( acceleratorXmlDocument, "/accelerator/ssas/@name").Replace("MELMETIX","").Trim();
  		} 

        /// <summary>
		/// 
		/// </summary>
		/// <param name="oldname">Old SSIS component names that has '.' in the name</param>
		/// <returns>New generated SSIS Component name</returns>
		public static string MakeSafeSSISComponentName(string oldname)
		{
			return oldname.Replace(
                ".",
                "_").Replace(
                "/",
                "_").Replace(
                "\\",
                "_").Replace(
                "[",
                "_").Replace(
                "]",
				"_");
		}

        [Obsolete("This method will be removed eventually, use the CheckDatabase(ErpDatabase db) method instead")]
        public virtual bool CheckDatabase(string Server, string Database, bool IntegratedSecurity, string UserName, string Password)
        {
            return true;
        }
        
        [Obsolete("This method will be removed eventually, use the CheckDatabase(ErpDatabase db) method instead")]
        public virtual bool CheckDatabase(string Server, string UserName, string Password, string Schema)
        {
            return true;
        }

        public virtual bool CheckDatabase(ErpDatabase sourceDatabase)
        {
            return true;
        }

		public virtual void ReadCompanies(string Server, string Database, bool IntegratedSecurity, string UserName, string Password)
		{
		}

		public virtual void ReadCompanies(string Server, string UserName, string Password, string Schema)
		{
		}

        public virtual List<AcceleratorCompany> ReadCompanies(ErpDatabase database)
        {
            return null;
        }

		public virtual ActionStatus InstCollectSourceInfo( out string Message)
		{
			ActionStatus status = ActionStatus.Success;
			Message = "";
			try
			{
                if (AcceleratorRegistry.Instance.PlatformName != "InMemory")
                {
                    InitializeSSISWrapper();
                }

			    Accelerator.Core.Modifiers.PostModificationService.Instance.RunPostModificationTasks();
			}
			catch ( Exception ex)
			{
                status = ActionStatus.Error;
                Message = ex.Message;
			}

			return status;
		}

        private void InitializeSSISWrapper()
        {
            Application app = new Application();
            string packageFileName = CascadingFolder.Instance.GetFile("SSISPackage.dtsx").FullName;

            SsisPackageWrapper.Instance.InitializeWrapper(app, packageFileName);
            SsisPackageWrapper.Instance.Load();
        }

	}
}
