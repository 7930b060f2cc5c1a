// Stand-in: replaces the SSIS runtime object model (Microsoft.SqlServer.Dts.Runtime in
// Microsoft.SqlServer.ManagedDTS): containers, tasks, variables, precedence constraints,
// connections, logging and configurations as a live in-memory object graph. No data moves here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Microsoft.SqlServer.Dts.StandIn;

namespace Microsoft.SqlServer.Dts.Runtime
{
    /// <summary>
    /// Models a package as a live object graph that can be saved to and loaded from XML, and never
    /// executes anything. Each container holds its own Variables, and Sequence and ForEachLoop also
    /// hold Executables paired with PrecedenceConstraints, which accept only executables already in
    /// that collection and drop the constraints of any executable removed from it. A variable
    /// looked up by name walks the Parent chain outward from the owning container. WriteXml and
    /// ReadXml recurse down the tree, and constraints are read after executables so that their From
    /// and To ids can be resolved.
    /// </summary>
    public interface DtsObject
    {
    }

    public interface Executable
    {
    }

    public interface IDTSSequence
    {
        Executables Executables { get; }
        PrecedenceConstraints PrecedenceConstraints { get; }
    }

    /// <summary>
    /// Declares no members here, unlike the real IDTSEvents, which declares the runtime's event
    /// callbacks such as OnError and OnWarning.
    /// </summary>
    public interface IDTSEvents
    {
    }

    public interface IDTSInfoEvents
    {
    }

    public interface IDTSLogging
    {
    }

    /// <summary>
    /// Declares only FireError and FireInformation, while the real interface also has FireWarning,
    /// FireProgress and other Fire methods, so code calling those cannot build against this.
    /// </summary>
    public interface IDTSComponentEvents
    {
        void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext);
        void FireInformation(int informationCode, string subComponent, string description, string helpFile, int helpContext, ref bool fireAgain);
    }

    public interface IDTSComponentPersist
    {
        void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents);
        void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents);
    }

    /// <summary>
    /// Only Success and Failure exist here; the real enum also has Completion and Canceled.
    /// </summary>
    public enum DTSExecResult
    {
        Success = 0,
        Failure = 1
    }

    /// <summary>
    /// Only these two values exist here; the real enum also has Disabled.
    /// </summary>
    public enum DTSLoggingMode
    {
        UseParentSetting = 0,
        Enabled = 1
    }

    /// <summary>
    /// Only Exclusion exists here; the real enum also has Inclusion.
    /// </summary>
    public enum DTSEventFilterKind
    {
        Exclusion = 0
    }

    /// <summary>
    /// Only ConfigFile is defined here, while the real enum lists further configuration kinds.
    /// </summary>
    public enum DTSConfigurationType
    {
        ConfigFile = 1
    }

    public class VariableDispenser
    {
        internal VariableDispenser()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DtsTaskAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string UITypeName { get; set; }
        public string IconResource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DtsConnectionAttribute : Attribute
    {
        public string ConnectionType { get; set; }
        public string DisplayName { get; set; }
    }

    public abstract class Task : DtsObject
    {
        public virtual DTSExecResult Validate(Connections connections, VariableDispenser variableDispenser, IDTSComponentEvents componentEvents, IDTSLogging log)
        {
            return DTSExecResult.Success;
        }

        public virtual DTSExecResult Execute(Connections connections, VariableDispenser variableDispenser, IDTSComponentEvents componentEvents, IDTSLogging log, object transaction)
        {
            return DTSExecResult.Success;
        }
    }

    public abstract class ConnectionManagerBase
    {
        public virtual string ConnectionString { get; set; }

        public virtual object AcquireConnection(object txn)
        {
            return null;
        }

        public virtual void ReleaseConnection(object connection)
        {
        }
    }

    public abstract class DtsContainer : Executable, DtsObject, IDisposable
    {
        private readonly Variables variables;

        internal DtsContainer()
        {
            ID = DtsIds.NewId();
            Description = "";
            variables = new Variables(this);
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string ID { get; internal set; }
        public DtsContainer Parent { get; internal set; }

        public Variables Variables
        {
            get { return variables; }
        }

        /// <summary>
        /// Never runs anything and always returns Failure. It climbs Parent to the root and, if
        /// that root is a Package, adds an error to its Errors; the real method validates and runs
        /// the container and its children.
        /// </summary>
        public DTSExecResult Execute()
        {
            DtsContainer root = this;
            while (root.Parent != null)
                root = root.Parent;
            Package package = root as Package;
            if (package != null)
                package.Errors.Add(new DtsError(-1073659855, "The SSIS runtime is not available here: the package '" + package.Name + "' cannot be executed."));
            return DTSExecResult.Failure;
        }

        public void Dispose()
        {
        }

        internal abstract string ExecutableType { get; }

        internal virtual void WriteXml(XmlElement e)
        {
            DtsXml.Set(e, "ExecutableType", ExecutableType);
            DtsXml.Set(e, "ObjectName", Name);
            DtsXml.Set(e, "DTSID", ID);
            DtsXml.Set(e, "Description", Description);
            variables.WriteXml(e);
        }

        internal virtual void ReadXml(XmlElement e, DtsLoadContext context)
        {
            Name = DtsXml.Get(e, "ObjectName");
            ID = DtsXml.Get(e, "DTSID");
            Description = DtsXml.Get(e, "Description");
            variables.ReadXml(e);
        }
    }

    public class Sequence : DtsContainer, IDTSSequence
    {
        private readonly Executables executables;
        private readonly PrecedenceConstraints constraints;

        internal Sequence()
        {
            executables = new Executables(this);
            constraints = new PrecedenceConstraints(executables);
        }

        public Executables Executables
        {
            get { return executables; }
        }

        public PrecedenceConstraints PrecedenceConstraints
        {
            get { return constraints; }
        }

        internal override string ExecutableType
        {
            get { return "STOCK:SEQUENCE"; }
        }

        internal override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            executables.WriteXml(e);
            constraints.WriteXml(e);
        }

        internal override void ReadXml(XmlElement e, DtsLoadContext context)
        {
            base.ReadXml(e, context);
            executables.ReadXml(e, context);
            constraints.ReadXml(e);
        }
    }

    public class ForEachLoop : DtsContainer, IDTSSequence
    {
        private readonly Executables executables;
        private readonly PrecedenceConstraints constraints;
        private readonly ForEachVariableMappings mappings = new ForEachVariableMappings();

        internal ForEachLoop()
        {
            executables = new Executables(this);
            constraints = new PrecedenceConstraints(executables);
        }

        public Executables Executables
        {
            get { return executables; }
        }

        public PrecedenceConstraints PrecedenceConstraints
        {
            get { return constraints; }
        }

        public ForEachEnumeratorHost ForEachEnumerator { get; set; }

        public ForEachVariableMappings VariableMappings
        {
            get { return mappings; }
        }

        internal override string ExecutableType
        {
            get { return "STOCK:FOREACHLOOP"; }
        }

        internal override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            if (ForEachEnumerator != null)
                ForEachEnumerator.WriteXml(DtsXml.Child(e, "ForEachEnumerator"));
            mappings.WriteXml(e);
            executables.WriteXml(e);
            constraints.WriteXml(e);
        }

        internal override void ReadXml(XmlElement e, DtsLoadContext context)
        {
            base.ReadXml(e, context);
            XmlElement enumerator = DtsXml.FirstChild(e, "ForEachEnumerator");
            if (enumerator != null)
                ForEachEnumerator = ForEachEnumeratorHost.ReadXml(enumerator);
            mappings.ReadXml(e);
            executables.ReadXml(e, context);
            constraints.ReadXml(e);
        }
    }

    public class TaskHost : DtsContainer
    {
        private readonly string creationName;
        private readonly object innerObject;

        internal TaskHost(string creationName, object innerObject)
        {
            this.creationName = creationName;
            this.innerObject = innerObject;
            MaximumErrorCount = 1;
        }

        public object InnerObject
        {
            get { return innerObject; }
        }

        public int MaximumErrorCount { get; set; }

        public DtsProperties Properties
        {
            get { return new DtsProperties(this); }
        }

        internal override string ExecutableType
        {
            get { return creationName; }
        }

        internal override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            DtsXml.Set(e, "MaxErrorCount", MaximumErrorCount.ToString());
            DtsXml.WriteObjectData(e, innerObject);
        }

        internal override void ReadXml(XmlElement e, DtsLoadContext context)
        {
            base.ReadXml(e, context);
            MaximumErrorCount = DtsXml.GetInt(e, "MaxErrorCount", 1);
            DtsXml.ReadObjectData(e, innerObject, context);
        }
    }

    public class Executables : IEnumerable
    {
        private readonly DtsContainer owner;
        private readonly List<Executable> items = new List<Executable>();

        internal Executables(DtsContainer owner)
        {
            this.owner = owner;
        }

        internal PrecedenceConstraints Constraints { get; set; }

        public int Count
        {
            get { return items.Count; }
        }

        public Executable Add(string moniker)
        {
            DtsContainer created = DtsFactory.CreateExecutable(moniker);
            Attach(created);
            return created;
        }

        public void Remove(object index)
        {
            Executable executable = Find(index);
            if (executable == null)
                throw new ArgumentException("The executable was not found in the collection.", "index");
            items.Remove(executable);
            ((DtsContainer)executable).Parent = null;
            if (Constraints != null)
                Constraints.RemoveFor(executable);
        }

        public ExecutableEnumerator GetEnumerator()
        {
            return new ExecutableEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal Executable Find(object index)
        {
            if (index is Executable)
                return items.Contains((Executable)index) ? (Executable)index : null;
            if (index is int)
                return items[(int)index];
            string key = Convert.ToString(index);
            foreach (Executable e in items)
                if (((DtsContainer)e).ID == key || ((DtsContainer)e).Name == key)
                    return e;
            return null;
        }

        private void Attach(DtsContainer container)
        {
            container.Parent = owner;
            items.Add(container);
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = DtsXml.Child(parent, "Executables");
            foreach (Executable e in items)
                ((DtsContainer)e).WriteXml(DtsXml.Child(list, "Executable"));
        }

        internal void ReadXml(XmlElement parent, DtsLoadContext context)
        {
            items.Clear();
            XmlElement list = DtsXml.FirstChild(parent, "Executables");
            if (list == null)
                return;
            foreach (XmlElement e in DtsXml.Children(list, "Executable"))
            {
                DtsContainer container = DtsFactory.CreateExecutable(DtsXml.Get(e, "ExecutableType"));
                Attach(container);
                container.ReadXml(e, context);
            }
        }
    }

    public class ExecutableEnumerator : SnapshotEnumerator<Executable>
    {
        internal ExecutableEnumerator(IEnumerable<Executable> items)
            : base(items)
        {
        }
    }

    /// <summary>
    /// Holds only its two ends and an id, unlike the real class, which also has Value, EvalOp and
    /// Expression to decide when the constrained executable may run.
    /// </summary>
    public class PrecedenceConstraint : DtsObject
    {
        internal PrecedenceConstraint(Executable precedence, Executable constrained)
        {
            PrecedenceExecutable = precedence;
            ConstrainedExecutable = constrained;
            ID = DtsIds.NewId();
        }

        public Executable PrecedenceExecutable { get; private set; }
        public Executable ConstrainedExecutable { get; private set; }
        internal string ID { get; set; }
    }

    public class PrecedenceConstraints : IEnumerable
    {
        private readonly Executables executables;
        private readonly List<PrecedenceConstraint> items = new List<PrecedenceConstraint>();

        internal PrecedenceConstraints(Executables executables)
        {
            this.executables = executables;
            executables.Constraints = this;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public PrecedenceConstraint this[object index]
        {
            get { return items[(int)index]; }
        }

        public PrecedenceConstraint Add(Executable fromExecutable, Executable toExecutable)
        {
            if (executables.Find(fromExecutable) == null || executables.Find(toExecutable) == null)
                throw new ArgumentException("Both executables of a precedence constraint must belong to this container.");
            PrecedenceConstraint constraint = new PrecedenceConstraint(fromExecutable, toExecutable);
            items.Add(constraint);
            return constraint;
        }

        public void Remove(object index)
        {
            PrecedenceConstraint constraint = index as PrecedenceConstraint;
            if (constraint == null && index is int)
                constraint = items[(int)index];
            if (constraint == null || !items.Remove(constraint))
                throw new ArgumentException("The precedence constraint was not found in the collection.", "index");
        }

        public PrecedenceConstraintEnumerator GetEnumerator()
        {
            return new PrecedenceConstraintEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void RemoveFor(Executable executable)
        {
            items.RemoveAll(c => c.PrecedenceExecutable == executable || c.ConstrainedExecutable == executable);
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = DtsXml.Child(parent, "PrecedenceConstraints");
            foreach (PrecedenceConstraint c in items)
            {
                XmlElement e = DtsXml.Child(list, "PrecedenceConstraint");
                DtsXml.Set(e, "DTSID", c.ID);
                DtsXml.Set(e, "From", ((DtsContainer)c.PrecedenceExecutable).ID);
                DtsXml.Set(e, "To", ((DtsContainer)c.ConstrainedExecutable).ID);
            }
        }

        internal void ReadXml(XmlElement parent)
        {
            items.Clear();
            XmlElement list = DtsXml.FirstChild(parent, "PrecedenceConstraints");
            if (list == null)
                return;
            foreach (XmlElement e in DtsXml.Children(list, "PrecedenceConstraint"))
            {
                PrecedenceConstraint c = Add(executables.Find(DtsXml.Get(e, "From")), executables.Find(DtsXml.Get(e, "To")));
                c.ID = DtsXml.Get(e, "DTSID");
            }
        }
    }

    public class PrecedenceConstraintEnumerator : SnapshotEnumerator<PrecedenceConstraint>
    {
        internal PrecedenceConstraintEnumerator(IEnumerable<PrecedenceConstraint> items)
            : base(items)
        {
        }
    }

    public class Variable : DtsObject
    {
        internal Variable(string name, bool readOnly, string nameSpace, object value)
        {
            Name = name;
            ReadOnly = readOnly;
            Namespace = string.IsNullOrEmpty(nameSpace) ? "User" : nameSpace;
            Value = value;
            ID = DtsIds.NewId();
        }

        public string Name { get; private set; }
        public string Namespace { get; private set; }
        public string ID { get; internal set; }
        public object Value { get; set; }
        internal bool ReadOnly { get; set; }

        public bool SystemVariable
        {
            get { return Namespace == "System"; }
        }

        public string QualifiedName
        {
            get { return Namespace + "::" + Name; }
        }

        public TypeCode DataType
        {
            get { return Value == null ? TypeCode.Empty : Type.GetTypeCode(Value.GetType()); }
        }
    }

    public class Variables : IEnumerable
    {
        private readonly DtsContainer owner;
        private readonly List<Variable> items = new List<Variable>();

        internal Variables(DtsContainer owner)
        {
            this.owner = owner;
        }

        public Variable Add(string name, bool readOnly, string nameSpace, object val)
        {
            Variable variable = new Variable(name, readOnly, nameSpace, val);
            if (FindOwn(variable.QualifiedName) != null)
                throw new ArgumentException("The variable " + variable.QualifiedName + " is already in the collection.");
            items.Add(variable);
            return variable;
        }

        public Variable this[object index]
        {
            get
            {
                if (index is int)
                    return items[(int)index];
                string key = Convert.ToString(index);
                for (DtsContainer scope = owner; scope != null; scope = scope.Parent)
                {
                    Variable found = scope.Variables.FindOwn(key);
                    if (found != null)
                        return found;
                }
                throw new ArgumentException("The variable " + key + " was not found.", "index");
            }
        }

        public VariableEnumerator GetEnumerator()
        {
            return new VariableEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private Variable FindOwn(string key)
        {
            foreach (Variable v in items)
                if (v.ID == key || v.QualifiedName == key || (v.Name == key && key.IndexOf("::", StringComparison.Ordinal) < 0))
                    return v;
            return null;
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = DtsXml.Child(parent, "Variables");
            foreach (Variable v in items)
            {
                XmlElement e = DtsXml.Child(list, "Variable");
                DtsXml.Set(e, "ObjectName", v.Name);
                DtsXml.Set(e, "Namespace", v.Namespace);
                DtsXml.Set(e, "DTSID", v.ID);
                DtsXml.Set(e, "ReadOnly", v.ReadOnly.ToString());
                DtsXml.WriteValue(DtsXml.Child(e, "VariableValue"), v.Value);
            }
        }

        internal void ReadXml(XmlElement parent)
        {
            items.Clear();
            XmlElement list = DtsXml.FirstChild(parent, "Variables");
            if (list == null)
                return;
            foreach (XmlElement e in DtsXml.Children(list, "Variable"))
            {
                Variable v = Add(DtsXml.Get(e, "ObjectName"), DtsXml.GetBool(e, "ReadOnly"), DtsXml.Get(e, "Namespace"),
                                 DtsXml.ReadValue(DtsXml.FirstChild(e, "VariableValue")));
                v.ID = DtsXml.Get(e, "DTSID");
            }
        }
    }

    public class VariableEnumerator : SnapshotEnumerator<Variable>
    {
        internal VariableEnumerator(IEnumerable<Variable> items)
            : base(items)
        {
        }
    }

    public class DtsProperty
    {
        private readonly string name;

        internal DtsProperty(string name)
        {
            this.name = name;
        }

        public void SetValue(object o, object value)
        {
            object target = o;
            System.Reflection.PropertyInfo property = DtsProperties.Find(o, name, out target);
            property.SetValue(target, value, null);
        }
    }

    public class DtsProperties
    {
        private readonly TaskHost host;

        internal DtsProperties(TaskHost host)
        {
            this.host = host;
        }

        public DtsProperty this[object index]
        {
            get
            {
                string name = Convert.ToString(index);
                object target;
                Find(host, name, out target);
                return new DtsProperty(name);
            }
        }

        internal static System.Reflection.PropertyInfo Find(object o, string name, out object target)
        {
            target = o;
            System.Reflection.PropertyInfo property = o.GetType().GetProperty(name);
            if ((property == null || !property.CanWrite) && o is TaskHost && ((TaskHost)o).InnerObject != null)
            {
                target = ((TaskHost)o).InnerObject;
                property = target.GetType().GetProperty(name);
            }
            if (property == null || !property.CanWrite)
                throw new ArgumentException("The property " + name + " was not found.", "index");
            return property;
        }
    }

    public class DtsError
    {
        internal DtsError(int errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public int ErrorCode { get; private set; }
        public string Description { get; private set; }
    }

    public class DtsErrors : IEnumerable
    {
        private readonly List<DtsError> items = new List<DtsError>();

        internal DtsErrors()
        {
        }

        public int Count
        {
            get { return items.Count; }
        }

        public DtsError this[object index]
        {
            get { return items[Convert.ToInt32(index)]; }
        }

        internal void Add(DtsError error)
        {
            items.Add(error);
        }

        internal void Clear()
        {
            items.Clear();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
