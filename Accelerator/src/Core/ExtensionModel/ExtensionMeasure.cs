/*
 * Describes one standard measure of a cube and ties it to its source table. Creation goes through
 * CreateInstance with a source table id. The constructor resolves that id to a DSV table through
 * DSVModelRepository, then to the ERP table with the same database table name through
 * TransferModelService. The id and both tables have no setters. Name, data type, format string and
 * the other settings are plain settable properties.
 */
using Accelerator.Core.DSVModel;
using Accelerator.Core.TransferModels;
using Accelerator.Core.TransferModels.Repository;
using Accelerator.Utilities;
using System;

namespace Accelerator.Core.ExtensionModel
{
	public class ExtensionMeasure
	{
        /// <summary>
        /// The ERP lookup needs the DSV table's DBTableName, so the DSV lookup must come first. The
        /// id must resolve to a DSV table, otherwise reading DBTableName throws
        /// NullReferenceException and no measure is created.
        /// </summary>
        private ExtensionMeasure(String sourceTableId)
        {
            this.sourceTableId = sourceTableId;
            this.dsvTable = DSVModelRepository.Instance.FindTableFromDestination(this.sourceTableId);
            this.erpTable = TransferModelService.Instance.FindSourceTable(dsvTable.DBTableName);
        }
		private String id;
		private String name;
		private String displayName;
		private String datatype;
		private String sourceColumnMode;
		private String sourceDataType;
		private String sourceTableId;
		private String sourceColumnId;
		private String formatString;
        private DSVTable dsvTable;
        private ErpTable erpTable;
		private ExtensionDisplayFolder displayFolder;
		/// <summary>
		/// Not initialised, so a new measure is hidden (false) until Visible is set.
		/// </summary>
		private Boolean visible;

        public DSVTable DSVTable
        {
            get { return dsvTable; }
        }

        public ErpTable ErpTable
        {
            get { return erpTable; }
        }
		public String Id
		{
			get { return id; }
			set { id = value; }
		}
		public String Name
		{
			get { return name; }
			set { name = value; }
		}
		public String DisplayName
		{
			get { return this.displayName; }
			set { displayName = value; }
		}
		public ExtensionDisplayFolder DisplayFolder
		{
			get { return this.displayFolder; }
			set { this.displayFolder = value; }
		}
		public String DataType
		{
			get { return datatype; }
			set { datatype = value; }
		}

		public String SourceDataType
		{
			get { return sourceDataType; }
			set { sourceDataType = value; }
		}
		public String SourceColumnMode
		{
			get { return sourceColumnMode; }
			set { sourceColumnMode = value; }
		}

		public String SourceTableId
		{
			get { return sourceTableId; }
		}

		public String SourceColumnId
		{
			get { return sourceColumnId; }
			set { sourceColumnId = value; }
		}


      

     
		public String FormatString
		{
			get { return formatString; }
			set { formatString = value; }
		}

		public Boolean Visible
		{
			get { return visible; }
			set { visible = value; }
		}
        



      
       


       

       

        public static ExtensionMeasure CreateInstance( String sourceTableId)
        {
            return new ExtensionMeasure(sourceTableId);
        }
	}
}
