/*
 * Process-wide singleton that owns one IDatawarehouse, resolved through ObjectFactory, and builds
 * new tables, views, columns and indexes. Creating the singleton resets the warehouse's Tables and
 * Views to empty lists. The Create methods only construct objects and never add them to those
 * lists.
 */
using System.Collections.Generic;
using Accelerator.Core.DW;
using Accelerator.Core.DataAccess;

namespace Accelerator.Core.Datawarehouse
{
	public class DatawarehouseFactory
	{

		private IDatawarehouse datawarehouse;


		private static DatawarehouseFactory instance;

		private DatawarehouseFactory()
		{
			datawarehouse = ObjectFactory.GetInstance<IDatawarehouse>();
			datawarehouse.Tables = new List<IDWTable>();
			datawarehouse.Views = new List<IDWView>();
		}

		/// <summary>
		/// Runs once, before Instance is first read. If ObjectFactory cannot supply an
		/// IDatawarehouse here, the type fails to initialize.
		/// </summary>
		static DatawarehouseFactory()
		{
			instance = new DatawarehouseFactory();
		}

		public static DatawarehouseFactory Instance
		{
			get
			{
				return instance;
			}
		}

		public IDatawarehouse Datawarehouse
		{
			get
			{
				return datawarehouse;
			}
		}

		public IDWColumn CreateColumn()
		{
			return new DWColumn();
		}

		public IDWIndex CreateIndex()
		{
			return new DWIndex();
		}

		public IDWIndexColumn CreateIndexColumn()
		{
			// Returns the DWIndexColumn class from the Implementation namespace.
			return new Accelerator.Core.Datawarehouse.Implementation.DWIndexColumn();
		}

		public IDWTable CreateTable()
		{
			// Lists start empty so callers can Add columns, indexes and business areas straight
			// away. BaseTable starts false.
			return new DWTable() {
				BusinessAreas = new List<string>(),
				Columns = new List<IDWColumn>(),
				Indexes = new List<IDWIndex>(),
				BaseTable = false
			};
		}

		public IDWView CreateView()
		{
			return new DWView() {
				BaseView = false
			};
		}
	}
}
