/*
 * Prepares a loaded SSIS package for one installation. It names the package and points its
 * connection managers at the data mart. It generates SQL for table truncation, per-company rows,
 * calculated columns and denormalized columns. It also prunes the custom period-table, enumeration
 * and quality-check tasks of entries that point at tables or columns absent from the data
 * warehouse. All state is shared through singletons, mainly the SsisPackageWrapper instance that
 * holds the package, its containers and the target connection, plus the global, company and model
 * registries. ConfigureSsisPackage drives everything in a fixed order, and the helpers either
 * return SQL text or edit executables and precedence constraints in place.
 */
using Microsoft.SqlServer.Dts.Runtime;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;
using Wrapper = Accelerator.Core.SSIS.Wrapper;
using Model = Accelerator.Core.TransferModels;
using Accelerator.Core.DSVModel;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Registry;
using Accelerator.Utilities;
using Accelerator.Core.DW;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.ExtensionModel;
using MELMETIX.Corelib;
using MELMETIX.SSIS.CustomTasks.QualityCheck;
using MELMETIX.SSIS.CustomTasks.Enumeration;
using MELMETIX.SSIS.CustomTasks.PeriodTable;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Accelerator.Core.SSIS.Repository;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.PostModifiers;
using Accelerator.Core.Modifiers.GenericDimensions.Implementation;
using Accelerator.Core.Modifiers.GenericDimensions.Axapta.Implementation;

namespace Accelerator.Core.InstallationActions
{
    /// <summary>
    /// Install step reached through IInstallAction; it has no fields, so every call reads and
    /// writes the shared wrapper and registry singletons, and running it twice appends the same SQL
    /// lines and tasks again.
    /// </summary>
    public class ConfigureSsisPackageAction : IInstallAction
    {
        /// <summary>
        /// Delegates to ConfigureSsisPackage. On Success the message is reset to empty. On any
        /// other status it holds whatever text the NAV generic-dimension action or the caught AX
        /// exception left, which may also be empty.
        /// </summary>
        public ActionStatus Execute(out string message)
        {
            return ConfigureSsisPackage(out message);
        }

        /// <summary>
        /// Runs the whole configuration in sequence and returns one status. Only the NAV
        /// generic-dimension action, the AX generic-dimension service and the AX company try block
        /// change that status. The period, enumeration and quality-check sections run whatever it
        /// is. Exceptions outside the AX company try block propagate to the caller.
        /// </summary>
        private ActionStatus ConfigureSsisPackage(out string Message)
        {
            Message = "";

            ActionStatus result = ActionStatus.Success;

            // The description records the build from GlobalsRegistry. The name becomes the
            // configured target package name, which CreateConnectionManagers also uses as the log
            // file name.
            Wrapper.SsisPackageWrapper.Instance.Package.Description = "Build " + GlobalsRegistry.Build;
            Wrapper.SsisPackageWrapper.Instance.Package.Name = GlobalsRegistry.Data.SsisTargetPackageName;

            // SQL replacement and incremental-transfer setup run before any task SQL is appended
            // in this method, so statements added further down are not passed through them.
            Wrapper.SsisPackageWrapper.Instance.ReplaceSqlInSqlTasks(Wrapper.SsisPackageWrapper.Instance.Package.Executables, Wrapper.SsisPackageWrapper.Instance.Package);
            Wrapper.SsisPackageWrapper.Instance.ConfigureIncrementalTransfers();

            // TruncateExtensionDimensionTables and ConfigureCustomTransferModifiers both append to
            // the Truncate tables task, so extension-table lines precede custom-transfer lines.
            // CreateConnectionManagers must stay before the next two calls, because they read
            // TargetConnection.Name, which it assigns from the Destination manager.
            TruncateExtensionDimensionTables();
            CreateConnectionManagers();
            CreateCalculatedColumnSQL();
            ConfigureCustomTransferModifiers();

            // NAV: the generic-dimension action's status becomes the method result and its message
            // is copied out. A Success status later clears that message again.
            if (GlobalsRegistry.Product.Id == "dynamicsnav")
            {
                SSISGenericNAVDimensionsAction genericNAVDimension = new SSISGenericNAVDimensionsAction();
                string msg = "";
                result = genericNAVDimension.Execute(out msg);
                Message = msg;
            }

            // AX: the generic-dimension service decides the status. AX incremental tables are then
            // replaced across all package executables whatever that status is.
            if (GlobalsRegistry.Product.Id == "dynamicsax")
            {
                DynamicAXGenericDimensionService GenericAXDimension = new DynamicAXGenericDimensionService();
                result = GenericAXDimension.ConfigureSsisPackage();
                Wrapper.SsisPackageWrapper.Instance.ReplaceDynamicsAXIncrementalTables(Wrapper.SsisPackageWrapper.Instance.Package.Executables, Wrapper.SsisPackageWrapper.Instance.Package);
            }

            // A second AX test selects the company-writing branch. Every other product falls into
            // the else chain for Great Plains, Google Analytics or the default case.
            if (GlobalsRegistry.Product.Id == "dynamicsax")
            {
                #region Create Company
                try
                {
                    // Company SQL is written only when the generic-dimension service succeeded.
                    // The script empties dDataArea and inserts one row per registered company;
                    // code and name go through Quote with a single quote and get an N prefix. A
                    // product generation above 2 adds the company's PartitionID, unquoted, as a
                    // third column. Two companies give the header comment, one truncate line and
                    // two insert lines, each ending in a newline.
                    if (result == ActionStatus.Success)
                    {
                        ExecuteSQLTask createCompany = Wrapper.SsisPackageWrapper.Instance.GetSqlTask("Create Company");
                        string SQL = "-- Created by the Accelerator\n";

                        SQL += @"truncate table [dDataArea];" + "\n";
                        foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                        {
                            if (GlobalsRegistry.Product.Generation > 2)
                            {
                                SQL += string.Format(@"insert into [dDataArea] ([ID], [Name], [Partition]) values (N{0}, N{1}, {2})" + "\n", company.Code.Quote('\''), company.Name.Quote('\''), company.PartitionID);
                            }
                            else
                            {
                                SQL += string.Format(@"insert into [dDataArea] ([ID], [Name]) values (N{0}, N{1})" + "\n", company.Code.Quote('\''), company.Name.Quote('\''));
                            }
                        }
                        createCompany.SqlStatementSource = SQL;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building or assigning the script sets the status to
                    // Error and puts the exception text into the message. The Success reset
                    // further down then leaves that message in place.
                    Message = ex.Message;
                    result = ActionStatus.Error;

                }
                #endregion
            }
            else
            {
                if (GlobalsRegistry.Product.Id == "great plains")
                {
                    #region Write Company
                    // Great Plains reuses the Create Company task as the wdCompany truncation. It
                    // then has the structure writer build, inside the Initialize container, the
                    // company load data flow and, when the writer returns one, a company deletion
                    // task.
                    TaskHost taskHostTarget = Wrapper.SsisPackageWrapper.Instance.GetSqlTaskHost("Create Company");

                    taskHostTarget.Name = "truncate wdCompany";
                    (taskHostTarget.InnerObject as ExecuteSQLTask).SqlStatementSource = "truncate table wdCompany";

                    TaskHost taskHostSource = SSIS.SsisWriter.SsisStructureWriter.Instance.CreateDynamicsGPCompanyLoadFlow(Wrapper.SsisPackageWrapper.Instance.Package, Wrapper.SsisPackageWrapper.Instance.Initialize);
                    TaskHost taskHostCompanyId = SSIS.SsisWriter.SsisStructureWriter.Instance.CreateDynamicsGPCompanyDeletionTask(Wrapper.SsisPackageWrapper.Instance.Package, Wrapper.SsisPackageWrapper.Instance.Initialize);

                    // Splices the new tasks in after the truncation: the first constraint leaving
                    // the truncation task is replaced by one from the last new task to its former
                    // successor. Truncate -> X becomes truncate -> load flow -> deletion -> X, or
                    // truncate -> load flow -> X without a deletion task. The loop breaks right
                    // after Remove, so only one constraint moves and the changed collection is not
                    // enumerated further.
                    PrecedenceConstraintEnumerator precedences = Wrapper.SsisPackageWrapper.Instance.Initialize.PrecedenceConstraints.GetEnumerator();
                    while (precedences.MoveNext())
                    {
                        PrecedenceConstraint precedence = precedences.Current;
                        if ((DtsObject)precedence.PrecedenceExecutable == (DtsObject)taskHostTarget)
                        {
                            if ((DtsObject)taskHostCompanyId != null)
                            {
                                Wrapper.SsisPackageWrapper.Instance.Initialize.PrecedenceConstraints.Add(taskHostCompanyId, precedence.ConstrainedExecutable);
                            }
                            else
                            {
                                Wrapper.SsisPackageWrapper.Instance.Initialize.PrecedenceConstraints.Add(taskHostSource, precedence.ConstrainedExecutable);
                            }
                            Wrapper.SsisPackageWrapper.Instance.Initialize.PrecedenceConstraints.Remove(precedence);
                            break;
                        }
                    }

                    // These links complete the chain. They are added only after the search above
                    // so that it cannot pick up the new truncate -> load flow constraint.
                    Wrapper.SsisPackageWrapper.Instance.Initialize.PrecedenceConstraints.Add(taskHostTarget, taskHostSource);
                    if ((DtsObject)taskHostCompanyId != null)
                    {
                        Wrapper.SsisPackageWrapper.Instance.Initialize.PrecedenceConstraints.Add(taskHostSource, taskHostCompanyId);
                    }
                    #endregion
                }
                else
                {
                    if (GlobalsRegistry.Product.Id == "ga")
                    {
                        #region write company google analytics
                        // Google Analytics companies are keyed by the Id as quoted text. The name
                        // column gets the name with the Id in parentheses, so company Shop with Id
                        // 7 is stored as Shop (7), and the Google account id and name fill the
                        // fixed AccountId and AccountName columns. The table and its id and name
                        // columns come from AcceleratorRegistry.
                        ExecuteSQLTask createCompany = Wrapper.SsisPackageWrapper.Instance.GetSqlTask("Create Company");
                        string SQL = "-- Created by the Accelerator\n";
                        SQL += string.Format(@"truncate table [{0}];" + "\n", AcceleratorRegistry.Instance.CompanyTableName);
                        foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                        {
                            SQL += string.Format(@"insert into [{2}] ([{3}], [{4}], [{5}], [{6}]) values (N{0}, N{1}, N{7}, N{8})" + "\n", company.Id.ToString().Quote('\''), (company.Name + " (" + company.Id.ToString() + ")").Quote('\''),
                                AcceleratorRegistry.Instance.CompanyTableName, AcceleratorRegistry.Instance.CompanyIdColumnName, AcceleratorRegistry.Instance.CompanyNameColumnName, "AccountId", "AccountName", company.GoogleAccountId.Quote('\''), company.GoogleAccountName.Quote('\''));
                        }
                        createCompany.SqlStatementSource = SQL;
                        #endregion
                    }
                    else
                    {
                        // Default products truncate the registry-named company table, then insert
                        // the numeric Id unquoted and the name through Quote with an N prefix.
                        if (result == ActionStatus.Success)
                        {
                            #region Write Company
                            ExecuteSQLTask createCompany = Wrapper.SsisPackageWrapper.Instance.GetSqlTask("Create Company");
                            string SQL = "-- Created by the Accelerator\n";
                            SQL += string.Format(@"truncate table [{0}];" + "\n", AcceleratorRegistry.Instance.CompanyTableName);
                            foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                            {
                                SQL += string.Format(@"insert into [{2}] ([{3}], [{4}]) values ({0}, N{1})" + "\n", company.Id.ToString(), company.Name.Quote('\''), AcceleratorRegistry.Instance.CompanyTableName, AcceleratorRegistry.Instance.CompanyIdColumnName, AcceleratorRegistry.Instance.CompanyNameColumnName);
                            }
                            createCompany.SqlStatementSource = SQL;
                            #endregion
                        }

                        // Rebuilds the incremental update loop as a Foreach Item loop with one
                        // item per company, so its body runs once per company. Nothing happens
                        // when the SSIS application or the loop is missing. A missing item
                        // enumerator is only logged as an error and leaves the status unchanged.
                        if (result == ActionStatus.Success)
                        {
                            #region Write company loop
                            Microsoft.SqlServer.Dts.Runtime.Application app = Wrapper.SsisPackageWrapper.Instance.SsisApplication;
                            ForEachLoop incrementalLoop = Wrapper.SsisPackageWrapper.Instance.IncrementalUpdateLoop;
                            if (app != null && incrementalLoop != null)
                            {
                                incrementalLoop.ForEachEnumerator = SSIS.Wrapper.SSISWrapperFacade.Instance.PackageWrapper.CreateForeachEnumeratorHost(SSIS.Wrapper.ForeachType.Item);
                                Microsoft.SqlServer.Dts.Runtime.Enumerators.Item.ForEachItemEnumerator itemEnum = incrementalLoop.ForEachEnumerator.InnerObject as Microsoft.SqlServer.Dts.Runtime.Enumerators.Item.ForEachItemEnumerator;
                                if (itemEnum == null)
                                    GlobalsRegistry.XmlLog.Log("The ForeachItemEnumerator is not available in the collection", Utilities.LogType.Error, false, false);
                                else
                                foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                                {
                                    // Items.Add creates an item row, and the second Add creates
                                    // that row's single column value, here the company Id.
                                    itemEnum.Items.Add().Add().Value = company.Id;
                                }
                            }
                            #endregion
                        }
                    }
                }
            }

            // A Success status discards any message left by the NAV action, so text reaches the
            // caller only alongside a non-success status.
            if (result == ActionStatus.Success)
                Message = "";

            #region Configure PeriodTableTasks
            // Each period-table task drops input columns whose table is neither a base table nor a
            // view in the warehouse. They are collected first and removed in a second pass, so
            // InputColumns is not changed while it is being enumerated.
            var tasks = Wrapper.SsisPackageWrapper.Instance.GetPeriodTableTasks();

            List<PeriodTableInputColumn> removableInputColumns = new List<PeriodTableInputColumn>();
            foreach (var task in tasks)
            {
                foreach (var col in task.PeriodData.InputColumns)
                {
                    if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsBaseTableOrView(col.Table))
                        removableInputColumns.Add(col);
                }

                foreach (var col in removableInputColumns)
                {
                    task.PeriodData.InputColumns.Remove(col);
                }

                //Columns that relate to the period table's date column are period inputs too (e.g. the CRM work item's team picker column)
                foreach (DSVRelationship relation in SDEModelRepository.Instance.DSVRelations)
                {
                    // Only single-key relations qualify, and only when the destination is this
                    // task's period table and the key is its date column. The relation's source
                    // table and first source key then form the new input column. A relation
                    // Orders.OrderDate -> Period.Date adds the input Orders.OrderDate unless
                    // PeriodInputColumnExists already finds it.
                    if (relation.DestinationKeys.Count == 1 && relation.DestinationTable == task.PeriodData.PeriodTableName && relation.DestinationKeys[0] == task.PeriodData.DateColumn.Name)
                    {
                        PeriodTableInputColumn column = new PeriodTableInputColumn();
                        column.Table = relation.SourceTable;
                        column.Name = relation.SourceKeys[0];
                        if (!PeriodInputColumnExists(task, column))
                        {
                            task.PeriodData.InputColumns.Add(column);
                        };
                    }
                }

                // The language is set to Custom, and each month and weekday name is filled from
                // the solution translation of its lowercase English key, nineteen translation
                // calls per task.
                task.PeriodData.Language = "Custom";
                task.January = Translator.TranslateSolution("january", new LangContext[1]);
                task.February = Translator.TranslateSolution("february", new LangContext[1]);
                task.March = Translator.TranslateSolution("march", new LangContext[1]);
                task.April = Translator.TranslateSolution("april", new LangContext[1]);
                task.May = Translator.TranslateSolution("may", new LangContext[1]);
                task.June = Translator.TranslateSolution("june", new LangContext[1]);
                task.July = Translator.TranslateSolution("july", new LangContext[1]);
                task.August = Translator.TranslateSolution("august", new LangContext[1]);
                task.September = Translator.TranslateSolution("september", new LangContext[1]);
                task.October = Translator.TranslateSolution("october", new LangContext[1]);
                task.November = Translator.TranslateSolution("november", new LangContext[1]);
                task.December = Translator.TranslateSolution("december", new LangContext[1]);

                task.Monday = Translator.TranslateSolution("monday", new LangContext[1]);
                task.Tuesday = Translator.TranslateSolution("tuesday", new LangContext[1]);
                task.Wednesday = Translator.TranslateSolution("wednesday", new LangContext[1]);
                task.Thursday = Translator.TranslateSolution("thursday", new LangContext[1]);
                task.Friday = Translator.TranslateSolution("friday", new LangContext[1]);
                task.Saturday = Translator.TranslateSolution("saturday", new LangContext[1]);
                task.Sunday = Translator.TranslateSolution("sunday", new LangContext[1]);


                // Output formats are matched by exact column name. The period-name and
                // calendar-name formats apply regardless of the calendar setting. The year,
                // quarter, month and date number formats, plus the calendar year name, are set
                // only when the shifted calendar is enabled. Columns with other names keep the
                // format the package holds.
                foreach (var col in task.PeriodData.OutputColumns)
                {
                    if (col.Name == "QuarterName")
                        col.Format = AcceleratorTimeRegistry.Instance.QuarterFormat;
                    if (col.Name == "WeekName")
                        col.Format = AcceleratorTimeRegistry.Instance.WeekFormat;
                    if (col.Name == "MonthName")
                        col.Format = AcceleratorTimeRegistry.Instance.MonthFormat;
                    if (col.Name == "DateName")
                        col.Format = AcceleratorTimeRegistry.Instance.DateFormat;
                    if (col.Name == "CalendarQuarterName")
                        col.Format = AcceleratorTimeRegistry.Instance.CalendarQuarterFormat;
                    if (col.Name == "CalendarMonthName")
                        col.Format = AcceleratorTimeRegistry.Instance.CalendarMonthFormat;
                    if (col.Name == "CalendarDateName")
                        col.Format = AcceleratorTimeRegistry.Instance.CalendarDateFormat;

                    if (AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                    {
                        if (col.Name == "YearName")
                            col.Format = AcceleratorTimeRegistry.Instance.YearFormat;
                        if (col.Name == "YearNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.YearNumberFormat;
                        if (col.Name == "QuarterNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.QuarterNumberFormat;
                        if (col.Name == "YearQuarterNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.YearQuarterNumberFormat;
                        if (col.Name == "MonthNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.MonthNumberFormat;
                        if (col.Name == "YearMonthNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.YearMonthNumberFormat;
                        if (col.Name == "DateNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.DateNumberFormat;
                        if (col.Name == "CalendarYearName")
                            col.Format = AcceleratorTimeRegistry.Instance.CalendarYearFormat;
                        if (col.Name == "CalendarYearNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.CalendarYearNumberFormat;
                        if (col.Name == "CalendarQuarterNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.CalendarQuarterNumberFormat;
                        if (col.Name == "CalendarYearQuarterNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.CalendarYearQuarterNumberFormat;
                        if (col.Name == "CalendarMonthNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.CalendarMonthNumberFormat;
                        if (col.Name == "CalendarYearMonthNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.CalendarYearMonthNumberFormat;
                        if (col.Name == "CalenderDateNumber")
                            col.Format = AcceleratorTimeRegistry.Instance.CalendarDateNumberFormat;
                    }
                }

                // For a task that spans dates, a start-date mode gets a fixed start date and a
                // months mode gets a span of 24 months. Other span modes keep their existing
                // settings.
                if (task.PeriodData.SpanDates)
                {
                    if (task.PeriodData.SpanFromMode == PeriodTableSpanMode.StartDate)
                        task.PeriodData.SpanFromDate = new DateTime(2000, 1, 1);

                    if (task.PeriodData.SpanToMode == PeriodTableSpanMode.Months)
                        task.PeriodData.SpanToMonths = 24;
                }

            }
            #endregion

            #region Configure EnumerationTasks
            // Enum.xml is loaded, through CascadingFolder.GetFile, only when the package contains
            // enumeration tasks.
            var enumTasks = Wrapper.SsisPackageWrapper.Instance.GetEnumerationTasks();
            if (enumTasks.Count > 0)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(CascadingFolder.Instance.GetFile("Enum.xml").FullName);

                List<Enumeration> removableEnums = new List<Enumeration>();
                foreach (EnumerationTask task in enumTasks)
                {
                    foreach (Enumeration enumeration in task.EnumData.Enumerations)
                    {
                        // Enumerations on tables missing from the warehouse are queued for removal
                        // after the loop. The rest get their value texts from Enum.xml.
                        if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(enumeration.Table))
                        {
                            removableEnums.Add(enumeration);
                        }
                        else
                        {
                            foreach (EnumerationValue value in enumeration.Values)
                            {
                                // The text is looked up under the element named by the solution
                                // locale, then under w1 when the locale has none. A value found
                                // under neither keeps its current text. Texts longer than 100
                                // characters are cut to their first 100, so a 130-character text
                                // keeps 100.
                                XmlNode textNode = doc.SelectSingleNode(string.Format(@"/enumerations/enumeration[@name=""{0}""]/value[@id=""{1}""]/{2}/text()", enumeration.Name, value.ID, AcceleratorRegistry.Instance.SolutionLocale));
                                if (textNode == null)
                                    textNode = doc.SelectSingleNode(string.Format(@"/enumerations/enumeration[@name=""{0}""]/value[@id=""{1}""]/{2}/text()", enumeration.Name, value.ID, "w1"));
                                if (textNode != null)
                                {
                                    if (textNode.Value.Length > 100)
                                        value.Text = textNode.Value.Substring(0, 100);
                                    else
                                        value.Text = textNode.Value;
                                }
                            }
                        }
                    }

                    //remove any mention of a table that isn't found in the data warehouse
                    foreach (Enumeration enumeration in removableEnums)
                    {
                        task.EnumData.Enumerations.Remove(enumeration);
                    }
                }
            }
            #endregion

            #region Configure QualityCheckTasks
            // Quality-check tasks are pruned to what the warehouse holds. Missing tables are
            // dropped, update columns absent from their table are dropped, and a relation is
            // dropped when its table is missing or any key pair's ToColumn is absent from that
            // relation table.
            var qualityCheckTasks = Wrapper.SsisPackageWrapper.Instance.GetQualityCheckTasks();
            if (qualityCheckTasks.Count > 0)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(CascadingFolder.Instance.GetFile("QualityCheckValue.xml").FullName);

                List<QualityCheckTable> removableTables = new List<QualityCheckTable>();
                List<QualityCheckRelationTable> removableRelationTables = new List<QualityCheckRelationTable>();

                // Pruning for a task finishes before ConfigureExtensionDimensionChecks adds to it,
                // so the tables, keys and relations that call creates are not filtered by the
                // warehouse checks here.
                foreach (QualityCheckTask task in qualityCheckTasks)
                {
                    foreach (QualityCheckTable table in task.Data.Tables)
                    {
                        // Tables must exist as tables here, while period inputs also accept views.
                        if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(table.Name))
                        {
                            removableTables.Add(table);
                        }
                        else
                        {
                            List<QualityCheckUpdateColumn> removableUpdateColumns = new List<QualityCheckUpdateColumn>();
                            foreach (QualityCheckUpdateColumn column in table.UpdateColumns)
                            {
                                // FindTable is called only for names that ExistsTable just
                                // confirmed, so the result can be used directly.
                                if (DatawarehouseFactory.Instance.Datawarehouse.FindTable(table.Name).FindColumn(column.Name) == null)
                                {
                                    removableUpdateColumns.Add(column);
                                }
                            }
                            foreach (QualityCheckUpdateColumn column in removableUpdateColumns)
                            {
                                table.UpdateColumns.Remove(column);
                            }

                            //Remove relations
                            foreach (QualityCheckRelationTable relation in table.Relations)
                            {
                                if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(relation.Name))
                                {
                                    removableRelationTables.Add(relation);
                                }
                                else
                                {
                                    // One missing ToColumn is enough to drop the whole relation,
                                    // so the loop breaks after queuing it and the relation is
                                    // queued once per pass.
                                    foreach (QualityCheckRelationKeyPair pair in relation.KeyPairs)
                                    {
                                        if (DatawarehouseFactory.Instance.Datawarehouse.FindTable(relation.Name).FindColumn(pair.ToColumn) == null)
                                        {
                                            removableRelationTables.Add(relation);
                                            break;
                                        }
                                    }
                                }
                            }
                            foreach (QualityCheckRelationTable relationTable in removableRelationTables)
                            {
                                table.Relations.Remove(relationTable);
                            }
                        }
                    }
                    foreach (QualityCheckTable table in removableTables)
                    {
                        task.Data.Tables.Remove(table);
                    }

                    // Value texts are localized like enumeration texts, with w1 as the fallback
                    // but without the 100-character cut. This loop runs before
                    // ConfigureExtensionDimensionChecks, so the placeholder value that call adds
                    // keeps its n/a long text.
                    foreach (QualityCheckValue value in task.Data.Values)
                    {
                        XmlNode textNode = doc.SelectSingleNode(string.Format(@"/qualitycheckvalues/value[@name=""{0}""]/{1}/text()", value.Name, AcceleratorRegistry.Instance.SolutionLocale));
                        if (textNode == null)
                            textNode = doc.SelectSingleNode(string.Format(@"/qualitycheckvalues/value[@name=""{0}""]/{1}/text()", value.Name, "w1"));
                        if (textNode != null)
                        {
                            value.LongValue = textNode.Value;
                        }
                    }
                    //Extension dimensions
                    ConfigureExtensionDimensionChecks(task);
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Walks every connection manager in the package and acts on exact names. The log-file
        /// manager is pointed at a per-package file and the Source manager is removed. The
        /// Destination and Destination.NET managers get the data mart connection strings, are
        /// renamed after the target connection name and stored on the wrapper for later tasks.
        /// </summary>
        private void CreateConnectionManagers()
        {
            ConnectionEnumerator connectionEnum = Wrapper.SsisPackageWrapper.Instance.Package.Connections.GetEnumerator();
            while (connectionEnum.MoveNext())
            {
                ConnectionManager manager = connectionEnum.Current;
                if (manager.Name == "SSISLog.txt")
                {
                    // The log folder is BIA under the parent of the ANT server data directory,
                    // with a Logs subfolder, and both are created when missing. With target
                    // package name Sales the file becomes <parent>\BIA\Logs\Sales.txt, and that
                    // string is also kept on AcceleratorUtilities.
                    DirectoryInfo dirInfo = new DirectoryInfo(MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA");
                    DirectoryInfo dirInfo2 = new DirectoryInfo(dirInfo.FullName + "\\Logs");

                    if (!dirInfo.Exists) { dirInfo.Create(); }
                    if (!dirInfo2.Exists) { dirInfo2.Create(); }

                    manager.ConnectionString = dirInfo2 + "\\" + GlobalsRegistry.Data.SsisTargetPackageName + ".txt";

                    //Store for later manipulation
                    AcceleratorUtilities.SSISLogFilename = manager.ConnectionString;
                }
                // The Source manager is removed from the package's connections.
                if (manager.Name == "Source")
                {
                    Wrapper.SsisPackageWrapper.Instance.Package.Connections.Remove(manager);
                }
                if (manager.Name == "Destination")
                {
                    // The renamed manager becomes TargetConnection, whose Name the SQL tasks added
                    // later in this class use as their connection. The .NET manager gets the same
                    // name followed by .NET.
                    manager.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
                    manager.Name = GlobalsRegistry.Data.SsisTargetConnectionName;
                    Wrapper.SsisPackageWrapper.Instance.TargetConnection = manager;
                }
                if (manager.Name == "Destination.NET")
                {
                    manager.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionStringNet;
                    manager.Name = GlobalsRegistry.Data.SsisTargetConnectionName + ".NET";
                    Wrapper.SsisPackageWrapper.Instance.TargetConnectionNET = manager;
                }
            }
        }

        /// <summary>
        /// Appends a truncate statement for each distinct DSV or warehouse table name that is not
        /// an existing base table in the warehouse. With DSV tables A and B and warehouse tables B
        /// and C, none of them base tables, it appends lines for A, B and C in that order. Names go
        /// in unbracketed, exactly as DBTableName holds them.
        /// </summary>
        private void TruncateExtensionDimensionTables()
        {
            // Statements already in the task are kept, and each new line is appended after them
            // with a leading newline.
            ExecuteSQLTask truncateTables = Wrapper.SsisPackageWrapper.Instance.GetSqlTask("Truncate tables");
            string SQL = truncateTables.SqlStatementSource;

            List<string> tableList = new List<string>();

            foreach (DSVTable table in SDEModelRepository.Instance.DSVTables)
            {
                if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsBaseTable(table.DBTableName) && !tableList.Contains(table.DBTableName))
                {
                    tableList.Add(table.DBTableName);
                }
            }

            foreach (DSVTable table in SDEModelRepository.Instance.WarehouseTables)
            {
                if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsBaseTable(table.DBTableName) && !tableList.Contains(table.DBTableName))
                {
                    tableList.Add(table.DBTableName);
                }
            }

            foreach (string table in tableList)
            {
                SQL += "\ntruncate table " + table;
            }

            truncateTables.SqlStatementSource = SQL;
        }

        /// <summary>
        /// Adds quality-check entries for the tables and key columns that DSV relations and
        /// selected shared-dimension attributes touch, so unresolved keys get one shared
        /// placeholder value. Every new update column points at the same QualityCheckValue
        /// instance. That instance is added to the task only when at least one column was created.
        /// </summary>
        private void ConfigureExtensionDimensionChecks(QualityCheckTask task)
        {
            // The company column template supplies the column name left out of the checks. A null
            // template means no column is excluded on that ground.
            AddCompanyModifier sm = new AddCompanyModifier();
            IDWColumn companyColumn = sm.GetCompanyColumnTemplate();

            // Placeholder named ExtensionDimensionValue: -1 for numbers, a dash as byte text, n/a
            // for short and long text, and a fixed placeholder date.
            QualityCheckValue value = new QualityCheckValue();
            value.Name = "ExtensionDimensionValue";
            value.NumericValue = -1;
            value.ByteValue = "-";
            value.ShortValue = "n/a";
            value.LongValue = "n/a";
            value.DateValue = new DateTime(1990, 1, 1);
            

            // FullLoadForAll stays true only when no check table already in the task has
            // relations. It decides whether key columns and relation tables are built below, and
            // whether the second pass resolves source tables through their transformation.
            bool RequirementForValueChecks = false;
            bool FullLoadForAll = true;

            //Have to check if all table on the Datawarehouse area will be Full Load
            //If at least there is one table with Update Mode then its consider as incremental
            foreach (QualityCheckTable table in task.Data.Tables)
            {
                // A single table with relations is enough, so the scan stops at the first one.
                if (table.Relations.Count > 0)
                {
                    FullLoadForAll = false;
                    break;
                }
            }

            //Edge cases of the link direction
            //===============================
            //There's no issue with below scenario
            //1. Update mode Unambiguous and Ignore the Fail Condition
            //2. Any unresolved can be loaded

            //                        Company dimension
            //                               |
            //     -----------------------Table1
            //    |                          |
            //    | 1:x                      | 1:x
            //    |                          |                     (relational link single direction)
            //    |                          |  can be N:1 or 1:1
            //    |-----------------------Table2

            //Below scenario will get Failed
            //Update mode is Ambiguous
            //With Error, Direction of the link is reversed from above scenario
            //Error message : Segment violation, see error log for details. Member with key does not exist for DSVColumn

            //                       Company dimension
            //                               |
            //                               |  1:x|
            //      Table1 ----------------- Table2
            //                               |
            //                               |  1:x
            //      Table3 ----------------- Table4
            //
            //                        
            //===============================

            //Segment Violation Error:
            //Reverse the relation link by adding the Table1 and Table3 into Table2 (mid table in the above diagrame)
            foreach (DSVRelationship relation in SDEModelRepository.Instance.DSVRelations)
            {
                // First pass: each relation's destination table gets a check table. Only a newly
                // created table takes its destination keys, as key columns outside full-load mode
                // and, apart from the company column, as update columns. An existing table keeps
                // its columns. GetValueType reads the warehouse column's SQL type, so the key must
                // exist in the warehouse table of the same name.
                QualityCheckTable table = FindQCTable(task, relation.DestinationTable);

                if (table == null)
                {
                    table = new QualityCheckTable();
                    table.Name = relation.DestinationTable;
                    task.Data.Tables.Add(table);
                    foreach (string key in relation.DestinationKeys)
                    {
                        //Add KeyColumns
                        if (!FullLoadForAll)
                        {
                            table.KeyColumns.Add(key);
                        }

                        // Comparing against the company column only when a template exists; with
                        // no template every key becomes an update column.
                        if (companyColumn == null || key != companyColumn.Name)
                        {
                            RequirementForValueChecks = true;
                            QualityCheckUpdateColumn column = new QualityCheckUpdateColumn();
                            column.Name = key;
                            column.Value = value;
                            column.ValueType = GetValueType(DatawarehouseFactory.Instance.Datawarehouse.FindTable(table.Name).FindColumn(key).DataType);
                            table.UpdateColumns.Add(column);
                        }
                    }
                }
                                
                // Outside full-load mode each distinct source table becomes one relation table on
                // the destination's check table. A second relation from the same source is skipped
                // by QCRelationExists.
                if (!FullLoadForAll)
                {
                    if (!QCRelationExists(table, relation.SourceTable))
                    {
                        //A relation of a table to itself gets no QC relation table (its key column would not match on the source table).
                        if (relation.DestinationTable != relation.SourceTable)
                        {
                            //QCRelationTable
                            QualityCheckRelationTable relationTable = new QualityCheckRelationTable();
                            relationTable.Name = relation.SourceTable;

                            //A table without key columns takes the relation's destination keys
                            if (table.KeyColumns.Count == 0)
                            {
                                // A check table without keys takes all destination keys of the
                                // first relation that reaches this point.
                                for (int i = 0; i < relation.DestinationKeys.Count; i++)
                                {
                                    table.KeyColumns.Add(relation.DestinationKeys[i]);
                                }
                            }

                            // Key pairs match by position: destination key i is the FromColumn and
                            // source key i the ToColumn, so SourceKeys needs at least as many
                            // entries as DestinationKeys. For Orders(CustomerNo) -> Customer(No),
                            // the Customer check table gets relation Orders with From No and To
                            // CustomerNo.
                            for (int i = 0; i < relation.DestinationKeys.Count; i++)
                            {
                                QualityCheckRelationKeyPair pair = new QualityCheckRelationKeyPair();
                                pair.ToColumn = relation.SourceKeys[i];
                                pair.FromColumn = relation.DestinationKeys[i];
                                relationTable.KeyPairs.Add(pair);
                            }
                            table.Relations.Add(relationTable);
                        }
                    }
                }
            }

            // Second pass: for relations that do not point at the company table, or all relations
            // when no company table is configured, the source table's keys become update columns.
            // The company column and any name already present in any letter case are skipped.
            foreach (DSVRelationship relation in SDEModelRepository.Instance.DSVRelations)
            {
                if (string.IsNullOrEmpty(AcceleratorRegistry.Instance.CompanyTableName) ||
                   relation.DestinationTable != AcceleratorRegistry.Instance.CompanyTableName)
                {
                    string tableName = relation.SourceTable;

                    // In full-load mode the check targets the source table of the transformation
                    // found for the relation's source table name, when there is one, instead of
                    // that name itself.
                    if (FullLoadForAll)
                    {
                        ModelTransformation islandTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromName(relation.SourceTable);
                        if (islandTransformation != null)
                        {
                            tableName = islandTransformation.SourceTable.Name;
                        }
                    }

                    QualityCheckTable table = FindQCTable(task, tableName);
                    if (table == null)
                    {
                        table = new QualityCheckTable();
                        table.Name = tableName;
                        task.Data.Tables.Add(table);
                    }

                    foreach (string key in relation.SourceKeys)
                    {
                        if (companyColumn == null || key != companyColumn.Name)
                        {
                            if (FindQCColumn(table, key) == null)
                            {
                                RequirementForValueChecks = true;
                                QualityCheckUpdateColumn column = new QualityCheckUpdateColumn();
                                column.Name = key;
                                column.Value = value;
                                column.ValueType = GetValueType(DatawarehouseFactory.Instance.Datawarehouse.FindTable(table.Name).FindColumn(key).DataType);
                                table.UpdateColumns.Add(column);
                            }
                        }
                    }
                }
            }

            // Third pass: every selected attribute of every shared dimension adds its columns to
            // the check table of its extension table. AX skips DATAAREAID and PARTITION in any
            // letter case, while other products skip only the company column.
            foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
            {
                foreach (ExtensionAttribute attribute in dimension.SelectedExtensionAttributes)
                {
                    // The check table is found or created under the DB name of the attribute's
                    // extension table, and the same name is used to look up each column's
                    // warehouse type.
                    QualityCheckTable table = FindQCTable(task, attribute.SpecificExtensionTable.DSVTable.DBTableName);
                    if (table == null)
                    {
                        table = new QualityCheckTable();
                        table.Name = attribute.SpecificExtensionTable.DSVTable.DBTableName;
                        task.Data.Tables.Add(table);
                    }
                    foreach (ExtensionColumn column in attribute.Columns)
                    {
                        //Ignore DataAreaId and Partition for Axapta
                        if ((GlobalsRegistry.Product.Id != "dynamicsax" && (companyColumn == null || column.Name != companyColumn.Name))
                            || (GlobalsRegistry.Product.Id == "dynamicsax" && (column.Name.ToUpper() != "DATAAREAID" && column.Name.ToUpper() != "PARTITION")))
                        {
                            QualityCheckUpdateColumn columnUpdate = FindQCColumn(table, column.Name);
                            if (columnUpdate == null)
                            {
                                RequirementForValueChecks = true;
                                columnUpdate = new QualityCheckUpdateColumn();
                                columnUpdate.Name = column.Name;
                                columnUpdate.Value = value;
                                columnUpdate.ValueType = GetValueType(DatawarehouseFactory.Instance.Datawarehouse.FindTable(attribute.SpecificExtensionTable.DSVTable.DBTableName).FindColumn(column.Name).DataType);
                                table.UpdateColumns.Add(columnUpdate);
                            }
                        }
                    }
                }
            }

            // The shared placeholder joins the task's values only when a new update column
            // references it. When nothing was created, the values list stays unchanged.
            if (RequirementForValueChecks)
            {
                task.Data.Values.Add(value);
            }
        }

        /// <summary>
        /// Builds two SQL scripts and wires each into the PostProcess container as a new Execute
        /// SQL task. Plain calculated columns run first. Denormalized columns, together with
        /// calculated columns that read them, run just before the quality-check task. An empty
        /// script adds no task.
        /// </summary>
        private void CreateCalculatedColumnSQL()
        {
            // Denormalized updates come first in their script, so the calculated columns that
            // depend on them, appended after, see the new values.
            string denormalizedColumnSQL = ConfigureDenormalizedColumnSQL();

            denormalizedColumnSQL += ConfigureCalculatedColumnSQL(true);
            string calculatedColumnNonDenormalizedSQL = ConfigureCalculatedColumnSQL(false);

            // The head of the PostProcess chain is the first executable that no constraint points
            // to. The new task is linked in front of it, so A -> B becomes Calculated columns -> A
            // -> B. An empty container adds no task.
            if (!string.IsNullOrEmpty(calculatedColumnNonDenormalizedSQL))
            {
                Executable unreferencedCalculatedColumnParent = null;
                ExecutableEnumerator executables = Wrapper.SsisPackageWrapper.Instance.PostProcess.Executables.GetEnumerator();
                while (executables.MoveNext())
                {
                    Executable checkExecutable = executables.Current;
                    bool isReferenced = false;

                    PrecedenceConstraintEnumerator precedences = Wrapper.SsisPackageWrapper.Instance.PostProcess.PrecedenceConstraints.GetEnumerator();
                    while (precedences.MoveNext())
                    {
                        PrecedenceConstraint precedence = precedences.Current;
                        if ((DtsObject)checkExecutable == (DtsObject)precedence.ConstrainedExecutable)
                        {
                            isReferenced = true;
                            break;
                        }
                    }
                    if (!isReferenced)
                    {
                        unreferencedCalculatedColumnParent = checkExecutable;
                        break;
                    }
                }

                if ((DtsObject)unreferencedCalculatedColumnParent != null)
                {
                    // A stock Execute SQL task, configured through its property collection to run
                    // the script on the target connection.
                    TaskHost calculatedColumnTask = Wrapper.SsisPackageWrapper.Instance.PostProcess.Executables.Add("STOCK:SQLTask") as TaskHost;
                    calculatedColumnTask.Properties["Name"].SetValue(calculatedColumnTask, "Calculated columns");
                    calculatedColumnTask.Properties["Description"].SetValue(calculatedColumnTask, "Execute SQL Task");
                    calculatedColumnTask.Properties["Connection"].SetValue(calculatedColumnTask, Wrapper.SsisPackageWrapper.Instance.TargetConnection.Name);
                    calculatedColumnTask.Properties["SqlStatementSource"].SetValue(calculatedColumnTask, calculatedColumnNonDenormalizedSQL);

                    Wrapper.SsisPackageWrapper.Instance.PostProcess.PrecedenceConstraints.Add(calculatedColumnTask, unreferencedCalculatedColumnParent);
                }
            }

            // Here the search looks for the tail instead: the first executable that starts no
            // constraint.
            if (!string.IsNullOrEmpty(denormalizedColumnSQL))
            {
                Executable unreferencedDenormalizedColumnParent = null;
                ExecutableEnumerator executables = Wrapper.SsisPackageWrapper.Instance.PostProcess.Executables.GetEnumerator();
                while (executables.MoveNext())
                {
                    Executable checkExecutable = executables.Current;
                    bool isReferenced = false;

                    PrecedenceConstraintEnumerator precedences = Wrapper.SsisPackageWrapper.Instance.PostProcess.PrecedenceConstraints.GetEnumerator();
                    while (precedences.MoveNext())
                    {
                        PrecedenceConstraint precedence = precedences.Current;
                        if ((DtsObject)checkExecutable == (DtsObject)precedence.PrecedenceExecutable)
                        {
                            isReferenced = true;
                            break;
                        }
                    }
                    if (!isReferenced)
                    {
                        unreferencedDenormalizedColumnParent = checkExecutable;
                        break;
                    }
                }

                // Custom Transfers are ignored for now: they can't (yet) contain denormalized columns and will trip up on their own PostProcess tasks
                while ((DtsObject)unreferencedDenormalizedColumnParent != null)
                {
                    // From the tail, the walk steps back with GetPreviousPostprocessExecutable
                    // until it lands on a host wrapping a QualityCheckTask. If it runs out first,
                    // the parent ends up null and no denormalized task is added.
                    unreferencedDenormalizedColumnParent = Wrapper.SsisPackageWrapper.Instance.GetPreviousPostprocessExecutable(unreferencedDenormalizedColumnParent);
                    if ((DtsObject)unreferencedDenormalizedColumnParent != null && ((TaskHost)unreferencedDenormalizedColumnParent).InnerObject is QualityCheckTask)
                    {
                        break;
                    }
                }

                // The denormalized task is spliced in before the quality check. The constraint
                // into the check is removed and replaced by predecessor -> task -> check, so A ->
                // QC -> B becomes A -> Denormalized columns -> QC -> B. Without a predecessor, the
                // task simply becomes the one before QC.
                if ((DtsObject)unreferencedDenormalizedColumnParent != null)
                {
                    PrecedenceConstraint unreferencedPrecedence = null;
                    Executable unreferencedExecutable = null;

                    PrecedenceConstraintEnumerator precedences = Wrapper.SsisPackageWrapper.Instance.PostProcess.PrecedenceConstraints.GetEnumerator();
                    while (precedences.MoveNext())
                    {
                        PrecedenceConstraint precedence = precedences.Current;
                        if ((DtsObject)precedence.ConstrainedExecutable == (DtsObject)unreferencedDenormalizedColumnParent)
                        {
                            unreferencedPrecedence = precedence;
                            unreferencedExecutable = precedence.PrecedenceExecutable;
                            break;
                        }
                    }

                    TaskHost denormalizedColumnTask = Wrapper.SsisPackageWrapper.Instance.PostProcess.Executables.Add("STOCK:SQLTask") as TaskHost;
                    denormalizedColumnTask.Properties["Name"].SetValue(denormalizedColumnTask, "Denormalized columns");
                    denormalizedColumnTask.Properties["Description"].SetValue(denormalizedColumnTask, "Execute SQL Task");
                    denormalizedColumnTask.Properties["Connection"].SetValue(denormalizedColumnTask, Wrapper.SsisPackageWrapper.Instance.TargetConnection.Name);
                    denormalizedColumnTask.Properties["SqlStatementSource"].SetValue(denormalizedColumnTask, denormalizedColumnSQL);

                    if ((DtsObject)unreferencedPrecedence != null)
                    {
                        Wrapper.SsisPackageWrapper.Instance.PostProcess.PrecedenceConstraints.Remove(unreferencedPrecedence);
                    }

                    Wrapper.SsisPackageWrapper.Instance.PostProcess.PrecedenceConstraints.Add(denormalizedColumnTask, unreferencedDenormalizedColumnParent);

                    if ((DtsObject)unreferencedExecutable != null)
                    {
                        Wrapper.SsisPackageWrapper.Instance.PostProcess.PrecedenceConstraints.Add(unreferencedExecutable, denormalizedColumnTask);
                    }
                }
            }
        }

        /// <summary>
        /// Collects calculated-column updates for the first company's ERP tables and for every
        /// extension data source's tables. The flag picks which columns qualify, through
        /// ReferencesDenormalizedColumn in CalculatedColumnSQL. It also picks where the target
        /// table comes from: the final transformation when denormalized values are read, else the
        /// first transfer model's transformation. At least one transfer model and one company must
        /// exist.
        /// </summary>
        private string ConfigureCalculatedColumnSQL(bool usesDenormalizedColumn)
        {
            var model = Model.TransferModelRepository.Instance.TransferModels[0];
            string SQL = "";

            foreach (ErpTable erpTable in CompanyRegistry.Instance.Companies[0].ErpDatabase.Tables)
            {
                ModelTransformation transformation = null;
                if (usesDenormalizedColumn)
                {
                    // First-company table names are resolved for the first model's company before
                    // lookup, while data-source tables below are matched by their plain ERP names.
                    transformation = SsisTransformationRepository.Instance.FindFinalTransformationFromSourceTable(GlobalsRegistry.Instance.ResolveActualTableName(erpTable.Name, model.Company));
                }
                else
                {
                    transformation = model.FindTransformationFromSourceTable(GlobalsRegistry.Instance.ResolveActualTableName(erpTable.Name, model.Company));
                }
                if (transformation != null)
                {
                    SQL += CalculatedColumnSQL(usesDenormalizedColumn, erpTable, transformation);
                }
            }

            foreach (ExtensionDataSource ds in SDEModelRepository.Instance.DataSources)
            {
                foreach (ErpTable erpTable in ds.ErpDatabase.Tables)
                {
                    // Each data source uses its own transfer model, and the tables of a source
                    // without one contribute nothing.
                    model = Model.TransferModelRepository.Instance.GetDataSourceModel(ds.Name);
                    if (model != null)
                    {
                        ModelTransformation transformation = model.FindTransformationFromSourceTable(erpTable.Name);
                        if (transformation != null)
                        {
                            SQL += CalculatedColumnSQL(usesDenormalizedColumn, erpTable, transformation);
                        }
                    }
                }
            }

            return SQL;
        }

        /// <summary>
        /// Emits one update per denormalized column, in the order
        /// GetDenormalizedColumnsInExecutionOrder returns, for tables that have calculated or
        /// denormalized columns. First-company tables target their final warehouse destination
        /// table. Data-source tables target their model transformation's target table. Tables
        /// without a match are skipped.
        /// </summary>
        private string ConfigureDenormalizedColumnSQL()
        {
            string SQL = "";

            foreach (ErpTable erpTable in CompanyRegistry.Instance.Companies[0].ErpDatabase.Tables)
            {
                if (TableHasCalculatedColumns(erpTable))
                {
                    string dwTableName = SsisTransformationRepository.Instance.FindFinalDestinationTableFromSourceTable(erpTable.Name);
                    if (dwTableName != null)
                    {
                        // The order matters when one denormalized column joins on another, since
                        // the joined column must be filled by an earlier update in the script.
                        List<ErpDenormalizedColumn> denormalizedColumnList = erpTable.GetDenormalizedColumnsInExecutionOrder();
                        foreach (ErpDenormalizedColumn denormalizedColumn in denormalizedColumnList)
                        {
                            SQL += DenormalizedColumnSQL(dwTableName, denormalizedColumn);
                        }
                    }
                }
            }

            foreach (ExtensionDataSource ds in SDEModelRepository.Instance.DataSources)
            {
                var model = Model.TransferModelRepository.Instance.GetDataSourceModel(ds.Name);
                if (model != null)
                {
                    foreach (ErpTable erpTable in ds.ErpDatabase.Tables)
                    {
                        if (TableHasCalculatedColumns(erpTable))
                        {
                            ModelTransformation transformation = model.FindTransformationFromSourceTable(erpTable.Name);
                            if (transformation != null)
                            {
                                List<ErpDenormalizedColumn> denormalizedColumnList = erpTable.GetDenormalizedColumnsInExecutionOrder();
                                foreach (ErpDenormalizedColumn denormalizedColumn in denormalizedColumnList)
                                {
                                    SQL += DenormalizedColumnSQL(transformation.TargetTable.Name, denormalizedColumn);
                                }
                            }
                        }
                    }
                }
            }

            return SQL;
        }

        /// <summary>
        /// Returns true as soon as one column is calculated or denormalized. A table with no
        /// columns returns false.
        /// </summary>
        private bool TableHasCalculatedColumns(ErpTable table)
        {
            foreach (ErpColumn column in table.Columns)
            {
                if (column is ErpCalculatedColumn || column is ErpDenormalizedColumn)
                {
                    return true;
                }
            }
            return false;
        }

        #region Denormalization
        /// <summary>
        /// Builds one aggregate update. A derived table t2 groups FromTable by the company id (not
        /// on AX) and each pair's JoinFromColumn, then aggregates FromColumn. It is joined back to
        /// the warehouse table t1 on every pair and the company id. Sum of Amount from Lines into
        /// Orders, pair No = OrderNo, company column CompanyId gives: update [t1] set [t1].[X] =
        /// [t2].[Expression] from [Orders] [t1] inner join (select
        /// [CompanyId],[OrderNo],sum([Amount]) as [Expression] from [Lines] group by [CompanyId],
        /// [OrderNo]) as [t2] on [t1].[No] = [t2].[OrderNo] and [t1].[CompanyId] =
        /// [t2].[CompanyId], then GO.
        /// </summary>
        private string DenormalizedColumnSQL(string dwTableName, ErpDenormalizedColumn column)
        {
            string SQL = "";
            SQL += "update\n[t1]\nset\n";
            SQL += "[t1].[" + GlobalsRegistry.Instance.ToCamelCase(column.Name) + "] = [t2].[Expression]\n";
            SQL += "from\n";
            SQL += "[" + dwTableName + "] [t1]\n";
            SQL += "inner join\n";
            SQL += "(select ";

            if (GlobalsRegistry.Product.Id != "dynamicsax")
            {
                SQL += "[" + AcceleratorRegistry.Instance.CompanyIdColumnName + "],";
            }
            // Every select item ends with a comma, so the aggregate expression follows the last
            // key without a special case.
            foreach (ErpDenormalizationKeyPair keyPair in column.KeyPairs)
            {
                SQL += "[" + keyPair.JoinFromColumn.Name + "],";
            }
            SQL += CreateDenormalizationExpression(column.Function, column.FromColumn.Name) + " as [Expression]\n";
            SQL += "from\n";
            SQL += "[" + column.FromTable.DSVTable.DBTableName + "]";
            SQL += "\ngroup by\n";

            // columnsAdded puts commas only between group-by items. On AX the first key gets no
            // leading comma, since the company id is absent.
            int columnsAdded = 0;
            if (GlobalsRegistry.Product.Id != "dynamicsax")
            {
                SQL += "[" + AcceleratorRegistry.Instance.CompanyIdColumnName + "]";
                columnsAdded++;
            }
            foreach (ErpDenormalizationKeyPair keyPair in column.KeyPairs)
            {
                SQL += (columnsAdded > 0 ? ", " : "") + "[" + keyPair.JoinFromColumn.Name + "]";
                columnsAdded++;
            }

            SQL += ") as [t2]\n";
            SQL += "on\n";

            // Pair conditions are joined with and, each using the pair's operator, so a
            // GreaterThan pair yields [t1].[a] > [t2].[b].
            int pairsAdded = 0;
            foreach (ErpDenormalizationKeyPair keyPair in column.KeyPairs)
            {
                SQL += (pairsAdded > 0 ? "\nand\n" : "") + "[t1].[" + keyPair.JoinColumn.Name + "] " + CreateDenormalizationOperatorExpression(keyPair.JoinOperator) + " [t2].[" + keyPair.JoinFromColumn.Name + "]";
                pairsAdded++;
            }

            if (GlobalsRegistry.Product.Id != "dynamicsax")
            {
                SQL += "\nand\n";
                SQL += "[t1].[" + AcceleratorRegistry.Instance.CompanyIdColumnName + "] " + CreateDenormalizationOperatorExpression(ErpDenormalizationOperator.Equals) + " [t2].[" + AcceleratorRegistry.Instance.CompanyIdColumnName + "]";
            }
            // GO closes each statement as its own batch, so several updates can share one script.
            SQL += "\nGO\n\n";

            return SQL;
        }

        private List<ErpDenormalizedColumn> DenormalizationExecutionOrder(List<ErpDenormalizedColumn> columnList)
        {
            List<ErpDenormalizedColumn> columns = new List<ErpDenormalizedColumn>();
            List<DenormalizedColumnDependencyObject> dependencies = new List<DenormalizedColumnDependencyObject>();

            if (columnList.Count > 1)
            {
                foreach (ErpDenormalizedColumn column in columnList)
                {
                    DenormalizedColumnDependencyObject dependencyObject = new DenormalizedColumnDependencyObject(column);
                    dependencies.Add(dependencyObject);

                    DenormalizationReferencedColumns(column, dependencyObject.columnList);
                }

                while (columnList.Count != columns.Count)
                {
                    foreach (DenormalizedColumnDependencyObject dependencyObject in dependencies)
                    {
                        bool isLeaf = true;
                        foreach (ErpDenormalizedColumn referencedColumn in dependencyObject.columnList)
                        {
                            if (!columns.Contains(referencedColumn))
                            {
                                isLeaf = false;
                                break;
                            }
                        }
                        if (isLeaf && !columns.Contains(dependencyObject.column))
                        {
                            columns.Add(dependencyObject.column);
                        }
                    }
                }
            }
            else
            {
                return columnList;
            }

            return columns;
        }

        private void DenormalizationReferencedColumns(ErpDenormalizedColumn column, List<ErpDenormalizedColumn> referencedColumns)
        {
            foreach (ErpDenormalizationKeyPair keyPair in column.KeyPairs)
            {
                if (keyPair.JoinColumn.ErpColumn is ErpDenormalizedColumn)
                {
                    referencedColumns.Add(keyPair.JoinColumn.ErpColumn as ErpDenormalizedColumn);
                    DenormalizationReferencedColumns(keyPair.JoinColumn.ErpColumn as ErpDenormalizedColumn, referencedColumns);
                }
            }
        }

        /// <summary>
        /// Produces a single update for the transformation's warehouse table, setting every
        /// qualifying calculated column. An empty string comes back when no column qualifies. The
        /// table lookup expects the target table to exist in the warehouse.
        /// </summary>
        private string CalculatedColumnSQL(bool usesDenormalizedColumn, ErpTable erpTable, ModelTransformation transformation)
        {
            string SQL = "";
            var table = DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name);
            List<string> updates = new List<string>();

            foreach (ErpColumn column in erpTable.Columns)
            {
                // A column qualifies when it is calculated, exists in the warehouse table under
                // its ToCamelCase name, and matches the flag. With the flag true only columns
                // reading a denormalized column qualify; with it false only the others do.
                if (column is ErpCalculatedColumn
                    && table.FindColumn(GlobalsRegistry.Instance.ToCamelCase(column.Name)) != null && (usesDenormalizedColumn == ReferencesDenormalizedColumn(erpTable, column as ErpCalculatedColumn)))
                {
                    string update = "[" + GlobalsRegistry.Instance.ToCamelCase(column.Name) + "] = ";

                    var columns = (column as ErpCalculatedColumn).Columns;
                    int pos = 0;
                    string Expression = (column as ErpCalculatedColumn).Expression;

                    // Each ? in the expression is replaced, in order, by the next entry of
                    // Columns, bracketed and camel-cased, and the search resumes after the
                    // replaced position. The expression ? * ? with columns Qty and Price becomes
                    // [q] * [p], q and p being their ToCamelCase names. Columns needs at least as
                    // many entries as there are ? marks.
                    pos = Expression.IndexOf("?");
                    int numberOfColumns = 0;
                    while (pos >= 0)
                    {
                        Expression = Expression.Remove(pos, "?".Length);
                        Expression = Expression.Insert(pos, string.Format("[{0}]", GlobalsRegistry.Instance.ToCamelCase(columns[numberOfColumns].ErpColumn.Name)));

                        numberOfColumns++;
                        pos = Expression.IndexOf("?", pos + 1);
                    }

                    update += Expression;

                    updates.Add(update);
                }
            }

            // Assignments are joined with a comma and a newline, so two columns give update [T]
            // set [a] = x, [b] = y followed by GO.
            if (updates.Count > 0)
            {
                string UpdateSQL = "update\n[" + transformation.TargetTable.Name + "]\nset\n";
                for (int i = 0; i < updates.Count; i++)
                {
                    if (i > 0) { UpdateSQL += ",\n"; }
                    UpdateSQL += updates[i];
                }
                UpdateSQL += "\nGO\n\n";
                SQL += UpdateSQL;
            }

            return SQL;
        }

        /// <summary>
        /// Returns true when any referenced column's ERP column is denormalized. Entries with a
        /// null ERP column count as not denormalized.
        /// </summary>
        private bool ReferencesDenormalizedColumn(ErpTable table, ErpCalculatedColumn erpColumn)
        {
            foreach (ExtensionColumn column in erpColumn.Columns)
            {
                if (column.ErpColumn != null && column.ErpColumn is ErpDenormalizedColumn)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps the bracketed column name in the SQL aggregate. DistinctCount becomes
        /// count(distinct([col])), and any unlisted function falls back to min.
        /// </summary>
        private string CreateDenormalizationExpression(ErpDenormalizationFunction function, string columnName)
        {
            string expression;
            switch (function)
            {
                case ErpDenormalizationFunction.Sum:
                    expression = "sum([" + columnName + "])";
                    break;
                case ErpDenormalizationFunction.Min:
                    expression = "min([" + columnName + "])";
                    break;
                case ErpDenormalizationFunction.Max:
                    expression = "max([" + columnName + "])";
                    break;
                case ErpDenormalizationFunction.Average:
                    expression = "avg([" + columnName + "])";
                    break;
                case ErpDenormalizationFunction.Count:
                    expression = "count([" + columnName + "])";
                    break;
                case ErpDenormalizationFunction.DistinctCount:
                    expression = "count(distinct([" + columnName + "]))";
                    break;
                default:
                    expression = "min([" + columnName + "])";
                    break;
            }
            return expression;
        }

        /// <summary>
        /// Maps join operators to SQL comparisons. Equals and any unlisted operator give =.
        /// </summary>
        private string CreateDenormalizationOperatorExpression(ErpDenormalizationOperator op)
        {
            string expression;
            switch (op)
            {
                case ErpDenormalizationOperator.GreaterThan:
                    expression = ">";
                    break;
                case ErpDenormalizationOperator.GreaterThanOrEqual:
                    expression = ">=";
                    break;
                case ErpDenormalizationOperator.SmallerThan:
                    expression = "<";
                    break;
                case ErpDenormalizationOperator.SmallerThanOrEqual:
                    expression = "<=";
                    break;
                default:
                    expression = "=";
                    break;
            }

            return expression;
        }
        #endregion

        /*
         * Configure Transfers.SCB modifiers calculations.
         * The following XML file appears in the Solution\Config folder:
         * 
            <Transfers area="@{AREA}">
	            <extra>
		            <table destination="TE_EXTRA_TABLE" source="TE_EXTRA_TABLE_SOURCE" area="TEST">
			            <postprocess>
				            <script task="TE_EXTRA_TABLE_POST_TASK_1" source='exec p_TE_EXTRA_TABLE' source_language="SQL" />
			            </postprocess>
		            </table>
	            </extra>
            </Transfers>
         * and the following method executes the scripts defined.
         */
        private void ConfigureCustomTransferModifiers()
        {
            // Nothing runs unless the wrapper holds a transfer modifiers XML document with a
            // Transfers/extra element. Each table entry is processed when it has no area attribute
            // or when its business area is active.
            if (Wrapper.SSISWrapperFacade.Instance.PackageWrapper.TransferModifiersXml != null)
            {
                ExecuteSQLTask truncateTables = Wrapper.SsisPackageWrapper.Instance.GetSqlTask("Truncate tables");

                XmlNode xmlExtraNodes = Wrapper.SSISWrapperFacade.Instance.PackageWrapper.TransferModifiersXml.SelectSingleNode("Transfers/extra");

                if (xmlExtraNodes != null)
                {
                    foreach (XmlNode xmlTableNode in xmlExtraNodes.SelectNodes("table"))
                    {
                        XmlAttribute tableAreaAttribute = xmlTableNode.Attributes["area"];
                        if ((tableAreaAttribute == null) || BusinessAreasRegistry.Instance.IsBusinessAreaActive(tableAreaAttribute.Value))
                        {
                            // Only truncate="true", in that exact spelling, appends a truncate
                            // line for the destination table, and only when the Truncate tables
                            // task exists. In that case the destination attribute must be present.
                            XmlAttribute truncate = xmlTableNode.Attributes["truncate"];
                            if ((truncate != null) && (truncate.Value == "true") && ((DtsObject)truncateTables != null))
                            {
                                string SQL = truncateTables.SqlStatementSource;
                                SQL +=
                                    "\ntruncate table " + xmlTableNode.Attributes["destination"].Value;
                                truncateTables.SqlStatementSource = SQL;
                            }

                            // Configure the postprocessing that goes after the mapping dataflow
                            XmlNode xmlScriptNode = xmlTableNode.SelectSingleNode("postprocess/script");
                            // Only the first postprocess/script of a table is used. The sequence
                            // is looked up as Post Process, then as PostProcess, and nothing is
                            // added when neither exists.
                            if (xmlScriptNode != null)
                            {
                                Sequence postProcessEmptySequence = Wrapper.SsisPackageWrapper.Instance.GetSequence("Post Process");
                                if ((DtsObject)postProcessEmptySequence == null)
                                {
                                    postProcessEmptySequence = Wrapper.SsisPackageWrapper.Instance.GetSequence("PostProcess");
                                }

                                if ((DtsObject)postProcessEmptySequence != null)
                                {
                                    /*
                                     * Find a task on the Post Process container (sequence) which
                                     * is not constrained by anything.
                                     */
                                    Executable ancestor = null;
                                    // Same head search as in CreateCalculatedColumnSQL: the first
                                    // executable in the sequence that no constraint points to.
                                    ExecutableEnumerator executables = postProcessEmptySequence.Executables.GetEnumerator();
                                    while (executables.MoveNext())
                                    {
                                        Executable checkExecutable = executables.Current;
                                        bool isReferenced = false;

                                        PrecedenceConstraintEnumerator precedences = postProcessEmptySequence.PrecedenceConstraints.GetEnumerator();
                                        while (precedences.MoveNext())
                                        {
                                            PrecedenceConstraint precedence = precedences.Current;
                                            if ((DtsObject)checkExecutable == (DtsObject)precedence.ConstrainedExecutable)
                                            {
                                                isReferenced = true;
                                                break;
                                            }
                                        }
                                        if (!isReferenced)
                                        {
                                            ancestor = checkExecutable;
                                            break;
                                        }
                                    }

                                    // The script task takes its name from the task attribute and
                                    // runs the source attribute as SQL on the target connection;
                                    // source_language is not read here. It is placed in front of
                                    // the current head, so in a single chain each added script
                                    // becomes the new head and later tables' scripts run first.
                                    if ((DtsObject)ancestor != null)
                                    {
                                        TaskHost scriptTask = postProcessEmptySequence.Executables.Add("STOCK:SQLTask") as TaskHost;
                                        scriptTask.Properties["Name"].SetValue(scriptTask, xmlScriptNode.Attributes["task"].Value);
                                        scriptTask.Properties["Description"].SetValue(scriptTask, "Execute SQL Task");
                                        scriptTask.Properties["Connection"].SetValue(scriptTask, Wrapper.SsisPackageWrapper.Instance.TargetConnection.Name);
                                        scriptTask.Properties["SqlStatementSource"].SetValue(scriptTask, xmlScriptNode.Attributes["source"].Value);

                                        postProcessEmptySequence.PrecedenceConstraints.Add(scriptTask, ancestor);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ConfigureAXSharedVirtualDimensionChecks(QualityCheckTask task)
        {
            //Virtual DataArea & Shared dimensions
            if (GlobalsRegistry.Product.Id == "dynamicsax" && CompanyRegistry.Instance.ContainsVirtualCompany())
            {
                foreach (ExtensionSharedDimension dim in Core.ExtensionModel.SDEModelRepository.Instance.SharedDimensions)
                {
                    if (dim.AXSharedDimension)
                    {
                        QualityCheckTable table = FindQCTable(task, dim.KeyAttributeTable.DSVTable.DBTableName);

                        if (table != null)
                        {
                            string keyColumnName = "";
                            foreach (string key in table.KeyColumns)
                            {
                                if (key.ToUpper().Equals("DATAAREAID", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    keyColumnName = key;
                                    break;
                                }
                            }

                            if (keyColumnName != "")
                            {
                                table.KeyColumns.Remove(keyColumnName);
                            }

                            foreach (QualityCheckRelationTable relation in table.Relations)
                            {
                                QualityCheckRelationKeyPair matched = null;
                                foreach (QualityCheckRelationKeyPair keypair in relation.KeyPairs)
                                {
                                    if (keypair.FromColumn.ToUpper().Equals("DATAAREAID", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        matched = keypair;
                                        break;
                                    }
                                }

                                if (matched != null)
                                {
                                    relation.KeyPairs.Remove(matched);
                                }
                            }
                        }
                    }
                }
            }
        }

        private DSVRelationship FindRelation(List<DSVRelationship> relations, string tablename)
        {
            DSVRelationship relationship = null;

            foreach (DSVRelationship r in relations)
            {
                if (r.DestinationTable == tablename)
                {
                    relationship = r;
                    break;
                }
            }
            return relationship;
        }

        private DSVRelationship FindRelationFromSource(List<DSVRelationship> relations, string tablename)
        {
            DSVRelationship relationship = null;

            foreach (DSVRelationship r in relations)
            {
                if (r.SourceTable == tablename)
                {
                    relationship = r;
                    break;
                }
            }
            return relationship;
        }

        /// <summary>
        /// Returns the first check table whose name matches exactly, letter case included, or null.
        /// </summary>
        private QualityCheckTable FindQCTable(QualityCheckTask task, string tableName)
        {
            QualityCheckTable table = null;

            foreach (QualityCheckTable t in task.Data.Tables)
            {
                if (t.Name == tableName)
                {
                    table = t;
                    break;
                }
            }
            return table;
        }

        /// <summary>
        /// Column names match case-insensitively under the invariant culture, so KeyNo finds an
        /// existing keyno entry.
        /// </summary>
        private QualityCheckUpdateColumn FindQCColumn(QualityCheckTable table, string columnName)
        {
            QualityCheckUpdateColumn columnUpdate = null;

            foreach (QualityCheckUpdateColumn c in table.UpdateColumns)
            {
                if (c.Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    columnUpdate = c;
                    break;
                }
            }
            return columnUpdate;
        }

        /// <summary>
        /// Relation tables match by exact name, letter case included.
        /// </summary>
        private bool QCRelationExists(QualityCheckTable table, string tableName)
        {
            bool exists = false;

            foreach (QualityCheckRelationTable r in table.Relations)
            {
                if (r.Name == tableName)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Duplicate check for period inputs: both the table and the column name must match
        /// exactly.
        /// </summary>
        private bool PeriodInputColumnExists(PeriodTableTask checkTask, PeriodTableInputColumn checkColumn)
        {
            bool exists = false;

            foreach (PeriodTableInputColumn column in checkTask.PeriodData.InputColumns)
            {
                if (column.Table == checkColumn .Table && column.Name == checkColumn.Name)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Maps a SQL Server type name, as stored on the warehouse column, to a check value type,
        /// comparing case-sensitively. nvarchar gives Text and smalldatetime gives DateTime. Any
        /// unlisted name, such as bit or an uppercase INT, falls back to Number.
        /// </summary>
        private QualityCheckValueType GetValueType(string type)
        {
            QualityCheckValueType valueType;

            if (type == "bigint" || type == "decimal" || type == "float" || type == "int" || type == "money" || type == "numeric" || type == "real" || type == "smallint" || type == "smallmoney" || type == "tinyint")
            {
                valueType = QualityCheckValueType.Number;
            }
            else if (type == "char" || type == "nchar" || type == "ntext" || type == "nvarchar" || type == "text" || type == "varchar")
            {
                valueType = QualityCheckValueType.Text;
            }
            else if (type == "datetime" || type == "smalldatetime" || type == "timestamp")
            {
                valueType = QualityCheckValueType.DateTime;
            }
            else 
            {
                valueType = QualityCheckValueType.Number;
            }

            return valueType;
        }
    }
}
