/*
 * Answers lookups against the first transfer model held by the transfer model repository: whether
 * a table is a transfer target, and which source table or column feeds a given target. Each lookup
 * first matches the name against the target tables of the model's transformations. If that fails,
 * it asks the transformation repository to map the name through FindViaTableName, and it retries
 * with the result when that result is non-empty. Source tables are read from the ERP database of
 * the model's company.
 */
using System.Linq;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Repository;

namespace Accelerator.Core.TransferModels.Repository
{
	public class TransferModelService
	{
		/// <summary>
		/// Created eagerly, and the private constructor keeps other code from making more
		/// instances.
		/// </summary>
		static TransferModelService instance = new TransferModelService();
		TransferModelService()
		{
		}
		public static TransferModelService Instance
		{
			get { return instance; }
		}

		public bool IsTableTransferred(string name)
		{
			bool result = false;

			result = FindTableFromModel(name);

			if(!result)
			{
				string destinationTable = SsisTransformationRepository.Instance.FindViaTableName(name);
				if (!string.IsNullOrEmpty(destinationTable))
					result = FindTableFromModel(destinationTable);
			}

			return result;
		}

		/// <summary>
		/// Returns true as soon as any transformation of the first model targets a table whose name
		/// equals name exactly, using ordinal, case-sensitive comparison. It returns false when the
		/// repository holds no models.
		/// </summary>
		private static bool FindTableFromModel(string name)
		{
			var result = false;
			if (TransferModelRepository.Instance.TransferModels.Count > 0)
			{
				foreach (var table in TransferModelRepository.Instance.TransferModels[0].Transformations)
				{
					if (table.TargetTable.Name == name)
					{
						result = true;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Unlike IsTableTransferred, this indexes TransferModels[0] directly, so at least one
		/// model must be loaded. It returns null when neither the given name nor its mapped name is
		/// a target.
		/// </summary>
		public ErpTable FindSourceTable(string destinationTable)
		{
			ErpTable result = null;

			TransferModel model = TransferModelRepository.Instance.TransferModels[0];
			result = FindSourceTableFromModel(destinationTable, model);

			if(result == null)
			{
				string transformationDestinationTable = SsisTransformationRepository.Instance.FindViaTableName(destinationTable);
				if (!string.IsNullOrEmpty(transformationDestinationTable))
					result = FindSourceTableFromModel(transformationDestinationTable, model);
			}

			return result;
		}

		private static ErpTable FindSourceTableFromModel(string destinationTable, TransferModel model)
		{
			ErpTable result = null;

			// Only the first matching transformation is used: if two transformations target the
			// same table, the first one's source table is read.
			ModelTransformation table = model.Transformations.FirstOrDefault(t => t.TargetTable.Name == destinationTable);
			if(table != null)
				result = model.Company.ErpDatabase.ReadTable(table.SourceTable.Name);

			return result;
		}

		/// <summary>
		/// Finds the first transformation that targets destinationTable, reads its source table,
		/// and looks up the source column behind the first transfer whose target column matches.
		/// The outer loop stops at the first matching table even when none of its columns matched.
		/// The mapped table name is tried only when no column was found.
		/// </summary>
		public ErpColumn FindSourceColumn(string destinationTable, string destinationColumn)
		{
			ErpTable sourceTable = null;
			ErpColumn sourceColumn = null;
			TransferModel model = TransferModelRepository.Instance.TransferModels[0];

			foreach (ModelTransformation transformedTable in model.Transformations)
			{
				if (transformedTable.TargetTable.Name == destinationTable)
				{
					sourceTable = model.Company.ErpDatabase.ReadTable(transformedTable.SourceTable.Name);
					foreach (ModelColumnTransformation column in transformedTable.Transfers)
					{
						if (column.ToColumn.Name == destinationColumn)
						{
							sourceColumn = sourceTable.FindColumn(column.FromColumn.Name);
							break;
						}
					}
					break;
				}
			}

			if (sourceColumn == null)
			{
				string transformDestinationTable = SsisTransformationRepository.Instance.FindViaTableName(destinationTable);
				if (!string.IsNullOrEmpty(transformDestinationTable))
				{
					foreach (ModelTransformation transformedTable in model.Transformations)
					{
						if (transformedTable.TargetTable.Name == transformDestinationTable)
						{
							sourceTable = model.Company.ErpDatabase.ReadTable(transformedTable.SourceTable.Name);
							foreach (ModelColumnTransformation column in transformedTable.Transfers)
							{
								if (column.ToColumn.Name == destinationColumn)
								{
									sourceColumn = sourceTable.FindColumn(column.FromColumn.Name);
									break;
								}
							}
							break;
						}
					}
				}
			}

			return sourceColumn;
		}

	}
}
