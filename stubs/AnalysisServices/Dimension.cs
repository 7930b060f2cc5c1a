// Stand-in for the Analysis Services management library (AMO): dimensions, attributes, hierarchies, data items
// and bindings. Public property names are the ASSL element names (see AsslSerializer).
using System.Data.OleDb;

namespace Microsoft.AnalysisServices
{
    public class Dimension : ProcessableMajorObject
    {
        private DimensionAttributeCollection attributes;
        private HierarchyCollection hierarchies;

        public Dimension()
        {
            attributes = new DimensionAttributeCollection(this);
            hierarchies = new HierarchyCollection(this);
        }

        public DataSourceViewBinding Source { get; set; }

        public DimensionType Type { get; set; }

        public DimensionStorageMode StorageMode { get; set; }

        public UnknownMemberBehavior UnknownMember { get; set; }

        public string UnknownMemberName { get; set; }

        public string AttributeAllMemberName { get; set; }

        public string Collation { get; set; }

        public DimensionAttributeCollection Attributes
        {
            get { return attributes; }
        }

        public HierarchyCollection Hierarchies
        {
            get { return hierarchies; }
        }

        public DimensionAttribute KeyAttribute
        {
            get
            {
                foreach (DimensionAttribute attribute in attributes)
                {
                    if (attribute.Usage == AttributeUsage.Key)
                    {
                        return attribute;
                    }
                }
                return null;
            }
        }

        public DataSourceView DataSourceView
        {
            get
            {
                Database database = FindAncestor<Database>();
                return database == null || Source == null ? null : database.DataSourceViews.Find(Source.DataSourceViewID);
            }
        }

        public new Dimension Clone()
        {
            return (Dimension)base.Clone();
        }
    }

    public class DimensionCollection : NamedComponentCollection<Dimension>
    {
        internal DimensionCollection(Database owner)
            : base(owner, "Dimension")
        {
        }

        public Dimension Add(string name, string id)
        {
            Dimension dimension = new Dimension();
            dimension.Name = name;
            dimension.ID = id;
            Add(dimension);
            return dimension;
        }
    }

    /// <summary>
    /// The AMO DimensionAttribute has further members such as ValueColumn, which this class does
    /// not model. Such ASSL elements survive a read and write only as unmodelled XML, and setting
    /// them in code is not possible here.
    /// </summary>
    public class DimensionAttribute : NamedComponent
    {
        private DataItemCollection keyColumns;
        private AttributeRelationshipCollection attributeRelationships;

        public DimensionAttribute()
        {
            AttributeHierarchyVisible = true;
            keyColumns = new DataItemCollection(this, "KeyColumn");
            attributeRelationships = new AttributeRelationshipCollection(this);
        }

        public AttributeType Type { get; set; }

        public AttributeUsage Usage { get; set; }

        public long EstimatedCount { get; set; }

        public DataItemCollection KeyColumns
        {
            get { return keyColumns; }
        }

        public DataItem NameColumn { get; set; }

        public OrderBy OrderBy { get; set; }

        public string OrderByAttributeID { get; set; }

        public AttributeRelationshipCollection AttributeRelationships
        {
            get { return attributeRelationships; }
        }

        public bool AttributeHierarchyVisible { get; set; }

        public string AttributeHierarchyDisplayFolder { get; set; }
    }

    public class DimensionAttributeCollection : NamedComponentCollection<DimensionAttribute>
    {
        internal DimensionAttributeCollection(Dimension owner)
            : base(owner, "Attribute")
        {
        }

        public DimensionAttribute Add(string name)
        {
            return Add(name, NewID(name));
        }

        public DimensionAttribute Add(string name, string id)
        {
            DimensionAttribute attribute = new DimensionAttribute();
            attribute.Name = name;
            attribute.ID = id;
            Add(attribute);
            return attribute;
        }
    }

    /// <summary>
    /// The AMO AttributeRelationship also has RelationshipType and Cardinality. Here they are not
    /// modelled, so a relationship made with Add writes only AttributeID, a non-empty Name, and
    /// Visible when it is false. A read relationship keeps those elements as unmodelled XML.
    /// </summary>
    public class AttributeRelationship : ModelComponent
    {
        public AttributeRelationship()
        {
            Visible = true;
        }

        public string AttributeID { get; set; }

        public string Name { get; set; }

        public bool Visible { get; set; }
    }

    public class AttributeRelationshipCollection : ModelComponentCollection<AttributeRelationship>
    {
        internal AttributeRelationshipCollection(DimensionAttribute owner)
            : base(owner, "AttributeRelationship")
        {
        }

        public AttributeRelationship Add(string attributeId)
        {
            AttributeRelationship relationship = new AttributeRelationship();
            relationship.AttributeID = attributeId;
            Add(relationship);
            return relationship;
        }
    }

    public class Hierarchy : NamedComponent
    {
        private LevelCollection levels;

        public Hierarchy()
        {
            levels = new LevelCollection(this);
        }

        public string AllMemberName { get; set; }

        public string DisplayFolder { get; set; }

        public LevelCollection Levels
        {
            get { return levels; }
        }
    }

    public class HierarchyCollection : NamedComponentCollection<Hierarchy>
    {
        internal HierarchyCollection(Dimension owner)
            : base(owner, "Hierarchy")
        {
        }

        public Hierarchy Add(string name, string id)
        {
            Hierarchy hierarchy = new Hierarchy();
            hierarchy.Name = name;
            hierarchy.ID = id;
            Add(hierarchy);
            return hierarchy;
        }
    }

    public class Level : NamedComponent
    {
        public string SourceAttributeID { get; set; }
    }

    public class LevelCollection : NamedComponentCollection<Level>
    {
        internal LevelCollection(Hierarchy owner)
            : base(owner, "Level")
        {
        }

        public Level Add(string name)
        {
            Level level = new Level();
            level.Name = name;
            Add(level);
            return level;
        }
    }

    public class DataItem : ModelComponent
    {
        public DataItem()
        {
        }

        public DataItem(Binding source)
        {
            Source = source;
        }

        public DataItem(string tableId, string columnId)
            : this(new ColumnBinding(tableId, columnId))
        {
        }

        public DataItem(string tableId, string columnId, OleDbType dataType)
            : this(tableId, columnId)
        {
            DataType = dataType;
        }

        public DataItem(string tableId, string columnId, OleDbType dataType, int dataSize)
            : this(tableId, columnId, dataType)
        {
            DataSize = dataSize;
        }

        public OleDbType DataType { get; set; }

        public int DataSize { get; set; }

        public string Collation { get; set; }

        public NullProcessing NullProcessing { get; set; }

        public InvalidXmlCharacters InvalidXmlCharacters { get; set; }

        public Binding Source { get; set; }

        public new DataItem Clone()
        {
            return (DataItem)base.Clone();
        }
    }

    public class DataItemCollection : ModelComponentCollection<DataItem>
    {
        internal DataItemCollection(ModelComponent owner, string itemElementName)
            : base(owner, itemElementName)
        {
        }
    }

    /// <summary>
    /// AMO has more Binding subclasses than this file, for example ExpressionBinding.
    /// AsslSerializer.Read resolves xsi:type only against classes in this assembly. A binding of
    /// any other type therefore reads as null, and its element is kept unmodelled in the owning
    /// component or collection.
    /// </summary>
    public abstract class Binding : ModelComponent
    {
        public new Binding Clone()
        {
            return (Binding)base.Clone();
        }
    }

    public class ColumnBinding : Binding
    {
        public ColumnBinding()
        {
        }

        public ColumnBinding(string tableId, string columnId)
        {
            TableID = tableId;
            ColumnID = columnId;
        }

        public string TableID { get; set; }

        public string ColumnID { get; set; }
    }

    public class RowBinding : Binding
    {
        public RowBinding()
        {
        }

        public RowBinding(string tableId)
        {
            TableID = tableId;
        }

        public string TableID { get; set; }
    }

    public class MeasureBinding : Binding
    {
        public MeasureBinding()
        {
        }

        public MeasureBinding(string measureId)
        {
            MeasureID = measureId;
        }

        public string MeasureID { get; set; }
    }

    public class CubeAttributeBinding : Binding
    {
        public string CubeID { get; set; }

        public string CubeDimensionID { get; set; }

        public string AttributeID { get; set; }
    }

    public class DataSourceViewBinding : Binding
    {
        public DataSourceViewBinding()
        {
        }

        public DataSourceViewBinding(string dataSourceViewId)
        {
            DataSourceViewID = dataSourceViewId;
        }

        public string DataSourceViewID { get; set; }
    }

    public abstract class TabularBinding : Binding
    {
    }

    public class DsvTableBinding : TabularBinding
    {
        public DsvTableBinding()
        {
        }

        public DsvTableBinding(string dataSourceViewId, string tableId)
        {
            DataSourceViewID = dataSourceViewId;
            TableID = tableId;
        }

        public string DataSourceViewID { get; set; }

        public string TableID { get; set; }
    }

    public class QueryBinding : TabularBinding
    {
        public QueryBinding()
        {
        }

        public string DataSourceID { get; set; }

        public string QueryDefinition { get; set; }
    }

    public class BindingCollection : ModelComponentCollection<Binding>
    {
        internal BindingCollection(ModelComponent owner)
            : base(owner, "Column")
        {
        }
    }
}
