/*
 * Generates SSIS child packages from transfer models and links them into the master package held
 * by SsisPackageWrapper through Execute Package tasks. WriteSsisPackage drives the run: an
 * optional external data sources package built by CreateDataSourceTransfers, then one package per
 * company model, only one chosen model under DynamicsGP, or two split packages under D365FOCloud
 * through CreatePackage and CreateD365FOCloudCompanySequence. Each child is saved, then the
 * master. The previousContainer field carries the end of the master's precedence chain, so
 * top-level tasks run one after another from Initialize to PostProcess.
 * ConfigureCustomPostprocessingPackages later splices custom-script package tasks into the master.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Accelerator.Core.TransferModels;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.ERP_Database.Specific;
using Accelerator.Utilities;
using Accelerator.Registry;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisPackageWriter
    {
        /// <summary>
        /// These are the models turned into packages. The DynamicsGP and D365FOCloud paths read
        /// models[0] directly, so on those paths an empty list throws ArgumentOutOfRangeException.
        /// </summary>
        private List<TransferModel> models;
        public string IncUpdateSqlStatement;
        /// <summary>
        /// Holds the Execute Package task, or the D365FOCloud sequence, placed in the master most
        /// recently. CreatePackage overwrites it as well, except in the single-model D365FOCloud
        /// case, where it leaves the value as it is.
        /// </summary>
        private Executable executeTask;
        /// <summary>
        /// Marks the end of the master's precedence chain. The initializer reads
        /// SsisPackageWrapper.Instance.Initialize when the writer is constructed, so the master and
        /// its Initialize container must exist first. Each new top-level task is linked after this
        /// value and then takes its place, and the value persists across calls on the same
        /// instance.
        /// </summary>
        private Executable previousContainer = SsisPackageWrapper.Instance.Initialize;
            

        /// <summary>
        /// Keeps the caller's list reference, so models the caller adds or removes before
        /// WriteSsisPackage runs are seen by it.
        /// </summary>
        public SsisPackageWriter(List<TransferModel> models)
        {
            this.models = models;
        }

        /// <summary>
        /// Returns the first non-Success status among the data source step and the per-package
        /// transfer steps, with the message of the step that produced it. A failed save returns
        /// Error at once and leaves the master unsaved. Example: data sources Success, company A
        /// Warning, company B Error gives Warning with A's message. A data source failure gives
        /// Error with an empty message, because CreateDataSourceTransfers has no message output.
        /// </summary>
        public ActionStatus WriteSsisPackage(  bool serialize, out string Message)
        {
            Message = "";
            ActionStatus result = ActionStatus.Success;

            // Suffix used when one package covers every company; for a target package name Sales
            // the child becomes "Sales Transformations".
            string namespc = "Transformations";

            //grab the filesystem path for dtsx package creation
            string dtsPackageDirectory;
            // The Application instance is used here only for ComponentStorePath. A non-empty
            // SSISPackageFolder takes precedence, and its Packages subfolder is where the .dtsx
            // paths referenced by Execute Package tasks point. CreateD365FOCloudCompanySequence
            // and ConfigureCustomPostprocessingPackages repeat this rule, and all three must agree
            // or tasks will point at files under different folders.
            Application app = new Application();
            if (GlobalsRegistry.Instance.SSISPackageFolder != "")
            {
                dtsPackageDirectory = System.IO.Path.Combine(GlobalsRegistry.Instance.SSISPackageFolder, "Packages");
            }
            else
            {
                dtsPackageDirectory = System.IO.Path.Combine(app.ComponentStorePath, "Packages");
            }

            // Index of the single model packaged under DynamicsGP; other writer types ignore it,
            // and it stays 0 when no later model has fewer column transfers.
            int fixedDestinationIndex = 0;

            /* DataSource */
            if (TransferModelRepository.Instance.DataSourceModels.Count > 0)
            {
                // The external data sources package exists only when DataSourceModels is
                // non-empty; like every child package built in this class, it gets the logging
                // connection before any content.
                Package package = new Package();
                package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " External Data Sources";

                SSISWrapperFacade.Instance.CreateLoggingConnection(package);

                string dtsPackageName = System.IO.Path.Combine(dtsPackageDirectory, package.Name + ".dtsx");

                // contains the ExecuteTask that calls the created DtsX package
                Executable currentExecTask = null;

                // The master task is named after the child package and points at the folder path
                // plus the package name with .dtsx; every child here passes true as the last
                // argument, while the custom-script tasks further down pass false.
                currentExecTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " External Data Sources", dtsPackageName, true);

                // Linked after Initialize, or after whatever an earlier call left in
                // previousContainer, so the data sources package runs before any company package.
                SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Add(previousContainer, currentExecTask);

                previousContainer = currentExecTask;

                GlobalsRegistry.XmlLog.Log("Creating transfers package for external data sources: " + package.Name, LogType.Normal);

                // generate the transformations from the external data sources
                result = CreateDataSourceTransfers(package);


                // CreateDataSourceTransfers catches its own errors, so the package is saved even
                // when result is Error. Only a failed save aborts, and it does so before the
                // company packages and the master are written.
                if (!SsisPackageWrapper.Instance.SavePackageToServer(package, package.Name))
                {
                    return ActionStatus.Error;
                }
            }


            /* DataSource of ERP */
           

            if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP)
            {
                // In case of DynamicsGP, the model with the fewest column transfers is chosen as a main package
                int leastColumnTransfers = models[0].ColumnTransferCount();
                // Strict less-than keeps the first of equal counts. Example: counts 12, 5, 5, 9
                // select index 1. The starting value reads models[0], so this path needs at least
                // one model.
                for (int i = 1; i < models.Count; i++)
                {
                    if (models[i].ColumnTransferCount() < leastColumnTransfers)
                    {
                        fixedDestinationIndex = i;
                        leastColumnTransfers = models[i].ColumnTransferCount();
                    }
                }
            }

            // D365FOCloud replaces the per-company loop. The master gets the cloud elements and
            // the company sequence, linked into the chain, and only models[0] is split into its
            // data-area and partition halves; this branch does not package any further models.
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
            {
                //Create the foundation to have the DataAreaList

                //Create datasource for the RecordSet


                SsisStructureWriter.Instance.CreateD365FOCloudElements(SsisPackageWrapper.Instance.Package);

                // Here executeTask holds the outer sequence; it becomes the end of the chain, so
                // PostProcess follows the whole DataArea and Partition sequence.
                executeTask = CreateD365FOCloudCompanySequence(SsisPackageWrapper.Instance.Package);

                SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Add(previousContainer, executeTask);

                previousContainer = executeTask;


                //Separate the models so we have one "DataAreaSpecific" and one for "NOT DataAreaSpecific"
                TransferModel modelDataAreaSpecific = GetD365FOCloudTransferModel(models[0], true);
                // Both halves hold cloned transformations filtered on d365FODataAreaSpecific, one
                // half for true and one for false.
                TransferModel modelNonDataAreaSpecific = GetD365FOCloudTransferModel(models[0], false);

                string packageMessage;
                // Each postfix is joined to the target name with a space, giving "<target> -
                // DataArea Specific Tables" and "<target> - Partition Specific Tables" for
                // single-model TypeB, TypeD, DynamicsAX and DynamicsGP writers. These are the
                // exact names whose .dtsx files the loops built by
                // CreateD365FOCloudCompanySequence execute, so both places must change together.
                // Example: target Sales gives "Sales - DataArea Specific Tables".
                ActionStatus packageResult = CreatePackage(modelDataAreaSpecific, serialize, "- DataArea Specific Tables", dtsPackageDirectory, out packageMessage);
                // result changes only while it is still Success, so the first failing half wins
                // and its message is kept; the second half is built and saved regardless.
                if (result == ActionStatus.Success)
                {
                    result = packageResult;
                    Message = packageMessage;
                }
                packageResult = CreatePackage(modelNonDataAreaSpecific, serialize, "- Partition Specific Tables", dtsPackageDirectory, out packageMessage);
                if (result == ActionStatus.Success)
                {
                    result = packageResult;
                    Message = packageMessage;
                }
            }
            else
            {
                // 1-based position of the current model, compared with fixedDestinationIndex as
                // counter - 1; it also advances for skipped models, so position and index stay
                // aligned.
                int counter = 1;


                foreach (TransferModel model in models)
                {

                    // Writers other than DynamicsGP package every model; DynamicsGP packages only
                    // the model at fixedDestinationIndex. Example: index 1 matches on the second
                    // iteration, when counter is 2.
                    if (PlatformRegistry.Instance.SsisWriterType != SsisWriterType.DynamicsGP || (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP && (counter - 1) == fixedDestinationIndex))
                    {
                        // Each packaged model gets its own type writer from the factory, and
                        // PreparePackage runs on it before the child package is created.
                        ISsisTypeWriter transformationWriter = SsisWriterFactory.GenerateTransformations(PlatformRegistry.Instance.SsisWriterType);

                        Executable ssisContainer = null;

                        // setup connections and variables
                        transformationWriter.PreparePackage();
                        Package package = new Package();

                        // TypeB, TypeD and DynamicsAX name the package "<target> Transformations"
                        // when there is one model and "<target> <company SSISSafeName>" when there
                        // are several. DynamicsGP always uses the Transformations form. Any other
                        // writer type uses the company's SSISSafeName and appends the
                        // SSISSafeTenantName whenever IsDuplicateCompanyName is true, so repeated
                        // company names still get distinct package names.
                        if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.TypeB
                            || PlatformRegistry.Instance.SsisWriterType == SsisWriterType.TypeD
                            || PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsAX)
                        {
                            if (models.Count == 1)
                                package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " " + namespc;
                            else
                                package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " " + model.Company.SSISSafeName;
                        }
                        else if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP)
                        {
                            package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " " + namespc;
                        }
                        else
                        {
                            package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " " + model.Company.SSISSafeName + ((CompanyRegistry.Instance.IsDuplicateCompanyName(model.Company.Name)) ? " " + model.Company.SSISSafeTenantName : "");
                        }


                        SSISWrapperFacade.Instance.CreateLoggingConnection(package);

                        // add variables
                        foreach (SsisVariable variable in SsisVariableRepository.Instance.Variables)
                        {
                            // doAdd becomes true when the package already has a variable of that
                            // name, so only missing names are added, as writable User variables
                            // holding the repository value. A name repeated in the repository is
                            // therefore added once.
                            bool doAdd = false;
                            VariableEnumerator ve = package.Variables.GetEnumerator();

                            while (ve.MoveNext())
                            {
                                if (ve.Current.Name == variable.Name)
                                {
                                    doAdd = true;
                                    break;
                                }
                            }

                            if (!doAdd)
                                package.Variables.Add(variable.Name, false, "User", variable.Value);
                        }

                        // generate the transformations from this company
                        TaskHost mainPipe = null; // contains datasources, transformations, destinations
                        // The returned data flow task is where CreateTransfers writes the column
                        // transfers for this model.
                        mainPipe = transformationWriter.GenerateSsisTransferContainer(model, out ssisContainer, package);

                        // The .dtsx path is derived from package.Name, so the Execute Package task
                        // refers to the file named after this package, whatever task name is
                        // chosen below.
                        string dtsPackageName = System.IO.Path.Combine(dtsPackageDirectory, package.Name + ".dtsx");

                        // contains the ExecuteTask that calls the created DtsX package
                        executeTask = null;
                        // Task names repeat the package naming rules case for case, so each master
                        // task carries the name of the package it runs.
                        if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.TypeB
                            || PlatformRegistry.Instance.SsisWriterType == SsisWriterType.TypeD
                            || PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsAX)
                        {
                            if (models.Count == 1)
                            {
                                executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " " + namespc, dtsPackageName, true);
                            }
                            else
                                executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " " + model.Company.SSISSafeName, dtsPackageName, true);
                        }
                        else if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP)
                        {
                            executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " " + namespc, dtsPackageName, true);
                        }
                        else
                        {
                            executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " " + model.Company.SSISSafeName + ((CompanyRegistry.Instance.IsDuplicateCompanyName(model.Company.Name)) ? " " + model.Company.SSISSafeTenantName : ""), dtsPackageName, true);
                        }

                        // Serial chain in the master, for example Initialize, then External Data
                        // Sources, then company A, then company B, each task waiting on the one
                        // before it.
                        SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Add(previousContainer, executeTask);

                        previousContainer = executeTask;

                        GlobalsRegistry.XmlLog.Log("Creating transfers package " + package.Name + " for company: " + model.Company.Name, LogType.Normal);
                        string transferMessage;
                        // Transfers are written after the master task is chained, so a failure
                        // inside CreateTransfers still leaves the task in the master, and the
                        // package is saved either way.
                        ActionStatus transferResult = CreateTransfers(model, mainPipe, package, transformationWriter, serialize, out transferMessage);
                        // Same first-failure rule as elsewhere: once result is not Success, later
                        // statuses and messages are ignored.
                        if (result == ActionStatus.Success)
                        {
                            result = transferResult;
                            Message = transferMessage;
                        }

                        // A failed save returns Error immediately. Packages saved earlier stay
                        // saved, but the PostProcess link and the master save below do not happen.
                        if (!SsisPackageWrapper.Instance.SavePackageToServer(package, package.Name))
                        {
                            return ActionStatus.Error;
                        }
                    }
                    counter = counter + 1;
                }
            }

            // Closes the chain. PostProcess follows the last task added, or Initialize itself when
            // nothing was added, for example with no data sources and no packaged models.
            SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Add(previousContainer, SsisPackageWrapper.Instance.PostProcess);

            Microsoft.SqlServer.Dts.Runtime.Application app2 = new Microsoft.SqlServer.Dts.Runtime.Application();
            // The master is saved last so that it includes every Execute Package task and
            // constraint added above.
            if (!SsisPackageWrapper.Instance.SavePackageToServer(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName))
            {
                return ActionStatus.Error;
            }

            return result;
        }

        /// <summary>
        /// Builds, names, fills and saves one child package for a D365FOCloud half, much like one
        /// iteration of the company loop. The differences are that the cloud elements are also
        /// created inside the child, and fixedPackageNamePostfix takes the place of the
        /// Transformations suffix. The child is not linked into the master chain here. The return
        /// value is the CreateTransfers status unless the save fails.
        /// </summary>
        private ActionStatus CreatePackage(TransferModel transferModel, bool serialize, string fixedPackageNamePostfix, string dtsPackageDirectory, out string Message)
        {
            ActionStatus result = ActionStatus.Success;
            ISsisTypeWriter transformationWriter = SsisWriterFactory.GenerateTransformations(PlatformRegistry.Instance.SsisWriterType);
            Executable ssisContainer = null;

            // setup connections and variables
            transformationWriter.PreparePackage();
            Package package = new Package();

            //Generate all the elements
            // create SSIS structure
            SsisStructureWriter.Instance.CreateD365FOCloudElements(package);

            if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.TypeB
                            || PlatformRegistry.Instance.SsisWriterType == SsisWriterType.TypeD
                            || PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsAX)
            {
                if (models.Count == 1)
                    package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " " + fixedPackageNamePostfix;
                else
                    package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " " + transferModel.Company.SSISSafeName;
            }
            else if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP)
            {
                package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " " + fixedPackageNamePostfix;
            }
            else
            {
                package.Name = GlobalsRegistry.Data.SsisTargetPackageName + " " + transferModel.Company.SSISSafeName + ((CompanyRegistry.Instance.IsDuplicateCompanyName(transferModel.Company.Name)) ? " " + transferModel.Company.SSISSafeTenantName : "");
            }


            SSISWrapperFacade.Instance.CreateLoggingConnection(package);

            // add variables
            foreach (SsisVariable variable in SsisVariableRepository.Instance.Variables)
            {
                // Same existence test as in WriteSsisPackage: doAdd true means the name is already
                // present, so that variable is skipped.
                bool doAdd = false;
                VariableEnumerator ve = package.Variables.GetEnumerator();

                while (ve.MoveNext())
                {
                    if (ve.Current.Name == variable.Name)
                    {
                        doAdd = true;
                        break;
                    }
                }

                if (!doAdd)
                    package.Variables.Add(variable.Name, false, "User", variable.Value);
            }

            Application app2 = new Microsoft.SqlServer.Dts.Runtime.Application();
            // generate the transformations from this company


            TaskHost mainPipe = null; // contains datasources, transformations, destinations
            mainPipe = transformationWriter.GenerateSsisTransferContainer(transferModel, out ssisContainer, package);

            string dtsPackageName = System.IO.Path.Combine(dtsPackageDirectory, package.Name + ".dtsx");


            // contains the ExecuteTask that calls the created DtsX package

            if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.TypeB
                            || PlatformRegistry.Instance.SsisWriterType == SsisWriterType.TypeD
                            || PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsAX)
            {
                if (models.Count == 1)
                {
                    // With one model on D365FOCloud no master task is made here, because
                    // CreateD365FOCloudCompanySequence already placed Execute Package tasks for
                    // these package names inside its foreach loops; executeTask keeps its previous
                    // value.
                    if (PlatformRegistry.Instance.DatabasePlatform != ErpDatabasePlatform.D365FOCloud)
                    {
                        executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " " + fixedPackageNamePostfix, dtsPackageName, true);
                    }
                }
                else
                    executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " " + transferModel.Company.SSISSafeName, dtsPackageName, true);
            }
            else if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP)
            {
                executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " " + fixedPackageNamePostfix, dtsPackageName, true);
            }
            else
            {
                executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, GlobalsRegistry.Data.SsisTargetPackageName + " " + transferModel.Company.SSISSafeName + ((CompanyRegistry.Instance.IsDuplicateCompanyName(transferModel.Company.Name)) ? " " + transferModel.Company.SSISSafeTenantName : ""), dtsPackageName, true);
            }


            GlobalsRegistry.XmlLog.Log("Creating transfers package " + package.Name + " for company: " + transferModel.Company.Name, LogType.Normal);
            // The out Message comes straight from CreateTransfers, which leaves it empty unless an
            // exception occurred.
            result = CreateTransfers(transferModel, mainPipe, package, transformationWriter, serialize, out Message);

            // The package is saved even when CreateTransfers failed; a failed save replaces the
            // transfer status with Error.
            if (!SsisPackageWrapper.Instance.SavePackageToServer(package, package.Name))
            {
                return ActionStatus.Error;
            }

            return result;
        }


        private XmlDocument RemoveLayout(Package ssisPackage)
        {
            // now create the package using the above facts
            XmlDocument ssisPackageDefinition = new XmlDocument();
            string ss;

            ssisPackage.SaveToXML(out ss, null);

            // Read in the string as an XML object;
            ssisPackageDefinition.LoadXml(ss);

            // Remove layout
            XmlNamespaceManager XMLNameSpace = new XmlNamespaceManager(ssisPackageDefinition.NameTable);
            XMLNameSpace.AddNamespace("DTS", "www.microsoft.com/SqlServer/Dts");

            foreach (XmlNode xNode in ssisPackageDefinition.SelectNodes("DTS:Executable/DTS:PackageVariable", XMLNameSpace))
            {
                xNode.ParentNode.RemoveChild(xNode);
            }


            MemoryStream ms = new MemoryStream();
            XmlTextWriter w = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
            w.Formatting = Formatting.None;
            ssisPackageDefinition.Save(w);
            w.Flush();
            ms.Position = 0;
            XmlDocument ssisPackageDefinition2 = new XmlDocument();
            ssisPackageDefinition2.Load(ms);


            return ssisPackageDefinition2;
        }



        /// <summary>
        /// Wraps SsisTransferWriter so that every exception becomes Error carrying its message,
        /// which lets the callers still save the package.
        /// </summary>
        private ActionStatus CreateTransfers(TransferModel model, TaskHost mainPipe, Package package, ISsisTypeWriter ssisTypeWriter, bool serialize, out string Message
            )
        {
            Message = "";

            ActionStatus result = ActionStatus.Success;
            try
            {
                // A true serialize selects the Serialized write style; false selects
                // NotSerialized.
                PackageWriteStyle packageWriteStyle = serialize ? PackageWriteStyle.Serialized : PackageWriteStyle.NotSerialized;
                SsisTransferWriter writer = new SsisTransferWriter(mainPipe, packageWriteStyle, package, ssisTypeWriter);
                // The Boolean passed to WriteTransfers is true only for the Cside and Google
                // database platforms.
                result = writer.WriteTransfers(model, PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Cside ||
                    PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google);
                
               
            }
            catch (Exception e)
            {
                // The exception is logged before its message is copied out, so both the log and
                // the caller's Message hold the failure.
                GlobalsRegistry.XmlLog.LogException("Error creating transfers", e);
                Message = e.Message;
                result = ActionStatus.Error;
            }
            return result;
        }


        /// <summary>
        /// Fills the external data sources package. For each data source model and each of its
        /// transformations it builds one data flow: a source (Excel reader or OLE DB query), a Data
        /// Conversion that produces "(Converted)" columns, and an OLE DB destination on the data
        /// mart table. The table mapping type adds company handling: AllCompanies wraps the flow in
        /// a per-company loop and OneCompany uses a constant, both feeding a Derived Column, while
        /// ColumnWithCompanyName runs a follow-up UPDATE. The first exception ends the whole method
        /// with Error.
        /// </summary>
        private ActionStatus CreateDataSourceTransfers(Package package)
        {
            ActionStatus result = ActionStatus.Success;
            try
            {
                // This local chain is separate from the field. Only Excel-based flows, or their
                // loops, are linked one after another, across all data sources in this call; SQL
                // Server flows get no precedence and may run in parallel.
                Executable previousContainer = null;

                foreach (TransferModel model in TransferModelRepository.Instance.DataSourceModels)
                {
                    // setup connections and variables
                    ExtensionDataSource datasource = SDEModelRepository.Instance.GetDataSourceByName(model.TransformationName);

                    // The source type is reported as Excel only for ErpExcelFileDatabase; every
                    // other database type is logged as MSSQL.
                    GlobalsRegistry.XmlLog.Log("Data Source: " + datasource.Name, LogType.Normal, true, false);
                    GlobalsRegistry.XmlLog.Log("Type: " + ((datasource.ErpDatabase is ErpExcelFileDatabase) ? "Excel" : "MSSQL"), LogType.Normal, true, false);
                    GlobalsRegistry.XmlLog.PopEntry();


                    // These are declared once per data source and reassigned for each
                    // transformation. derivedColumn and sqlTaskHost are read only under the same
                    // mapping-type test that assigned them in the current iteration, which keeps a
                    // component from an earlier table out of use.
                    TaskHost mainPipe = null;
                    IDTSComponentMetaData90 derivedColumn = null;
                    CManagedComponentWrapper derivedColumnInstance = null;
                    CManagedComponentWrapper dataSourceInstance = null;
                    IDTSComponentMetaData90 dataConvert = null;
                    CManagedComponentWrapper dataConvertInstance = null;
                    IDTSComponentMetaData90 ole_Destination = null;
                    CManagedComponentWrapper oledb_Destination_Instance = null;
                    IDTSPath90 path = null;
                    IDTSInput90 input = null;
                    IDTSVirtualInput90 currentVirual = null;
                    TaskHost sqlTaskHost = null;
                    ExecuteSQLTask sqlTaskObject = null;
                    IDTSComponentMetaData90 dataSourceEmpty = null;

                    // create transformations (dataflows) previously see CreateTransfer
                    foreach (ModelTransformation transformation in model.Transformations)
                    {
                        // The mapping is looked up by source table name, and its Type decides
                        // every company-handling branch below.
                        DataSourceTableMapping mapping = datasource.GetSourceMapping(transformation.SourceTable.Name);


                        // The log records each transformation with its mapping type, the source
                        // and target table, and one line per column transfer.
                        GlobalsRegistry.XmlLog.Log("Creating transformation: " + transformation.TransformationName, LogType.Normal, true, true);
                        GlobalsRegistry.XmlLog.Log("Company mapping: " + mapping.Type.ToString(), LogType.Normal, true, false);
                        GlobalsRegistry.XmlLog.Log(transformation.SourceTable.Name + " -> " + transformation.TargetTable.Name, LogType.Normal, false, false);
                        foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                        {
                            GlobalsRegistry.XmlLog.Log(columnTransformation.FromColumn.Name + " -> " + columnTransformation.ToColumn.Name, LogType.Normal, true, false);
                            GlobalsRegistry.XmlLog.PopEntry();
                        }

                        GlobalsRegistry.XmlLog.PopEntry();
                        GlobalsRegistry.XmlLog.PopEntry();

                        //-------------------------------------------------
                        // #1 create the dataflow for a single table inside a company
                        //-------------------------------------------------

                        if (mapping.Type == DataSourceTableMappingType.AllCompanies)
                        {
                            // AllCompanies: the data flow is placed inside a Foreach Item loop
                            // with one item per company, and each iteration copies the item values
                            // into User variables that the Derived Column expression reads.
                            Application ssisApp;

                            ssisApp = SsisPackageWrapper.Instance.SsisApplication;

                            // Loop name example: data source Sales and table Plan.2 give "Loop
                            // companies Sales_Plan_2".
                            Microsoft.SqlServer.Dts.Runtime.ForEachLoop forEachLoop =
                                SsisStructureWriter.Instance.CreateForEachLoop(package, string.Format("Loop companies {0}", SSISSafeName(datasource.Name + "_" + transformation.SourceTable.Name)));

                            // The initial value fixes each variable's type, and it must match the
                            // item values: an empty string for DataAreaID (company codes), Int64 0
                            // for Partition, and int 0 otherwise (company ids). The expressions
                            // later rebuild these names as VariableSafeName(name) + "_DataAreaID",
                            // which equals the name built here because the suffix contains no
                            // character that VariableSafeName changes.
                            if (GlobalsRegistry.Product.Id == "dynamicsax")
                            {
                                package.Variables.Add(VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name + "_DataAreaID"), false, "User", Convert.ToString(""));

                                if (GlobalsRegistry.Product.Generation > 2)
                                {
                                    package.Variables.Add(VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name + "_Partition"), false, "User", Convert.ToInt64(0));
                                }
                            }
                            else
                            {
                                package.Variables.Add(VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name), false, "User", 0);
                            }


                            // The Item enumerator stores the company list as fixed items inside
                            // the package at generation time.
                            forEachLoop.ForEachEnumerator = SSISWrapperFacade.Instance.PackageWrapper.CreateForeachEnumeratorHost(ForeachType.Item);

                            Microsoft.SqlServer.Dts.Runtime.Enumerators.Item.ForEachItemEnumerator enumerator = forEachLoop.ForEachEnumerator.InnerObject as Microsoft.SqlServer.Dts.Runtime.Enumerators.Item.ForEachItemEnumerator;

                            if (GlobalsRegistry.Product.Id == "dynamicsax")
                            {
                                // Each item holds the company code in column 0 and, above
                                // generation 2, the partition id as Int64 in column 1; the
                                // ValueIndex mappings below depend on this column order. Example:
                                // companies A1 and B2 give two items, each with two values.
                                foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                                {
                                    Microsoft.SqlServer.Dts.Runtime.Enumerators.Item.ForEachItem item = enumerator.Items.Add();
                                    item.Add().Value = company.Code;

                                    if (GlobalsRegistry.Product.Generation > 2)
                                    {
                                        item.Add().Value = Convert.ToInt64(company.PartitionID);
                                    }
                                }


                                // ValueIndex 0 routes each item's company code into the DataAreaID
                                // variable, whose name matches the one created above.
                                ForEachVariableMapping index = forEachLoop.VariableMappings.Add();
                                index.ValueIndex = 0;
                                index.VariableName = "User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name + "_DataAreaID");

                                if (GlobalsRegistry.Product.Generation > 2)
                                {
                                    ForEachVariableMapping partitionIndex = forEachLoop.VariableMappings.Add();
                                    partitionIndex.ValueIndex = 1;
                                    partitionIndex.VariableName = "User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name + "_Partition");
                                }
                            }
                            else
                            {
                                // Other products put a single value per item, the numeric company
                                // id, which index 0 maps into the one variable.
                                foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                                {
                                    enumerator.Items.Add().Add().Value = company.Id;
                                }

                                ForEachVariableMapping index = forEachLoop.VariableMappings.Add();
                                index.ValueIndex = 0;
                                index.VariableName = "User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name);
                            }


                            // The data flow is created inside the loop, so it runs once per
                            // company item.
                            mainPipe = SsisStructureWriter.Instance.CreateDataFlowTask(forEachLoop, SSISSafeName(datasource.Name + "_" + transformation.SourceTable.Name));

                            // The loop is linked rather than the inner data flow, because these
                            // precedence constraints join executables that sit directly in the
                            // package.
                            if (datasource.ErpDatabase is ErpExcelFileDatabase)
                            {
                                if (previousContainer != null)
                                {
                                    package.PrecedenceConstraints.Add(previousContainer, forEachLoop);
                                }

                                previousContainer = forEachLoop;
                            }
                        }
                        else
                        {
                            // Without AllCompanies the data flow sits directly in the package and
                            // runs once.
                            mainPipe = SsisStructureWriter.Instance.CreateDataFlowTask(package, SSISSafeName(datasource.Name + "_" + transformation.SourceTable.Name));

                            if (datasource.ErpDatabase is ErpExcelFileDatabase)
                            {
                                if (previousContainer != null)
                                {
                                    package.PrecedenceConstraints.Add(previousContainer, mainPipe);
                                }

                                previousContainer = mainPipe;
                            }

                        }

                        //#2 create derived columns

                        if (mapping.Type == DataSourceTableMappingType.ColumnWithCompanyName)
                        {
                            // ColumnWithCompanyName adds a package-level Execute SQL task on the
                            // destination connection; its statement is filled in after the data
                            // flow is built, and it runs after that flow.
                            sqlTaskHost = SsisStructureWriter.Instance.CreateSQLTask(package, string.Format("Post Process {0}", SSISSafeName(datasource.Name + "_" + transformation.SourceTable.Name)));
                            sqlTaskObject = (ExecuteSQLTask)sqlTaskHost.InnerObject;
                            sqlTaskObject.Connection = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package).Name;
                            sqlTaskObject.SqlStatementSourceType = SqlStatementSourceType.DirectInput;
                        }
                        else
                            // One Company and All Companies
                            if (mapping.Type == DataSourceTableMappingType.OneCompany || mapping.Type == DataSourceTableMappingType.AllCompanies)
                            {
                                // OneCompany and AllCompanies both add a Derived Column that
                                // appends the company columns; its class ID follows the SQL Server
                                // version held in AcceleratorRegistry.
                                derivedColumn = ((IDTSPipeline90)mainPipe.InnerObject).ComponentMetaDataCollection.New();
                                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                                {
                                    derivedColumn.ComponentClassID = "DTSTransform.DerivedColumn.1";
                                }
                                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                                {
                                    derivedColumn.ComponentClassID = "DTSTransform.DerivedColumn.2";
                                }
                                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                                {
                                    derivedColumn.ComponentClassID = "DTSTransform.DerivedColumn.3";
                                }
                                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                                {
                                    derivedColumn.ComponentClassID = "DTSTransform.DerivedColumn.4";
                                }
                                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                                {
                                    derivedColumn.ComponentClassID = "DTSTransform.DerivedColumn.5";
                                }
                                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                                {
                                    derivedColumn.ComponentClassID = "DTSTransform.DerivedColumn.6";
                                }
                                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                                {
                                    derivedColumn.ComponentClassID = "DTSTransform.DerivedColumn.7";
                                }

                                // ProvideComponentProperties creates the default input and output,
                                // so OutputCollection[0] exists when the company columns are
                                // added.
                                derivedColumnInstance = derivedColumn.Instantiate();
                                derivedColumnInstance.ProvideComponentProperties();

                                derivedColumn.Name = string.Format("Derived Company Column {0}", transformation.TransformationName);
                                derivedColumn.Description = "Adding the company column to the table";

                                IDTSOutputColumn90 companyColumn = null; // company column for dynamics
                                IDTSOutputColumn90 partitionCompanyColumn = null; // partition column for dynamics

                                // dynamicsax adds DataAreaID as a Unicode string of length 100
                                // and, above generation 2, Partition as an 8-byte integer. Other
                                // products add a 4-byte integer column named by
                                // CompanyIdColumnName. Errors and truncation fail the component.
                                if (GlobalsRegistry.Product.Id == "dynamicsax")
                                {
                                    companyColumn = derivedColumn.OutputCollection[0].OutputColumnCollection.New();
                                    companyColumn.SetDataTypeProperties(DataType.DT_WSTR, 100, 0, 0, 0);
                                    companyColumn.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
                                    companyColumn.TruncationRowDisposition = DTSRowDisposition.RD_FailComponent;
                                    companyColumn.ErrorOrTruncationOperation = "Computation";
                                    companyColumn.Name = "DataAreaID";

                                    if (GlobalsRegistry.Product.Generation > 2)
                                    {
                                        partitionCompanyColumn = derivedColumn.OutputCollection[0].OutputColumnCollection.New();
                                        partitionCompanyColumn.SetDataTypeProperties(DataType.DT_I8, 0, 0, 0, 0);
                                        partitionCompanyColumn.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
                                        partitionCompanyColumn.TruncationRowDisposition = DTSRowDisposition.RD_FailComponent;
                                        partitionCompanyColumn.ErrorOrTruncationOperation = "Computation";
                                        partitionCompanyColumn.Name = "Partition";
                                    }
                                }
                                else
                                {
                                    companyColumn = derivedColumn.OutputCollection[0].OutputColumnCollection.New();
                                    companyColumn.SetDataTypeProperties(DataType.DT_I4, 0, 0, 0, 0);
                                    companyColumn.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
                                    companyColumn.TruncationRowDisposition = DTSRowDisposition.RD_FailComponent;
                                    companyColumn.ErrorOrTruncationOperation = "Computation";
                                    companyColumn.Name = AcceleratorRegistry.Instance.CompanyIdColumnName;
                                }


                                // Expression should contain a value like "12"
                                IDTSCustomProperty90 expression = companyColumn.CustomPropertyCollection.New();
                                // OneCompany stores a constant: for dynamicsax the company code in
                                // double quotes, for example "A1", and otherwise the bare id, for
                                // example 12. AllCompanies stores a variable reference such as
                                // @[User::Sales_Plan_DataAreaID], which the loop fills for each
                                // company.
                                expression.Name = "Expression";

                                IDTSCustomProperty90 friendlyexpression;

                                if (mapping.Type == DataSourceTableMappingType.OneCompany)
                                {
                                    if (GlobalsRegistry.Product.Id == "dynamicsax")
                                    {
                                        expression.Value = "\"" + CompanyRegistry.Instance.FindCompany(mapping.MappingValue).Code + "\"";

                                        if (GlobalsRegistry.Product.Generation > 2)
                                        {
                                            IDTSCustomProperty90 partitionExpression = partitionCompanyColumn.CustomPropertyCollection.New();
                                            partitionExpression.Name = "Expression";
                                            partitionExpression.Value = "\"" + CompanyRegistry.Instance.FindCompany(mapping.MappingValue).PartitionID + "\"";
                                            partitionExpression.ContainsID = true;
                                        }
                                    }
                                    else
                                    {
                                        expression.Value = CompanyRegistry.Instance.FindCompany(mapping.MappingValue).Id.ToString();
                                    }

                                    expression.ContainsID = true;
                                }
                                else
                                {
                                    if (GlobalsRegistry.Product.Id == "dynamicsax")
                                    {
                                        expression.Value = "@[User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name) + "_DataAreaID]";

                                        if (GlobalsRegistry.Product.Generation > 2)
                                        {
                                            IDTSCustomProperty90 partitionExpression = partitionCompanyColumn.CustomPropertyCollection.New();
                                            partitionExpression.Name = "Expression";
                                            partitionExpression.Value = "@[User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name) + "_Partition]";
                                            partitionExpression.ContainsID = true;
                                        }
                                    }
                                    else
                                    {
                                        expression.Value = "@[User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name) + "]";
                                    }

                                    expression.ContainsID = true;
                                }



                                // FriendlyExpression repeats the Expression values case for case,
                                // so the two blocks must be changed together.
                                friendlyexpression = companyColumn.CustomPropertyCollection.New();
                                friendlyexpression.Name = "FriendlyExpression";
                                if (mapping.Type == DataSourceTableMappingType.OneCompany)
                                {
                                    if (GlobalsRegistry.Product.Id == "dynamicsax")
                                    {
                                        friendlyexpression.Value = "\"" + CompanyRegistry.Instance.FindCompany(mapping.MappingValue).Code + "\"";

                                        if (GlobalsRegistry.Product.Generation > 2)
                                        {
                                            IDTSCustomProperty90 partitionFriendlyexpression = partitionCompanyColumn.CustomPropertyCollection.New();
                                            partitionFriendlyexpression.Name = "FriendlyExpression";
                                            partitionFriendlyexpression.Value = "\"" + CompanyRegistry.Instance.FindCompany(mapping.MappingValue).PartitionID + "\"";
                                            partitionFriendlyexpression.ContainsID = true;
                                        }
                                    }
                                    else
                                    {
                                        friendlyexpression.Value = CompanyRegistry.Instance.FindCompany(mapping.MappingValue).Id.ToString();
                                    }

                                    friendlyexpression.ContainsID = true;
                                }
                                else
                                {
                                    if (GlobalsRegistry.Product.Id == "dynamicsax")
                                    {
                                        friendlyexpression.Value = "@[User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name) + "_DataAreaID]";

                                        if (GlobalsRegistry.Product.Generation > 2)
                                        {
                                            IDTSCustomProperty90 partitionFriendlyexpression = partitionCompanyColumn.CustomPropertyCollection.New();
                                            partitionFriendlyexpression.Name = "FriendlyExpression";
                                            partitionFriendlyexpression.Value = "@[User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name) + "_Partition]";
                                            partitionFriendlyexpression.ContainsID = true;
                                        }
                                    }
                                    else
                                    {
                                        friendlyexpression.Value = "@[User::" + VariableSafeName(datasource.Name + "_" + transformation.SourceTable.Name) + "]";
                                    }

                                    friendlyexpression.ContainsID = true;
                                }
                            }

                        //#3 create OLE DB source / Sheet Reader and link it to the dataflow
                        dataSourceEmpty = ((IDTSPipeline90)mainPipe.InnerObject).ComponentMetaDataCollection.New();

                        // The Excel source is a custom reader component identified by its
                        // assembly-qualified type name. FileName comes from the Excel database,
                        // Sheet is the source table name, and the header flag is passed as the
                        // string True or False.
                        if (datasource.ErpDatabase is ErpExcelFileDatabase)
                        {
                            dataSourceEmpty.ComponentClassID = "MELMETIX.SSIS.CustomTasks.SimpleExcelDataReader.ExcelReader, MELMETIX.SSIS.CustomTasks.SimpleExcelDataReader, Version=1.0.0.0, Culture=neutral, PublicKeyToken=787d85345114c88c";

                            dataSourceInstance = dataSourceEmpty.Instantiate();
                            dataSourceInstance.ProvideComponentProperties();
                            dataSourceEmpty.ValidateExternalMetadata = false;

                            IDTSCustomProperty90 contentLocation = dataSourceEmpty.CustomPropertyCollection["FileName"];
                            IDTSCustomProperty90 sheet = dataSourceEmpty.CustomPropertyCollection["Sheet"];
                            IDTSCustomProperty90 firstRowHeader = dataSourceEmpty.CustomPropertyCollection["FirstRowColumnNames"];

                            contentLocation.Value = ((ErpExcelFileDatabase)datasource.ErpDatabase).ExcelConnection;
                            sheet.Value = transformation.SourceTable.Name;
                            firstRowHeader.Value = (((ErpExcelFileDatabase)datasource.ErpDatabase).IsFirstRowHeader) ? "True" : "False";
                        }
                        else if (datasource.ErpDatabase is ErpSqlServerDatabase)
                        {
                            // SQL Server sources use the OLE DB source class for the configured
                            // version and a connection manager named after the data source's
                            // SSISSafeName.
                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                            {
                                dataSourceEmpty.ComponentClassID = "DTSAdapter.OLEDBSource.1";
                            }
                            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                            {
                                dataSourceEmpty.ComponentClassID = "DTSAdapter.OLEDBSource.2";
                            }
                            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                            {
                                dataSourceEmpty.ComponentClassID = "DTSAdapter.OLEDBSource.3";
                            }
                            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                            {
                                dataSourceEmpty.ComponentClassID = "DTSAdapter.OLEDBSource.4";
                            }
                            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                            {
                                dataSourceEmpty.ComponentClassID = "DTSAdapter.OLEDBSource.5";
                            }
                            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                            {
                                dataSourceEmpty.ComponentClassID = "DTSAdapter.OLEDBSource.6";
                            }
                            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                            {
                                dataSourceEmpty.ComponentClassID = "DTSAdapter.OLEDBSource.7";
                            }

                         

                            dataSourceInstance = dataSourceEmpty.Instantiate();
                            dataSourceInstance.ProvideComponentProperties();
                            dataSourceEmpty.ValidateExternalMetadata = false;

                            ConnectionManager datasoureSQLConnectionManager = SSISWrapperFacade.Instance.CreateSQLDataSourceConnection(package, SSISSafeName(datasource.Name), datasource.ErpDatabase.DatabaseConnectionString());

                            dataSourceEmpty.RuntimeConnectionCollection[0].ConnectionManagerID = datasoureSQLConnectionManager.ID;
                            dataSourceEmpty.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(datasoureSQLConnectionManager);

                            // The query quotes each source column and the table in double quotes
                            // and doubles any embedded quote. Example: columns Amount and My"Col
                            // from table Budget give select "Amount","My""Col" from "Budget".
                            string sqlcommand = "select ";

                            foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                            {
                                sqlcommand += string.Format("{0}{1}{2}", '"', EscapeSql(columnTransformation.FromColumn.Name, "\""), '"');

                                // The comma is left out only after the entry that is, by
                                // reference, the last one in Transfers.
                                if (columnTransformation != transformation.Transfers[transformation.Transfers.Count - 1])
                                {
                                    sqlcommand += ",";
                                }
                            }

                            sqlcommand += " from " + string.Format("{0}{1}{2}", '"', EscapeSql(transformation.SourceTable.Name, "\""), '"');

                            dataSourceInstance.SetComponentProperty("SqlCommand", sqlcommand);
                            // AccessMode 2 selects SQL command mode, so the source runs the
                            // SqlCommand text instead of opening a table.
                            dataSourceInstance.SetComponentProperty("AccessMode", 2);
                        }




                        dataSourceEmpty.Name = SSISSafeName(datasource.Name + "_" + transformation.SourceTable.Name);
                 
                        //#4 create datatype converter

                        dataConvert = ((IDTSPipeline90)mainPipe.InnerObject).ComponentMetaDataCollection.New();
                        // The Data Conversion class ID follows the same version table as the other
                        // components.
                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                        {
                            dataConvert.ComponentClassID = "DTSTransform.DataConvert.1";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                        {
                            dataConvert.ComponentClassID = "DTSTransform.DataConvert.2";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                        {
                            dataConvert.ComponentClassID = "DTSTransform.DataConvert.3";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                        {
                            dataConvert.ComponentClassID = "DTSTransform.DataConvert.4";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                        {
                            dataConvert.ComponentClassID = "DTSTransform.DataConvert.5";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                        {
                            dataConvert.ComponentClassID = "DTSTransform.DataConvert.6";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                        {
                            dataConvert.ComponentClassID = "DTSTransform.DataConvert.7";
                        }

                        // Instantiating and providing properties creates the converter's input and
                        // output before the path and columns below are attached.
                        dataConvertInstance = dataConvert.Instantiate();
                        dataConvertInstance.ProvideComponentProperties();

                        dataConvert.Name = string.Format("Convert {0}", transformation.TransformationName);
                        dataConvert.Description = "";

                        //#5 create OLE DB destination

                        ole_Destination = ((IDTSPipeline90)mainPipe.InnerObject).ComponentMetaDataCollection.New();

                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                        {
                            ole_Destination.ComponentClassID = "DTSAdapter.OLEDBDestination.1";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                        {
                            ole_Destination.ComponentClassID = "DTSAdapter.OLEDBDestination.2";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                        {
                            ole_Destination.ComponentClassID = "DTSAdapter.OLEDBDestination.3";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                        {
                            ole_Destination.ComponentClassID = "DTSAdapter.OLEDBDestination.4";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                        {
                            ole_Destination.ComponentClassID = "DTSAdapter.OLEDBDestination.5";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                        {
                            ole_Destination.ComponentClassID = "DTSAdapter.OLEDBDestination.6";
                        }
                        else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                        {
                            ole_Destination.ComponentClassID = "DTSAdapter.OLEDBDestination.7";
                        }

                        // The destination component is instantiated before its connection is
                        // bound, so RuntimeConnectionCollection[0] exists for the assignment
                        // below.
                        oledb_Destination_Instance = ole_Destination.Instantiate();
                        oledb_Destination_Instance.ProvideComponentProperties();

                        // Connection Manager
                        ConnectionManager datasoureConnectionManager = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);

                        // A null result from CreateDestinationConnection is handled by fetching
                        // the package's existing connection of that name; either way its
                        // connection string is set to the data mart.
                        if (datasoureConnectionManager == null)
                        {
                            datasoureConnectionManager = SSISWrapperFacade.Instance.GetConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
                            datasoureConnectionManager.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
                        }
                        else
                        {
                            datasoureConnectionManager.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
                        }


                        ole_Destination.RuntimeConnectionCollection[0].ConnectionManagerID = datasoureConnectionManager.ID;
                        ole_Destination.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(datasoureConnectionManager);

                        // The destination writes to the target table in the dbo schema, for
                        // example [dbo].[Budget], and the component takes the table's name.
                        oledb_Destination_Instance.SetComponentProperty("OpenRowset", "[dbo].[" + transformation.TargetTable.Name + "]");
                        ole_Destination.Name = transformation.TargetTable.Name;

                        //#6 - create the initial mapping before attempting to get anyfurther (hence the transformations?)
                        dataSourceInstance.AcquireConnections(null);
                        // Acquire, reinitialize and release loads the source's output columns from
                        // the query or sheet; these columns must exist before the path below, so
                        // that the converter's virtual input lists them.
                        dataSourceInstance.ReinitializeMetaData();
                        dataSourceInstance.ReleaseConnections();

                        // ### 4 ### create the datapath from source to transformer
                        path = ((IDTSPipeline90)mainPipe.InnerObject).PathCollection.New();
                        // Source output 0 feeds converter input 0; attaching the path also
                        // propagates the column list downstream.
                        path.AttachPathAndPropagateNotifications(dataSourceEmpty.OutputCollection[0], dataConvert.InputCollection[0]);

                        // set up the transformation pather (here iterate the transformations defined in modeltransformation
                        input = dataConvert.InputCollection[0];
                        currentVirual = input.GetVirtualInput();

                        // For each transfer, the first virtual column whose name matches
                        // FromColumn case-insensitively is marked read-only and given a converted
                        // copy; a transfer with no matching source column gets none. Example:
                        // FromColumn amount with source column Amount yields "Amount (Converted)",
                        // keeping the source's casing.
                        foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                        {
                            foreach (IDTSVirtualInputColumn90 vColumn in currentVirual.VirtualInputColumnCollection)
                            {
                                if (String.Compare(vColumn.Name, columnTransformation.FromColumn.Name, true) == 0)
                                {
                                    dataConvertInstance.SetUsageType(input.ID, currentVirual, vColumn.LineageID, DTSUsageType.UT_READONLY);

                                    IDTSOutputColumn90 newColumn = dataConvert.OutputCollection[0].OutputColumnCollection.New();
                                    newColumn.Name = vColumn.Name + " (Converted)";
                                    // Type, length, precision and scale of the converted column
                                    // come from the target column, so data arrives shaped for the
                                    // destination; truncation is ignored, while other conversion
                                    // errors fail the component.
                                    newColumn.SetDataTypeProperties(ErpDatabase.ConvertFromVirtualRuntimeDataType(columnTransformation.ToColumn.DataType), columnTransformation.ToColumn.Length, columnTransformation.ToColumn.Precision, columnTransformation.ToColumn.Scale, 0);
                                    newColumn.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
                                    newColumn.TruncationRowDisposition = DTSRowDisposition.RD_IgnoreFailure;

                                    // SourceInputColumnLineageID ties the new output column to the
                                    // input column it converts.
                                    IDTSCustomProperty90 previousProp = newColumn.CustomPropertyCollection.New();
                                    previousProp.ContainsID = true;
                                    previousProp.Name = "SourceInputColumnLineageID";
                                    previousProp.Value = vColumn.LineageID;

                                    IDTSCustomProperty90 fastParseProperty = newColumn.CustomPropertyCollection.New();
                                    fastParseProperty.Name = "FastParse";
                                    fastParseProperty.Value = false;

                                    break;
                                }
                            }
                        }

                        dataConvertInstance.ReinitializeMetaData();

                        oledb_Destination_Instance.AcquireConnections(null);
                        // Reading the destination metadata fills its external columns from the
                        // target table, and the name matching below relies on them.
                        oledb_Destination_Instance.ReinitializeMetaData();
                        oledb_Destination_Instance.ReleaseConnections();

                        // attach it to the output from the converter
                        // #7 create datapath from converter to OLE destination
                        path = ((IDTSPipeline90)mainPipe.InnerObject).PathCollection.New();

                        // With company handling the path runs converter, Derived Column,
                        // destination; without it the converter feeds the destination directly.
                        if (mapping.Type == DataSourceTableMappingType.OneCompany || mapping.Type == DataSourceTableMappingType.AllCompanies)
                        {
                            path.AttachPathAndPropagateNotifications(dataConvert.OutputCollection[0], derivedColumn.InputCollection[0]);

                            path = ((IDTSPipeline90)mainPipe.InnerObject).PathCollection.New();
                            path.AttachPathAndPropagateNotifications(derivedColumn.OutputCollection[0], ole_Destination.InputCollection[0]);
                        }
                        else
                        {
                            path.AttachPathAndPropagateNotifications(dataConvert.OutputCollection[0], ole_Destination.InputCollection[0]);
                        }



                        // The destination's virtual input now lists every upstream column,
                        // including the converted copies and any derived company columns.
                        input = ole_Destination.InputCollection[0];
                        currentVirual = input.GetVirtualInput();

                        string columnName = string.Empty;

                        // Each transfer maps "<FromColumn> (Converted)" onto the external column
                        // named like ToColumn, all case-insensitively. Example: Amount to AMT
                        // selects "Amount (Converted)" and binds it to external column AMT.
                        foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                        {
                            foreach (IDTSVirtualInputColumn90 vColumn in currentVirual.VirtualInputColumnCollection)
                            {
                                columnName = columnTransformation.FromColumn.Name + " (Converted)";

                                // Only a column whose upstream component is the converter
                                // qualifies, so the converted copy is chosen.
                                if (String.Compare(vColumn.Name, columnName, true) == 0 && String.Compare(vColumn.UpstreamComponentName, dataConvert.Name, true) == 0)
                                {
                                    oledb_Destination_Instance.SetUsageType(input.ID, currentVirual, vColumn.LineageID, DTSUsageType.UT_READONLY);
                                    break;
                                }
                            }


                            foreach (IDTSInputColumn90 inColumn in input.InputColumnCollection)
                            {
                                // A preformatted FromColumn also matches by its alias. Example:
                                // cast(x as int) as "Qty" gives cast(x as int) as "Qty"
                                // (Converted), which ends with as "Qty" (Converted) and therefore
                                // matches input column Qty.
                                if (String.Compare(inColumn.Name, columnName, true) == 0
                                    || (columnTransformation.FromColumn.Preformatted && columnName.EndsWith(" as \"" + inColumn.Name + "\" (Converted)")))
                                {
                                    foreach (IDTSExternalMetadataColumn90 exColumn in input.ExternalMetadataColumnCollection)
                                    {
                                        if (String.Compare(exColumn.Name, columnTransformation.ToColumn.Name, true) == 0)
                                        {
                                            inColumn.ExternalMetadataColumnID = exColumn.ID;
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        // The company column, DataAreaID for dynamicsax and CompanyIdColumnName
                        // otherwise, is mapped to an external column of the same name; the binding
                        // is made only if the target table has that column.
                        if (mapping.Type == DataSourceTableMappingType.OneCompany || mapping.Type == DataSourceTableMappingType.AllCompanies)
                        {
                            foreach (IDTSVirtualInputColumn90 vColumn in currentVirual.VirtualInputColumnCollection)
                            {
                                // The name is fixed per product, so each pass of this loop
                                // compares against the same value.
                                if (GlobalsRegistry.Product.Id == "dynamicsax")
                                {
                                    columnName = "DataAreaID";
                                }
                                else
                                {
                                    columnName = AcceleratorRegistry.Instance.CompanyIdColumnName;
                                }

                                if (String.Compare(vColumn.Name, columnName, true) == 0)
                                {
                                    oledb_Destination_Instance.SetUsageType(input.ID, currentVirual, vColumn.LineageID, DTSUsageType.UT_READONLY);
                                    break;
                                }
                            }

                            foreach (IDTSInputColumn90 inColumn in input.InputColumnCollection)
                            {
                                if (String.Compare(inColumn.Name, columnName, true) == 0)
                                {
                                    foreach (IDTSExternalMetadataColumn90 exColumn in input.ExternalMetadataColumnCollection)
                                    {
                                        if (String.Compare(exColumn.Name, columnName, true) == 0)
                                        {
                                            inColumn.ExternalMetadataColumnID = exColumn.ID;
                                            break;
                                        }
                                    }

                                    break;
                                }
                            }


                            // Above generation 2, dynamicsax maps the Partition column by the same
                            // name-for-name rule.
                            if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 2)
                            {
                                foreach (IDTSVirtualInputColumn90 vColumn in currentVirual.VirtualInputColumnCollection)
                                {
                                    columnName = "Partition";

                                    if (String.Compare(vColumn.Name, columnName, true) == 0)
                                    {
                                        oledb_Destination_Instance.SetUsageType(input.ID, currentVirual, vColumn.LineageID, DTSUsageType.UT_READONLY);
                                        break;
                                    }
                                }

                                foreach (IDTSInputColumn90 inColumn in input.InputColumnCollection)
                                {
                                    if (String.Compare(inColumn.Name, columnName, true) == 0)
                                    {
                                        foreach (IDTSExternalMetadataColumn90 exColumn in input.ExternalMetadataColumnCollection)
                                        {
                                            if (String.Compare(exColumn.Name, columnName, true) == 0)
                                            {
                                                inColumn.ExternalMetadataColumnID = exColumn.ID;
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        // The UPDATE reads the destination column fed by the mapping's source
                        // column.
                        if (mapping.Type == DataSourceTableMappingType.ColumnWithCompanyName)
                        {
                            // In this mapping the data flow sits directly in the package, so the
                            // constraint joins two executables in the same container and the
                            // UPDATE runs after the load.
                            sqlTaskObject.SqlStatementSource = CreateDataSourceSQL(transformation.TargetTable.Name, transformation.GetDestinationColumn(mapping.MappingValue).Name);
                            package.PrecedenceConstraints.Add(mainPipe, sqlTaskHost);
                        }
                    }//end of table creation

                    GlobalsRegistry.XmlLog.PopEntry();
                }
            }
            catch (Exception e)
            {
                // Only the log records the exception; WriteSsisPackage sees Error and still saves
                // the package with the tables built up to the failure.
                GlobalsRegistry.XmlLog.LogException("Error creating data source transfers", e);

                result = ActionStatus.Error;
            }

            return result;
        }

        /// <summary>
        /// Builds an UPDATE whose CASE maps the company names held in columnName to the company
        /// column, escaping identifier and string quotes. Example for a non-dynamicsax product with
        /// CompanyIdColumnName CompanyId and companies North (id 1) and O'Hara (id 2): update
        /// [Budget] set [CompanyId] = case when [Company] = 'North' then 1 when [Company] =
        /// 'O''Hara' then 2 else (-1) end, then GO. Unmatched names get -1.
        /// </summary>
        private string CreateDataSourceSQL(string destinationTableName, string columnName)
        {
            string sql = string.Empty;

            if (GlobalsRegistry.Product.Id != "dynamicsax")
            {
                // Statement parts are separated by newlines, and with no companies the CASE holds
                // only the else branch, so every row gets that value.
                sql = "update\n[" + EscapeSql(destinationTableName, "]") + "]" + "\nset\n[" + AcceleratorRegistry.Instance.CompanyIdColumnName + "] = ";
                sql += "\ncase";

                foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                {
                    sql = sql + "\nwhen [" + EscapeSql(columnName, "]") + "] = '" + EscapeSql(company.Name, "'") + "' then " + company.Id.ToString();
                }

                // GO is appended as a separate line after the CASE.
                sql += "\nelse (-1) end";
                sql += "\nGO";
            }
            else
            {
                // dynamicsax sets DataAreaID to the company code as a quoted string; table and
                // column names are bracket-escaped and string values quote-escaped.
                sql = "update\n[" + EscapeSql(destinationTableName, "]") + "]" + "\nset\n[DataAreaID] = ";
                sql += "\ncase";

                foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                {
                    sql = sql + "\nwhen [" + EscapeSql(columnName, "]") + "] = '" + EscapeSql(company.Name, "'") + "' then '" + EscapeSql(company.Code, "'") + "'";
                }

                // Unmatched names get n/a for DataAreaID.
                sql += "\nelse 'n/a' end";

                // Above generation 2 a second assignment sets Partition from the same name column,
                // with -1 when no company matches.
                if (GlobalsRegistry.Product.Generation > 2)
                {
                    sql += ",";
                    sql += "\n[Partition] = ";
                    sql += "\ncase";

                    foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                    {
                        sql = sql + "\nwhen [" + EscapeSql(columnName, "]") + "] = '" + EscapeSql(company.Name, "'") + "' then " + company.PartitionID.ToString();
                    }

                    sql += "\nelse (-1) end";
                }

                sql += "\nGO";
            }

            return sql;
        }

        /// <summary>
        /// Doubles every occurrence of the quote string so the value stays inside its delimiters;
        /// null returns null. Example: a]b with ] gives a]]b.
        /// </summary>
        private static string EscapeSql(string value, string quote)
        {
            return value == null ? null : value.Replace(quote, quote + quote);
        }

        private void TransferParameterMappings(ExecuteSQLTask sqlTaskObject)
        {

            foreach (SsisParameterMapping mapping in SsisWatermarksParameterService.Instance.Parameters)
            {

                IDTSParameterBinding sqlParameter = sqlTaskObject.ParameterBindings.Add();
                sqlParameter.DataType = mapping.DataType;
                sqlParameter.DtsVariableName = mapping.VariableName;
                sqlParameter.ParameterDirection = mapping.Direction;
                sqlParameter.ParameterName = mapping.ParameterName;
            }
        }


        /// <summary>
        /// A backslash becomes two underscores; slash, colon, brackets, dot, equals and angle
        /// brackets each become one underscore; spaces are kept. Example: C:\Data\[Q1].xlsx gives
        /// C___Data___Q1__xlsx. A null name throws NullReferenceException.
        /// </summary>
        public string SSISSafeName(string name)
        {
            return name.Replace(@"\", "__").Replace("/", "_").Replace(":", "_").Replace(@"[", "_").Replace(@"]", "_").Replace(@".", "_").Replace(@"=", "_").Replace("<", "_").Replace(">", "_");
        }

        /// <summary>
        /// Applies SSISSafeName and then removes spaces. Example: Sales Plan_Q1.2 gives
        /// SalesPlan_Q1_2.
        /// </summary>
        public string VariableSafeName(string name)
        {
            string result = name;

            result = SSISSafeName(result);
            result = result.Replace(" ", "");

            return result;
        }

        /// <summary>
        /// Builds in the given package an outer sequence with two child sequences that run in
        /// order, DataArea first and then Partition. Each child loads a record set into an object
        /// variable; an ADO foreach over that set's first table then runs an Execute Package task
        /// once per row. The tasks are created with the master from SsisPackageWrapper, and
        /// WriteSsisPackage passes that same master. This method creates none of the User variables
        /// it references. The caller links the returned sequence into its chain.
        /// </summary>
        public Executable CreateD365FOCloudCompanySequence(Package package)
        {
            Executable sequence = null;
            Application app = new Application();

            // Same folder rule as WriteSsisPackage; the paths built from it must match where the
            // child .dtsx files are expected.
            string dtsPackageDirectory;
            if (GlobalsRegistry.Instance.SSISPackageFolder != "")
            {
                dtsPackageDirectory = System.IO.Path.Combine(GlobalsRegistry.Instance.SSISPackageFolder, "Packages");
            }
            else
            {
                dtsPackageDirectory = System.IO.Path.Combine(app.ComponentStorePath, "Packages");
            }

            //create the container
            sequence = SsisStructureWriter.Instance.CreateSequence("For each DataArea - Load all tables", package);

            //The outerloop which pulls out all the DataAreaID's
            Executable DataAreaSpecificTables = SsisStructureWriter.Instance.CreateSequence("Load DataArea specific tables", (Sequence)sequence);
            // Both child sequences sit inside the outer sequence and are joined only to each other
            // at the end, so the outer sequence has a single entry and a single exit.
            Executable NOTDataAreaSpecificTables = SsisStructureWriter.Instance.CreateSequence("Load Partition specific tables", (Sequence)sequence);

            // The record set flows fill the object variables that the loops below enumerate, and a
            // constraint in each child sequence makes the flow finish before its loop starts.
            TaskHost dataAreaDataFlowTask = SsisStructureWriter.Instance.CreateRecordSetLoadFlow(package, (Sequence)DataAreaSpecificTables, RecordSetMode.D365FOCloudDataAreaList);
            TaskHost dataAreaPartitionDataFlowTask = SsisStructureWriter.Instance.CreateRecordSetLoadFlow(package, (Sequence)NOTDataAreaSpecificTables, RecordSetMode.D365FOCloudDataAreaPartitionList);


            //The innerLoop to execute the packages for DataAreaSpecific tables
            ForEachLoop forEachLoopDataAreaSpecific = SsisStructureWriter.Instance.CreateForEachLoop((Sequence)DataAreaSpecificTables, "Foreach DataArea");
            // The ADO enumerator walks the rows of an object variable filled at run time, so the
            // set of data areas is not fixed inside the package.
            forEachLoopDataAreaSpecific.ForEachEnumerator = SSISWrapperFacade.Instance.PackageWrapper.CreateForeachEnumeratorHost(ForeachType.ADO);
            Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO.ForEachADOEnumerator enumerator = forEachLoopDataAreaSpecific.ForEachEnumerator.InnerObject as Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO.ForEachADOEnumerator;

            // Only the first table of the record set is enumerated, and the column positions in
            // its rows drive the ValueIndex mappings.
            enumerator.Type = Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO.ADOEnumerationType.EnumerateRowsInFirstTable;
            enumerator.DataObjectVariable = "User::DataAreaList";

            //Save the value at index 0 of each DataAreaList row in the ParentDataAreaID variable
            ForEachVariableMapping dataAreaIDIndex = forEachLoopDataAreaSpecific.VariableMappings.Add();
            dataAreaIDIndex.VariableName = "User::ParentDataAreaID";
            dataAreaIDIndex.ValueIndex = 0;

            ((Sequence)DataAreaSpecificTables).PrecedenceConstraints.Add(dataAreaDataFlowTask, forEachLoopDataAreaSpecific);

            // This file name must equal the package CreatePackage saves with the " - DataArea
            // Specific Tables" postfix.
            string dtsPackageName = System.IO.Path.Combine(dtsPackageDirectory, GlobalsRegistry.Data.SsisTargetPackageName + " - DataArea Specific Tables.dtsx");
            SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, forEachLoopDataAreaSpecific, GlobalsRegistry.Data.SsisTargetPackageName + " - DataArea Specific Tables", dtsPackageName, true);


            //The innerLoop to execute the packages for NOT DataAreaSpecific tables
            ForEachLoop forEachLoopNONDataAreaSpecific = SsisStructureWriter.Instance.CreateForEachLoop((Sequence)NOTDataAreaSpecificTables, "Foreach Partition");
            forEachLoopNONDataAreaSpecific.ForEachEnumerator = SSISWrapperFacade.Instance.PackageWrapper.CreateForeachEnumeratorHost(ForeachType.ADO);
            Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO.ForEachADOEnumerator enumeratorNONDataAreaSpecific = forEachLoopNONDataAreaSpecific.ForEachEnumerator.InnerObject as Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO.ForEachADOEnumerator;

            enumeratorNONDataAreaSpecific.Type = Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO.ADOEnumerationType.EnumerateRowsInFirstTable;
            enumeratorNONDataAreaSpecific.DataObjectVariable = "User::DataAreaPartitionList";

            //Save the values at index 0 and 1 of each DataAreaPartitionList row in the ParentDataAreaID and ParentPartitionID variables
            ForEachVariableMapping dataAreaIDIndexNONDataAreaSpecific = forEachLoopNONDataAreaSpecific.VariableMappings.Add();
            ForEachVariableMapping ForEachVariableMappingIndex = forEachLoopNONDataAreaSpecific.VariableMappings.Add();
            dataAreaIDIndexNONDataAreaSpecific.VariableName = "User::ParentDataAreaID";
            dataAreaIDIndexNONDataAreaSpecific.ValueIndex = 0;
            ForEachVariableMappingIndex.VariableName = "User::ParentPartitionID";
            ForEachVariableMappingIndex.ValueIndex = 1;

            ((Sequence)NOTDataAreaSpecificTables).PrecedenceConstraints.Add(dataAreaPartitionDataFlowTask, forEachLoopNONDataAreaSpecific);


            dtsPackageName = System.IO.Path.Combine(dtsPackageDirectory, GlobalsRegistry.Data.SsisTargetPackageName + " - Partition Specific Tables.dtsx");
            // This file name must equal the package CreatePackage saves with the " - Partition
            // Specific Tables" postfix.
            SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, forEachLoopNONDataAreaSpecific, GlobalsRegistry.Data.SsisTargetPackageName + " - Partition Specific Tables", dtsPackageName, true);


            //connect the container
            ((Sequence)sequence).PrecedenceConstraints.Add(DataAreaSpecificTables, NOTDataAreaSpecificTables);


            // WriteSsisPackage stores the returned outer sequence in executeTask and links it into
            // the master chain.
            return sequence;
        }

        /// <summary>
        /// Builds a model with the source's company, platform and header fields assigned directly,
        /// plus a new Transformations list. That list holds clones of only the transformations
        /// whose d365FODataAreaSpecific equals the flag. Example: flags true, false, true put the
        /// first and third into the data-area model and the second into the partition model.
        /// </summary>
        private TransferModel GetD365FOCloudTransferModel(TransferModel model, bool dataAreaSpecific)
        {
            TransferModel result = new TransferModel(model.Company, model.Platform);

            result.ConnectionId = model.ConnectionId;
            result.DataSourceName = model.DataSourceName;
            result.Serialize = model.Serialize;
            result.SkippedTransformations = model.SkippedTransformations;
            result.TransformationName = model.TransformationName;
            result.TransformationWriterType = model.TransformationWriterType;

            //Copy in all transformations which corresponds to this DataAreaSpecific
            result.Transformations = new List<ModelTransformation>();

            foreach (ModelTransformation transformation in model.Transformations)
            {
                // A transformation lands in exactly one of the two models built from the same
                // source, because each call keeps the other flag value out.
                if (transformation.d365FODataAreaSpecific == dataAreaSpecific)
                {
                    result.Transformations.Add((ModelTransformation)transformation.Clone());
                }
            }

            return result;
        }

        /// <summary>
        /// Configures the Custom Postprocessing packages for DTSX exuection.
        /// </summary>
        /// <returns></returns>
        public ActionStatus ConfigureCustomPostprocessingPackages()
        {
            ActionStatus result = ActionStatus.Success;

            // Each of the three flags is handled on its own, in the order transfer, post process,
            // initialize, on the master in memory. For each stage an empty package with the
            // destination OLE DB and .NET connections is created and saved when no package of that
            // name exists; an existing one is left as it is and passed to
            // AddtoFinalPackageNamesList. An Execute Package task whose last argument is false is
            // then added. A failed save returns Error at once and skips the later stages.
            if (GlobalsRegistry.Instance.CustomScriptPackageInitialize
                || GlobalsRegistry.Instance.CustomScriptPackagePostProcess
                || GlobalsRegistry.Instance.CustomScriptPackageTransfer)
            {
                try
                {
                    Application app = new Application();
                    string dtsPackageDirectory;

                    // find and insert the "Transfer Custom Scripts" before the post process
                    if (GlobalsRegistry.Instance.CustomScriptPackageTransfer)
                    {
                        // "Post Process" is tried first, then "PostProcess"; if neither exists,
                        // the transfer stage is skipped without any status change.
                        Sequence postProcessSequence = SsisPackageWrapper.Instance.GetSequence("Post Process");

                        if (postProcessSequence == null)
                        {
                            postProcessSequence = SsisPackageWrapper.Instance.GetSequence("PostProcess");
                        }

                        if (postProcessSequence != null)
                        {

                            // identify
                            PrecedenceConstraint cons = null;

                            // The first master constraint that leads into the post process
                            // sequence marks the splice point; if there is none, nothing is
                            // inserted.
                            foreach (PrecedenceConstraint con in SsisPackageWrapper.Instance.Package.PrecedenceConstraints)
                            {
                                if (postProcessSequence == con.ConstrainedExecutable)
                                {
                                    cons = con;
                                    break;
                                }
                            }

                            if (cons != null)
                            {
                                // its not found - create the entry
                                string packageName = GlobalsRegistry.Data.SsisTargetPackageName + " Transfer Custom scripts";

                                // The placeholder package is created only when EnvironmentRegistry
                                // finds no package of that name, so an existing custom-script
                                // package is not overwritten.
                                if (!EnvironmentRegistry.Instance.ExistsSsisPackage(packageName))
                                {
                                    Package package = new Package();
                                    package.Name = packageName;

                                    SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
                                    SSISWrapperFacade.Instance.CreateDestinationNETConnection(GlobalsRegistry.Data.SsisTargetConnectionName + ".NET", package);

                                    if (!SsisPackageWrapper.Instance.SavePackageToServer(package, package.Name))
                                    {
                                        return ActionStatus.Error;
                                    }
                                }
                                else
                                {
                                    SsisPackageWrapper.Instance.AddtoFinalPackageNamesList(packageName);
                                }

                                // add
                                if (GlobalsRegistry.Instance.SSISPackageFolder != "")
                                {
                                    dtsPackageDirectory = System.IO.Path.Combine(GlobalsRegistry.Instance.SSISPackageFolder, "Packages");
                                }
                                else
                                {
                                    dtsPackageDirectory = System.IO.Path.Combine(app.ComponentStorePath, "Packages");
                                }

                                string dtsPackageName = System.IO.Path.Combine(dtsPackageDirectory, packageName + ".dtsx");
                                // The transfer task is created at the master's top level, the same
                                // container as the constraint being replaced.
                                Executable executeTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package,
                                        packageName, dtsPackageName, false);

                                // connect
                                Executable predecessor = cons.PrecedenceExecutable;
                                Executable successor = cons.ConstrainedExecutable;

                                // The existing link is replaced by two, so predecessor then post
                                // process becomes predecessor, task, post process. Example:
                                // Company B then Post Process becomes Company B, Transfer Custom
                                // scripts, Post Process.
                                SsisPackageWrapper.Instance.Package.PrecedenceConstraints.Remove(cons);

                                SsisPackageWrapper.Instance.Package.PrecedenceConstraints.Add(predecessor, executeTask);
                                SsisPackageWrapper.Instance.Package.PrecedenceConstraints.Add(executeTask, successor);
                            }
                        }
                    }

                    // find and move the "Post Process Custom Scripts"
                    if (GlobalsRegistry.Instance.CustomScriptPackagePostProcess)
                    {
                        // Same name lookup as the transfer stage; without either sequence the post
                        // process stage is skipped.
                        Sequence seq = SsisPackageWrapper.Instance.GetSequence("Post Process");

                        if (seq == null)
                        {
                            seq = SsisPackageWrapper.Instance.GetSequence("PostProcess");
                        }

                        if (seq != null)
                        {

                            // un-connected executable
                            Executable executeTask = null;

                            // Takes the first executable in enumeration order that has no outgoing
                            // constraint inside the sequence. Example: with A linked to B and an
                            // unlinked C, A is passed over, and whichever of B or C is listed
                            // first is chosen.
                            foreach (Executable exec in seq.Executables)
                            {
                                bool foundSuccessor = false;

                                foreach (PrecedenceConstraint con in seq.PrecedenceConstraints)
                                {
                                    if (exec == con.PrecedenceExecutable)
                                    {
                                        foundSuccessor = true;
                                        break;
                                    }
                                }

                                if (!foundSuccessor)
                                {
                                    executeTask = exec;
                                    break;
                                }
                            }

                            // its not found - create the entry
                            if (executeTask != null)
                            {
                                // Package creation or reuse follows the same rule as for the
                                // transfer stage, under this stage's own name.
                                string packageName = GlobalsRegistry.Data.SsisTargetPackageName + " Post Process Custom scripts";

                                if (!EnvironmentRegistry.Instance.ExistsSsisPackage(packageName))
                                {
                                    Package package = new Package();
                                    package.Name = packageName;

                                    SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
                                    SSISWrapperFacade.Instance.CreateDestinationNETConnection(GlobalsRegistry.Data.SsisTargetConnectionName + ".NET", package);

                                    if (!SsisPackageWrapper.Instance.SavePackageToServer(package, package.Name))
                                    {
                                        return ActionStatus.Error;
                                    }
                                }
                                else
                                {
                                    SsisPackageWrapper.Instance.AddtoFinalPackageNamesList(packageName);
                                }

                                // add
                                if (GlobalsRegistry.Instance.SSISPackageFolder != "")
                                {
                                    dtsPackageDirectory = System.IO.Path.Combine(GlobalsRegistry.Instance.SSISPackageFolder, "Packages");
                                }
                                else
                                {
                                    dtsPackageDirectory = System.IO.Path.Combine(app.ComponentStorePath, "Packages");
                                }

                                string dtsPackageName = System.IO.Path.Combine(dtsPackageDirectory, packageName + ".dtsx");
                                // This task is created inside the sequence itself and linked after
                                // the executable found above, so the custom scripts run as the
                                // sequence's new last step.
                                Executable secondExecuteTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, seq,
                                        packageName, dtsPackageName, false);

                                seq.PrecedenceConstraints.Add(executeTask, secondExecuteTask);
                            }
                        }
                    }

                    // find and move the "Initialize Custom Scripts"
                    if (GlobalsRegistry.Instance.CustomScriptPackageInitialize)
                    {
                        // Initialize is looked up only under that one name and gets the same
                        // append-at-end treatment as the post process stage.
                        Sequence seq = SsisPackageWrapper.Instance.GetSequence("Initialize");

                        // if (Initialize was found, find the last elements
                        if (seq != null)
                        {
                            // un-connected executable
                            Executable executeTask = null;

                            // find an executable without a precendence (no outgoing connection), but task is required
                            foreach (Executable exec in seq.Executables)
                            {
                                bool foundSuccessor = false;

                                foreach (PrecedenceConstraint con in seq.PrecedenceConstraints)
                                {
                                    if (exec == con.PrecedenceExecutable)
                                    {
                                        foundSuccessor = true;
                                        break;
                                    }
                                }

                                if (!foundSuccessor)
                                {
                                    executeTask = exec;
                                    break;
                                }
                            }

                            // its not found - create the entry
                            if (executeTask != null)
                            {
                                // Package creation or reuse follows the same rule as the other
                                // stages, under the Initialize name.
                                string packageName = GlobalsRegistry.Data.SsisTargetPackageName + " Initialize Custom scripts";

                                if (!EnvironmentRegistry.Instance.ExistsSsisPackage(packageName))
                                {
                                    Package package = new Package();
                                    package.Name = packageName;

                                    SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
                                    SSISWrapperFacade.Instance.CreateDestinationNETConnection(GlobalsRegistry.Data.SsisTargetConnectionName + ".NET", package);

                                    if (!SsisPackageWrapper.Instance.SavePackageToServer(package, package.Name))
                                    {
                                        return ActionStatus.Error;
                                    }
                                }
                                else
                                {
                                    SsisPackageWrapper.Instance.AddtoFinalPackageNamesList(packageName);
                                }

                                // add
                                if (GlobalsRegistry.Instance.SSISPackageFolder != "")
                                {
                                    dtsPackageDirectory = System.IO.Path.Combine(GlobalsRegistry.Instance.SSISPackageFolder, "Packages");
                                }
                                else
                                {
                                    dtsPackageDirectory = System.IO.Path.Combine(app.ComponentStorePath, "Packages");
                                }

                                string dtsPackageName = System.IO.Path.Combine(dtsPackageDirectory, packageName + ".dtsx");
                                Executable secondExecuteTask = SsisStructureWriter.Instance.CreateExecutePackageTask(SsisPackageWrapper.Instance.Package, seq,
                                        packageName, dtsPackageName, false);

                                // The constraint stays inside the Initialize sequence, so the
                                // custom scripts run before anything the master chains after
                                // Initialize.
                                seq.PrecedenceConstraints.Add(executeTask, secondExecuteTask);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception returns Error with no message or log, and changes already made
                    // to the master stay in memory.
                    return ActionStatus.Error;
                }
            }

            // Also Success when no flag is set or when no matching sequence or constraint is
            // found.
            return result;
        }
    }
}
