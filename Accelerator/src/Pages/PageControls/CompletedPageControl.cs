/*
 * Builds the last wizard page: a one-column table of five action buttons, each running a follow-up
 * task once acceleration is done. The constructor wires the buttons to handlers. InitializeControl
 * replaces the designer's placeholder texts and sets which buttons are enabled, based on
 * GlobalsRegistry.CompleteShowStatistics, the platform name and the license type. The handlers
 * open the log viewer, upload the log to a support web service, start the analysis client, write
 * HTML documentation, or create a solution folder. The handlers share no fields of their own; they
 * read the global registries and settings singletons, and the feedback handler changes button 2's
 * text and enabled state.
 */
using Accelerator.Controls;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.TransferModels;
using Accelerator.Pages.UIForms;
using Accelerator.Registry;
using Accelerator.MELMETIX_Settings;
using Accelerator.Utilities;
using Microsoft.AnalysisServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MELMETIX.CubeDocumentation;
using Accelerator.BIASupport;
using System.Text.RegularExpressions;

namespace Accelerator.Pages.PageControls
{
    /// <summary>
    /// Hosts the five buttons and their handlers. Each handler takes an object argument, as
    /// LiveActionDelegate requires, and none of them reads it.
    /// </summary>
    public class CompletedPageControl : BaseControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds one button per row. The top-to-bottom order is button 1, 2, 3, 5, 4, as set in
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Button 1 starts analysis, 2 sends feedback or a support request, 3 opens the log viewer,
        /// 4 creates the solution or points to the InMemory ETL project, and 5 writes
        /// documentation.
        /// </summary>
        private LiveFeedbackButton liveFeedbackButton1;
        private LiveFeedbackButton liveFeedbackButton2;
        private LiveFeedbackButton liveFeedbackButton3;
        private LiveFeedbackButton liveFeedbackButton4;
        private LiveFeedbackButton liveFeedbackButton5;

        public CompletedPageControl()
        {
            // Must run first, because the button fields are null until InitializeComponent creates
            // them; the event wiring below would fail otherwise.
            this.InitializeComponent();

            this.Font = UIRegistry.MainFont;

            this.liveFeedbackButton1.OnLiveAction += new LiveActionDelegate(this.StartAnalyzingNow);
            this.liveFeedbackButton2.OnLiveAction += new LiveActionDelegate(this.LiveFeedback);
            this.liveFeedbackButton3.OnLiveAction += new LiveActionDelegate(this.LiveLogViewer);
            this.liveFeedbackButton4.OnLiveAction += new LiveActionDelegate(this.CreateBIDSSolution);
            this.liveFeedbackButton5.OnLiveAction += new LiveActionDelegate(this.CreateDocumentation);

            // In demo mode buttons 4 and 5 are hidden. InitializeControl only changes Enabled, so
            // they stay hidden whatever it decides.
            this.liveFeedbackButton4.Visible = !GlobalsRegistry.DemoMode;
            this.liveFeedbackButton5.Visible = !GlobalsRegistry.DemoMode;
        }

        /// <summary>
        /// Starts the separate log viewer executable from the accelerator's Common folder and
        /// passes it the current XML log file.
        /// </summary>
        private void LiveLogViewer(object data)
        {
            string LogViewerPath = Path.Combine(EnvironmentSettings.Instance.AcceleratorDirectory.FullName, "Common\\BIALogviewer.exe");

            // check if we can find the log viewer file
            if (File.Exists(LogViewerPath))
            {
                try
                {
                    // create a process meant to launch file and start it
                    Process pro = new Process();
                    pro.StartInfo = new ProcessStartInfo(LogViewerPath);
                    // The log path is wrapped in quotes so that a path containing spaces reaches
                    // the viewer as one argument.
                    pro.StartInfo.Arguments = String.Format("\"{0}\"", GlobalsRegistry.XmlLog.LogFileName);
                    pro.Start();
                }
                catch (Exception)
                {
                    // Any failure to start the process ends in this translated error box; there is
                    // no retry.
                    MessageBox.Show(Translator.TranslateUI("ErrorOpeningBIALogViewer"), Translator.TranslateUI("Error"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(Translator.TranslateUI("NoBIALogViewerExeFound"),
                                Translator.TranslateUI("Error"), MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds &lt;bia
        /// type=...&gt;&lt;log&gt;&lt;entry/&gt;&lt;/log&gt;&lt;comment/&gt;&lt;ssislog/&gt;&lt;/bia&gt;,
        /// uploads it, and updates button 2 from the reply. The &lt;comment&gt; element stays
        /// empty, and &lt;ssislog&gt; appears only when the SSIS log file exists.
        /// </summary>
        private void LiveFeedback(object data)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                // create the <bia> tag and set the type attribute correctly
                XmlNode supportNode = doc.CreateElement("bia");
                XmlAttribute a = doc.CreateAttribute("type");
                // "statistics" in statistics mode, otherwise "support". The same flag later
                // decides how the reply is handled.
                a.Value = GlobalsRegistry.CompleteShowStatistics ? "statistics" : "support";
                supportNode.Attributes.Append(a);

                // make sure the <bia> tag comes into doc
                doc.AppendChild(supportNode);

                // add the <log> tag to <bia>
                XmlNode logNode = doc.CreateElement("log");
                // The append order fixes the child order inside <bia>: log, comment, then ssislog
                // if present.
                supportNode.AppendChild(logNode);

                // add the <comment> tag to <bia>
                XmlNode commentNode = doc.CreateElement("comment");
                supportNode.AppendChild(commentNode);

                // create the <ssislog> tag and insert the SSIS log into it (if this file exists)
                if (File.Exists(AcceleratorUtilities.SSISLogFilename))
                {
                    // Setting InnerText stores the SSIS log as text, so XML escapes any markup
                    // characters in the log instead of parsing them.
                    XmlNode groupNode = doc.CreateElement("ssislog");
                    using (StreamReader sr = new StreamReader(AcceleratorUtilities.SSISLogFilename))
                    {
                        groupNode.InnerText = sr.ReadToEnd();
                        sr.Close();
                    }

                    // add the <ssislog> tag to <bia>
                    supportNode.AppendChild(groupNode);
                }

                // insert the content of the log gathered during the Acceleration phase 
                // these logs are stored in GlobalsRegistry.XmlLog.LogFileName
                XmlDocument tempDoc = new XmlDocument();
                // Load throws if the log file is missing or is not well-formed XML; the outer
                // catch turns that into the "no result" warning.
                tempDoc.Load(GlobalsRegistry.XmlLog.LogFileName);
                // Selects a root element named entry. ImportNode with deep=true copies it and all
                // its descendants into doc, because a node from another XmlDocument cannot be
                // appended directly.
                XmlNode entryNode = tempDoc.SelectSingleNode("entry");
                logNode.AppendChild(doc.ImportNode(entryNode, true));

                // The license code and log GUID are sent together with the document in the upload
                // call.
                string licenseCode = BIALicenseManager.Instance.GetLicenseCode();
                string logGUID = BIALicenseManager.Instance.LogGUID;

                // perform the webservice call
                // the input document will stay the same
                BIASupport.BIASupport bia = new BIASupport.BIASupport();
                XmlNode result = bia.UploadData(doc, licenseCode, logGUID);

                // A null reply shows a warning and leaves button 2 enabled, so the user can try
                // again.
                if (result != null)
                {
                    // In statistics mode no reply content is read; any non-null reply counts as
                    // success, and the button is disabled to prevent a second upload.
                    if (GlobalsRegistry.CompleteShowStatistics)
                    {
                        this.liveFeedbackButton2.Description = Translator.TranslateUI("liveFeedbackDescriptionThankYou");
                        this.liveFeedbackButton2.Enabled = false;
                    }
                    else
                    {
                        // In support mode a non-empty reply must contain supportid and solutions
                        // child elements. If either is missing, SelectSingleNode returns null, the
                        // exception is raised and the catch shows the warning.
                        if (result != null && result.InnerText != "")
                        {
                            string supportID = result.SelectSingleNode("supportid").InnerText.Trim();
                            string xmlSolutions = result.SelectSingleNode("solutions").OuterXml;

                            string msg = String.Format(Translator.TranslateUI("liveSupportId{0}"),
                                                      supportID);

                            // Shows the support ID and the solutions XML in a modal form. The form
                            // is disposed whichever way it is closed.
                            SupportForm form = new SupportForm(supportID, xmlSolutions);
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                form.Close();
                            }
                            form.Dispose();

                            this.liveFeedbackButton2.Description = String.Format(Translator.TranslateUI("liveSupportDescriptionThankYou"), supportID);
                            this.liveFeedbackButton2.Enabled = false;
                        }
                        else
                        {
                            // An empty reply text is treated as the service being offline, and the
                            // button is still disabled.
                            this.liveFeedbackButton2.Description = Translator.TranslateUI("liveSupportDescriptionOffline");
                            this.liveFeedbackButton2.Enabled = false;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Translator.TranslateUI("liveNoWebserviceResult"), "",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Translator.TranslateUI("liveNoWebserviceResult"), "",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Replaces the designer placeholders ("linkLabel1"/"label1") with translated texts and
        /// applies the enable rules. Buttons 1 to 3 stay enabled, and the rules below set buttons 4
        /// and 5.
        /// </summary>
        public override void InitializeControl()
        {
            this.liveFeedbackButton1.Heading = Translator.TranslateUI("liveStartAnalysisHeading");
            this.liveFeedbackButton1.Description = Translator.TranslateUI("liveStartAnalysisDescription");

            if (GlobalsRegistry.CompleteShowStatistics)
            {
                this.liveFeedbackButton2.Heading = Translator.TranslateUI("liveFeedbackHeading");
                this.liveFeedbackButton2.Description = Translator.TranslateUI("liveFeedbackDescription");
            }
            else
            {
                this.liveFeedbackButton2.Heading = Translator.TranslateUI("liveSupportHeading");
                this.liveFeedbackButton2.Description = Translator.TranslateUI("liveSupportDescription");
            }

            this.liveFeedbackButton3.Heading = Translator.TranslateUI("liveLogHeading");
            this.liveFeedbackButton3.Description = Translator.TranslateUI("liveLogDescription");
            // On the InMemory platform, button 4 shows the ETL project path instead of translated
            // text. For example, folder C:\ETL and package Sales give C:\ETL\Sales.improj.
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                this.liveFeedbackButton4.Heading = "MELMETIX InMemory ETL";
                this.liveFeedbackButton4.Description = GlobalsRegistry.Data.InMemoryETLFolder + "\\" + GlobalsRegistry.Data.SsisTargetPackageName +".improj";
            }
            else
            {
                this.liveFeedbackButton4.Heading = Translator.TranslateUI("createBIDSSolutionHeading");
                this.liveFeedbackButton4.Description = Translator.TranslateUI("createBIDSSolutionDescription");
            }
            

            this.liveFeedbackButton5.Heading = Translator.TranslateUI("createDocumentationHeading");
            this.liveFeedbackButton5.Description = Translator.TranslateUI("createDocumentationDescription");

            // Button 4 is enabled only in statistics mode, and then only on InMemory or with a
            // customer or partner license. Every other combination disables it.
            if (GlobalsRegistry.CompleteShowStatistics == true && AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                this.liveFeedbackButton4.Enabled = true;
            }
            else if (GlobalsRegistry.CompleteShowStatistics == true && (MELMETIXSuiteSettings.Instance.IsCustomerLicense() || MELMETIXSuiteSettings.Instance.IsPartnerLicense()))
            {
                this.liveFeedbackButton4.Enabled = true;
            }
            else
            {
                this.liveFeedbackButton4.Enabled = false;
            }

            // Button 5 is enabled exactly when statistics mode is on.
            if (GlobalsRegistry.CompleteShowStatistics == false)
            {
                this.liveFeedbackButton5.Enabled = false;
            }
            else
            {
                this.liveFeedbackButton5.Enabled = true;
            }
            
        }

        private void StartAnalyzingNow(object data)
        {
            string MelmetixExeLocation = Path.Combine(MELMETIXSuiteSettings.Instance.ClientDirectory.FullName, "MELMETIX.exe");
            try
            {
                Process p = new Process();
                if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion >= 19)
                {
                    p.StartInfo = new ProcessStartInfo("MELMETIX://localhost");
                    p.Start();
                }
                else
                {
                    p.StartInfo = new ProcessStartInfo(MelmetixExeLocation);
                    p.Start();
                }
            }
            catch (Exception)
            {
                string msg = Translator.TranslateUI("exceptionStartAnalysis");
                string msgTitle = Translator.TranslateUI("error");
                MessageBox.Show(msg, msgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Asks for an output language and then a target .html file. Cancelling either dialog ends
        /// the method without writing anything.
        /// </summary>
        private void CreateDocumentation(object data)
        {
            AccLanguage documentationOutputLanguage = null;

            LanguageSelectForm lang = new LanguageSelectForm(GlobalsRegistry.ProductLanguages,
                                                             AcceleratorRegistry.Instance.SolutionLocale);

            if (lang.ShowDialog() == DialogResult.OK)
            {
                // documentationOutputLanguage stays null unless the dialog returns OK, and the
                // null check below skips everything else.
                documentationOutputLanguage = lang.GetLanguage();
            }
            lang.Close();
            lang.Dispose();

            if (documentationOutputLanguage != null)
            {
                SaveFileDialog saveDialog = new SaveFileDialog();
                saveDialog.Filter = "HTML File |*.html";

                // The default folder is <parent of the ANT server data
                // directory>\BIA\Documentation. Both levels are created if missing so that the
                // save dialog can open there.
                string dataPath = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA";

                if (!Directory.Exists(dataPath))
                {
                    Directory.CreateDirectory(dataPath);
                }

                string pathCheck = dataPath + "\\Documentation";
                if (!Directory.Exists(pathCheck))
                {
                    Directory.CreateDirectory(pathCheck);
                }
                saveDialog.InitialDirectory = pathCheck;

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    // The wait cursor is reset in the finally block, so it is restored even when
                    // writing fails.
                    Cursor.Current = Cursors.WaitCursor;

                    DocumentationWriterInput input = new DocumentationWriterInput();
                    input.DisplayHiddenElements = false;
                    input.MetaDataConnectionName = GlobalsRegistry.Instance.EMConnectionName;
                    // Metadata translations are read from Settings\Translations\MetaData.xml under
                    // the ANT server data directory, in the chosen language's code.
                    input.MetaDataFileName= Path.Combine(MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.FullName, "Settings\\Translations", "MetaData.xml");
                    input.MetaDataLanguageCode = documentationOutputLanguage.Code;
                    input.OutputFileName = saveDialog.FileName;
                    input.Transformations = this.LoadTransformations();
                    // InMemory documentation is built from the relational data model file and the
                    // SSDE database name. Other platforms use the SSAS database name, and the cube
                    // connection string goes into CubeServerName as it is.
                    if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
                    {
                        input.DataModelFileName = GlobalsRegistry.Instance.InMemoryDataModelFileName;
                        input.SolutionName = GlobalsRegistry.Data.SsdeDatabaseName;
                    }
                    else
                    {
                        input.CubeDatabaseName = GlobalsRegistry.Data.SsasDatabaseName;
                        input.CubeServerName = ConnectionStringRegistry.Instance.CubeConnectionString;
                        input.SolutionName = GlobalsRegistry.Data.SsasDatabaseName;
                    }
                    
                    try
                    {
                        if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
                        {
                            // If a BusMatrix.html template exists in the product version folder,
                            // it is copied over the chosen file (overwrite allowed). In that case
                            // no writer runs, the file is not opened and no confirmation is shown.
                            string pwBusMatrixTemplate = System.IO.Path.Combine(GlobalsRegistry.Product.VersionDirectory.FullName, @"Documentation\BusMatrix.html");
                            if(System.IO.File.Exists(pwBusMatrixTemplate))
                            {
                                File.Copy(pwBusMatrixTemplate, saveDialog.FileName, true);
                            }
                            else
                            {
                                RelationalDocumentationWriter doc = new RelationalDocumentationWriter(input);
                                doc.CreateOutput();
                                // Opens the written file with the shell's default handler for
                                // .html, then confirms the path.
                                System.Diagnostics.Process.Start(input.OutputFileName);
                                MessageBox.Show(Translator.TranslateUI("documentationSavedToFile") + ":\n\n" + input.OutputFileName);
                            }
                        }
                        else
                        {
                            DocumentationWriter doc = new DocumentationWriter(input);
                            doc.CreateOutput();
                            System.Diagnostics.Process.Start(input.OutputFileName);
                            MessageBox.Show(Translator.TranslateUI("documentationSavedToFile") + ":\n\n" + input.OutputFileName);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        string msgTitle = Translator.TranslateUI("error");
                        MessageBox.Show(Translator.TranslateUI("errorSaveDocumentation") + ": \n\n" + ex.Message,
                                        msgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the transfer models into documentation entries. It reads TransferModels[0]
        /// first, then every transformation of every data source model, and keeps that order. Each
        /// model transformation becomes one entry, even when none of its columns qualify.
        /// </summary>
        private List<DocumentationTransformation> LoadTransformations()
        {
            List<DocumentationTransformation> trans = new List<DocumentationTransformation>();
            foreach (ModelTransformation model in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                DocumentationTransformation trn = new DocumentationTransformation();
                trn.SourceTable = model.SourceTable.Name;
                if (trn.SourceTable.Contains("$"))
                {
                    // Removes everything up to and including the first "$". For "Shop$Item" the
                    // match is "Shop$I" (the lazy table group takes one character), which is
                    // replaced by "I" and leaves "Item". A second "$" is kept: "A$B$C" becomes
                    // "B$C".
                    trn.SourceTable = Regex.Replace(trn.SourceTable, "(?<company>.+?)\\$(?<table>.+?)", "${table}", RegexOptions.Singleline);
                }
                // A case-insensitive "tstage" prefix (six characters) is replaced by "f", so
                // "tStageSales" becomes "fSales". Any other name is kept as it is.
                trn.TargetTable = model.TargetTable.Name.ToLower().StartsWith("tstage") ? "f" + model.TargetTable.Name.Substring(6) : model.TargetTable.Name;
                

                foreach (ModelColumnTransformation transf in model.Transfers)
                {
                    // Preformatted source columns are left out of the column list.
                    if (!transf.FromColumn.Preformatted)
                    {
                        DocumentationColumnTransformation dct =
                            new DocumentationColumnTransformation();

                        dct.SourceColumn = transf.FromColumn.Name;
                        dct.DestinationColumn = transf.ToColumn.Name;

                        trn.Transformations.Add(dct);
                    }
                }

                trans.Add(trn);
            }

            foreach (TransferModel transferModel in TransferModelRepository.Instance.DataSourceModels)
            {
                foreach (ModelTransformation model in transferModel.Transformations)
                {
                    DocumentationTransformation trn = new DocumentationTransformation();
                    // Data source tables are prefixed with the data source name, for example
                    // "Src.Orders", and no "$" stripping is applied here.
                    trn.SourceTable = transferModel.DataSourceName+"."+model.SourceTable.Name;
                    trn.TargetTable = model.TargetTable.Name.ToLower().StartsWith("tstage") ? "f" + model.TargetTable.Name.Substring(6) : model.TargetTable.Name;
                    foreach (ModelColumnTransformation transf in model.Transfers)
                    {
                        if (!transf.FromColumn.Preformatted)
                        {
                            DocumentationColumnTransformation dct =
                                new DocumentationColumnTransformation();

                            dct.SourceColumn = transf.FromColumn.Name;
                            dct.DestinationColumn = transf.ToColumn.Name;

                            trn.Transformations.Add(dct);
                        }
                    }

                    trans.Add(trn);
                }
            }

            return trans;
        }

        /// <summary>
        /// On InMemory this only opens the ETL folder in the shell. Otherwise it asks for a parent
        /// folder, which defaults to BIA\Projects beside the ANT server data directory and is
        /// created if missing, and writes a new solution there.
        /// </summary>
        private void CreateBIDSSolution(object data)
        {
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                System.Diagnostics.Process.Start(GlobalsRegistry.Data.InMemoryETLFolder);
            }
            else
            {
                FolderBrowserDialog saveSolutionsDialog = new FolderBrowserDialog();
            
                string dataPath = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA";

                if (!Directory.Exists(dataPath))
                {
                    Directory.CreateDirectory(dataPath);
                }

                string pathCheck = dataPath + "\\Projects";
                if (!Directory.Exists(pathCheck))
                {
                    Directory.CreateDirectory(pathCheck);
                }
                saveSolutionsDialog.SelectedPath = pathCheck;
            
                if (saveSolutionsDialog.ShowDialog() == DialogResult.OK)
                {
                    Cursor.Current = Cursors.WaitCursor;

                    DirectoryInfo DIDest = new DirectoryInfo(saveSolutionsDialog.SelectedPath);
                    int projNumb = 1;
                    // Looks for the first free numbered folder name. If "MELMETIX BIA Solution 1"
                    // and "2" exist, "3" is created, so earlier solutions are never overwritten.
                    DirectoryInfo DISol = new DirectoryInfo(Path.Combine(DIDest.FullName, "MELMETIX BIA Solution " + projNumb.ToString()));

                    while (DISol.Exists)
                    {
                        projNumb += 1;
                        DISol = new DirectoryInfo(Path.Combine(DIDest.FullName, "MELMETIX BIA Solution " + projNumb.ToString()));
                    }
                    DISol.Create();

                    BIDSSolutionWriter bidsSolution = new BIDSSolutionWriter(DISol);
                    string problem = bidsSolution.CreateOutput();
                    // CreateOutput returns null on success; otherwise its text is shown as a
                    // warning. The folder that was created stays in place either way.
                    if (problem != null)
                    {
                        string errorTitle = Translator.TranslateUI("error");
                        MessageBox.Show(problem, errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            
            // Runs on every path, including InMemory and a cancelled dialog. It is not in a
            // finally block, so an exception from the writer would skip it.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Disposes the designer container if one exists, then lets the base class dispose the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Row percentages 18/23/23/18/18 add up to 100, giving rows 1 and 2 (buttons 2 and 3) more
        /// height. Each button fills its cell, and the table fills the control inside its padding.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.liveFeedbackButton5 = new LiveFeedbackButton();
            this.liveFeedbackButton4 = new LiveFeedbackButton();
            this.liveFeedbackButton2 = new LiveFeedbackButton();
            this.liveFeedbackButton3 = new LiveFeedbackButton();
            this.liveFeedbackButton1 = new LiveFeedbackButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.liveFeedbackButton5, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.liveFeedbackButton4, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.liveFeedbackButton2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.liveFeedbackButton3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.liveFeedbackButton1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(50, 50);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 18F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 18F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 18F));
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // liveFeedbackButton5
            // 
            this.liveFeedbackButton5.BackColor = System.Drawing.Color.Transparent;
            this.liveFeedbackButton5.Description = "label1";
            this.liveFeedbackButton5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.liveFeedbackButton5.Heading = "linkLabel1";
            this.liveFeedbackButton5.Name = "liveFeedbackButton5";
            this.liveFeedbackButton5.TabIndex = 5;
            // 
            // liveFeedbackButton4
            // 
            this.liveFeedbackButton4.BackColor = System.Drawing.Color.Transparent;
            this.liveFeedbackButton4.Description = "label1";
            this.liveFeedbackButton4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.liveFeedbackButton4.Heading = "linkLabel1";
            this.liveFeedbackButton4.Name = "liveFeedbackButton4";
            this.liveFeedbackButton4.TabIndex = 4;
            // 
            // liveFeedbackButton2
            // 
            this.liveFeedbackButton2.BackColor = System.Drawing.Color.Transparent;
            this.liveFeedbackButton2.Description = "label1";
            this.liveFeedbackButton2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.liveFeedbackButton2.Heading = "linkLabel1";
            this.liveFeedbackButton2.Name = "liveFeedbackButton2";
            this.liveFeedbackButton2.TabIndex = 2;
            // 
            // liveFeedbackButton3
            // 
            this.liveFeedbackButton3.BackColor = System.Drawing.Color.Transparent;
            this.liveFeedbackButton3.Description = "label1";
            this.liveFeedbackButton3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.liveFeedbackButton3.Heading = "linkLabel1";
            this.liveFeedbackButton3.Name = "liveFeedbackButton3";
            this.liveFeedbackButton3.TabIndex = 3;
            // 
            // liveFeedbackButton1
            // 
            this.liveFeedbackButton1.BackColor = System.Drawing.Color.Transparent;
            this.liveFeedbackButton1.Description = "label1";
            this.liveFeedbackButton1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.liveFeedbackButton1.Heading = "linkLabel1";
            this.liveFeedbackButton1.Name = "liveFeedbackButton1";
            this.liveFeedbackButton1.TabIndex = 1;
            // 
            // CompletedPageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CompletedPageControl";
            this.Padding = new System.Windows.Forms.Padding(50, 40, 85, 40);
            this.Size = new System.Drawing.Size(501, 372);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
