/*
 * Runs the whole list of installation steps on a worker thread while the calling thread updates an
 * elapsed-time label and keeps pumping window messages. When the run ends, SendInstallStatus
 * builds a statistics document with CreateStatisticsXML and sends it to the BIASupport web service
 * with the license code and log GUID, swallowing any failure. The XML records overall status,
 * elapsed time, the first failed step and its message, product details and, outside demo mode,
 * counts of model elements. GlobalsRegistry.CompleteShowStatistics is then set from whether the
 * run ended in Error.
 */
using System.Windows.Forms;
using System.Threading;
using System;
using System.Xml;
using Accelerator;
using Accelerator.Registry;

namespace Accelerator.Core.InstallationActions
{
    public class Installations : Actions
    {
        /// <summary>
        /// Written during Execute and read back as the time attribute in CreateStatisticsXML, so
        /// the statistics carry whatever text it last showed.
        /// </summary>
        protected Label lblTime;
        protected System.Windows.Forms.Label lblAction;

        public Installations(ActionsDelegate actionsDelegate, Label LblTime, System.Windows.Forms.Label LblAction) : base(actionsDelegate)
        {
            this.lblTime = LblTime;
            this.lblAction = LblAction;
        }

        /// <summary>
        /// Blocks the caller until the worker thread stops. Because lblTime is written directly
        /// from this loop, Execute has to be called on the thread that created the label.
        /// </summary>
        public override void Execute()
        {
            //run through installation list in own thread
            Thread t = ThreadDispenser.GetThread(new ThreadStart(base.Execute));
            t.Name = "AcceleratorInstall";
            DateTime start = DateTime.Now;

            t.Start();
            // Polls every 100 ms; Application.DoEvents lets the form repaint and handle input
            // while the caller waits here.
            while (t.ThreadState != ThreadState.Stopped)
            {
                Thread.Sleep(100);
                TimeSpan time = DateTime.Now - start;
                // Days are folded into the hours field: 1 day 2 h 3 min 4 s shows as 26:03:04. D2
                // pads to two digits but does not cut hours above 99.
                lblTime.Text = String.Format("{0:D2}:{1:D2}:{2:D2}",
                    (time.Days * 24) + time.Hours,
                    time.Minutes,
                    time.Seconds);
                Application.DoEvents();
            }

            // Status here is the aggregate status the base Execute left. The report is sent before
            // CompleteShowStatistics is set.
            SendInstallStatus(this.Status);

            // Only Error turns statistics off; Warning and Success both set it to true.
            if (this.Status == ActionStatus.Error)
            {
                GlobalsRegistry.CompleteShowStatistics = false;
            }
            else
            {
                GlobalsRegistry.CompleteShowStatistics = true;
            }
            
        }

        /// <summary>
        /// Gets the license code and log GUID, builds the statistics document and passes its
        /// InnerXml, the serialized markup, to LogCompletion. The empty catch keeps a failed
        /// license lookup, XML build or web call from escaping into Execute.
        /// </summary>
        public void SendInstallStatus(ActionStatus status)
        {
            try
            {
                string biaLicenseCode = Utilities.BIALicenseManager.Instance.GetLicenseCode();
                string logGUID = Utilities.BIALicenseManager.Instance.LogGUID;

                Accelerator.BIASupport.BIASupport biaWebService = new Accelerator.BIASupport.BIASupport();
                biaWebService.LogCompletion(CreateStatisticsXML().InnerXml.ToString(), biaLicenseCode, logGUID);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a completion element with status, time, step, errormessage and notificationemail
        /// attributes, and a usage child holding product details. Outside demo mode, usage also
        /// gets areas and customelements children.
        /// </summary>
        public XmlDocument CreateStatisticsXML()
        {
            // Create Document
            XmlDocument statisticsXML = new XmlDocument();
            // Start element
            XmlNode completionNode = statisticsXML.CreateElement("completion");
            statisticsXML.AppendChild(completionNode);
            // Sett attributes on the start
            XmlAttribute biaVersionAttribute = statisticsXML.CreateAttribute("biaversion");
            biaVersionAttribute.Value = GlobalsRegistry.MainProductName;
            completionNode.Attributes.Append(biaVersionAttribute);
            XmlAttribute statusAttribute = statisticsXML.CreateAttribute("status");
            // Any status other than Error, including Warning, is reported as Success.
            statusAttribute.Value = (this.Status == ActionStatus.Error) ? "Error" : "Success";
            completionNode.Attributes.Append(statusAttribute);
            // ..time
            if (!String.IsNullOrEmpty(lblTime.Text.ToString()))
            {
                XmlAttribute installTimeAttribute = statisticsXML.CreateAttribute("time");
                installTimeAttribute.Value = lblTime.Text.ToString();
                completionNode.Attributes.Append(installTimeAttribute);
            }
            // Created once and filled in by the branch below. The append after the branch adds it
            // in every case, so step is present, empty on an error with no failed step found and
            // Success otherwise.
            XmlAttribute stepAttribute = statisticsXML.CreateAttribute("step");
            // ..step
            if (this.Status == ActionStatus.Error)
            {
                // return error steps title
                string stepTitle = FindStepTitleForError();
                if(!String.IsNullOrEmpty(stepTitle))
                {
                    stepAttribute.Value = stepTitle;
                    completionNode.Attributes.Append(stepAttribute);
                }
                else
                {
                    stepAttribute.Value = "";
                }

                // append error message
                string errorMessage = FindMessageForError();
                // The message may be null or empty, in which case no errormessage attribute is
                // written.
                if(!String.IsNullOrEmpty(errorMessage))
                {
                    XmlAttribute messageAttribute = statisticsXML.CreateAttribute("errormessage");
                    messageAttribute.Value = errorMessage;
                    completionNode.Attributes.Append(messageAttribute);
                } 
            }
            else
            {
                // should always be success when this step is reached (i.e. success).
                stepAttribute.Value = "Success";
            }
            completionNode.Attributes.Append(stepAttribute);
            // ..notificationemail
            if(!String.IsNullOrEmpty(GlobalsRegistry.Instance.NotificationEmail))
            {
                XmlAttribute notificationEmailAttribute = statisticsXML.CreateAttribute("notificationemail");
                notificationEmailAttribute.Value = GlobalsRegistry.Instance.NotificationEmail;
                completionNode.Attributes.Append(notificationEmailAttribute);
            }

            // Do Usage
            XmlNode usageNode = statisticsXML.CreateElement("usage");
            completionNode.AppendChild(usageNode);
            // Product...
            XmlNode productNode = statisticsXML.CreateElement("product");
            XmlAttribute productIdAttribute = statisticsXML.CreateAttribute("id");
            productIdAttribute.Value = GlobalsRegistry.Product.Id;
            XmlAttribute productVersionAttribute = statisticsXML.CreateAttribute("version");
            productVersionAttribute.Value = GlobalsRegistry.Product.Version;
            XmlAttribute productLanguageAttribute = statisticsXML.CreateAttribute("language");
            productLanguageAttribute.Value = AcceleratorRegistry.Instance.SolutionLocale;
            productNode.Attributes.Append(productIdAttribute);
            productNode.Attributes.Append(productVersionAttribute);
            productNode.Attributes.Append(productLanguageAttribute);
            usageNode.AppendChild(productNode);
            // ...areas
            if (!GlobalsRegistry.DemoMode)
            {
                XmlNode areasNode = statisticsXML.CreateElement("areas");
                // Go through the applicable areas
                foreach (BusinessArea busarea in BusinessAreasRegistry.Instance.BusinessAreas)
                {
                    // Only included business areas are listed, each named by its LicenseKey.
                    if (busarea.Included)
                    {
                        XmlNode areaNode = statisticsXML.CreateElement("area");
                        XmlAttribute nameAttribute = statisticsXML.CreateAttribute("name");
                        nameAttribute.Value = busarea.LicenseKey;
                        areasNode.AppendChild(areaNode);
                        areaNode.Attributes.Append(nameAttribute);
                    }
                }

                // Count Attributes + Measures + Shared dimensions
                int attributes = 0;
                int dimensions = 0;
                int hierarchies = 0;
                foreach (Core.ExtensionModel.ExtensionSharedDimension sharedDim in Core.ExtensionModel.SDEModelRepository.Instance.SharedDimensions)
                {
                    if (sharedDim.DimensionOrigin == Core.ExtensionModel.ExtensionOrigin.UserCreated)
                    {
                        dimensions++;
                    }
                    foreach (Core.ExtensionModel.ExtensionAttribute attribute in sharedDim.SelectedExtensionAttributes)
                    {
                        attributes++;
                    }
                    foreach (Core.ExtensionModel.ExtensionHierarchy hierarchy in sharedDim.SelectedExtensionHierarchies)
                    {
                        hierarchies++;
                    }
                }
                int measures = 0;
                int calculations = 0;
                int cubes = 0;
                // Same split as for dimensions: cubes counts only user-created cubes, while
                // measures and calculations count selections in all cubes.
                foreach (Core.ExtensionModel.ExtensionCube extensionCube in Core.ExtensionModel.SDEModelRepository.Instance.Cubes)
                {
                    if (extensionCube.ExtensionCubeOrigion == Core.ExtensionModel.ExtensionCubeOrigin.UserCreated)
                    {
                        cubes++;
                    }
                    foreach (Core.ExtensionModel.ExtensionSelectedMeasure measure in extensionCube.SelectedExtensionMeasures)
                    {
                        measures++;
                    }
                    foreach (Core.ExtensionModel.UserDefinedCalculation calculation in extensionCube.SelectedExtensionCalculations)
                    {
                        calculations++;
                    }
                }
                // custom columns
                int columns = 0;
                // Only the first company's ERP tables are examined. With no companies the index
                // throws, and when called from SendInstallStatus that exception is swallowed.
                foreach (ErpTable erpTable in CompanyRegistry.Instance.Companies[0].ErpDatabase.Tables)
                {
                    foreach (ErpColumn column in erpTable.Columns)
                    {
                        // Counts calculated and denormalized columns only: two tables with one
                        // calculated and two denormalized columns give columns=3.
                        if (column is ErpCalculatedColumn || column is ErpDenormalizedColumn)
                        {
                            columns++;
                        }
                    }
                }
                // datasource count
                int datasources = 0;
                // Counts every data source, with no origin filter.
                foreach (Core.ExtensionModel.ExtensionDataSource datasource in Core.ExtensionModel.SDEModelRepository.Instance.DataSources)
                {
                    datasources++;
                }
                
                XmlNode customElementsNode = statisticsXML.CreateElement("customelements");
                XmlAttribute attributesCountAttribute = statisticsXML.CreateAttribute("attributes");
                attributesCountAttribute.Value = attributes.ToString();
                XmlAttribute measuresCountAttribute = statisticsXML.CreateAttribute("measures");
                measuresCountAttribute.Value = measures.ToString();
                XmlAttribute calculationCountAttribute = statisticsXML.CreateAttribute("calculations");
                calculationCountAttribute.Value = calculations.ToString();
                XmlAttribute cubesCountAttribute = statisticsXML.CreateAttribute("cubes");
                cubesCountAttribute.Value = cubes.ToString();
                XmlAttribute dimensionsCountAttribute = statisticsXML.CreateAttribute("dimensions");
                dimensionsCountAttribute.Value = dimensions.ToString();
                XmlAttribute columnsCountAttribute = statisticsXML.CreateAttribute("columns");
                columnsCountAttribute.Value = columns.ToString();
                XmlAttribute datasourcesCountAttribute = statisticsXML.CreateAttribute("datasources");
                datasourcesCountAttribute.Value = datasources.ToString();
                XmlAttribute hierarchiesCountAttribute = statisticsXML.CreateAttribute("hierarchies");
                hierarchiesCountAttribute.Value = hierarchies.ToString();
                customElementsNode.Attributes.Append(attributesCountAttribute);
                customElementsNode.Attributes.Append(measuresCountAttribute);
                customElementsNode.Attributes.Append(calculationCountAttribute);
                customElementsNode.Attributes.Append(cubesCountAttribute);
                customElementsNode.Attributes.Append(dimensionsCountAttribute);
                customElementsNode.Attributes.Append(columnsCountAttribute);
                customElementsNode.Attributes.Append(datasourcesCountAttribute);
                customElementsNode.Attributes.Append(hierarchiesCountAttribute);

                // Append nodes
                usageNode.AppendChild(areasNode);
                usageNode.AppendChild(customElementsNode);
            }

            return statisticsXML;
        }

        /// <summary>
        /// Scans Items in order and returns the title of the first step in Error, or an empty
        /// string if none; later failed steps are not reported.
        /// </summary>
        private string FindStepTitleForError()
        {
            string stepTitle = "";
            foreach (Action action in this.Items)
            {
                if (action.Status == ActionStatus.Error)
                {
                    stepTitle = action.Title;
                    break;
                }
            }

            return stepTitle;
        }

        /// <summary>
        /// Same scan as FindStepTitleForError, so title and message come from the same step; the
        /// message itself may be null.
        /// </summary>
        private string FindMessageForError()
        {
            string errorMessage = "";
            foreach (Action action in this.Items)
            {
                if (action.Status == ActionStatus.Error)
                {
                    errorMessage = action.Message;
                    break;
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Same mapping as Installation.StatusText, applied to the aggregate status of the whole
        /// run.
        /// </summary>
        public string StatusText
        {
            get
            {
                string result = "";
                switch (this.Status)
                {
                    case ActionStatus.Waiting:
                        result = Translator.TranslateUI("ActionStatusWaiting");
                        break;
                    case ActionStatus.Running:
                        result = Translator.TranslateUI("ActionStatusRunning");
                        break;
                    case ActionStatus.Warning:
                        result = Translator.TranslateUI("ActionStatusWarning");
                        break;
                    case ActionStatus.Error:
                        result = Translator.TranslateUI("InstallationStatusError");
                        break;
                    case ActionStatus.Success:
                        result = Translator.TranslateUI("ActionStatusSuccess");
                        break;
                }
                return result;
            }
        }
    }
}
