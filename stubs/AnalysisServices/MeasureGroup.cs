// Stand-in for the Analysis Services management library (AMO): measure groups, measures, measure group
// dimensions, partitions and aggregation designs. Public property names are the ASSL element names.
namespace Microsoft.AnalysisServices
{
    public class MeasureGroup : ProcessableMajorObject
    {
        private MeasureCollection measures;
        private MeasureGroupDimensionCollection dimensions;
        private PartitionCollection partitions;
        private AggregationDesignCollection aggregationDesigns;

        public MeasureGroup()
        {
            measures = new MeasureCollection(this);
            dimensions = new MeasureGroupDimensionCollection(this);
            partitions = new PartitionCollection(this);
            aggregationDesigns = new AggregationDesignCollection(this);
        }

        public long EstimatedRows { get; set; }

        public MeasureCollection Measures
        {
            get { return measures; }
        }

        public MeasureGroupDimensionCollection Dimensions
        {
            get { return dimensions; }
        }

        public PartitionCollection Partitions
        {
            get { return partitions; }
        }

        public AggregationDesignCollection AggregationDesigns
        {
            get { return aggregationDesigns; }
        }

        public new MeasureGroup Clone()
        {
            return (MeasureGroup)base.Clone();
        }
    }

    public class MeasureGroupCollection : NamedComponentCollection<MeasureGroup>
    {
        internal MeasureGroupCollection(Cube owner)
            : base(owner, "MeasureGroup")
        {
        }

        public MeasureGroup Add(string name)
        {
            MeasureGroup measureGroup = new MeasureGroup();
            measureGroup.Name = name;
            Add(measureGroup);
            return measureGroup;
        }
    }

    public class Measure : NamedComponent
    {
        public Measure()
        {
            Visible = true;
        }

        public Measure(string name, string id)
            : this()
        {
            Name = name;
            ID = id;
        }

        public AggregationFunction AggregateFunction { get; set; }

        public MeasureDataType DataType { get; set; }

        public DataItem Source { get; set; }

        public bool Visible { get; set; }

        public string DisplayFolder { get; set; }

        public string FormatString { get; set; }

        public new Measure Clone()
        {
            return (Measure)base.Clone();
        }
    }

    public class MeasureCollection : NamedComponentCollection<Measure>
    {
        internal MeasureCollection(MeasureGroup owner)
            : base(owner, "Measure")
        {
        }
    }

    public abstract class MeasureGroupDimension : ModelComponent
    {
        public string CubeDimensionID { get; set; }

        public CubeDimension CubeDimension
        {
            get
            {
                Cube cube = FindAncestor<Cube>();
                return cube == null ? null : cube.Dimensions.Find(CubeDimensionID);
            }
        }

        public Dimension Dimension
        {
            get
            {
                CubeDimension cubeDimension = CubeDimension;
                return cubeDimension == null ? null : cubeDimension.Dimension;
            }
        }

        public new MeasureGroupDimension Clone()
        {
            return (MeasureGroupDimension)base.Clone();
        }
    }

    public class RegularMeasureGroupDimension : MeasureGroupDimension
    {
        private MeasureGroupAttributeCollection attributes;

        public RegularMeasureGroupDimension()
        {
            attributes = new MeasureGroupAttributeCollection(this);
        }

        public MeasureGroupAttributeCollection Attributes
        {
            get { return attributes; }
        }
    }

    public class ReferenceMeasureGroupDimension : RegularMeasureGroupDimension
    {
        public string IntermediateCubeDimensionID { get; set; }

        public string IntermediateGranularityAttributeID { get; set; }

        public ReferenceDimensionMaterialization Materialization { get; set; }
    }

    public class MeasureGroupDimensionCollection : ModelComponentCollection<MeasureGroupDimension>
    {
        internal MeasureGroupDimensionCollection(MeasureGroup owner)
            : base(owner, "Dimension")
        {
        }

        public RegularMeasureGroupDimension Add(string cubeDimensionId)
        {
            RegularMeasureGroupDimension dimension = new RegularMeasureGroupDimension();
            dimension.CubeDimensionID = cubeDimensionId;
            Add(dimension);
            return dimension;
        }
    }

    public class MeasureGroupAttribute : ModelComponent
    {
        private DataItemCollection keyColumns;

        public MeasureGroupAttribute()
        {
            keyColumns = new DataItemCollection(this, "KeyColumn");
        }

        public string AttributeID { get; set; }

        public DataItemCollection KeyColumns
        {
            get { return keyColumns; }
        }

        public MeasureGroupAttributeType Type { get; set; }

        public new MeasureGroupAttribute Clone()
        {
            return (MeasureGroupAttribute)base.Clone();
        }
    }

    public class MeasureGroupAttributeCollection : ModelComponentCollection<MeasureGroupAttribute>
    {
        internal MeasureGroupAttributeCollection(RegularMeasureGroupDimension owner)
            : base(owner, "Attribute")
        {
        }

        public MeasureGroupAttribute Add(string attributeId)
        {
            MeasureGroupAttribute attribute = new MeasureGroupAttribute();
            attribute.AttributeID = attributeId;
            Add(attribute);
            return attribute;
        }
    }

    public class Partition : ProcessableMajorObject
    {
        public TabularBinding Source { get; set; }

        public StorageMode StorageMode { get; set; }

        public string AggregationDesignID { get; set; }

        public long EstimatedRows { get; set; }

        public AggregationDesign AggregationDesign
        {
            get
            {
                MeasureGroup measureGroup = parent as MeasureGroup;
                return measureGroup == null || AggregationDesignID == null ? null : measureGroup.AggregationDesigns.Find(AggregationDesignID);
            }
        }
    }

    public class PartitionCollection : NamedComponentCollection<Partition>
    {
        internal PartitionCollection(MeasureGroup owner)
            : base(owner, "Partition")
        {
        }

        public Partition Add(string name, string id)
        {
            Partition partition = new Partition();
            partition.Name = name;
            partition.ID = id;
            Add(partition);
            return partition;
        }
    }

    // No engine runs here, so there are no aggregations to design: a design finishes at once, empty.
    public class AggregationDesign : MajorObject
    {
        public void InitializeDesign()
        {
        }

        /// <summary>
        /// AMO advances a design over repeated calls, with figures that grow. Here the first call
        /// reports zero optimization, storage and aggregation count with finished set to true, so a
        /// loop that calls it until finished stops after one pass.
        /// </summary>
        public void DesignAggregations(out double optimization, out double storage, out long aggregationCount, out bool finished)
        {
            optimization = 0;
            storage = 0;
            aggregationCount = 0;
            finished = true;
        }

        public void FinalizeDesign()
        {
        }
    }

    public class AggregationDesignCollection : NamedComponentCollection<AggregationDesign>
    {
        internal AggregationDesignCollection(MeasureGroup owner)
            : base(owner, "AggregationDesign")
        {
        }

        public AggregationDesign Add(string name, string id)
        {
            AggregationDesign design = new AggregationDesign();
            design.Name = name;
            design.ID = id;
            Add(design);
            return design;
        }
    }
}
