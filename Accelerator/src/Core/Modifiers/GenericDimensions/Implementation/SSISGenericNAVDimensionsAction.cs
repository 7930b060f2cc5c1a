/*
 * Turns the user's generic NAV dimension choices into SQL scripts and quality-check settings on
 * tasks of an SSIS package that is already loaded. Execute runs the steps in a fixed order, and
 * each step runs only if the one before it returned Success. If any dimension links exist, it
 * first rewrites the truncate script, then the load-and-update script, then the referential
 * checks. For LSBI versions that have checked variants, it then appends to the truncate script and
 * adds item-variant checks. Each step finds its task by name through SsisPackageWrapper.Instance
 * and reads its input from GenericNAVDimensionRepository.Instance.
 */
namespace Accelerator.Core.Modifiers.GenericDimensions.Implementation
{
    using Accelerator.Core.GenericDimensions;
    using Accelerator.Core.InstallationActions;
    using Accelerator.Core.SSIS.Repository;
    using Accelerator.Core.SSIS.Wrapper;
    using Accelerator.Registry;

    using Microsoft.SqlServer.Dts.Runtime;
    using Microsoft.SqlServer.Dts.Runtime.Wrapper;
    using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;

    using System;
    using System.Text;

    using MELMETIX.SSIS.CustomTasks.QualityCheck;

    /// <summary>
    /// Installation action that builds the generic NAV dimension scripts and quality checks.
    /// </summary>
    public class SSISGenericNAVDimensionsAction : IInstallAction
    {
        /// <summary>
        /// Installs the action.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>Or the action succeeded.</returns>
        public ActionStatus Execute(out string message)
        {
            // Starts as Success so that when no step below runs, because there are no links and
            // the version is not LSBI, the action still reports success with an empty message.
            ActionStatus status = ActionStatus.Success;
            message = string.Empty;

            // With zero links, none of the three generic steps run and the package tasks keep
            // whatever they already held.
            if (GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Count > 0)
            {
                // The truncate script replaces the task's whole statement here, so it has to come
                // before TruncateLSBIVariants, which appends to that same statement.
                status = this.TruncateGenericDimensions(out message);

                if (status == ActionStatus.Success)
                {
                    status = this.CreateGenericDimensions(out message);

                    if (status == ActionStatus.Success)
                    {
                        status = this.CreateQualityCheck(out message);
                    }
                }
            }

            // Reached both after the generic steps succeed and when they were skipped because no
            // links exist. In the second case, the LSBI truncate line is appended to whatever
            // statement the truncate task already held.
            if (status == ActionStatus.Success)
            {
                // The comparison ignores case under the invariant culture, so a version name
                // starting with "LSBI" or "Lsbi" also matches.
                if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    if (GenericNAVDimensionRepository.Instance.HasCheckedVariants())
                    {
                        status = this.TruncateLSBIVariants(out message);

                        if (status == ActionStatus.Success)
                        {
                            status = this.CreateLSBIQualityCheck(out message);
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside N'...'. For example, O'Neil
            // becomes O''Neil. A null value becomes an empty string.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Truncates the generic dimensions.
        /// </summary>
        /// <param name="message">Output message</param>
        /// <returns>Status</returns>
        private ActionStatus TruncateGenericDimensions(out string message)
        {
            // On success the message stays empty. On failure it carries the exception text back to
            // Execute.
            message = string.Empty;
            ActionStatus status = ActionStatus.Success;

            try
            {
                // Fetches the package's SQL task by its display name. Any failure to find or
                // update it is caught below and reported as Error.
                var truncateGenericDimensions =
                    SsisPackageWrapper.Instance.GetSqlTask("Truncate Generic Dimensions");

                StringBuilder sql = new StringBuilder();
                sql.Append("-- Created by the Accelerator\n");

                // Emits one truncate per checked dimension. For example, checked tables tDimA and
                // tDimB give the header line followed by "truncate table [tDimA];" and "truncate
                // table [tDimB];". If nothing is checked, the script is only the header comment.
                foreach (GenericDimension dimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (dimension.IsChecked)
                    {
                        sql.AppendFormat("truncate table [{0}];\n", dimension.TableName);
                    }
                }

                // Overwrites the task's previous statement entirely, so running the action again
                // does not pile up duplicate truncates.
                truncateGenericDimensions.SqlStatementSource = sql.ToString();
            }
            catch (Exception ex)
            {
                message = ex.Message;
                status = ActionStatus.Error;
            }

            return status;
        }

        /// <summary>
        /// Truncates the LSBI Variants Dimensions
        /// </summary>
        /// <param name="message">Output message</param>
        /// <returns>Status</returns>
        private ActionStatus TruncateLSBIVariants(out string message)
        {
            message = string.Empty;
            ActionStatus status = ActionStatus.Success;

            try
            {
                // Targets the same task that TruncateGenericDimensions fills, so the variant table
                // is cleared in the same statement as the generic dimension tables.
                var truncateGenericDimensions =
                        SsisPackageWrapper.Instance.GetSqlTask("Truncate Generic Dimensions");
                // Appends rather than replaces, which keeps the lines written by
                // TruncateGenericDimensions in place ahead of this one.
                truncateGenericDimensions.SqlStatementSource +=
                                string.Format("truncate table [{0}];\n", "wdItemVariantDimensions");
            }
            catch (Exception ex)
            {
                message = ex.Message;
                status = ActionStatus.Error;
            }

            return status;
        }

        /// <summary>
        /// Creates the generic dimensions.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        private ActionStatus CreateGenericDimensions(out string message)
        {
            // Unlike the truncate step, a failure here is logged instead of being copied into the
            // message, so the caller receives Error with an empty message.
            message = string.Empty;

            ActionStatus status = ActionStatus.Success;

            // The whole script is built in memory and assigned to the package's
            // CreateGenericDimensions task only as the final statement of the try block. An
            // exception while building it therefore leaves that task's previous statement
            // untouched.
            StringBuilder sql = new StringBuilder();

            try
            {
                sql.Append("-- Created by the Accelerator\n");

                // This prelude is written only for generations after Nav5, an LSBI version name
                // and an active FINANCE business area. All three must hold.
                if ((GlobalsRegistry.Product.Generation > ERPGeneration.Nav5) &&
                    GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    if (Accelerator.Registry.BusinessAreasRegistry.Instance.IsBusinessAreaActive("FINANCE"))
                    {
                        // Copies DimensionSetID from each staged vendor ledger entry onto its
                        // detailed entries, matched on company and the ledger entry number. The go
                        // line ends the batch before the next statement.
                        sql.Append("update\n");
                        sql.Append("[tStageDetailedVendorLedgEntry]\n");
                        sql.Append("set\n");
                        sql.Append("[tStageDetailedVendorLedgEntry].[DimensionSetID] = [tStageVendorLedgerEntry].[DimensionSetID]\n");
                        sql.Append("from\n");
                        sql.Append("[tStageVendorLedgerEntry]\n");
                        sql.Append("where\n");
                        sql.Append("[tStageDetailedVendorLedgEntry].[Company] = [tStageVendorLedgerEntry].[Company]\n");
                        sql.Append("and\n");
                        sql.Append("[tStageDetailedVendorLedgEntry].[VendorLedgerEntryNo] = [tStageVendorLedgerEntry].[EntryNo]\n");
                        sql.Append("GO\n");
                        sql.Append("\n");

                        // Does the same for customer entries, giving detailed customer ledger
                        // lines the dimension set of their parent ledger entry.
                        sql.Append("update\n");
                        sql.Append("[tStageDetailedCustLedgEntry]\n");
                        sql.Append("set\n");
                        sql.Append("[tStageDetailedCustLedgEntry].[DimensionSetID] = [tStageCustLedgerEntry].[DimensionSetID]\n");
                        sql.Append("from\n");
                        sql.Append("[tStageCustLedgerEntry]\n");
                        sql.Append("where\n");
                        sql.Append("[tStageDetailedCustLedgEntry].[Company] = [tStageCustLedgerEntry].[Company]\n");
                        sql.Append("and\n");
                        sql.Append("[tStageDetailedCustLedgEntry].[CustLedgerEntryNo] = [tStageCustLedgerEntry].[EntryNo]\n");
                        sql.Append("GO\n");
                        sql.Append("\n");
                    }
                }

                // For each checked dimension, this fills its table from tDimensionValue and then
                // derives each row's ParentCode. The two statements are separated by go so the
                // update runs after the insert.
                foreach (GenericDimension dimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (dimension.IsChecked)
                    {
                        sql.Append("insert into [" + dimension.TableName + "] ([Company], [Code], [Name], [Indentation], [DimensionValueType])\n");
                        // Filters on the dimension's own code, escaped for the N'' literal, so
                        // only that dimension's values land in its table.
                        sql.Append("(select [Company], [Code], [Name], [Indentation], [DimensionValueType] from [tDimensionValue] where [DimensionCode] = N'" + EscapeSqlLiteral(dimension.Code) + "')\n");
                        sql.Append("go\n");
                        sql.AppendFormat("update [{0}]\n", dimension.TableName);
                        sql.AppendFormat("set [{0}].[ParentCode] = SubSelect.ParentCode\n", dimension.TableName);
                        sql.Append("from\n");
                        // TOP lets the derived table carry an ORDER BY, which SQL Server otherwise
                        // rejects inside a subquery.
                        sql.Append(" \t(select top 1000000 [a1].[Company], [a1].[Code], max([a2].[Code]) as ParentCode\n");
                        sql.Append("\tfrom\n");
                        sql.Append("\t[" + dimension.TableName + "] as a1\n");
                        // The left join keeps every row, and rows without a candidate parent get a
                        // null ParentCode. The parent is the highest code in the same company that
                        // sorts below the row, sits one indentation level higher, and has
                        // DimensionValueType 3. For example, with A(0, type 3), B(1), C(0, type
                        // 3), D(1), row D gets parent C and row B gets A.
                        sql.Append("\tleft outer join\n");
                        sql.Append("\t[" + dimension.TableName + "] as a2\n");
                        sql.Append("\ton [a2].[Company] = [a1].[Company]\n");
                        sql.Append("\tand [a2].[Code] < [a1].[Code]\n");
                        sql.Append("\tand [a2].[Indentation] = [a1].[Indentation] - 1\n");
                        sql.Append("\tand [a2].[DimensionValueType] = 3\n");
                        sql.Append("\tgroup by [a1].[Company], [a1].[Code]\n");
                        sql.Append("\torder by [a1].[Company], [a1].[Code]) as SubSelect\n");
                        sql.Append("where\n");
                        sql.AppendFormat("[{0}].[Code] = SubSelect.[Code]\n", dimension.TableName);
                        sql.AppendFormat("and [{0}].[Company] = SubSelect.[Company]\n", dimension.TableName);
                        sql.Append("go\n");
                    }
                }

                // Each link produces one update statement. It writes the pivoted dimension value
                // codes into the fact table's dimension columns, joined on company plus the link's
                // keys.
                foreach (DynamicNAVGenericDimensionLinkInfo dimensionLink in GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks)
                {
                    string updates = string.Empty;
                    // Looks up a mapped table name for the fact table. That name is used only for
                    // links with a Full update and when the lookup returned non-null. Otherwise
                    // the fact table itself is updated.
                    string singleMap = SsisTransformationRepository.Instance.FindViaTableName(dimensionLink.FactTable);
                    string tableName = dimensionLink.Update == UpdateType.Full && singleMap != null
                        ? singleMap : dimensionLink.FactTable;

                    sql.Append("\n");
                    sql.Append("update\n[" + tableName + "]\n");
                    sql.Append("set\n");

                    // Only checked dimensions that list this link's fact table get a SET clause.
                    // For example, fact tFact with columns Dim1 and Dim2 yields "[tFact].[Dim1] =
                    // isnull([tFact_DimensionsQuery].[Dim1],'n/a')," followed by the Dim2 line.
                    foreach (GenericDimension dimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                    {
                        if (dimension.IsChecked && dimension.Facttables.Contains(dimensionLink.FactTable))
                        {
                            // Adds a comma only between assignments, so the first one has no
                            // leading separator.
                            if (updates != string.Empty)
                            {
                                updates += ",\n";
                            }

                            updates += string.Format("[{0}].[{1}]", tableName, dimension.FactColumnName);
                            updates += " = ";
                            // The alias is always built from the fact table name, even when the
                            // update target is the mapped table, so it matches the derived table's
                            // alias below.
                            updates += string.Format("isnull([{0}].[{1}],'n/a')", dimensionLink.FactTable + "_DimensionsQuery", dimension.FactColumnName);
                        }
                    }

                    sql.Append(updates);
                    sql.Append("\nfrom\n");
                    sql.Append(string.Format("[{0}]", tableName));
                    sql.Append("\nleft outer join\n");
                    // Opens the derived table that pivots the link's dimension value table: one
                    // row per company and key combination.
                    sql.AppendFormat("(select [{0}]", AcceleratorRegistry.Instance.CompanyIdColumnName);

                    foreach (GenericDimensionLinkKey key in dimensionLink.Keys)
                    {
                        sql.AppendFormat(", [{0}]", key.ValueTableKey);
                    }

                    // Each checked dimension becomes a max(case ...) column. Within a group only
                    // rows with that dimension code produce a non-null value, so max returns that
                    // code. If none exist, it returns null, which the isnull above turns into
                    // 'n/a'.
                    foreach (var dimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                    {
                        if (dimension.IsChecked && dimension.Facttables.Contains(dimensionLink.FactTable))
                        {
                            sql.AppendFormat(",\nmax(case when [DimensionCode] = N'{0}' then [DimensionValueCode] else null end) as [{1}]", EscapeSqlLiteral(dimension.Code), dimension.FactColumnName);
                        }
                    }

                    sql.Append("\n");
                    sql.AppendFormat("from [{0}]\n", dimensionLink.DimensionValueTable);
                    // The grouping columns must match the selected company and key columns
                    // exactly, in the same order they were selected above.
                    sql.AppendFormat("group by {0}", AcceleratorRegistry.Instance.CompanyIdColumnName);

                    foreach (var key in dimensionLink.Keys)
                    {
                        sql.AppendFormat(",[{0}]", key.ValueTableKey);
                    }

                    sql.Append(")\n");
                    sql.Append("as [" + dimensionLink.FactTable + "_DimensionsQuery]\n");
                    sql.Append("on\n");

                    // Joins on company first, then adds one equality per link key, pairing the
                    // fact-side key column with the value-table key column.
                    string joins = string.Format(
                        "[{0}].[{1}] = [{2}].[{3}]",
                        tableName,
                        AcceleratorRegistry.Instance.CompanyIdColumnName,
                        dimensionLink.FactTable + "_DimensionsQuery",
                        AcceleratorRegistry.Instance.CompanyIdColumnName);

                    foreach (var key in dimensionLink.Keys)
                    {
                        joins += "\n";
                        joins += "and";
                        joins += "\n";
                        joins += string.Format("[{0}].[{1}]", tableName, key.FactTableKey);
                        joins += " = ";
                        joins += string.Format("[{0}].[{1}]", dimensionLink.FactTable + "_DimensionsQuery", key.ValueTableKey);
                    }

                    sql.Append(joins + "\n");

                    // Each per-link update ends its own batch.
                    sql.Append("go\n");
                }

                ((ExecuteSQLTask)SsisPackageWrapper.Instance.CreateGenericDimensions.InnerObject).SqlStatementSource =
                    sql.ToString();
            }
            catch (Exception ex)
            {
                // The exception goes to the XML log. The message out parameter is not filled on
                // this path.
                status = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error", ex);
            }

            return status;
        }

        /// <summary>
        /// Creates the quality check.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        private ActionStatus CreateQualityCheck(out string message)
        {
            message = string.Empty;

            ActionStatus status = ActionStatus.Success;

            StringBuilder sql = new StringBuilder();

            try
            {
                // All generic dimension checks are registered on the single task named "Quality
                // Check Referential".
                QualityCheckTask task = SsisPackageWrapper.Instance.GetQualityTask("Quality Check Referential");

                // Each checked dimension adds a value entry, a referential-only table, and one
                // relation for each linked fact table.
                foreach (GenericDimension dimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (dimension.IsChecked)
                    {
                        // Registers one value per dimension, keyed by the dimension's table name.
                        // Its long text combines the trimmed dimension name with a translated
                        // suffix.
                        QualityCheckValue value = new QualityCheckValue();
                        task.Data.Values.Add(value);
                        value.Name = dimension.TableName;
                        value.NumericValue = -1;
                        value.ByteValue = "-";
                        value.ShortValue = Translator.TranslateSolution("GenericDimensionQualityCheckValueShort", new LangContext[1]);
                        value.LongValue = dimension.Name.Trim() + " " + Translator.TranslateSolution("GenericDimensionQualityCheckValueLong", new LangContext[1]).Trim();
                        value.DateValue = new DateTime(1900, 1, 1);

                        // Keyed on company and Code. Name is always overwritten with this
                        // dimension's value, so the referential check fills in missing names.
                        QualityCheckTable table = new QualityCheckTable();
                        table.ReferentialOnly = true;
                        task.Data.Tables.Add(table);
                        table.Name = dimension.TableName;
                        table.KeyColumns.Add(AcceleratorRegistry.Instance.CompanyIdColumnName);
                        table.KeyColumns.Add("Code");

                        QualityCheckUpdateColumn column = new QualityCheckUpdateColumn();
                        column.Name = "Name";
                        column.Value = value;
                        column.ValueType = QualityCheckValueType.AlwaysOverwrite;
                        table.UpdateColumns.Add(column);

                        foreach (DynamicNAVGenericDimensionLinkInfo dimensionLink in GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks)
                        {
                            // Applies only to links whose fact table is among this dimension's
                            // fact tables.
                            if (dimension.Facttables.Contains(dimensionLink.FactTable))
                            {
                                // Adds the dimension's fact column only to task tables already
                                // named after the fact table. If no such table exists, no update
                                // column is added, but the relation below is still created.
                                foreach (QualityCheckTable checkTable in task.Data.Tables)
                                {
                                    if (checkTable.Name == dimensionLink.FactTable)
                                    {
                                        QualityCheckUpdateColumn updateColumn = new QualityCheckUpdateColumn();
                                        updateColumn.Name = dimension.FactColumnName;
                                        updateColumn.Value = value;
                                        updateColumn.ValueType = QualityCheckValueType.OverwriteAllowEmpty;
                                        checkTable.UpdateColumns.Add(updateColumn);
                                    }
                                }

                                // Relates the dimension table to the fact table on company and on
                                // Code against the fact column.
                                QualityCheckRelationTable relationTable = new QualityCheckRelationTable();
                                table.Relations.Add(relationTable);
                                relationTable.Name = dimensionLink.FactTable;
                                QualityCheckRelationKeyPair pair = new QualityCheckRelationKeyPair();
                                pair.FromColumn = AcceleratorRegistry.Instance.CompanyIdColumnName;
                                pair.ToColumn = AcceleratorRegistry.Instance.CompanyIdColumnName;
                                relationTable.KeyPairs.Add(pair);
                                QualityCheckRelationKeyPair pair2 = new QualityCheckRelationKeyPair();
                                pair2.FromColumn = "Code";
                                pair2.ToColumn = dimension.FactColumnName;
                                relationTable.KeyPairs.Add(pair2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                status = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error", ex);
            }

            return status;
        }

        /// <summary>
        /// Creates the LSBI quality check.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        private ActionStatus CreateLSBIQualityCheck(out string message)
        {
            message = string.Empty;

            ActionStatus status = ActionStatus.Success;

            StringBuilder sql = new StringBuilder();

            try
            {
                // Checked again here, so a direct call with no checked variants returns Success
                // without touching either task.
                if (GenericNAVDimensionRepository.Instance.HasCheckedVariants())
                {
                    // The field task is optional. Without it, only the referential part is built,
                    // and the field value is filled in but never registered.
                    QualityCheckTask fieldTask = SsisPackageWrapper.Instance.GetQualityTask("Quality Check Field");
                    QualityCheckTask task = SsisPackageWrapper.Instance.GetQualityTask("Quality Check Referential");

                    // A missing referential task skips everything and still returns Success.
                    if (task != null)
                    {
                        QualityCheckValue referentialValue = new QualityCheckValue();
                        task.Data.Values.Add(referentialValue);
                        referentialValue.Name = "ItemVariantDimensions";
                        referentialValue.NumericValue = -1;
                        referentialValue.ByteValue = "-";
                        referentialValue.ShortValue = "n/a";
                        referentialValue.LongValue = "n/a";
                        referentialValue.DateValue = new DateTime(1900, 1, 1);

                        QualityCheckValue fieldValue = new QualityCheckValue();
                        if (fieldTask != null)
                        {
                            fieldTask.Data.Values.Add(fieldValue);
                        }
                        fieldValue.Name = "ItemVariantDimensions";
                        fieldValue.NumericValue = -1;
                        fieldValue.ByteValue = "-";
                        fieldValue.ShortValue = "n/a";
                        fieldValue.LongValue = "n/a";
                        fieldValue.DateValue = new DateTime(1900, 1, 1);

                        // Sets up the variant table as referential-only, keyed on company, ItemNo
                        // and Code. Its description columns and each checked variant column are
                        // always overwritten with the shared referential value.
                        QualityCheckTable tableTask = new QualityCheckTable();
                        tableTask.ReferentialOnly = true;
                        task.Data.Tables.Add(tableTask);
                        tableTask.Name = "wdItemVariantDimensions";
                        tableTask.KeyColumns.Add(AcceleratorRegistry.Instance.CompanyIdColumnName);
                        tableTask.KeyColumns.Add("ItemNo");
                        tableTask.KeyColumns.Add("Code");

                        QualityCheckUpdateColumn column = new QualityCheckUpdateColumn();
                        column.Name = "Description";
                        column.Value = referentialValue;
                        column.ValueType = QualityCheckValueType.AlwaysOverwrite;
                        tableTask.UpdateColumns.Add(column);

                        column = new QualityCheckUpdateColumn();
                        column.Name = "Description2";
                        column.Value = referentialValue;
                        column.ValueType = QualityCheckValueType.AlwaysOverwrite;
                        tableTask.UpdateColumns.Add(column);

                        foreach (LSBIItemVariant itemVariant in GenericNAVDimensionRepository.Instance.LSBIItemVariants)
                        {
                            if (itemVariant.IsChecked)
                            {
                                column = new QualityCheckUpdateColumn();
                                column.Name = itemVariant.ColumnName;
                                column.Value = referentialValue;
                                column.ValueType = QualityCheckValueType.AlwaysOverwrite;
                                tableTask.UpdateColumns.Add(column);
                            }
                        }

                        // Each variant link contributes at most one relation per fact table name
                        // and field checks on its key columns.
                        foreach (LSBIVariantDimensionLinkInfo dimensionLink in GenericNAVDimensionRepository.Instance.LSBIVariantDimensionsLinks)
                        {
                            // Referential
                            bool exists = false;

                            // The loop does not stop at the first match. It only sets the flag, so
                            // a second link to the same fact table adds no duplicate relation.
                            foreach (QualityCheckRelationTable table in tableTask.Relations)
                            {
                                if (table.Name == dimensionLink.FactTable)
                                {
                                    exists = true;
                                }
                            }

                            if (!exists)
                            {
                                QualityCheckRelationTable relationTable = new QualityCheckRelationTable();
                                tableTask.Relations.Add(relationTable);
                                relationTable.Name = dimensionLink.FactTable;
                                QualityCheckRelationKeyPair pair = new QualityCheckRelationKeyPair();
                                pair.FromColumn = AcceleratorRegistry.Instance.CompanyIdColumnName;
                                pair.ToColumn = AcceleratorRegistry.Instance.CompanyIdColumnName;
                                relationTable.KeyPairs.Add(pair);
                                QualityCheckRelationKeyPair pair2 = new QualityCheckRelationKeyPair();
                                pair2.FromColumn = "ItemNo";
                                // Relies on the link having at least two keys: the first key maps
                                // to ItemNo and the second to Code. With fewer keys the indexer
                                // throws, which is caught below and reported as Error.
                                pair2.ToColumn = dimensionLink.Keys[0].FactTableKey;
                                relationTable.KeyPairs.Add(pair2);

                                pair2 = new QualityCheckRelationKeyPair();
                                pair2.FromColumn = "Code";
                                pair2.ToColumn = dimensionLink.Keys[1].FactTableKey;
                                relationTable.KeyPairs.Add(pair2);
                            }

                            if (fieldTask != null)
                            {
                                // Update column
                                string tableName = SsisTransformationRepository.Instance.FindViaTableName(dimensionLink.FactTable);

                                if (tableName == string.Empty)
                                {
                                    tableName = dimensionLink.FactTable;
                                }

                                QualityCheckTable qualityTable = null;

                                // Reuses an existing field-check table with this name, or adds a
                                // non-referential one, so several links to one table share a
                                // single entry.
                                foreach (QualityCheckTable table in fieldTask.Data.Tables)
                                {
                                    if (table.Name == tableName)
                                    {
                                        qualityTable = table;
                                        break;
                                    }
                                }

                                if (qualityTable == null)
                                {
                                    qualityTable = new QualityCheckTable();
                                    qualityTable.ReferentialOnly = false;
                                    fieldTask.Data.Tables.Add(qualityTable);

                                    qualityTable.Name = tableName;
                                }

                                // Adds each key's fact column once. For example, two links on the
                                // same table with keys ItemNo and VariantCode leave exactly two
                                // update columns.
                                foreach (LSBIVariantDimensionLinkKey column1 in dimensionLink.Keys)
                                {
                                    bool exists2 = false;

                                    foreach (QualityCheckUpdateColumn column2 in qualityTable.UpdateColumns)
                                    {
                                        if (column1.FactTableKey == column2.Name)
                                        {
                                            exists2 = true;
                                            break;
                                        }
                                    }

                                    if (!exists2)
                                    {
                                        QualityCheckUpdateColumn updateColumn = new QualityCheckUpdateColumn();
                                        updateColumn.Name = column1.FactTableKey;
                                        updateColumn.Value = fieldValue;
                                        updateColumn.ValueType = QualityCheckValueType.OverwriteAllowEmpty;
                                        qualityTable.UpdateColumns.Add(updateColumn);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other builder methods, the exception is logged and the message stays
                // empty.
                status = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error", ex);
            }

            return status;
        }
    }
}
