/*
 * Holds one source table's identity and its ordered column list, with helpers to find columns by
 * name and to order denormalized columns so each runs after the denormalized columns it joins on.
 * Name lookups are case-insensitive and, under conditions set by the platform or version registry,
 * retry with underscores removed from the requested name. The ordering step collects, for each
 * denormalized column, every denormalized column reachable through its key pairs. It then
 * repeatedly adds the columns whose collected dependencies are already placed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Accelerator.Core.ProductRename;
using Accelerator.Registry;

namespace Accelerator
{
	[Serializable]
	public class ErpTable 
	{
		private string name;
        private string logicalName;
        private string navSQLcompanyTableNameLookup;
        private string schema;
		private int id;
		private string catalog;
        private object extendedErpMetaData;
        private bool d365FODataAreaSpecific = false;
        
        /// <summary>
        /// Columns is exposed without a setter, so callers add to and edit this one list rather
        /// than replacing it.
        /// </summary>
        private List<ErpColumn> columns = new List<ErpColumn>();

		public string Catalog
		{
			get { return catalog; }
			set { catalog = value; }
		}
		
		public List<ErpColumn> Columns
		{
			get { return columns; }
		}

		public string Schema
		{
			get { return schema;}
			set {schema = value; }
		}

		public string Name
		{
			get { return name;}
			set { name = value;}
		}

        /// <summary>
        /// Both LogicalName and NAVSQLcompanyTableNameLookup fall back to Name while their own
        /// value is null or empty, so setting either to "" restores the fallback.
        /// </summary>
        public string LogicalName
        {
            get { 
                if (!string.IsNullOrEmpty(logicalName)) { 
                    return logicalName; 
                } 
                return this.name; 
            }
            set { logicalName = value; }
        }

        public string NAVSQLcompanyTableNameLookup
        {
            get
            {
                if (!string.IsNullOrEmpty(navSQLcompanyTableNameLookup))
                {
                    return navSQLcompanyTableNameLookup;
                }
                return this.name;
            }
            set { navSQLcompanyTableNameLookup = value; }
        }

		public int Id
		{
			get { return id;}
			set { id = value;}
		}
        public object ExtendedErpMetaData
        {
            get { return extendedErpMetaData; }
            set { extendedErpMetaData = value; }
        }


        public bool D365FODataAreaSpecific { get => d365FODataAreaSpecific; set => d365FODataAreaSpecific = value; }

        /// <summary>
        /// Compares case-insensitively through ToLower. On the D365FOCloud platform a miss is
        /// retried with underscores stripped from the requested name only, so Code_Table matches a
        /// column named CodeTable but not the reverse.
        /// </summary>
        public bool ColumnExist(string ColumnName)
        {
            bool exist = false;
            foreach (ErpColumn column in this.Columns)
            {
                if (column.Name.ToLower() == (ColumnName.ToLower()))
                {
                    exist = true;
                    break;
                }
            }
            //D365 Denormalization Exception
            //CodeTableEntity is de-normalized in FO while EnumTextLabel is de-normalized in the FO OData.
            //This method corrects the difference being introduced by the OData API.
            if (!exist && (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud))
            {
                foreach (ErpColumn column in this.Columns)
                {
                    if (column.Name.ToLower() == (ColumnName.ToLower().Replace("_", "")))
                    {
                        exist = true;
                        break;
                    }
                }
            }
                return exist;
        }

        public ErpColumn FindColumn(string name)
        {
            ErpColumn result = null;
            // The version-prefix branch always retries without underscores, whatever the platform;
            // the other branch retries only on D365FOCloud. Matching is case-insensitive in both,
            // and the method returns null when nothing matches.
            if (GlobalsRegistry.VersionName.StartsWith("biacdk", true, System.Globalization.CultureInfo.InvariantCulture) == true)
            {
                foreach (ErpColumn column in this.Columns)
                {
                    if (column.Name.ToLower() == (name.ToLower()))
                    {
                        result = column;
                        break;
                    }
                }
                if (result == null)
                {
                    //D365 Denormalization Exception
                    //CodeTableEntity is de-normalized in FO while EnumTextLabel is de-normalized in the FO OData.
                    //This method corrects the difference being introduced by the OData API.
                    foreach (ErpColumn column in this.Columns)
                    {
                        if (column.Name.ToLower() == (name.ToLower().Replace("_", "")))
                        {
                            result = column;
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (ErpColumn column in this.Columns)
                {
                    if (column.Name.ToLower() == (name.ToLower()))
                    {
                        result = column;
                        break;
                    }
                }
                if (result == null)
                {
                    //D365 Denormalization Exception
                    //CodeTableEntity is de-normalized in FO while EnumTextLabel is de-normalized in the FO OData.
                    //This method corrects the difference being introduced by the OData API.
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
                    {
                        foreach (ErpColumn column in this.Columns)
                        {
                            if (column.Name.ToLower() == (name.ToLower().Replace("_", "")))
                            {
                                result = column;
                                break;
                            }
                        }
                        // On that platform, a dataarea lookup in dirpartytable that found nothing
                        // is answered by a recursive lookup of DATAAREAID. The recursion ends
                        // because that name does not reach this case again.
                        if(result == null && this.Name.ToLower() == "dirpartytable" && name.ToLower() == "dataarea")
                        {
                            result = FindColumn("DATAAREAID");
                        }
                    }
                }
            }
            return result;
        }

        public List<ErpCalculatedColumn> GetCalculatedColumns()
        {
            // Returns the calculated columns in their Columns order; the list is new, so changing
            // it does not change the table.
            List<ErpCalculatedColumn> returnList = new List<ErpCalculatedColumn>();
            foreach (ErpColumn column in this.columns)
            {
                if (column is ErpCalculatedColumn)
                {
                    returnList.Add(column as ErpCalculatedColumn);
                }
            }
            return returnList;
        }



        public List<ErpDenormalizedColumn> GetDenormalizedColumnsInExecutionOrder()
        {
            // Returns denormalized columns ordered so that each follows the ones it depends on
            // through key pairs; see DenormalizationExecutionOrder for the pass cap that falls
            // back to table order.
            List<ErpDenormalizedColumn> returnList = new List<ErpDenormalizedColumn>();
            foreach (ErpColumn column in this.columns)
            {
                if (column is ErpDenormalizedColumn)
                {
                    returnList.Add(column as ErpDenormalizedColumn);
                }
            }
            if (returnList.Count > 0)
            {
                returnList = this.DenormalizationExecutionOrder(returnList);
            }

            return returnList;
        }
        private List<ErpDenormalizedColumn> DenormalizationExecutionOrder(List<ErpDenormalizedColumn> columnList)
        {
            List<ErpDenormalizedColumn> returnList = new List<ErpDenormalizedColumn>();
            List<ErpDenormalizedColumn> addedColumns = new List<ErpDenormalizedColumn>();
            List<DenormalizedColumnDependencyObject> columnDependencyCollection = new List<DenormalizedColumnDependencyObject>();

            // With zero or one column there is nothing to order, so the input list is returned as
            // is.
            if (columnList.Count > 1)
            {
                // Each dependency object pairs a column with every denormalized column reachable
                // from its key pairs; the list may repeat a column that is reached by two paths.
                foreach (ErpDenormalizedColumn column in columnList)
                {
                    DenormalizedColumnDependencyObject columnDependencyObject = new DenormalizedColumnDependencyObject(column);
                    columnDependencyCollection.Add(columnDependencyObject);
                    this.DenormalizationReferencedColumns(column, columnDependencyObject.columnList);
                }

                int counter = 0;

                // Each pass adds every column whose dependencies are all placed. Example: A joins
                // on B, B joins on nothing, and table order is A, B. Pass one skips A and adds B,
                // pass two adds A, giving B, A.
                while (columnList.Count != returnList.Count)
                {
                    // After 10000 passes the original order is returned. This happens when some
                    // dependency is never placed, for example one that is not in columnList.
                    if (counter == 10000)
                    {
                        return columnList;
                    }
                    foreach (DenormalizedColumnDependencyObject columnDependencyObject in columnDependencyCollection)
                    {
                        bool columnAdded = true;
                        foreach (ErpDenormalizedColumn denormalizedCoumn in columnDependencyObject.columnList)
                        {
                            if (!returnList.Contains(denormalizedCoumn))
                            {
                                columnAdded = false;
                                break;
                            }
                        }
                        if (columnAdded && !returnList.Contains(columnDependencyObject.column))
                        {
                            returnList.Add(columnDependencyObject.column);
                        }
                    }
                    counter++;
                }
            }
            else
            {
                return columnList;
            }






            return returnList;
        }

        /// <summary>
        /// Depth-first walk over key pairs: each join column that is a denormalized column is
        /// appended, then its own key pairs are walked, so the list gathers transitive
        /// dependencies. Only JoinColumn is followed, not JoinFromColumn.
        /// </summary>
        private void DenormalizationReferencedColumns(ErpDenormalizedColumn column, List<ErpDenormalizedColumn> referencedColumns)
        {
            foreach (ErpDenormalizationKeyPair pair in column.KeyPairs)
            {
                if (pair.JoinColumn.ErpColumn is ErpDenormalizedColumn)
                {
                    referencedColumns.Add(pair.JoinColumn.ErpColumn as ErpDenormalizedColumn);
                    this.DenormalizationReferencedColumns(pair.JoinColumn.ErpColumn as ErpDenormalizedColumn, referencedColumns);
                }

            }

        }
        public bool ReferencesDenormalizedColumn(ErpDenormalizedColumn referenceColumn, ErpDenormalizedColumn checkColumn)
        {
            // True when checkColumn is among referenceColumn's transitive join dependencies; a
            // column counts as referencing itself only if it is reached through its key pairs.
            List<ErpDenormalizedColumn> referencedColumns = new List<ErpDenormalizedColumn>();
            this.DenormalizationReferencedColumns(referenceColumn, referencedColumns);
            if (referencedColumns.Contains(checkColumn))
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// Pairs a denormalized column with its collected dependency list. The two-argument constructor
    /// keeps the caller's list instead of copying it, so later additions show through both
    /// references.
    /// </summary>
    class DenormalizedColumnDependencyObject
    {
        public ErpDenormalizedColumn column;
        public List<ErpDenormalizedColumn> columnList;

        public DenormalizedColumnDependencyObject(ErpDenormalizedColumn iColumn, List<ErpDenormalizedColumn> iColumns)
        {
            this.column = iColumn; this.columnList = iColumns;
        }
        public DenormalizedColumnDependencyObject(ErpDenormalizedColumn iColumn)
        {
            this.column = iColumn;
            this.columnList = new List<ErpDenormalizedColumn>();
        }


    }
}
