/*
 * Rewrites transfer models so that their source table, column and filter names match the tables of
 * the actual company database. PerformRename walks every transformation of every model.
 * ExtractTableName strips the company prefix from the source table, and ResolveTableName maps the
 * bare name through NavisionIDService and rebuilds it with the target company's prefix.
 * RenameHelper then translates each transfer column and each where-item column. Anything that
 * cannot be mapped is moved into the model's skipped lists rather than dropped. The source table
 * name is overwritten only after all column lookups, because those lookups still key off the
 * original name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Accelerator.Registry;
using Accelerator.Data;
using Accelerator.Core.TransferModels;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.ProductRename.Service.NAV;
using Accelerator.Core.InstallationActions;

namespace Accelerator.Core.ProductRename.Service.Implementation
{
    public class NAVRenameService : IProductRenameService
    {
        /// <summary>
        /// Returns the part of a company$table name after the last '$'. For example,
        /// "[Acme$Customer]" gives "Customer", and a plain "Customer" with no '$' comes back
        /// unchanged. The helper split is used when the company name itself holds '$' and the regex
        /// otherwise. Both split at the last '$', because the company group in the pattern is
        /// greedy.
        /// </summary>
        private string ExtractTableName(string data, TransferModel model)
        {
            string tablename;

            // For bracketed names the pattern also consumes the brackets, so they do not survive
            // in the result.
            if (data.StartsWith("["))
            {
                // If Company Name contains S - Market Space, it's the usecase of having $ in info data
                if (model.Company.Name.Contains("$"))
                {
                    string inputcompanyname = "";
                    string inputtablename = "";

                    CompanyTableHelper.ExtractCompanyAndTable(data, out inputcompanyname, out inputtablename,false);
                    tablename = inputtablename;
                }
                else
					tablename = Regex.Replace(data, @"\[(?<company>.+)\$(?<tablename>.+)]", "${tablename}");
            }
            else
            {
                // If Company Name contains S - Market Space, it's the usecase of having $ in info data
                if (model.Company.Name.Contains("$"))
                {
                    string inputcompanyname = "";
                    string inputtablename = "";

                    CompanyTableHelper.ExtractCompanyAndTable(data, out inputcompanyname, out inputtablename,false);
                    tablename = inputtablename;
                }
                else
                    tablename = Regex.Replace(data, @"(?<company>.+)\$(?<tablename>.+)", "${tablename}");
            }

            return tablename;
        }

        /// <summary>
        /// Replaces '.', double quote and single quote with '_' in a company name, but only when
        /// the product version name is one of the two listed values. For example, "Acme Ltd."
        /// becomes "Acme Ltd_" under those versions. Every other version returns the name as is.
        /// </summary>
        private string ApplyRenameRules(string companyName)
        {
            string result = companyName;

            if (GlobalsRegistry.Product.VersionName == "3.01" || GlobalsRegistry.Product.VersionName == "3.10")
            {
                result = result.Replace(".", "_");
                result = result.Replace("\"", "_");
                result = result.Replace("'", "_");
            }

            return result;
        }

        /// <summary>
        /// Only the Cside platform gets the ODBC form, under MakeODBCName's own conditions; names
        /// for other platforms pass through untouched.
        /// </summary>
        private string RenameNativeTableName(string tablename)
        {
            string odbctablename = tablename;
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Cside)
            {
                odbctablename = RenameHelper.MakeODBCName(odbctablename);
            }
            return odbctablename;
        }

        /// <summary>
        /// Mutates the given models in place and reports Success, or Error if any exception
        /// escapes; changes made before an exception are kept. A transformation survives only if
        /// three things hold: its table resolves, at least one transfer column translates, and
        /// every where-item column translates.
        /// </summary>
        public ActionStatus PerformRename(List<TransferModel> models)
        {
            ActionStatus renameStatus = ActionStatus.Success;

            try
            {
                foreach (TransferModel model in models)
                {
                    // The index advances only when the current transformation is kept, because
                    // removing it shifts the next one into slot i.
                    for (int i = 0; i < model.Transformations.Count;)
                    {
                        bool skip = false;

                        ModelTransformation t = model.Transformations[i];

                        // Uses the original source name: "[Acme$Customer]" yields "Customer".
                        string w1TableName = ExtractTableName(t.SourceTable.Name, model);
                        if (w1TableName == null)
                            skip = true;

                        if (!skip)
                        {
                            // Null here means the W1 name has neither an entry in the ID table
                            // list nor a matching SQL Server table, so the transformation cannot
                            // be mapped.
                            w1TableName = ResolveTableName(w1TableName, model.Company);
                            if (w1TableName == null)
                                skip = true;
                            else
                            {
                                List<string> tablenames = new List<string>();
                                tablenames.Add(w1TableName);
                                // FromTables is replaced with a one-element list holding the
                                // resolved name, discarding whatever it held before.
                                t.FromTables = tablenames;
                            }
                        }

                        if (!skip)
                        {
                            // Same remove-without-advance pattern as the outer loop: j moves on
                            // only for translated transfers.
                            for (int j = 0; j < t.Transfers.Count;)
                            {
                                bool remove = false;

                                ModelColumnTransformation transfer = t.Transfers[j];
                                // The lookup uses t.SourceTable.Name, which at this point still
                                // holds the original company-prefixed name.
                                string translatedColumnName = RenameHelper.FindTranslatedNavisionColumnName(model.Company, t.SourceTable.Name, transfer.FromColumn.Name);
                                if (translatedColumnName == null)
                                {
                                    t.SkippedTransfers.Add(transfer);
                                    // A transfer whose column has no counterpart is moved into
                                    // SkippedTransfers instead of being discarded.
                                    t.Transfers.Remove(transfer);
                                    remove = true;
                                }
                                else
                                {
                                    transfer.FromColumn.Name = translatedColumnName;
                                }

                                if(!remove)
                                    j++;
                            }

                            // With no transfers left there is nothing to copy, so the whole
                            // transformation is skipped; the where items below are still
                            // translated in that case.
                            if (t.Transfers.Count == 0)
                                skip = true;

                            //Find translated where column names
                            foreach (ModelWhereItem whereItem in t.WhereItems)
                            {
                                // The translated name overwrites the item before the null test. An
                                // untranslatable where item is therefore left with a null
                                // ColumnName, and the items after it are not visited.
                                whereItem.ColumnName = RenameHelper.FindTranslatedNavisionColumnName(model.Company, t.SourceTable.Name, whereItem.ColumnName);
                                if (whereItem.ColumnName == null)
                                {
                                    skip = true;
                                    break;
                                }
                            }

                            if(!skip)
                            {
                                // fixing the table name outside formatted, and inside formatted
                                t.SourceTable.Name = w1TableName;
                                // The source table name changes only here, after every lookup that
                                // needs the original name has run. On Cside the stored value is
                                // the ODBC form of the resolved name.
                                t.SourceTable.Name = RenameNativeTableName(w1TableName);
                            }
                        }

                        if (skip)
                        {
                            // Skipped transformations move to SkippedTransformations and keep any
                            // column and FromTables changes already applied to them.
                            model.SkippedTransformations.Add(t);
                            model.Transformations.Remove(t);

                        }

                        if (!skip)
                            i++;
                    }

                }
            }
            catch (Exception)
            {
                // Any exception from the lookups or database reads is reported as Error rather
                // than rethrown.
                renameStatus = ActionStatus.Error;
            }

            return renameStatus;
        }

       

        /// <summary>
        /// Maps a W1 table name to the company's actual table name, or returns null when it cannot.
        /// On SQL Server, a name missing from the ID list is tried directly as company$name in the
        /// database. If that table exists, its name is returned as read, skipping the rebuild
        /// below.
        /// </summary>
        private string ResolveTableName(string w1Name, AcceleratorCompany company)
        {
            string tablename = w1Name;

            NavisionIdTable translatedNavisionIdTable = NavisionIDService.Instance.FindNavisionIdTableFromW1Name(company, w1Name);
            if (translatedNavisionIdTable == null && PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
            {
				ErpTable tmptable = ((Accelerator.ErpNAVSQLServerDatabase)company.ErpDatabase).ReadTable(RenameHelper.MakeSafeName(company, company.Name + "$" + w1Name, false));
                if (tmptable != null)
                    return tmptable.Name;
            }

            if (translatedNavisionIdTable != null)
            {
                // The translated name is fetched by the table's numeric ID; the branches below
                // then replace its company part with the target company's name.
                tablename = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).FindTranslatedNavisionTableNameById(company, translatedNavisionIdTable.Id);
                if (tablename != null)
                {
                    // For a bracketed name without '$', the regex drops the brackets and the old
                    // company. For example, "[W1$Customer]" with company "Acme" becomes
                    // "Acme$Customer". In the replacement text "$$" is a literal dollar sign.
                    if (w1Name.StartsWith("["))
                    {
                        if (w1Name.Contains("$"))
                        {
                            string inputcompanyname = "";
                            string inputtablename = "";

                            CompanyTableHelper.ExtractCompanyAndTable(w1Name, out inputcompanyname, out inputtablename,false);
                            // Here the table part is taken from w1Name itself rather than from the
                            // translated name, and the company prefix goes through
                            // ApplyRenameRules.
                            tablename = string.Format("{0}${1}", ApplyRenameRules(company.Name), inputtablename);
                        }
                        else
                            tablename = Regex.Replace(tablename, @"\[(?<company>.+)\$(?<tablename>.+)]", company.Name + "$$${tablename}");
                    }
                    else
                    {
                        // If Company Name contains SPACE or $ say S - Market (10.0 has one)  Space, it's the usecase of having $ in info data
                        if (company.Name.Contains("$"))
                        {
                            string inputcompanyname = "";
                            string inputtablename = "";

                            CompanyTableHelper.ExtractCompanyAndTable(tablename, out inputcompanyname, out inputtablename,false);
                            tablename = string.Format("{0}${1}", ApplyRenameRules(company.Name), inputtablename);
                        }
                        else
                        {
							// From ERPGeneration.BC onward the name is cut at the first '$' and
							// everything after it is kept, so "X$Item$Ext" with company "Acme"
							// gives "Acme$Item$Ext". Older generations split at the last '$' and
							// give "Acme$Ext". A name without '$' is left as translated.
							if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
							{
								if (tablename.Contains("$"))
									tablename = company.Name + tablename.Substring(tablename.IndexOf("$"));
							}
							else
								tablename = Regex.Replace(tablename, @"(?<company>.+)\$(?<tablename>.+)", company.Name + "$$${tablename}");
                        }
                    }

                    // On SQL Server the rebuilt name is finally passed through the database's
                    // invalid-character replacement via MakeSafeName.
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                    {
                        tablename = RenameHelper.MakeSafeName(company, tablename, false);
                    }
                }
            }
            else
            {
                tablename = null;
            }

            // An empty result is normalised to null, so callers need only one check.
            if (tablename == null || tablename == string.Empty)
            {
                tablename = null;
            }
            return tablename;
        }
    }
}
