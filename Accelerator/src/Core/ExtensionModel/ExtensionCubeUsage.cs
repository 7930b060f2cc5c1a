/*
 * Records how a shared dimension is used in one cube: the cube, the fact table, the cube
 * dimension, a via dimension with its ViaUsageType, the join and the DSV relationship.
 * ExtensionCube.hasDimensionsForFactTable reads Cube.Name, FactTable.ErpSourceTable.Name and
 * FactTable.DataSource from usages in shared dimensions, so those must be set.
 */
using Accelerator.Core.DSVModel;
using Accelerator.Core.TransferModels;
using Accelerator.Utilities;

namespace Accelerator.Core.ExtensionModel
{
	public class ExtensionCubeUsage
	{
        private DSVRelationship dsvRelation;
		private ViaUsageType usageType;
		private ExtensionJoin join;
		private ExtensionCube cube;
		private ExtensionCubeDimension viaDimension;
		private ExtensionCubeDimension cubeDimension;
		private ExtensionTable factTable;

        public DSVRelationship DsvRelation
        {
            get { return dsvRelation; }
            set { dsvRelation = value; }
        }
		public ViaUsageType UsageType
		{
			get { return usageType; }
			set { usageType = value; }
		}

		public ExtensionJoin Join
		{
			get { return join; }
			set { join = value; }
		}

		public ExtensionCube Cube
		{
			get { return cube; }
			set { cube = value; }
		}

		public ExtensionCubeDimension ViaDimension
		{
			get { return viaDimension; }
			set { viaDimension = value; }
		}

		public ExtensionCubeDimension CubeDimension
		{
			get { return cubeDimension; }
			set { cubeDimension = value; }
		}

        public ExtensionTable FactTable
        {
            get { return factTable; }
            set { factTable = value; }
        }
	}
	
}
