/*
 * Writes the accelerator's current setup to one XML project file and reads such a file back. The
 * setup covers global and time registry settings, shared dimensions, fact tables, calculated and
 * denormalised columns, data sources and cube measures. Save builds a fresh XmlDocument through
 * the AddNode and AddAttribute helpers, which create elements on the shared document field, and
 * then writes it to disk. Validate and Load reload that field from a file: Validate compares only
 * three root identity attributes, while Load rebuilds the model repository first and copies
 * settings into the registries only after cubes, measures and calculations loaded without a
 * recorded error. Because every helper works through the one document field, a Save, Load or
 * Validate has to finish before another one starts.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using Microsoft.Win32;

using Accelerator.Core.ExtensionModel;
using Accelerator.Core.PostModifiers;
using Accelerator.Registry;

namespace Accelerator.Utilities
{
    /// <summary>
    /// Singleton. The private constructor and the static instance mean every caller shares one
    /// object, and so one document field and one modifier.
    /// </summary>
    public class BIAProject
    {
        /// <summary>
        /// Created once by the static constructor and never reassigned, so Instance always returns
        /// the same object.
        /// </summary>
        private static BIAProject instance;
        /// <summary>
        /// Working document shared by Save, Load, Validate and every helper. Each of those three
        /// public methods replaces it with a new XmlDocument before using it, so AddNode and
        /// AddAttribute always act on whichever document was created last.
        /// </summary>
        private XmlDocument document;

       /// <summary>
       /// Consulted by BuildDimensionsXml for the company column template; key columns with that
       /// template's name are left out of the foreign and primary key lists.
       /// </summary>
       private AddCompanyModifier modifier = new AddCompanyModifier();
       /// <summary>
       /// Field initialisers run when the singleton is built in the static constructor. The product
       /// display name and the first company's ERP database are therefore read at the first use of
       /// this class, not at Save or Load time.
       /// </summary>
       private ExtensionDataSource mainDataSource = new ExtensionDataSource(GlobalsRegistry.Product.DisplayName, CompanyRegistry.Instance.Companies[0].ErpDatabase);

        /// <summary>
        /// Runs once, before the first access to any static member, so Instance is never null.
        /// </summary>
        static BIAProject()
        {
            instance = new BIAProject();
        }

        /// <summary>
        /// Private, so no other instance can be created and all state stays on the singleton.
        /// </summary>
        private BIAProject()
        {
        }

        public static BIAProject Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Writes a complete project file from the current registries and model repository. The
        /// name argument is used twice: as the root name attribute and as the path handed to
        /// document.Save at the end, so nothing reaches disk if any step throws before then. Child
        /// sections are appended in a fixed order: time, database, settings, optional display
        /// folders, dimensions, fact tables, calculated columns, optional data sources, and
        /// measures. The file lists them in that order.
        /// </summary>
        public void Save(string name, string version, bool includeSpecific)
        {
            // A new document on every call, so elements from an earlier Save, Load or Validate
            // never end up in this file.
            document = new XmlDocument();

            // Load and Validate look this element up by the exact name "biaproject", so renaming
            // it stops existing files from being read.
            XmlNode node = document.CreateElement("biaproject");

            document.AppendChild(node);

            AddAttribute("name", name, node);
            AddAttribute("version", version, node);
            // Local time in year-month-day hour:minute:second form with a 24-hour clock. Load does
            // not read it back.
            AddAttribute("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), node);
            // Validate compares this value, together with platform and productid, against the
            // running installation, and rejects a file in which any of the three differs.
            AddAttribute("verticalid", GlobalsRegistry.Instance.BusinessAreasProductId.ToString(), node);
            AddAttribute("platform", AcceleratorRegistry.Instance.PlatformName.ToString(), node);
            AddAttribute("platformversion", AcceleratorRegistry.Instance.PlatformVersion.ToString(), node);
            AddAttribute("build", GlobalsRegistry.VersionText, node);
            AddAttribute("productversion", GlobalsRegistry.Product.VersionName, node);
            AddAttribute("productid", GlobalsRegistry.Product.Id.ToString(), node);

            if(includeSpecific)
            {
                // Runs before the time section is added, so anything the helper appends to the
                // root comes before the time element and every later section. It receives the
                // whole document rather than the root node.
                SolutionSpecificProjectHelper.Instance.CreateSourceSystemBlob(document);
            }

            // Each setting is stored as a property element with name and value attributes. Load
            // finds it again with the XPath property[@name='...'], so the name strings here must
            // match the ones in Load exactly.
            XmlNode timeNode = AddNode("time", node);

            XmlNode useShiftedCalendar = AddNode("property", timeNode);
            AddAttribute("name", "useshiftedcalendar", useShiftedCalendar);
            // Booleans are written through ToString, giving "True" or "False".
            // GetAttributeValue<bool> in Load parses these back with Convert.ChangeType.
            AddAttribute("value", AcceleratorTimeRegistry.Instance.UseShiftedCalendar.ToString(), useShiftedCalendar);

            XmlNode shiftedMonths = AddNode("property", timeNode);
            AddAttribute("name", "shiftedmonths", shiftedMonths);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.ShiftedMonths.ToString(), shiftedMonths);

            XmlNode yearSincePeriodStart = AddNode("property", timeNode);
            AddAttribute("name", "yearssincestartyearoption", yearSincePeriodStart);
            // The property name differs from the registry member's name. Load looks up the same
            // "yearssincestartyearoption" string and assigns it to YearStartsOption.
            AddAttribute("value", AcceleratorTimeRegistry.Instance.YearStartsOption.ToString(), yearSincePeriodStart);

            XmlNode quarterFormat = AddNode("property", timeNode);
            AddAttribute("name", "quarterformatoption", quarterFormat);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.QuarterFormatOption.ToString(), quarterFormat);

            XmlNode weekFormat = AddNode("property", timeNode);
            AddAttribute("name", "weekformatoption", weekFormat);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.WeekFormatOption.ToString(), weekFormat);

            XmlNode monthFormat = AddNode("property", timeNode);
            AddAttribute("name", "monthformatoption", monthFormat);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.MonthFormatOption.ToString(), monthFormat);

            XmlNode dateFormat = AddNode("property", timeNode);
            AddAttribute("name", "dateformatoption", dateFormat);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.DateFormatOption.ToString(), dateFormat);

            XmlNode calYearFormat = AddNode("property", timeNode);
            AddAttribute("name", "calendaryearformatoption", calYearFormat);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.CalendarYearFormatOption.ToString(), calYearFormat);

            XmlNode calQuarterFormat = AddNode("property", timeNode);
            AddAttribute("name", "calendarquarterformatoption", calQuarterFormat);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.CalendarQuarterFormatOption.ToString(), calQuarterFormat);

            XmlNode calMonthFormat = AddNode("property", timeNode);
            AddAttribute("name", "calendarmonthformatoption", calMonthFormat);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.CalendarMonthFormatOption.ToString(), calMonthFormat);

            XmlNode calDateFormat = AddNode("property", timeNode);
            AddAttribute("name", "calendardateformatoption", calDateFormat);
            AddAttribute("value", AcceleratorTimeRegistry.Instance.CalendarDateFormatOption.ToString(), calDateFormat);

            // Database section: the names of the cube database, package, relational database and
            // job, plus file and log sizes. The sizes are written as integers, which Load parses
            // back with GetAttributeValue<int>.
            XmlNode databaseNode = AddNode("database", node);

            XmlNode cubeName = AddNode("property", databaseNode);
            AddAttribute("name", "cubename", cubeName);
            AddAttribute("value", GlobalsRegistry.Data.SsasDatabaseName, cubeName);

            XmlNode ssisName = AddNode("property", databaseNode);
            AddAttribute("name", "ssisname", ssisName);
            AddAttribute("value", GlobalsRegistry.Data.SsisTargetPackageName, ssisName);

            XmlNode dbName = AddNode("property", databaseNode);
            AddAttribute("name", "dbname", dbName);
            AddAttribute("value", GlobalsRegistry.Data.SsdeDatabaseName, dbName);

            XmlNode jobName = AddNode("property", databaseNode);
            AddAttribute("name", "jobname", jobName);
            AddAttribute("value", GlobalsRegistry.Instance.SssaJobName, jobName);

            XmlNode fileSize = AddNode("property", databaseNode);
            AddAttribute("name", "filesize", fileSize);
            AddAttribute("value", GlobalsRegistry.Data.SsdeDbSize.ToString(), fileSize);

            XmlNode logFileSize = AddNode("property", databaseNode);
            AddAttribute("name", "logsize", logFileSize);
            AddAttribute("value", GlobalsRegistry.Data.SsdeLogSize.ToString(), logFileSize);

            // Settings block that Load reads back under the same element name. Several of its
            // properties (navigation bar, backup, both merge options) receive defaults in Load
            // when an older file lacks them.
            XmlNode melmetixNode = AddNode("targitsettings", node);

            XmlNode createNewConnection = AddNode("property", melmetixNode);
            AddAttribute("name", "createnewconnection", createNewConnection);
            AddAttribute("value", GlobalsRegistry.Instance.AddNewConnection.ToString(), createNewConnection);

            XmlNode emconnectionname = AddNode("property", melmetixNode);
            AddAttribute("name", "emconnectionname", emconnectionname);
            AddAttribute("value", GlobalsRegistry.Instance.EMConnectionName, emconnectionname);

            XmlNode installSampleAnalysis = AddNode("property", melmetixNode);
            AddAttribute("name", "installsampleanalysis", installSampleAnalysis);
            AddAttribute("value", GlobalsRegistry.Instance.InstallSampleAnalysis.ToString(), installSampleAnalysis);

            XmlNode installNavigationBar = AddNode("property", melmetixNode);
            AddAttribute("name", "installnavigationbar", installNavigationBar);
            AddAttribute("value", GlobalsRegistry.Instance.InstallNavigationBar.ToString(), installNavigationBar);

            XmlNode backupMelmetix = AddNode("property", melmetixNode);
            AddAttribute("name", "backuptargit", backupMelmetix);
            AddAttribute("value", GlobalsRegistry.Instance.BackupMELMETIX.ToString(), backupMelmetix);

            XmlNode installSampleAnalysisFolder = AddNode("property", melmetixNode);
            AddAttribute("name", "installsampleanalysisfolder", installSampleAnalysisFolder);
            AddAttribute("value", GlobalsRegistry.Instance.InstallSampleAnalysisInFolder.ToString(), installSampleAnalysisFolder);

            XmlNode overwriteExistingAnalysis = AddNode("property", melmetixNode);
            AddAttribute("name", "overwriteexistinganalysis", overwriteExistingAnalysis);
            AddAttribute("value", GlobalsRegistry.Instance.OverwriteExistingAnalysis.ToString(), overwriteExistingAnalysis);

            XmlNode deleteExistingAnalysis = AddNode("property", melmetixNode);
            AddAttribute("name", "deleteexistinganalysis", deleteExistingAnalysis);
            AddAttribute("value", GlobalsRegistry.Instance.DeleteExistingAnalysis.ToString(), deleteExistingAnalysis);

            XmlNode mergeCubes = AddNode("property", melmetixNode);
            AddAttribute("name", "mergecubes", mergeCubes);
            AddAttribute("value", GlobalsRegistry.Instance.MergeCubes.ToString(), mergeCubes);

            XmlNode mergeCubesKeepBase = AddNode("property", melmetixNode);
            AddAttribute("name", "mergecubeskeepbase", mergeCubesKeepBase);
            AddAttribute("value", GlobalsRegistry.Instance.MergeCubesKeepBase.ToString(), mergeCubesKeepBase);

            // This property is written for only one product id. Load reads it under the same
            // condition, so files saved for other products never carry it.
            if (GlobalsRegistry.Product.Id == "dynamicsax")
            {
                XmlNode incrementalUpdate = AddNode("property", melmetixNode);
                AddAttribute("name", "incrementalupdate", incrementalUpdate);
                AddAttribute("value", GlobalsRegistry.Instance.IncrementalUpdate.ToString(), incrementalUpdate);
            }

            // The displayfolders section is written only when the repository holds at least one
            // folder. Load then finds no matching nodes and builds an empty fallback list.
            List<ExtensionDisplayFolder> displayFolders = SDEModelRepository.Instance.DisplayFolders();

            if(displayFolders.Count > 0)
            {
                XmlNode folderNode = AddNode("displayfolders", node);

                foreach(ExtensionDisplayFolder folder in displayFolders)
                {
                    XmlNode folderItem = AddNode("displayfolder", folderNode);
                    AddAttribute("name", folder.Name, folderItem);
                    AddAttribute("displayname", folder.DisplayName, folderItem);
                    AddAttribute("origin", folder.Origin.ToString(), folderItem);
                }
            }

            // Each shared dimension becomes a dimension element from SaveSharedDimension, followed
            // by a cubeusages child that lists how cubes use it. The cubeusages element is written
            // even when the dimension has no usages.
            XmlNode extensionDimensions = AddNode("extensiondimensions", node);

            foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
            {
                XmlNode cubeDimension = SaveSharedDimension(extensionDimensions, dimension);

                XmlNode cubeUsageNode = AddNode("cubeusages", cubeDimension);

                foreach(ExtensionCubeUsage cubeUsage in dimension.CubeUsages)
                {
                    SaveCubeUsage(cubeUsageNode, cubeUsage);
                }
            }

            // Fact tables are collected across all cubes, so a table used by two cubes produces
            // two facttable elements, each carrying its own cube name.
            XmlNode facttables = AddNode("facttables", node);

            foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
            {
                foreach(ExtensionTable table in cube.FactTables)
                {
                    // Tables without an ERP source table are skipped entirely and leave no
                    // element.
                    if(table.ErpSourceTable != null)
                    {
                        XmlNode tableNode = AddNode("facttable", facttables);
                        // Both erptablename and logicalname receive the source table's logical
                        // name.
                        AddAttribute("erptablename", table.ErpSourceTable == null ? "" : table.ErpSourceTable.LogicalName, tableNode);
                        AddAttribute("logicalname", table.ErpSourceTable == null ? "" : table.ErpSourceTable.LogicalName, tableNode);
                        AddAttribute("extendable", table.IsExtendable.ToString(), tableNode);
                        AddAttribute("origin", table.Origin.ToString(), tableNode);
                        AddAttribute("state", table.TableState.ToString(), tableNode);
                        AddAttribute("type", table.Type.ToString(), tableNode);
                        AddAttribute("cube", cube.Name, tableNode);

                        // Only tables with a DataSource get this attribute. The same pattern
                        // recurs for measures, cube usages and dimension tables, where a missing
                        // datasource attribute means the table is identified by its logical name
                        // alone.
                        if(table.DataSource != null)
                        {
                            AddAttribute("datasource", table.DataSource.Name, tableNode);
                        }
                    }
                }
            }

            // Two passes fill this one calccolumns element. The first covers the tables of the
            // first company's ERP database; the second covers the tables of every extra data
            // source, whose erptable elements also carry a datasource attribute.
            XmlNode calccolumns = AddNode("calccolumns", node);

            foreach (ErpTable table in CompanyRegistry.Instance.Companies[0].ErpDatabase.Tables)
            {
                // The erptable element is created lazily. i counts matching columns, so the
                // element appears at the first calculated or denormalised column, and a table with
                // neither kind produces no element at all.
                XmlNode tableNode = null;

                int i = 0;

                List<ErpColumn> columns = new List<ErpColumn>();

                // Denormalised columns come first, in execution order, followed by calculated
                // columns. Example: a table with two denormalised columns and one calculated
                // column yields one erptable holding two denormcolumn elements and then one
                // calccolumn.
                columns.AddRange(table.GetDenormalizedColumnsInExecutionOrder().ToArray());

                columns.AddRange(table.GetCalculatedColumns().ToArray());

                foreach (ErpColumn column in columns)
                {
                    // The combined list is filtered again by runtime type, so only these two
                    // column kinds are written and i counts only them.
                    if (column is ErpCalculatedColumn || column is ErpDenormalizedColumn)
                    {
                        if (i == 0)
                        {
                            tableNode = AddNode("erptable", calccolumns);
                            AddAttribute("name", table.LogicalName, tableNode);
                        }

                        if (column is ErpCalculatedColumn)
                        {
                            XmlNode erpColumnNode = AddNode("calccolumn", tableNode);
                            AddAttribute("name", column.Name, erpColumnNode);
                            // The expression is stored verbatim. The sourcecolumns child lists the
                            // ERP names of the columns the calculation depends on.
                            AddAttribute("expression", ((ErpCalculatedColumn)column).Expression, erpColumnNode);
                            XmlNode columnsNode = AddNode("sourcecolumns", erpColumnNode);
                            foreach (ExtensionColumn c in ((ErpCalculatedColumn)column).Columns)
                            {
                                XmlNode sourceNode = AddNode("sourcecolumn", columnsNode);
                                AddAttribute("name", c.ErpColumn.Name, sourceNode);
                            }
                        }
                        else if (column is ErpDenormalizedColumn)
                        {
                            XmlNode erpColumnNode = AddNode("denormcolumn", tableNode);
                            AddAttribute("name", column.Name, erpColumnNode);
                            AddAttribute("function", ((ErpDenormalizedColumn)column).Function.ToString(), erpColumnNode);

                            // A source table with a DataSource is written by its physical Name
                            // plus the data source name; otherwise it is written by its logical
                            // name. This matches how tables are identified elsewhere in the file.
                            if(((ErpDenormalizedColumn)column).FromTable.DataSource != null)
                            {
                                AddAttribute("datasource", ((ErpDenormalizedColumn)column).FromTable.DataSource.Name, erpColumnNode);
                                AddAttribute("fromtable", ((ErpDenormalizedColumn)column).FromTable.ErpSourceTable.Name, erpColumnNode);

                            }
                            else
                            {
                                AddAttribute("fromtable", ((ErpDenormalizedColumn)column).FromTable.ErpSourceTable.LogicalName, erpColumnNode);
                            }

                            // Each join key becomes a relation element with from and to column
                            // names and the operator's enum name from ToString.
                            AddAttribute("fromcolumn", ((ErpDenormalizedColumn)column).FromColumn.ErpColumn.Name, erpColumnNode);

                            XmlNode relationsNode = AddNode("relationcolumns", erpColumnNode);

                            foreach (ErpDenormalizationKeyPair keyPair in ((ErpDenormalizedColumn)column).KeyPairs)
                            {
                                XmlNode sourceNode = AddNode("relation", relationsNode);
                                AddAttribute("from", keyPair.JoinFromColumn.ErpColumn.Name, sourceNode);
                                AddAttribute("to", keyPair.JoinColumn.ErpColumn.Name, sourceNode);
                                AddAttribute("operator", keyPair.JoinOperator.ToString(), sourceNode);
                            }
                        }

                        i++;
                    }
                }
            }

            // Second pass, over every extra data source. Here columns come straight from
            // table.Columns in their stored order, and the table is named by Name rather than
            // LogicalName.
            foreach (ExtensionDataSource dataSource in SDEModelRepository.Instance.DataSources)
            {
                foreach(ErpTable table in dataSource.ErpDatabase.Tables)
                {
                    XmlNode tableNode = null;

                    int i = 0;

                    foreach (ErpColumn column in table.Columns)
                    {
                        if (column is ErpCalculatedColumn || column is ErpDenormalizedColumn)
                        {
                            // Same lazy creation as in the first pass. The erptable element
                            // appears only once a calculated or denormalised column is found, and
                            // it also carries the data source name.
                            if (i == 0)
                            {
                                tableNode = AddNode("erptable", calccolumns);
                                AddAttribute("name", table.Name, tableNode);
                                AddAttribute("datasource", dataSource.Name, tableNode);
                            }

                            if (column is ErpCalculatedColumn)
                            {
                                XmlNode erpColumnNode = AddNode("calccolumn", tableNode);
                                AddAttribute("name", column.Name, erpColumnNode);
                                AddAttribute("expression", ((ErpCalculatedColumn)column).Expression, erpColumnNode);
                                XmlNode columnsNode = AddNode("sourcecolumns", erpColumnNode);
                                foreach (ExtensionColumn c in ((ErpCalculatedColumn)column).Columns)
                                {
                                    XmlNode sourceNode = AddNode("sourcecolumn", columnsNode);
                                    AddAttribute("name", c.ErpColumn.Name, sourceNode);
                                }
                            }
                            else if (column is ErpDenormalizedColumn)
                            {
                                XmlNode erpColumnNode = AddNode("denormcolumn", tableNode);
                                AddAttribute("name", column.Name, erpColumnNode);
                                AddAttribute("function", ((ErpDenormalizedColumn)column).Function.ToString(), erpColumnNode);
                                
                                // Same rule as in the first pass. A DataSource on the source table
                                // selects the physical name plus datasource; otherwise the logical
                                // name is used.
                                if (((ErpDenormalizedColumn)column).FromTable.DataSource != null)
                                {
                                    AddAttribute("datasource", ((ErpDenormalizedColumn)column).FromTable.DataSource.Name, erpColumnNode);
                                    AddAttribute("fromtable", ((ErpDenormalizedColumn)column).FromTable.ErpSourceTable.Name, erpColumnNode);

                                }
                                else
                                {
                                    AddAttribute("fromtable", ((ErpDenormalizedColumn)column).FromTable.ErpSourceTable.LogicalName, erpColumnNode);
                                }
                                
                                AddAttribute("fromcolumn", ((ErpDenormalizedColumn)column).FromColumn.ErpColumn.Name, erpColumnNode);

                                XmlNode relationsNode = AddNode("relationcolumns", erpColumnNode);

                                foreach (ErpDenormalizationKeyPair keyPair in ((ErpDenormalizedColumn)column).KeyPairs)
                                {
                                    XmlNode sourceNode = AddNode("relation", relationsNode);
                                    AddAttribute("from", keyPair.JoinFromColumn.ErpColumn.Name, sourceNode);
                                    AddAttribute("to", keyPair.JoinColumn.ErpColumn.Name, sourceNode);
                                    AddAttribute("operator", keyPair.JoinOperator.ToString(), sourceNode);
                                }
                            }

                            i++;
                        }
                    }
                }
            }

            // The datasources element is written only when at least one data source exists.
            if(SDEModelRepository.Instance.DataSources.Count > 0)
            {
                XmlNode datasources = AddNode("datasources", node);

                foreach(ExtensionDataSource dataSource in SDEModelRepository.Instance.DataSources)
                {
                    XmlNode dataSourceNode = AddNode("datasource", datasources);

                    AddAttribute("name", dataSource.Name, dataSourceNode);

                    // Only ErpSqlServerDatabase and ErpExcelFileDatabase get a type and connection
                    // attributes. A data source backed by any other database type is written with
                    // just its name and mappings.
                    if(dataSource.ErpDatabase is ErpSqlServerDatabase)
                    {
                        AddAttribute("type", "mssql", dataSourceNode);
                        AddAttribute("server", ((ErpSqlServerDatabase)dataSource.ErpDatabase).ServerName, dataSourceNode);
                        AddAttribute("database", ((ErpSqlServerDatabase)dataSource.ErpDatabase).DatabaseName, dataSourceNode);
                        
                        // With Windows security only the flag is stored. Otherwise the user name
                        // and the password, passed through GlobalsRegistry.EncryptString, are
                        // written, so no credentials appear for integrated logins.
                        if(((ErpSqlServerDatabase)dataSource.ErpDatabase).WindowsSecurity)
                        {
                            AddAttribute("integratedsecurity", "True", dataSourceNode);
                        }
                        else
                        {
                            AddAttribute("integratedsecurity", "False", dataSourceNode);
                            AddAttribute("username", ((ErpSqlServerDatabase)dataSource.ErpDatabase).Username, dataSourceNode);
                            AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(((ErpSqlServerDatabase)dataSource.ErpDatabase).Password), dataSourceNode);
                        }

                    }
                    else if (dataSource.ErpDatabase is ERP_Database.Specific.ErpExcelFileDatabase)
                    {
                        AddAttribute("type", "excel", dataSourceNode);
                        AddAttribute("filename", ((ERP_Database.Specific.ErpExcelFileDatabase)dataSource.ErpDatabase).ExcelConnection, dataSourceNode);
                        // The header flag is written as "True" or "False" from bool.ToString.
                        AddAttribute("firstrowcolumnnames", ((ERP_Database.Specific.ErpExcelFileDatabase)dataSource.ErpDatabase).IsFirstRowHeader.ToString(), dataSourceNode);
                    }

                    // A mapping is written only when ReadTable finds its table in the data
                    // source's database. Mappings to tables it cannot find are dropped from the
                    // file.
                    if(dataSource.SourceMappings.Count > 0)
                    {
                        XmlNode mappings = AddNode("sourcemappings", dataSourceNode);

                        foreach(DataSourceTableMapping map in dataSource.SourceMappings)
                        {
                            if (dataSource.ErpDatabase.ReadTable(map.DataSourceTable) != null)
                            {
                                XmlNode mapping = AddNode("sourcemapping", mappings);
                                AddAttribute("type", map.Type.ToString(), mapping);
                                AddAttribute("table", map.DataSourceTable, mapping);
                                AddAttribute("value", map.MappingValue, mapping);
                            }
                        }

                    }

 
                }
            }

            // Every cube gets a cube element, even when it has no selected measures or
            // calculations.
            XmlNode extensionMeasures = AddNode("extensionmeasures", node);

            foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
            {
                XmlNode cubeNode = AddNode("cube", extensionMeasures);
                AddAttribute("name", cube.Name, cubeNode);
                AddAttribute("origin", cube.ExtensionCubeOrigion.ToString(), cubeNode);
                AddAttribute("displayname", cube.DisplayName, cubeNode);

                foreach (ExtensionSelectedMeasure measure in cube.SelectedExtensionMeasures)
                {
                    XmlNode measureNode = AddNode("measure", cubeNode);
                    AddAttribute("name", measure.Name, measureNode);
                    AddAttribute("displayname", measure.DisplayName, measureNode);
                    AddAttribute("format", measure.FormatString, measureNode);
                    AddAttribute("function", measure.Function, measureNode);
                    // sourcecolumn and sourcetable are the keys Load relies on. It finds the fact
                    // table by logical name and data source, then the column by name, so changing
                    // either form here breaks reloading.
                    AddAttribute("sourcecolumn", measure.SourceColumn.Name, measureNode);
                    AddAttribute("sourcetable", measure.SourceTable.ErpSourceTable.LogicalName, measureNode);
                    AddAttribute("visible", measure.Visible.ToString(), measureNode);
                    if(measure.DisplayFolder != null)
                    {
                        AddAttribute("displayfolder", measure.DisplayFolder.Name, measureNode);
                    }
                    
                    // Written only for measures whose source table has a DataSource. On load, a
                    // missing attribute means the table is looked up without a data source.
                    if (measure.SourceTable.DataSource != null)
                    {
                        AddAttribute("datasource", measure.SourceTable.DataSource.Name, measureNode);
                    }
                }

                foreach (UserDefinedCalculation calculation in cube.SelectedExtensionCalculations)
                {
                    XmlNode calculationNode = AddNode("calculation", cubeNode);
                    AddAttribute("name", calculation.Name, calculationNode);
                    AddAttribute("format", calculation.FormatString, calculationNode);
                    AddAttribute("displayname", calculation.DisplayName, calculationNode);
                    AddAttribute("expression", calculation.Expression, calculationNode);

                    if(calculation.DisplayFolder != null)
                    {
                        AddAttribute("displayfolder", calculation.DisplayFolder.Name, calculationNode);
                    }

                    XmlNode measuresNode = AddNode("measures", calculationNode);
                    // Calculations refer to measures by name only, each as the inner text of a
                    // measure element.
                    foreach (string measure in calculation.MeasureNames)
                    {
                        AddNode("measure", measuresNode).InnerText = measure;
                    }
                }
            }

            // The same name used for the root attribute is the output path, and an existing file
            // at that path is overwritten.
            document.Save(name);
        }

        /// <summary>
        /// Writes one cubeusage element with the cube, cube dimension and fact table it links. It
        /// adds the via-dimension when the usage goes through another dimension, and a join element
        /// listing the source table's join columns.
        /// </summary>
        private XmlNode SaveCubeUsage(XmlNode parentNode, ExtensionCubeUsage cubeUsage)
        {
            XmlNode cubeUsageNode = AddNode("cubeusage", parentNode);
            AddAttribute("usage", cubeUsage.UsageType.ToString(), cubeUsageNode);
            AddAttribute("cube", cubeUsage.Cube.Name, cubeUsageNode);
            AddAttribute("cubedimension", cubeUsage.CubeDimension.Name, cubeUsageNode);
            AddAttribute("facttable", cubeUsage.FactTable.ErpSourceTable.LogicalName, cubeUsageNode);

            if(cubeUsage.FactTable.DataSource != null)
            {
                AddAttribute("datasource", cubeUsage.FactTable.DataSource.Name, cubeUsageNode);
            }

            // localdimension is written only for ViaDimension usages; other usage types never read
            // ViaDimension.
            if(cubeUsage.UsageType == ViaUsageType.ViaDimension)
            {
                AddAttribute("localdimension", cubeUsage.ViaDimension.Name, cubeUsageNode);
            }

            XmlNode joinHeadNode = AddNode("join", cubeUsageNode);

            XmlNode tableJoinNode = AddNode("table", joinHeadNode);
            AddAttribute("sourceerpname", cubeUsage.Join.SourceTable.ErpSourceTable.LogicalName, tableJoinNode);

            // As with fact tables, the join's source table names its data source only when it has
            // one.
            if (cubeUsage.Join.SourceTable.DataSource != null)
            {
                AddAttribute("datasource", cubeUsage.Join.SourceTable.DataSource.Name, tableJoinNode);
            }

            int i = 0;
            // Columns that have an ERP column are written by that column's name. Columns without
            // one are written by their own name only for one product id, and only when the
            // upper-cased name is DATAAREAID, or PARTITION when the product generation is above 2.
            // All other unmapped columns are left out. Example: an unmapped column named
            // "Partition" is kept for generation 3 and dropped for generation 2.
            foreach (ExtensionColumn column in cubeUsage.Join.SourceColumns)
            {
                if (column.ErpColumn != null)
                {
                    XmlNode columnJoinNode = AddNode("columnjoin", tableJoinNode);
                    AddAttribute("sourceerpcolumn", column.ErpColumn.Name, columnJoinNode);
                }
                else if (GlobalsRegistry.Product.Id == "dynamicsax")
                {
                    if (column.Name.ToUpper() == "DATAAREAID" || (GlobalsRegistry.Product.Generation > 2 && column.Name.ToUpper() == "PARTITION"))
                    {
                        XmlNode columnJoinNode = AddNode("columnjoin", tableJoinNode);
                        AddAttribute("sourceerpcolumn", column.Name, columnJoinNode);
                    }
                }

                i++;
            }

            return cubeUsageNode;
        }


        /// <summary>
        /// Writes the dimension's identity attributes, then a schema tree rooted at the key
        /// attribute table when that table has an ERP source, then its selected attributes and
        /// hierarchies. The display name is stored only for user-created dimensions.
        /// </summary>
        private XmlNode SaveSharedDimension(XmlNode extensionDimensionsNode, ExtensionSharedDimension dimension)
        {
            XmlNode sharedDimensionNode = AddNode("dimension", extensionDimensionsNode);
            AddAttribute("name", dimension.Name, sharedDimensionNode);
            AddAttribute("origin", dimension.DimensionOrigin.ToString(), sharedDimensionNode);
            AddAttribute("axshared", dimension.AXSharedDimension.ToString(), sharedDimensionNode);
            AddAttribute("type", dimension.DimensionType.ToString(), sharedDimensionNode);

            if(dimension.DimensionOrigin == ExtensionOrigin.UserCreated)
            {
                AddAttribute("displayname", dimension.DisplayName, sharedDimensionNode);
            }

            // Without an ERP source table the dimension gets no schema element, but its attributes
            // and hierarchies are still written.
            if(dimension.KeyAttributeTable.ErpSourceTable != null)
            {
                XmlNode schemaNode = AddNode("schema", sharedDimensionNode);

                XmlNode tableNode = AddNode("table", schemaNode);
                AddAttribute("name", dimension.KeyAttributeTable.ErpSourceTable.LogicalName, tableNode);
                AddAttribute("id", dimension.KeyAttributeTable.ErpSourceTable.Id.ToString(), tableNode);
                if(dimension.KeyAttributeTable.DataSource != null)
                {
                    AddAttribute("datasource", dimension.KeyAttributeTable.DataSource.Name, tableNode);
                }

                // Starts the recursive walk of relations from the key attribute table. Each
                // reachable table is nested inside the table that joins to it.
                BuildDimensionsXml(tableNode, dimension.KeyAttributeTable, dimension); 
            }

            BuildSelectedDimensionAttributes(sharedDimensionNode, dimension);
            BuildSelectedDimensionHierarchies(sharedDimensionNode, dimension);

            return sharedDimensionNode;
        }

        /// <summary>
        /// Writes one extensionattribute element per selected attribute. It holds the attribute's
        /// table, its columns typed as calc, denorm or source, an optional enum list and order-by
        /// column, and the name of its extension dimension.
        /// </summary>
        private void BuildSelectedDimensionAttributes(XmlNode parent, ExtensionSharedDimension dimension)
        {
            foreach(ExtensionAttribute attr in dimension.SelectedExtensionAttributes)
            {
                XmlNode attrNode = AddNode("extensionattribute", parent);
                AddAttribute("name", attr.Name, attrNode);
                AddAttribute("displayname", attr.DisplayName, attrNode);
                AddAttribute("type", attr.UsageType.ToString(), attrNode);
                AddAttribute("visible", attr.Visible.ToString(), attrNode);

                // The data source test is made on SpecificExtensionTable, but the table name is
                // taken from attr.Table: its Name when a data source exists, otherwise its
                // LogicalName.
                if(attr.SpecificExtensionTable.DataSource != null)
                {
                    AddAttribute("datasource", attr.SpecificExtensionTable.DataSource.Name, attrNode);
                    AddAttribute("erptable", attr.Table.Name, attrNode);
                }
                else
                {
                    AddAttribute("erptable", attr.Table.LogicalName, attrNode);
                }


                if (attr.DisplayFolder != null)
                {
                    AddAttribute("displayfolder", attr.DisplayFolder.Name, attrNode);
                }

                XmlNode columnsNode = AddNode("columns", attrNode);

                foreach (ExtensionColumn column in attr.Columns)
                {
                    XmlNode columnNode = AddNode("column", columnsNode);
                    AddAttribute("name", column.ErpColumn.Name, columnNode);
                    // The column type comes from the ERP column's runtime type. Calculated is
                    // tested before denormalised, and every other type is written as "source".
                    if (column.ErpColumn is ErpCalculatedColumn)
                    {
                        AddAttribute("type", "calc", columnNode);
                    }
                    else if (column.ErpColumn is ErpDenormalizedColumn)
                    {
                        AddAttribute("type", "denorm", columnNode);
                    }
                    else
                    {
                        AddAttribute("type", "source", columnNode);
                    }
                }

                // The enums element is written only for a non-null, non-empty list, and always
                // with enabled set to "true". Each item contributes its id and text.
                if(attr.Enums != null && attr.Enums.Count() > 0)
                {
                    XmlNode enums = AddNode("enums", attrNode);
                    AddAttribute("enabled", "true", enums);
                    foreach(EnumItem item in attr.Enums)
                    {
                        XmlNode enumNode = AddNode("enum", enums);
                        AddAttribute("id", item.id.ToString(), enumNode);
                        AddAttribute("text", item.value, enumNode);
                    }
                }

                // orderby needs both an order-by column and its ERP column; if either is missing
                // the element is omitted. Its type follows the same calc, denorm or source rule as
                // the columns above.
                if(attr.OrderByColumn != null && attr.OrderByColumn.ErpColumn != null)
                {
                    XmlNode orderByNode = AddNode("orderby", attrNode);
                    AddAttribute("name", attr.OrderByColumn.ErpColumn.Name, orderByNode);
                    if (attr.OrderByColumn.ErpColumn is ErpCalculatedColumn)
                    {
                        AddAttribute("type", "calc", orderByNode);
                    }
                    else if (attr.OrderByColumn.ErpColumn is ErpDenormalizedColumn)
                    {
                        AddAttribute("type", "denorm", orderByNode);
                    }
                    else
                    {
                        AddAttribute("type", "source", orderByNode);
                    }
                }

                // Written last, after the child elements, though as an attribute its position in
                // the file does not depend on that.
                AddAttribute("extensiondimension", attr.ExtensionDimension.Name, attrNode);
            }
        }

        /// <summary>
        /// Writes one element per selected hierarchy. Levels are kept only as attribute names, in
        /// the order item.Levels yields them.
        /// </summary>
        private void BuildSelectedDimensionHierarchies(XmlNode parent, ExtensionSharedDimension dimension)
        {
            foreach(ExtensionHierarchy item in dimension.SelectedExtensionHierarchies)
            {
                XmlNode hierarchyNode = AddNode("extensionhierarchy", parent);
                AddAttribute("name", item.Name, hierarchyNode);
                AddAttribute("displayname", item.DisplayName, hierarchyNode);

                if(item.DisplayFolder != null)
                {
                    AddAttribute("displayfolder", item.DisplayFolder.Name, hierarchyNode);
                }

                XmlNode levelsNode = AddNode("levels", hierarchyNode);

                foreach(string level in item.Levels)
                {
                    XmlNode levelNode = AddNode("level", levelsNode);
                    AddAttribute("attributename", level, levelNode);
                }
            }
        }

        /// <summary>
        /// Recursively writes the relation tree below one table. Only joins whose source table
        /// matches table by logical name and by DataSource are written here. Each written join
        /// becomes a relation element holding the foreign key columns and the destination table
        /// with its primary key columns, and the same search then repeats from the destination
        /// table. Example: with joins A to B and B to C, calling this for A writes B inside A's
        /// relations and C inside B's.
        /// </summary>
        private void BuildDimensionsXml(XmlNode parent, ExtensionTable table, ExtensionSharedDimension dimension)
        {
            XmlNode relationsNode = AddNode("relations", parent);

            foreach (ExtensionJoin join in dimension.Relations)
            {
                // DataSource is compared by reference. Two tables with a null DataSource count as
                // the same source, while two distinct data source objects with the same name do
                // not.
                if (join.SourceTable.ErpSourceTable.LogicalName == table.ErpSourceTable.LogicalName && join.SourceTable.DataSource == table.DataSource)
                {
                    XmlNode relationNode = AddNode("relation", relationsNode);

                    XmlNode fkNode = AddNode("foreignkey", relationNode);

                    foreach (ExtensionColumn key in join.SourceColumns)
                    {
                        // A key column whose name equals the company column template's name is
                        // skipped; when there is no template, every key column is written. The
                        // same rule applies to the primary key columns below.
                        if (modifier.GetCompanyColumnTemplate() == null || (modifier.GetCompanyColumnTemplate() != null && modifier.GetCompanyColumnTemplate().Name != key.Name))
                        {
                            XmlNode columnNode = AddNode("column", fkNode);
                            AddAttribute("name", key.ErpColumn.Name, columnNode);
                        }
                    }

                    XmlNode tableNode = AddNode("table", relationNode);
                    AddAttribute("name", join.DestinationTable.ErpSourceTable.LogicalName, tableNode);
                    AddAttribute("id", join.DestinationTable.ErpSourceTable.Id.ToString(), tableNode);

                    if (join.DestinationTable.DataSource != null)
                    {
                        AddAttribute("datasource", join.DestinationTable.DataSource.Name, tableNode);
                    }

                    XmlNode pkNode = AddNode("primarykey", tableNode);

                    foreach (ExtensionColumn key in join.DestinationColumns)
                    {
                        if (modifier.GetCompanyColumnTemplate() == null || (modifier.GetCompanyColumnTemplate() != null && modifier.GetCompanyColumnTemplate().Name != key.Name))
                        {
                            XmlNode columnNode = AddNode("column", pkNode);
                            AddAttribute("name", key.ErpColumn.Name, columnNode);
                        }
                    }

                    // Recursion continues from the destination table, with its new table element
                    // as the parent.
                    BuildDimensionsXml(tableNode, join.DestinationTable, dimension);
                }
            }
        }

        /// <summary>
        /// Returns true only when the file loads as XML and its platform, verticalid and productid
        /// attributes equal the running installation's values. Any exception turns into false: a
        /// missing file, malformed XML, a missing root element or a missing attribute. As a side
        /// effect it replaces the shared document field.
        /// </summary>
        public bool Validate(string path)
        {
            bool isValid = true;

            try
            {
                document = new XmlDocument();
                // With the resolver set to null, the loader does not fetch external resources,
                // such as DTDs, that the file refers to.
                document.XmlResolver = null;

                document.Load(path);

                XmlNode root = document.SelectSingleNode("biaproject");

                if(GetAttributeValue<string>("platform", root) != AcceleratorRegistry.Instance.PlatformName.ToString() || GetAttributeValue<string>("verticalid", root) != GlobalsRegistry.Instance.BusinessAreasProductId.ToString() || GetAttributeValue<string>("productid", root) != GlobalsRegistry.Product.Id.ToString())
                {
                    isValid = false;
                }
            }
            catch
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Reads a project file and applies it. First every setting node is looked up, then the
        /// repository rebuilds cubes and dimensions from the root, then measures and calculations
        /// are attached to those cubes. Only then are the time and global registries overwritten.
        /// An error recorded before that last step leaves the registries untouched; an exception
        /// during it, such as a missing required property, can leave them partly updated before the
        /// catch clears the repository.
        /// </summary>
        public ErrorObject Load(string path)
        {
            try
            {
                document = new XmlDocument();
                document.XmlResolver = null;

                document.Load(path);

                XmlNode root = document.SelectSingleNode("biaproject");

                XmlNode timeNode = GetNode("time", root);

                // A missing property comes back as null, and a required one then throws only when
                // its value is read below. A missing time element, however, throws here already,
                // because timeNode itself is null.
                XmlNode useShiftedCalendar = GetNode("property", "useshiftedcalendar", timeNode);
                XmlNode shiftedMonths = GetNode("property", "shiftedmonths", timeNode);
                XmlNode yearSincePeriodStart = GetNode("property", "yearssincestartyearoption", timeNode);
                XmlNode quarterFormatOption = GetNode("property", "quarterformatoption", timeNode);
                XmlNode weekFormatOption = GetNode("property", "weekformatoption", timeNode);
                // An older file without monthformatoption falls back to the quarterformatoption
                // property, so MonthFormatOption then receives the quarter format value.
                XmlNode monthFormatOption = GetNode("property", "monthformatoption", timeNode) ?? GetNode("property", "quarterformatoption", timeNode);
                XmlNode dateFormatOption = GetNode("property", "dateformatoption", timeNode);
                XmlNode calYearFormat = GetNode("property", "calendaryearformatoption", timeNode);
                XmlNode calQuarterFormat = GetNode("property", "calendarquarterformatoption", timeNode);
                XmlNode calMonthFormat = GetNode("property", "calendarmonthformatoption", timeNode);
                XmlNode calDateFormat = GetNode("property", "calendardateformatoption", timeNode);

                XmlNode databaseNode = GetNode("database", root);

                XmlNode cubeName = GetNode("property", "cubename", databaseNode);
                XmlNode ssisName = GetNode("property", "ssisname", databaseNode);
                XmlNode sqlDbName = GetNode("property", "dbname", databaseNode);
                XmlNode jobName = GetNode("property", "jobname", databaseNode);
                XmlNode fileSize = GetNode("property", "filesize", databaseNode);
                XmlNode logFileSize = GetNode("property", "logsize", databaseNode);

                XmlNode melmetixSettingsNode = GetNode("targitsettings", root);

                XmlNode createNewConnection = GetNode("property", "createnewconnection", melmetixSettingsNode);
                XmlNode emConnectionName = GetNode("property", "emconnectionname", melmetixSettingsNode);
                XmlNode installSampleAnalysis = GetNode("property", "installsampleanalysis", melmetixSettingsNode);
                XmlNode installNavigationBar = GetNode("property", "installnavigationbar", melmetixSettingsNode);
                XmlNode backupMelmetix = GetNode("property", "backuptargit", melmetixSettingsNode);
                XmlNode installSampleanalysisFolder = GetNode("property", "installsampleanalysisfolder", melmetixSettingsNode);
                XmlNode overwriteExistingAnalysis = GetNode("property", "overwriteexistinganalysis", melmetixSettingsNode);
                XmlNode deleteExistingAnalysis = GetNode("property", "deleteexistinganalysis", melmetixSettingsNode);
                XmlNode mergeCubes = GetNode("property", "mergecubes", melmetixSettingsNode);
                XmlNode mergeCubesKeepBase = GetNode("property", "mergecubeskeepbase", melmetixSettingsNode);

                // Stays null for other product ids, so their incremental update setting is left
                // unchanged.
                XmlNode incrementalUpdate = null;

                if (GlobalsRegistry.Product.Id == "dynamicsax")
                {
                    incrementalUpdate = GetNode("property", "incrementalupdate", melmetixSettingsNode);
                }

                // The repository rebuilds its cubes and dimensions from the root. Measures and
                // calculations are read only when it reports no error, since they are attached to
                // cubes that are looked up by name afterwards.
                ErrorObject result = SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(root);

                if (result.Error == false)
                {
                    XmlNode extensionMeasuresNode = root.SelectSingleNode("extensionmeasures");

                    if (extensionMeasuresNode != null)
                    {
                        // A cube named in the file but not found in the repository is skipped
                        // silently, together with its measures and calculations.
                        foreach (XmlNode cubeNode in extensionMeasuresNode.SelectNodes("cube"))
                        {
                            ExtensionCube cube = SDEModelRepository.Instance.FindCube(cubeNode.Attributes["name"].Value);

                            if (cube != null)
                            {
                                // Fallback folders built from the displayfolders section and
                                // marked UserCreated. They are used when the repository has no
                                // folder of the requested name, and the list is rebuilt for every
                                // cube.
                                List<ExtensionDisplayFolder> displayFolderList = new List<ExtensionDisplayFolder>();
                                foreach (XmlNode folder in root.SelectNodes("displayfolders/displayfolder"))
                                {
                                    ExtensionDisplayFolder df = new ExtensionDisplayFolder(folder.Attributes["name"].Value, folder.Attributes["displayname"].Value);
                                    df.Origin = ExtensionOrigin.UserCreated;
                                    displayFolderList.Add(df);
                                }

                                foreach (XmlNode measureNode in cubeNode.SelectNodes("measure"))
                                {
                                    string name = measureNode.Attributes["name"].Value;
                                    string displayname = measureNode.Attributes["displayname"].Value;
                                    string function = measureNode.Attributes["function"].Value;
                                    string format = measureNode.Attributes["format"].Value;
                                    string sourceTable = measureNode.Attributes["sourcetable"].Value;
                                    string sourceColumn = measureNode.Attributes["sourcecolumn"].Value;

                                    ExtensionDisplayFolder displayFolder = null;

                                    XmlAttribute displayFolderAttribute = measureNode.Attributes["displayfolder"];

                                    if(displayFolderAttribute != null)
                                    {
                                        var folderName = displayFolderAttribute.Value;
                                        displayFolder = SDEModelRepository.Instance.GetDisplayFolderByName(folderName);

                                        if(displayFolder == null)
                                        {
                                            try
                                            {
                                                // Single throws when no folder, or more than one,
                                                // has this name. The empty catch then leaves
                                                // displayFolder null, so the measure loads without a
                                                // folder.
                                                displayFolder = displayFolderList.Single(s => s.Name == folderName);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }

                                    ExtensionDataSource dataSource = null;

                                    XmlAttribute dataSourceAttr = measureNode.Attributes["datasource"];

                                    if(dataSourceAttr != null)
                                    {
                                        // A datasource name the repository does not know replaces
                                        // result with a new ErrorObject and leaves only this
                                        // cube's measure loop. Later cubes are still visited.
                                        dataSource = SDEModelRepository.Instance.GetDataSourceByName(dataSourceAttr.Value);

                                        if(dataSource == null)
                                        {
                                            // Indicate that project is old format and requires setup of connection and datasources from old solution
                                            result = new ErrorObject("");
                                            break;
                                        }
                                    }

                                    XmlAttribute visibleAttr = measureNode.Attributes["visible"];
                                    // A missing visible attribute means visible. Otherwise only
                                    // the exact text "True", which bool.ToString produced on save,
                                    // counts as visible; for example "true" in lower case gives
                                    // false.
                                    bool visible = visibleAttr == null ? true : visibleAttr.Value == "True" ? true : false;

                                    // The lookup uses the logical name together with the data
                                    // source, which is null when the measure has no datasource
                                    // attribute. This mirrors what Save wrote in sourcetable and
                                    // datasource.
                                    ExtensionTable erpTable = cube.FindExtensionFactTableByLogicalName(sourceTable, dataSource);

                                    if (erpTable != null)
                                    {
                                        // An unknown column is skipped silently. An unknown fact
                                        // table, handled in the else branch, instead records an
                                        // error and ends the measure loop.
                                        ErpColumn erpColumn = erpTable.ErpSourceTable.FindColumn(sourceColumn);

                                        if (erpColumn != null)
                                        {
                                            ExtensionSelectedMeasure selMeasure = new ExtensionSelectedMeasure()
                                            {
                                                Name = name,
                                                DisplayName = displayname,
                                                Cube = cube,
                                                FormatString = format,
                                                Function = function,
                                                SourceColumn = erpColumn,
                                                SourceTable = erpTable,
                                                Visible = visible,
                                                DisplayFolder = displayFolder
                                            };

                                            cube.SelectedExtensionMeasures.Add(selMeasure);
                                        }

                                    }
                                    else
                                    {
                                        // Indicate that project is old format and requires setup of connection and datasources from old solution
                                        result = new ErrorObject("");
                                        break;
                                    }
                                }

                                // Calculations of this cube are read only while no error is
                                // recorded. After a failure in one cube, later cubes still get
                                // their measures read but no calculations.
                                if (result.Error == false)
                                {
                                    foreach (XmlNode calculationNode in cubeNode.SelectNodes("calculation"))
                                    {
                                        ExtensionDisplayFolder displayFolder = null;

                                        XmlAttribute displayFolderAttribute = calculationNode.Attributes["displayfolder"];

                                        if(displayFolderAttribute != null)
                                        {
                                            var folderName = displayFolderAttribute.Value;
                                            displayFolder = SDEModelRepository.Instance.GetDisplayFolderByName(folderName);

                                            if(displayFolder == null)
                                            {
                                                try
                                                {
                                                    // Same fallback as for measures. Zero or several
                                                    // matches leave the calculation without a folder.
                                                    displayFolder = displayFolderList.Single(s => s.Name == folderName);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }


                                        // These four attributes are required. A missing one
                                        // throws, and the outer catch resets the repository.
                                        string name = calculationNode.Attributes["name"].Value;
                                        string displayname = calculationNode.Attributes["displayname"].Value;
                                        string format = calculationNode.Attributes["format"].Value;
                                        string expression = calculationNode.Attributes["expression"].Value;

                                        var extensionCalculation = new UserDefinedCalculation()
                                        {
                                            Name = name,
                                            DisplayName = displayname,
                                            FormatString = format,
                                            Expression = expression,
                                            DisplayFolder = displayFolder,
                                        };

                                        foreach (XmlNode measureNode in calculationNode.SelectNodes("measures/measure"))
                                        {
                                            // Measure names are kept as plain text and are not
                                            // checked against the cube's measures here.
                                            extensionCalculation.MeasureNames.Add(measureNode.InnerText);
                                        }

                                        cube.SelectedExtensionCalculations.Add(extensionCalculation);
                                    }
                                }
                            }
                        }
                    }
                }

                // Indicate that project is old format and requires setup of connection and datasources from old solution
                if (result.Error)
                {
                    // Resets the repository's cubes and dimensions, as the catch block does, and
                    // returns the error before any registry setting is changed.
                    SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(null);
                    return result;
                }
                // From here on values are written into the registries. These properties are
                // required, so a missing node or attribute throws into the catch with the
                // registries already partly updated.
                AcceleratorTimeRegistry.Instance.UseShiftedCalendar = GetAttributeValue<bool>("value", useShiftedCalendar);
                AcceleratorTimeRegistry.Instance.ShiftedMonths = GetAttributeValue<int>("value", shiftedMonths);
                AcceleratorTimeRegistry.Instance.YearStartsOption = GetAttributeValue<int>("value", yearSincePeriodStart);
                AcceleratorTimeRegistry.Instance.QuarterFormatOption = GetAttributeValue<int>("value", quarterFormatOption);

                // The week format is optional. When it is absent, the registry keeps its current
                // value rather than receiving a default.
                if (weekFormatOption != null)
                {
                    AcceleratorTimeRegistry.Instance.WeekFormatOption = GetAttributeValue<int>("value", weekFormatOption);
                }
                AcceleratorTimeRegistry.Instance.MonthFormatOption = GetAttributeValue<int>("value", monthFormatOption);
                AcceleratorTimeRegistry.Instance.DateFormatOption = GetAttributeValue<int>("value", dateFormatOption);

                AcceleratorTimeRegistry.Instance.CalendarYearFormatOption = GetAttributeValue<int>("value", calYearFormat);
                AcceleratorTimeRegistry.Instance.CalendarQuarterFormatOption = GetAttributeValue<int>("value", calQuarterFormat);
                AcceleratorTimeRegistry.Instance.CalendarMonthFormatOption = GetAttributeValue<int>("value", calMonthFormat);
                AcceleratorTimeRegistry.Instance.CalendarDateFormatOption = GetAttributeValue<int>("value", calDateFormat);

                GlobalsRegistry.Data.SsasDatabaseName = GetAttributeValue<string>("value", cubeName);
                GlobalsRegistry.Data.SsisTargetPackageName = GetAttributeValue<string>("value", ssisName);
                GlobalsRegistry.Data.SsdeDatabaseName = GetAttributeValue<string>("value", sqlDbName);
                GlobalsRegistry.Instance.SssaJobName = GetAttributeValue<string>("value", jobName);
                GlobalsRegistry.Data.SsdeDbSize = GetAttributeValue<int>("value", fileSize);
                GlobalsRegistry.Data.SsdeLogSize = GetAttributeValue<int>("value", logFileSize);

                GlobalsRegistry.Instance.AddNewConnection = GetAttributeValue<bool>("value", createNewConnection);
                GlobalsRegistry.Instance.EMConnectionName = GetAttributeValue<string>("value", emConnectionName);
                GlobalsRegistry.Instance.InstallSampleAnalysis = GetAttributeValue<bool>("value", installSampleAnalysis);
                // Optional settings that older files lack get fixed defaults: navigation bar,
                // merge cubes and merge keep-base default to false, and backup defaults to true.
                GlobalsRegistry.Instance.InstallNavigationBar = installNavigationBar == null ? false : GetAttributeValue<bool>("value", installNavigationBar);
                GlobalsRegistry.Instance.BackupMELMETIX = backupMelmetix == null ? true : GetAttributeValue<bool>("value", backupMelmetix);
                GlobalsRegistry.Instance.InstallSampleAnalysisInFolder = GetAttributeValue<bool>("value", installSampleanalysisFolder);
                GlobalsRegistry.Instance.OverwriteExistingAnalysis = GetAttributeValue<bool>("value", overwriteExistingAnalysis);
                GlobalsRegistry.Instance.DeleteExistingAnalysis = GetAttributeValue<bool>("value", deleteExistingAnalysis);
                GlobalsRegistry.Instance.MergeCubes = mergeCubes == null ? false : GetAttributeValue<bool>("value", mergeCubes);
                GlobalsRegistry.Instance.MergeCubesKeepBase = mergeCubesKeepBase == null ? false : GetAttributeValue<bool>("value", mergeCubesKeepBase);

                // Assigned only when the node was found, which needs the matching product id.
                // Otherwise the current registry value stays.
                if(incrementalUpdate != null)
                {
                    GlobalsRegistry.Instance.IncrementalUpdate = incrementalUpdate == null ? true : GetAttributeValue<bool>("value", incrementalUpdate);
                }

                // Set only on the success path, after every setting has been applied.
                GlobalsRegistry.Instance.LoadedFromProject = true;

                return new ErrorObject();
            }
            catch (Exception e)
            {
                // Reset all cubes and dimensions so creation has to be restarted from beginning
                SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(null);

                // Reports the inner exception when there is one, otherwise the exception itself,
                // as its full ToString text including the stack trace.
                return new ErrorObject((e.InnerException ?? e).ToString());
            }
        }

        /// <summary>
        /// Creates the element on the shared document field. The parent must belong to that same
        /// document, which holds as long as no other public method replaces the field during a
        /// build.
        /// </summary>
        private XmlNode AddNode(string name, XmlNode parent)
        {
            XmlNode node = document.CreateElement(name);

            parent.AppendChild(node);

            return node;
        }

        /// <summary>
        /// The value is stored as given, and XmlDocument escapes special characters when the file
        /// is written. Expressions and names containing quotes or angle brackets therefore survive
        /// the round trip.
        /// </summary>
        private void AddAttribute(string name, string value, XmlNode parent)
        {
            XmlAttribute attribute = document.CreateAttribute(name);
            attribute.Value = value;
            parent.Attributes.Append(attribute);
        }

        /// <summary>
        /// Returns the raw attribute text. It throws when the attribute is missing, because the
        /// indexer then yields null.
        /// </summary>
        private string GetAttributeValue(string name, XmlNode parent)
        {
            return parent.Attributes[name].Value;
        }

        /// <summary>
        /// Converts the attribute text with Convert.ChangeType, so "True" or "False" become bool
        /// and digit strings become int. A missing attribute or a null parent throws a
        /// NullReferenceException, and text that cannot be parsed throws a FormatException.
        /// </summary>
        public T GetAttributeValue<T>(string name, XmlNode parent)
        {
            return (T)Convert.ChangeType(parent.Attributes[name].Value, typeof(T)); ;
        }

        /// <summary>
        /// Returns the first child matching the XPath, or null when none matches.
        /// </summary>
        private XmlNode GetNode(string name, XmlNode parent)
        {
            return parent.SelectSingleNode(name);
        }

        private XmlNode GetNode(string name, string nameCondition, XmlNode parent)
        {
            return parent.SelectSingleNode(name + "[@name='" + nameCondition + "']");
        }

        /// <summary>
        /// Copies the SelectNodes matches, in document order, into a new List that the caller owns.
        /// </summary>
        private List<XmlNode> GetNodes(string name, XmlNode parent)
        {
            List<XmlNode> nodeList = new List<XmlNode>();

            foreach (XmlNode node in parent.SelectNodes(name))
            {
                nodeList.Add(node);
            }

            return nodeList;
        }
    }
}
