// Stand-in for the Analysis Services management library (AMO): cubes, cube dimensions, MDX scripts and actions.
// Public property names are the ASSL element names (see AsslSerializer).
namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// The AMO Cube also has members such as Description, Kpis and Perspectives, which this class
    /// does not model. When a cube is read through AsslSerializer, their ASSL elements go to the
    /// unmodelled list and are written back unchanged. A cube built in code never gets them.
    /// </summary>
    public class Cube : ProcessableMajorObject
    {
        private CubeDimensionCollection dimensions;
        private MeasureGroupCollection measureGroups;
        private MdxScriptCollection mdxScripts;
        private ActionCollection actions;
        private CubePermissionCollection cubePermissions;

        public Cube()
        {
            Visible = true;
            dimensions = new CubeDimensionCollection(this);
            measureGroups = new MeasureGroupCollection(this);
            mdxScripts = new MdxScriptCollection(this);
            actions = new ActionCollection(this);
            cubePermissions = new CubePermissionCollection(this);
        }

        public Cube(string name)
            : this()
        {
            Name = name;
            ID = name;
        }

        public int Language { get; set; }

        public string Collation { get; set; }

        public bool Visible { get; set; }

        public StorageMode StorageMode { get; set; }

        public DataSourceViewBinding Source { get; set; }

        public CubeDimensionCollection Dimensions
        {
            get { return dimensions; }
        }

        public MeasureGroupCollection MeasureGroups
        {
            get { return measureGroups; }
        }

        public MdxScriptCollection MdxScripts
        {
            get { return mdxScripts; }
        }

        public ActionCollection Actions
        {
            get { return actions; }
        }

        public CubePermissionCollection CubePermissions
        {
            get { return cubePermissions; }
        }

        public DataSourceView DataSourceView
        {
            get
            {
                Database database = FindAncestor<Database>();
                return database == null || Source == null ? null : database.DataSourceViews.Find(Source.DataSourceViewID);
            }
        }
    }

    public class CubeCollection : NamedComponentCollection<Cube>
    {
        internal CubeCollection(Database owner)
            : base(owner, "Cube")
        {
        }

        public Cube Add(string name)
        {
            Cube cube = new Cube();
            cube.Name = name;
            Add(cube);
            return cube;
        }
    }

    public class CubeDimension : NamedComponent
    {
        private CubeHierarchyCollection hierarchies;

        public CubeDimension()
        {
            Visible = true;
            hierarchies = new CubeHierarchyCollection(this);
        }

        public string DimensionID { get; set; }

        public bool Visible { get; set; }

        public CubeHierarchyCollection Hierarchies
        {
            get { return hierarchies; }
        }

        public Dimension Dimension
        {
            get
            {
                Database database = FindAncestor<Database>();
                return database == null ? null : database.Dimensions.Find(DimensionID);
            }
        }

        public new CubeDimension Clone()
        {
            return (CubeDimension)base.Clone();
        }
    }

    public class CubeDimensionCollection : NamedComponentCollection<CubeDimension>
    {
        internal CubeDimensionCollection(Cube owner)
            : base(owner, "Dimension")
        {
        }

        // Name and ID come from the database dimension.
        public CubeDimension Add(string dimensionId)
        {
            Database database = owner.FindAncestor<Database>();
            Dimension dimension = database == null ? null : database.Dimensions.Find(dimensionId);
            if (dimension == null)
            {
                throw new System.InvalidOperationException("The database has no dimension with the ID '" + dimensionId + "'.");
            }
            return Add(dimensionId, dimension.Name, dimension.ID);
        }

        public CubeDimension Add(string dimensionId, string name, string id)
        {
            CubeDimension cubeDimension = new CubeDimension();
            cubeDimension.DimensionID = dimensionId;
            cubeDimension.Name = name;
            cubeDimension.ID = id;
            Add(cubeDimension);
            return cubeDimension;
        }
    }

    public class CubeHierarchy : ModelComponent
    {
        public CubeHierarchy()
        {
            Visible = true;
        }

        public string HierarchyID { get; set; }

        public bool Visible { get; set; }

        public Hierarchy Hierarchy
        {
            get
            {
                CubeDimension cubeDimension = parent as CubeDimension;
                Dimension dimension = cubeDimension == null ? null : cubeDimension.Dimension;
                return dimension == null ? null : dimension.Hierarchies.Find(HierarchyID);
            }
        }
    }

    public class CubeHierarchyCollection : ModelComponentCollection<CubeHierarchy>
    {
        internal CubeHierarchyCollection(CubeDimension owner)
            : base(owner, "Hierarchy")
        {
        }
    }

    public class MdxScript : MajorObject
    {
        private CommandCollection commands;
        private CalculationPropertyCollection calculationProperties;

        public MdxScript()
        {
            commands = new CommandCollection(this);
            calculationProperties = new CalculationPropertyCollection(this);
        }

        public CommandCollection Commands
        {
            get { return commands; }
        }

        public CalculationPropertyCollection CalculationProperties
        {
            get { return calculationProperties; }
        }
    }

    public class MdxScriptCollection : NamedComponentCollection<MdxScript>
    {
        internal MdxScriptCollection(Cube owner)
            : base(owner, "MdxScript")
        {
        }

        public MdxScript Add()
        {
            MdxScript script = new MdxScript();
            script.Name = NewID("MdxScript");
            Add(script);
            return script;
        }
    }

    public class Command : ModelComponent
    {
        public Command()
        {
        }

        public Command(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class CommandCollection : ModelComponentCollection<Command>
    {
        internal CommandCollection(MdxScript owner)
            : base(owner, "Command")
        {
        }
    }

    public class CalculationProperty : ModelComponent
    {
        public CalculationProperty()
        {
        }

        public CalculationProperty(string calculationReference, CalculationType calculationType)
        {
            CalculationReference = calculationReference;
            CalculationType = calculationType;
        }

        public string CalculationReference { get; set; }

        public CalculationType CalculationType { get; set; }

        public string AssociatedMeasureGroupID { get; set; }

        public string DisplayFolder { get; set; }
    }

    public class CalculationPropertyCollection : ModelComponentCollection<CalculationProperty>
    {
        internal CalculationPropertyCollection(MdxScript owner)
            : base(owner, "CalculationProperty")
        {
        }

        public bool Contains(string calculationReference)
        {
            foreach (CalculationProperty property in this)
            {
                if (property.CalculationReference == calculationReference)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The AMO Action also carries properties such as Caption, Condition and Target, but only Type
    /// and TargetType are modelled here. AsslSerializer keeps any other child element of an action
    /// as unmodelled XML and writes it back after the modelled ones.
    /// </summary>
    public abstract class Action : MajorObject
    {
        public ActionType Type { get; set; }

        public ActionTargetType TargetType { get; set; }
    }

    public class DrillThroughAction : Action
    {
        private BindingCollection columns;

        public DrillThroughAction()
        {
            Type = ActionType.DrillThrough;
            columns = new BindingCollection(this);
        }

        public DrillThroughAction(string name, string id)
            : this()
        {
            Name = name;
            ID = id;
        }

        public BindingCollection Columns
        {
            get { return columns; }
        }
    }

    public class ActionCollection : NamedComponentCollection<Action>
    {
        internal ActionCollection(Cube owner)
            : base(owner, "Action")
        {
        }
    }
}
