/*
 * Creates the analysis services database by running the XMLA create script from CubeDatabase.xmla,
 * renamed to the configured database name, after dropping any existing database with that name. It
 * then reconnects, points the first data source at the data mart connection string, and renames
 * the first data source and data source view. RemoveElementsFromCube then trims the model to the
 * cubes and shared dimensions that XmlaModelService finds in business areas and to the tables that
 * exist in the warehouse. Any exception is logged and returned as Error with its message, and the
 * server connection is closed in every case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

using Microsoft.AnalysisServices;

using Accelerator.Registry;
using Accelerator.Utilities;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.XMLAModel;

namespace Accelerator.Core.InstallationActions
{
    public class ImportCubeDatabase : IInstallAction
    {
        #region IInstallAction Members

        public ActionStatus Execute(out string message)
        {
            return InstImportCubeDatabase(out message);
        }

        #endregion

        private ActionStatus InstImportCubeDatabase(out string Message)
        {
            ActionStatus result = ActionStatus.Success;
            Message = "";
            try
            {
                GlobalsRegistry.XmlLog.Log("Importing Cube Database into: " + GlobalsRegistry.Data.SsasDatabaseName);
                Server amoSystemServer = new Server();
                amoSystemServer.Connect(ConnectionStringRegistry.Instance.CubeConnectionString);
                try
                {
                    XmlDocument xmlCubeDatabase = new XmlDocument();
                    xmlCubeDatabase.Load(CascadingFolder.Instance.GetFile("CubeDatabase.xmla").FullName);

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlCubeDatabase.NameTable);
                    // The XPath needs a prefix bound to the document's own namespace, otherwise
                    // the element names would not match.
                    nsmgr.AddNamespace("xmla", xmlCubeDatabase.DocumentElement.NamespaceURI);
                    string oldDBname = xmlCubeDatabase.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:ID/text()", nsmgr).Value;
                    string newCubeDefinition = xmlCubeDatabase.OuterXml;
                    // Replaces every occurrence of the old ID text anywhere in the script, not
                    // only inside the ID element, so names and references that contain it are
                    // renamed too.
                    newCubeDefinition = newCubeDefinition.Replace(oldDBname, GlobalsRegistry.Data.SsasDatabaseName);
                    // An existing database with the target name is dropped, so the script creates
                    // the database afresh.
                    if (amoSystemServer.Databases.ContainsName(GlobalsRegistry.Data.SsasDatabaseName))
                    {
                        amoSystemServer.Databases.GetByName(GlobalsRegistry.Data.SsasDatabaseName).Drop();
                    }

                    // Any result that carries a message counts as failure: all of its messages are
                    // logged as errors, and the thrown exception ends the import through the outer
                    // catch.
                    foreach (XmlaResult r in amoSystemServer.Execute(newCubeDefinition))
                    {
                        if (r.Messages.Count > 0)
                        {
                            GlobalsRegistry.XmlLog.Log("Error executing XMLA command", LogType.Error, false, false);
                            foreach (XmlaMessage m in r.Messages)
                            {
                                GlobalsRegistry.XmlLog.Log(m.Description, LogType.Error, false, false);
                            }
                            
                            throw new Exception("Error creating database " + GlobalsRegistry.Data.SsasDatabaseName + " on server");
                        }
                    }

                    // A new connection reads the server's databases again, so the database just
                    // created by the script can be found by name.
                    amoSystemServer.Disconnect();
                    amoSystemServer = new Server();
                    amoSystemServer.Connect(ConnectionStringRegistry.Instance.CubeConnectionString);
                    Database amoDatabase = amoSystemServer.Databases[GlobalsRegistry.Data.SsasDatabaseName];
                    amoDatabase.Description = "Build " + GlobalsRegistry.Build.ToString();
                    // Only the first data source and the first data source view are changed; each
                    // takes the database name and gets its own Update call.
                    amoDatabase.DataSources[0].Name = GlobalsRegistry.Data.SsasDatabaseName;
                    amoDatabase.DataSources[0].ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
                    amoDatabase.DataSources[0].Update();
                    amoDatabase.DataSourceViews[0].Name = GlobalsRegistry.Data.SsasDatabaseName;
                    amoDatabase.DataSourceViews[0].Update();
                    RemoveElementsFromCube(amoDatabase);
                }
                finally
                {
                    amoSystemServer.Disconnect();
                }
                result = ActionStatus.Success;
            }
            catch(Exception ex)
            {
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                result = ActionStatus.Error;
            }
            return result;
        }


        /// <summary>
        /// Removes cubes and shared dimensions that are not in any business area. It then removes
        /// data source view relations and tables whose DbTableName is not a base table or view in
        /// the warehouse. Items are gathered into lists first and removed afterwards, because
        /// removing from a collection while enumerating it throws. A table that lacks DbTableName
        /// makes ToString throw, which ends the import as an error.
        /// </summary>
        private void RemoveElementsFromCube(Database amoDatabase)
        {
            GlobalsRegistry.XmlLog.Log("Preparing base cube elements");
            List<Cube> cubesToDelete = new List<Cube>();
            List<Dimension> dimensionsToDelete = new List<Dimension>();
            List<DataTable> tablesToDelete = new List<DataTable>();
            List<DataRelation> relationsToDelete = new List<DataRelation>();
            DataSourceView dataSourceView = amoDatabase.DataSourceViews[0];
            foreach(Cube c in amoDatabase.Cubes)
            {
                if (!XmlaModelService.Instance.IsCubeInBusinessAreas(c.Name))
                {
                    cubesToDelete.Add(c);
                }
            }
            foreach (Cube c in cubesToDelete)
            {
                amoDatabase.Cubes.Remove(c);
            }

            foreach(Dimension d in amoDatabase.Dimensions)
            {
                if (!XmlaModelService.Instance.IsSharedDimensionInBusinessAreas(d.Name))
                {
                    dimensionsToDelete.Add(d);
                }
            }
            foreach(Dimension d in dimensionsToDelete)
            {
                amoDatabase.Dimensions.Remove(d);
            }

            // Relations are removed before tables because a DataTable that still takes part in a
            // relation cannot be removed from the DataSet.
            foreach(DataRelation dr in dataSourceView.Schema.Relations)
            {
                if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsBaseTableOrView(dr.ChildTable.ExtendedProperties["DbTableName"].ToString()) 
                    || !DatawarehouseFactory.Instance.Datawarehouse.ExistsBaseTableOrView(dr.ParentTable.ExtendedProperties["DbTableName"].ToString()))
                {
                    relationsToDelete.Add(dr);
                }
            }
            foreach(DataRelation dr in relationsToDelete)
            {
                dataSourceView.Schema.Relations.Remove(dr);
            }
            
            foreach(DataTable dt in dataSourceView.Schema.Tables)
            {
                if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsBaseTableOrView(dt.ExtendedProperties["DbTableName"].ToString()))
                {
                    tablesToDelete.Add(dt);
                }
            }
            foreach(DataTable dt in tablesToDelete)
            {
                dataSourceView.Schema.Tables.Remove(dt);
            }
            // None of the removals reach the server until this call; ExpandFull sends the changes
            // to child objects along with the database.
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }


    }
}
