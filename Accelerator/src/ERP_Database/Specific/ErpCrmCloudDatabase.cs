/*
 * Exposes a CRM organization as an ErpDatabase by reading entity metadata and fetch XML results
 * through the Xrm SDK. An instance built without an organization detail has no organization
 * service and serves only ReadOrganizations, which queries the discovery service and returns one
 * company per organization, each wrapping a new instance bound to that organization. Bound
 * instances load tables lazily: ReadTable fills Tables from metadata on first use, and
 * PreviewTable turns up to 100 fetched records into a string DataTable.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel.Description;
using System.Xml.Linq;
using Accelerator.ERP_Database;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Crm.Services.Utility;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;

namespace Accelerator.ERP_Database.Specific
{

    public class ErpCrmCloudDatabase : ErpDatabase
    {

        public string ServerAddress { get; set; }
        public ClientCredentials Credentials { get; set; }
        public ClientCredentials DeviceCredentials { get; set; }
        public bool UsesSecureSocketLayer { get; set; }
        /// <summary>
        /// Fixed in the constructor from the address and install mode; ReadOrganizations connects
        /// to it.
        /// </summary>
        public System.Uri DiscoveryUri { get; private set; }
        public string CRMVersion { get; set; }
        public string OrganisationId { get; set; }
        public string Url { get; set; }
        public string InstallMode { get; set; }
        /// <summary>
        /// Set only when an organization detail is passed to the constructor; methods that call
        /// service need such an instance.
        /// </summary>
        private OrganizationServiceProxy serviceProxy;
        private IOrganizationService service;

        /// <summary>
        /// Credentials and device credentials are built once here and reused by both the
        /// organization proxy and the discovery proxy in ReadOrganizations.
        /// </summary>
        public ErpCrmCloudDatabase(string address, string username, string password, OrganizationDetail organization, string installmode)
        {
            InstallMode = installmode;
            ServerAddress = address;
            // Set true here, so the constructor always takes the https branch below.
            UsesSecureSocketLayer = true;
            Credentials = new ClientCredentials();
            Credentials.UserName.UserName = username;
            Credentials.UserName.Password = password;
            if (organization != null)
            {
                OrganisationId = organization.OrganizationId.ToString();
                Url = organization.Endpoints[EndpointType.OrganizationService];
            }
            DeviceCredentials = GetDeviceCredentials();
            // Set the discovery web service URL
            if (UsesSecureSocketLayer)
            {   //https 
                // The Office365 install mode prefixes the address with disco., any other mode with
                // dev., to form the discovery service URL.
                if (installmode == "Office365")
                {
                    DiscoveryUri = new System.Uri(string.Format("https://disco.{0}/XRMServices/2011/Discovery.svc", address));
                }
                else
                {
                    DiscoveryUri = new System.Uri(string.Format("https://dev.{0}/XRMServices/2011/Discovery.svc", address));
                }
            }
            else
            {   //http 
                if (installmode == "Office365")
                {
                    DiscoveryUri = new System.Uri(string.Format("http://disco.{0}/XRMServices/2011/Discovery.svc", address));
                }
                else
                {
                    DiscoveryUri = new System.Uri(string.Format("http://dev.{0}/XRMServices/2011/Discovery.svc", address));
                }
            }
            if (organization != null)
            {
                System.Uri webapplicationUri = new System.Uri(organization.Endpoints[EndpointType.OrganizationService]);
                serviceProxy = new OrganizationServiceProxy(webapplicationUri, null, Credentials, DeviceCredentials);
                // EnableProxyTypes lets the proxy return early-bound entity types from the loaded
                // assemblies.
                serviceProxy.EnableProxyTypes();
                service = serviceProxy;
            }
        }

        /// <summary>
        /// Fetches entity-level metadata for all entities once, sorted by logical name, then sends
        /// one attribute request per entity, so the cost grows with the number of entities. Each
        /// entity becomes a table with Id 0 holding its readable attributes whose type maps to a
        /// data type; results are appended to Tables without clearing it.
        /// </summary>
        public void BuildEntityData()
        {
            // Define the request settings.
            RetrieveAllEntitiesRequest entityRequest = new RetrieveAllEntitiesRequest()
            {
                EntityFilters = EntityFilters.Entity,
                RetrieveAsIfPublished = true
            };

            foreach(var entity in ((RetrieveAllEntitiesResponse)service.Execute(entityRequest)).EntityMetadata.OrderBy(x => x.LogicalName).ToList())
            {
                var table = new ErpTable();
                table.Name = entity.LogicalName;
                table.LogicalName = table.Name;
                table.Id = 0;

                RetrieveEntityRequest attributeRequest = new RetrieveEntityRequest()
                {
                    EntityFilters = EntityFilters.Attributes,
                    LogicalName = entity.LogicalName
                };

                foreach (AttributeMetadata attribute in ((RetrieveEntityResponse)service.Execute(attributeRequest)).EntityMetadata.Attributes)
                {
                    if (attribute.IsValidForRead.GetValueOrDefault())
                    {
                        var column = new ErpSourceColumn();
                        column.BaseName = attribute.LogicalName;
                        column.Name = attribute.LogicalName;
                        // Only string attributes carry a length, taken from their maximum length;
                        // every other type passes 0.
                        var maxlength = attribute is StringAttributeMetadata ? ((StringAttributeMetadata)attribute).MaxLength.Value : 0;
                        column.DataType = GetDataType(attribute.AttributeType.Value.ToString(), maxlength);
                        // Attributes whose type resolves to null, such as Virtual or PartyList,
                        // are dropped.
                        if (column.DataType!= null)
                        {
                            table.Columns.Add(column);
                        }
                    }
                }
                this.Tables.Add(table);
            }
        }

        /// <summary>
        /// Precision and scale are always 0 here, so only the type and the string length reach
        /// ErpDatabase.ConvertOdbcDbType; a null type short-circuits to null.
        /// </summary>
        private InternalDBDatatype GetDataType(string dbType, int inlength)
        {
            System.Type systemType = ResolveDataType(dbType);
            if (systemType == null)
            {
                return null;
            }
            int precision = 0;
            int scale = 0;
            int length = inlength;
            return ErpDatabase.ConvertOdbcDbType(systemType, precision, scale, length);
        }

        /// <summary>
        /// Maps an attribute type name to a CLR type: Money and Decimal become double; Lookup,
        /// Owner, Customer and Uniqueidentifier become string; Picklist, State, Status and
        /// EntityName become int. Virtual, PartyList, ManagedProperty and any unlisted name give
        /// null, which GetDataType treats as unsupported.
        /// </summary>
        private System.Type ResolveDataType(string name)
        {
            System.Type result = null;
            switch (name)
            {
                case "Picklist":
                    result = typeof (int);
                    break;
                case "Virtual":
                    result = null;
                    break;                   
                case "Uniqueidentifier":
                    result = typeof (string);
                    break;                   
                case "String":
                    result = typeof (string);
                    break;                   
                case "Double":
                    result = typeof (double);
                    break;                   
                case "Integer":
                    result = typeof (int);
                    break;                   
                case "Money":
                    result = typeof (double);
                    break;                   
                case "Lookup":
                    result = typeof (string);
                    break;                   
                case "DateTime":
                    result = typeof (System.DateTime);
                    break;                   
                case "Boolean":
                    result = typeof (bool);
                    break;                   
                case "Memo":
                    result = typeof (string);
                    break;                   
                case "Decimal":
                    result = typeof (double);
                    break;                   
                case "Owner":
                    result = typeof (string);
                    break;                   
                case "EntityName":
                    result = typeof (int);
                    break;                   
                case "State":
                    result = typeof (int);
                    break;                   
                case "Status":
                    result = typeof (int);
                    break;                   
                case "BigInt":
                    result = typeof (long);
                    break;
                case "PartyList":
                    result = null;
                    break;
                case "ManagedProperty":
                    result = null;
                    break;
                case "Customer":
                    result = typeof (string);
                    break;
            }
            return result;
        }

        private System.ServiceModel.Description.ClientCredentials GetDeviceCredentials()
        {
            return DeviceIdManager.LoadOrRegisterDevice();
        }

        /// <summary>
        /// Lists only tables already loaded, so it is empty until ReadTable or BuildEntityData has
        /// run.
        /// </summary>
        public override List<string> GetTables(bool includeViews)
        {
            var result = new List<string>();
            foreach (var table in Tables)
            {
                result.Add(table.Name);
            }
            return result;
        }

        /// <summary>
        /// Loads metadata on first call, then matches the lowercased name against logical names, so
        /// Account finds account; an unknown name gives null.
        /// </summary>
        public override ErpTable ReadTable(string TableName)
        {
            if (Tables.Count == 0)
            {
                BuildEntityData();
            }
            return Tables.Where(x => x.Name == TableName.ToLower()).FirstOrDefault();
        }

        /// <summary>
        /// Read through to the stored credentials, so they match what the proxies use.
        /// </summary>
        public string Username { get { return Credentials.UserName.UserName; } }
        public string Password { get { return Credentials.UserName.Password; } }

        /// <summary>
        /// Each discovered organization becomes a company whose database is a new instance bound to
        /// that organization, sharing this instance's address, credentials, install mode and
        /// UniqueID; Id counts up from 0 in discovery order. The discovery proxy is disposed when
        /// the loop ends.
        /// </summary>
        public List<AcceleratorCompany> ReadOrganizations()
        {
            var result = new List<AcceleratorCompany>();
            using (var discoveryProxy = new DiscoveryServiceProxy(DiscoveryUri, null, Credentials, DeviceCredentials))
            {
                //Use the discover organizations method to retrieve a list of the available instances.
                OrganizationDetailCollection orgs = DiscoverOrganizations(discoveryProxy);
                var count = 0;
                foreach (var org in orgs)
                {
                    var newcompany = new AcceleratorCompany(new ErpCrmCloudDatabase(this.ServerAddress, Credentials.UserName.UserName, Credentials.UserName.Password, org, this.InstallMode));
                    newcompany.ErpDatabase.UniqueID = this.UniqueID;
                    newcompany.Name = org.FriendlyName;
                    newcompany.Id = count;
                    newcompany.InternalName = org.UniqueName;
                    newcompany.Uid = org.OrganizationId.ToString();
                    result.Add(newcompany);
                    count++;
                };
            };
            return result;

        }

        private  OrganizationDetailCollection DiscoverOrganizations(IDiscoveryService service)
        {

            var orgRequest = new RetrieveOrganizationsRequest();

            var orgResponse =
                (RetrieveOrganizationsResponse)service.Execute(orgRequest);

            return orgResponse.Details;
        }

        public override System.Data.DataTable PreviewTable(string tableName, string columnName)
        {
            return GetData(tableName, columnName);
        }

        /// <summary>
        /// Any failure returns null: an error string from ExecuteFetchXml fails to parse, an
        /// unknown entity makes ReadTable return null, and an element name missing from the columns
        /// makes the row assignment throw. A response without elements gives an empty table with no
        /// columns.
        /// </summary>
        public DataTable GetData(string entity, string attribute)
        {

            DataTable result = new DataTable();

            string fetchXml = GenerateTablePreviewQuery(entity, attribute);
            var data = ExecuteFetchXml(fetchXml);
            try
            {
                XElement parsedData = XElement.Parse(data);
                if (parsedData.HasElements)
                {
                    // The first descendant is taken as the row element, and every descendant with
                    // its name becomes a row.
                    XElement rootNode = parsedData.Descendants()
                        .Select(ae => ae)
                        .First();
                    if (attribute == null)
                    {
                        var sourcetable = ReadTable(entity);
                        // Without an attribute, the columns are every column of the entity's
                        // table, all typed as string.
                        foreach (ErpSourceColumn column in sourcetable.Columns)
                        {
                            result.Columns.Add(new DataColumn(column.Name, typeof(string)));
                        }
                    }
                    else
                    {
                        result.Columns.Add(new DataColumn(attribute, typeof(string)));
                    }
                    foreach (var row in parsedData.Descendants(rootNode.Name.ToString())
                        .Select(ae => ae))
                    {
                        DataRow rowitem = result.NewRow();
                        // Descendants includes nested elements, and each is written to the column
                        // named after its element.
                        foreach (var column in row.Descendants())
                        {
                            rowitem[column.Name.ToString()] = column.Value;
                        }
                        result.Rows.Add(rowitem);
                    }

                }
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Builds fetch XML for page 1 with up to 100 records, distinct only when a single
        /// attribute is asked for. Names are escaped with SecurityElement.Escape so quotes or angle
        /// brackets cannot break the XML. Example: account and name give &lt;fetch distinct="true"
        /// page="1" count="100" ...&gt;&lt;entity name="account"&gt;&lt;attribute
        /// name="name"/&gt;&lt;/entity&gt; &lt;/fetch&gt;.
        /// </summary>
        public string GenerateTablePreviewQuery(string entity, string attribute)
        {
            string fetchXml = string.Empty;
            if (attribute == null)
            {
                fetchXml =
                  string.Format(@"<fetch distinct=""false"" page=""{2}"" count=""{1}"" mapping=""logical"" output-format=""xml-platform"" version=""1.0"">",
                    entity, 100, 1);
            }
            else
            {
                fetchXml =
                  string.Format(@"<fetch distinct=""true"" page=""{2}"" count=""{1}"" mapping=""logical"" output-format=""xml-platform"" version=""1.0"">",
                    entity, 100, 1);
            }

            fetchXml += string.Format(@"<entity name=""{0}"">", System.Security.SecurityElement.Escape(entity));

            if (attribute == null)
            {
                fetchXml += @"<all-attributes/>";
            }
            else
            {
                fetchXml += string.Format(@"<attribute name=""{0}""/>", System.Security.SecurityElement.Escape(attribute));
            }
            fetchXml += @"</entity> </fetch>";

            return fetchXml;
        }

        /// <summary>
        /// Does not throw: any exception, including one from a null service, comes back as a
        /// bracketed error text instead of result XML, which GetData detects only because parsing
        /// it fails.
        /// </summary>
        public string ExecuteFetchXml(string xml)
        {

            try
            {
                ExecuteFetchRequest fetchRequest = new ExecuteFetchRequest();
                fetchRequest.FetchXml = xml;

                return ((ExecuteFetchResponse)service.Execute(fetchRequest)).FetchXmlResult;
            }
            catch (System.Exception ex)
            {
                return "[ERROR IN QUERY " + ex.Message + "]";
            }
        }


    }
}
