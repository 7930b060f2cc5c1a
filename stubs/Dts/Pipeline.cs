// Stand-in: replaces the SSIS data-flow design-time object model (Microsoft.SqlServer.Dts.Pipeline.Wrapper,
// DTSPipelineWrap interop): the pipeline, its components, inputs, outputs, columns, paths, runtime
// connections and custom properties. ProvideComponentProperties gives each known component class
// the inputs, outputs, connection slots and custom properties of that component; metadata that the
// real components read from a database is not discovered here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.StandIn;

namespace Microsoft.SqlServer.Dts.Pipeline
{
}

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
    /// <summary>
    /// Only UT_READONLY is defined here, while SSIS also has UT_READWRITE and UT_IGNORED, so
    /// read-write or ignored usage cannot be asked for through SetUsageType.
    /// </summary>
    public enum DTSUsageType
    {
        UT_READONLY = 0
    }

    public enum DTSRowDisposition
    {
        RD_NotUsed = 0,
        RD_IgnoreFailure = 1,
        RD_RedirectRow = 2,
        RD_FailComponent = 3
    }

    public enum DTSObjectType
    {
        Component = 0,
        OLEDBDestination = 1
    }

    public interface IDTSPipeline90
    {
        IDTSComponentMetaDataCollection90 ComponentMetaDataCollection { get; }
        IDTSPathCollection90 PathCollection { get; }
    }

    public class MainPipe : IDTSPipeline90
    {
        private readonly IDTSComponentMetaDataCollection90 components;
        private readonly IDTSPathCollection90 paths;
        private int lastId;

        internal MainPipe()
        {
            components = new IDTSComponentMetaDataCollection90(this);
            paths = new IDTSPathCollection90(this);
        }

        public IDTSComponentMetaDataCollection90 ComponentMetaDataCollection
        {
            get { return components; }
        }

        public IDTSPathCollection90 PathCollection
        {
            get { return paths; }
        }

        internal int NextId()
        {
            return ++lastId;
        }

        internal void UseId(int id)
        {
            if (id > lastId)
                lastId = id;
        }

        internal void WriteXml(XmlElement data)
        {
            XmlElement pipeline = PipeXml.Child(data, "pipeline");
            XmlElement list = PipeXml.Child(pipeline, "components");
            foreach (IDTSComponentMetaData90 component in components.Items)
                component.WriteXml(PipeXml.Child(list, "component"));
            list = PipeXml.Child(pipeline, "paths");
            foreach (IDTSPath90 path in paths.Items)
            {
                XmlElement e = PipeXml.Child(list, "path");
                PipeXml.Set(e, "id", path.ID);
                PipeXml.Set(e, "startId", path.StartPoint == null ? 0 : path.StartPoint.ID);
                PipeXml.Set(e, "endId", path.EndPoint == null ? 0 : path.EndPoint.ID);
            }
        }

        internal void ReadXml(XmlElement data, DtsLoadContext context)
        {
            components.Items.Clear();
            paths.Items.Clear();
            lastId = 0;
            XmlElement pipeline = (XmlElement)data.SelectSingleNode("pipeline");
            if (pipeline == null)
                return;
            foreach (XmlElement e in pipeline.SelectNodes("components/component"))
            {
                IDTSComponentMetaData90 component = new IDTSComponentMetaData90(this, PipeXml.GetInt(e, "id"));
                components.Items.Add(component);
                component.ReadXml(e, context);
            }
            foreach (XmlElement e in pipeline.SelectNodes("paths/path"))
            {
                IDTSPath90 path = new IDTSPath90(this, PipeXml.GetInt(e, "id"));
                paths.Items.Add(path);
                path.AttachPathAndPropagateNotifications(FindOutput(PipeXml.GetInt(e, "startId")), FindInput(PipeXml.GetInt(e, "endId")));
            }
        }

        internal IDTSOutput90 FindOutput(int id)
        {
            foreach (IDTSComponentMetaData90 component in components.Items)
                foreach (IDTSOutput90 output in component.OutputCollection.Items)
                    if (output.ID == id)
                        return output;
            return null;
        }

        internal IDTSInput90 FindInput(int id)
        {
            foreach (IDTSComponentMetaData90 component in components.Items)
                foreach (IDTSInput90 input in component.InputCollection.Items)
                    if (input.ID == id)
                        return input;
            return null;
        }

        internal IDTSOutput90 UpstreamOutput(IDTSInput90 input)
        {
            foreach (IDTSPath90 path in paths.Items)
                if (path.EndPoint == input)
                    return path.StartPoint;
            return null;
        }
    }

    /// <summary>
    /// A list of pipeline objects. Enumeration runs over a copy, so the code may remove items while it loops.
    /// </summary>
    public abstract class PipeCollection<T> : IEnumerable
    {
        protected readonly List<T> items;

        internal PipeCollection() : this(new List<T>())
        {
        }

        internal PipeCollection(List<T> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<T>(items).GetEnumerator();
        }

        internal List<T> Items
        {
            get { return items; }
        }
    }

    public class IDTSComponentMetaDataCollection90 : PipeCollection<IDTSComponentMetaData90>
    {
        private readonly MainPipe pipe;

        internal IDTSComponentMetaDataCollection90(MainPipe pipe)
        {
            this.pipe = pipe;
        }

        public IDTSComponentMetaData90 New()
        {
            IDTSComponentMetaData90 component = new IDTSComponentMetaData90(pipe, pipe.NextId());
            items.Add(component);
            return component;
        }

        public void RemoveAll()
        {
            items.Clear();
            pipe.PathCollection.RemoveAll();
        }
    }

    public class IDTSComponentMetaData90
    {
        private readonly MainPipe pipe;
        private readonly IDTSCustomPropertyCollection90 customProperties;
        private readonly IDTSInputCollection90 inputs = new IDTSInputCollection90();
        private readonly IDTSOutputCollection90 outputs = new IDTSOutputCollection90();
        private readonly IDTSRuntimeConnectionCollection90 connections = new IDTSRuntimeConnectionCollection90();

        internal IDTSComponentMetaData90(MainPipe pipe, int id)
        {
            this.pipe = pipe;
            ID = id;
            pipe.UseId(id);
            customProperties = new IDTSCustomPropertyCollection90(pipe);
            Name = "";
            Description = "";
            ComponentClassID = "";
            ValidateExternalMetadata = true;
        }

        public int ID { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ComponentClassID { get; set; }
        public bool ValidateExternalMetadata { get; set; }

        public IDTSCustomPropertyCollection90 CustomPropertyCollection
        {
            get { return customProperties; }
        }

        public IDTSInputCollection90 InputCollection
        {
            get { return inputs; }
        }

        public IDTSOutputCollection90 OutputCollection
        {
            get { return outputs; }
        }

        public IDTSRuntimeConnectionCollection90 RuntimeConnectionCollection
        {
            get { return connections; }
        }

        public DTSObjectType ObjectType
        {
            get { return ComponentKind.Of(ComponentClassID) == "DTSAdapter.OLEDBDestination" ? DTSObjectType.OLEDBDestination : DTSObjectType.Component; }
        }

        public CManagedComponentWrapper Instantiate()
        {
            if (string.IsNullOrEmpty(ComponentClassID))
                throw new InvalidOperationException("The component has no ComponentClassID.");
            return new CManagedComponentWrapper(this);
        }

        internal MainPipe Pipe
        {
            get { return pipe; }
        }

        internal IDTSInput90 AddInput(string name)
        {
            IDTSInput90 input = new IDTSInput90(this, pipe.NextId());
            input.Name = name;
            inputs.Items.Add(input);
            return input;
        }

        internal IDTSOutput90 AddOutput(string name, int synchronousInputID, bool isErrorOut)
        {
            IDTSOutput90 output = new IDTSOutput90(this, pipe.NextId());
            output.Name = name;
            output.SynchronousInputID = synchronousInputID;
            output.IsErrorOut = isErrorOut;
            outputs.Items.Add(output);
            return output;
        }

        internal void AddConnection(string name)
        {
            IDTSRuntimeConnection90 connection = new IDTSRuntimeConnection90(pipe.NextId());
            connection.Name = name;
            connections.Items.Add(connection);
        }

        internal void Clear()
        {
            customProperties.Items.Clear();
            customProperties.Open = false;
            inputs.Items.Clear();
            outputs.Items.Clear();
            connections.Items.Clear();
        }

        internal void WriteXml(XmlElement e)
        {
            PipeXml.Set(e, "id", ID);
            e.SetAttribute("name", Name);
            e.SetAttribute("description", Description);
            e.SetAttribute("componentClassID", ComponentClassID);
            e.SetAttribute("validateExternalMetadata", ValidateExternalMetadata.ToString());
            e.SetAttribute("openProperties", customProperties.Open.ToString());
            customProperties.WriteXml(e);
            XmlElement list = PipeXml.Child(e, "connections");
            foreach (IDTSRuntimeConnection90 c in connections.Items)
            {
                XmlElement x = PipeXml.Child(list, "connection");
                PipeXml.Set(x, "id", c.ID);
                x.SetAttribute("name", c.Name);
                x.SetAttribute("connectionManagerID", c.ConnectionManagerID);
            }
            list = PipeXml.Child(e, "inputs");
            foreach (IDTSInput90 input in inputs.Items)
                input.WriteXml(PipeXml.Child(list, "input"));
            list = PipeXml.Child(e, "outputs");
            foreach (IDTSOutput90 output in outputs.Items)
                output.WriteXml(PipeXml.Child(list, "output"));
        }

        internal void ReadXml(XmlElement e, DtsLoadContext context)
        {
            Name = e.GetAttribute("name");
            Description = e.GetAttribute("description");
            ComponentClassID = e.GetAttribute("componentClassID");
            ValidateExternalMetadata = bool.Parse(e.GetAttribute("validateExternalMetadata"));
            customProperties.ReadXml(e);
            customProperties.Open = bool.Parse(e.GetAttribute("openProperties"));
            foreach (XmlElement x in e.SelectNodes("connections/connection"))
            {
                IDTSRuntimeConnection90 c = new IDTSRuntimeConnection90(PipeXml.GetInt(x, "id"));
                pipe.UseId(c.ID);
                c.Name = x.GetAttribute("name");
                c.ConnectionManagerID = x.GetAttribute("connectionManagerID");
                ConnectionManager manager;
                if (context != null && context.Connections.TryGetValue(c.ConnectionManagerID, out manager))
                    c.ConnectionManager = manager;
                connections.Items.Add(c);
            }
            foreach (XmlElement x in e.SelectNodes("inputs/input"))
            {
                IDTSInput90 input = new IDTSInput90(this, PipeXml.GetInt(x, "id"));
                inputs.Items.Add(input);
                input.ReadXml(x);
            }
            foreach (XmlElement x in e.SelectNodes("outputs/output"))
            {
                IDTSOutput90 output = new IDTSOutput90(this, PipeXml.GetInt(x, "id"));
                outputs.Items.Add(output);
                output.ReadXml(x);
            }
        }
    }

    public class CManagedComponentWrapper
    {
        private readonly IDTSComponentMetaData90 component;
        private bool connectionsAcquired;

        internal CManagedComponentWrapper(IDTSComponentMetaData90 component)
        {
            this.component = component;
        }

        public void ProvideComponentProperties()
        {
            component.Clear();
            ComponentKind.Provide(component);
        }

        /// <summary>
        /// Only checks that every runtime connection has a connection manager and sets a flag; no
        /// connection is opened, while SSIS has the component acquire its connections through their
        /// managers.
        /// </summary>
        public void AcquireConnections(object transaction)
        {
            foreach (IDTSRuntimeConnection90 connection in component.RuntimeConnectionCollection.Items)
                if (connection.ConnectionManager == null)
                    throw new InvalidOperationException("The runtime connection '" + connection.Name + "' of component '" + component.Name + "' has no connection manager.");
            connectionsAcquired = true;
        }

        /// <summary>
        /// Only resets the flag that AcquireConnections set; no connection is closed here, as none
        /// was opened.
        /// </summary>
        public void ReleaseConnections()
        {
            connectionsAcquired = false;
        }

        /// <summary>
        /// Only drops input columns whose lineage ID no longer comes from upstream; output and
        /// external metadata columns are left as they are, while SSIS components rebuild them.
        /// </summary>
        public void ReinitializeMetaData()
        {
            foreach (IDTSInput90 input in component.InputCollection.Items)
                input.RemoveColumnsWithoutUpstream();
        }

        public IDTSCustomProperty90 SetComponentProperty(string propertyName, object propertyValue)
        {
            IDTSCustomProperty90 property = component.CustomPropertyCollection[propertyName];
            property.Value = propertyValue;
            return property;
        }

        /// <summary>
        /// The usageType argument is not read and the column records no usage type: the column is
        /// added, or the one already holding that lineage ID is returned, whatever usage is asked
        /// for, whereas SSIS removes the column for UT_IGNORED.
        /// </summary>
        public IDTSInputColumn90 SetUsageType(int inputID, IDTSVirtualInput90 virtualInput, int lineageID, DTSUsageType usageType)
        {
            IDTSInput90 input = null;
            foreach (IDTSInput90 candidate in component.InputCollection.Items)
                if (candidate.ID == inputID)
                    input = candidate;
            if (input == null)
                throw new ArgumentException("The component has no input with ID " + inputID + ".", "inputID");
            IDTSVirtualInputColumn90 virtualColumn = null;
            foreach (IDTSVirtualInputColumn90 candidate in virtualInput.VirtualInputColumnCollection.Items)
                if (candidate.LineageID == lineageID)
                    virtualColumn = candidate;
            if (virtualColumn == null)
                throw new ArgumentException("The virtual input has no column with lineage ID " + lineageID + ".", "lineageID");
            foreach (IDTSInputColumn90 existing in input.InputColumnCollection.Items)
                if (existing.LineageID == lineageID)
                    return existing;
            IDTSInputColumn90 column = new IDTSInputColumn90(component.Pipe.NextId());
            column.Name = virtualColumn.Name;
            column.LineageID = lineageID;
            input.InputColumnCollection.Items.Add(column);
            return column;
        }
    }

    public class IDTSCustomProperty90
    {
        internal IDTSCustomProperty90(int id)
        {
            ID = id;
            Name = "";
        }

        public int ID { get; private set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public bool ContainsID { get; set; }
    }

    public class IDTSCustomPropertyCollection90 : PipeCollection<IDTSCustomProperty90>
    {
        private readonly MainPipe pipe;

        internal IDTSCustomPropertyCollection90(MainPipe pipe)
        {
            this.pipe = pipe;
        }

        // A component whose properties are named after the data it reads takes any property name.
        internal bool Open { get; set; }

        public IDTSCustomProperty90 New()
        {
            IDTSCustomProperty90 property = new IDTSCustomProperty90(pipe.NextId());
            items.Add(property);
            return property;
        }

        /// <summary>
        /// A name that is not found throws ArgumentException here, where SSIS throws a
        /// COMException; on an Open collection a property with that name and an empty-string value
        /// is added instead.
        /// </summary>
        public IDTSCustomProperty90 this[object index]
        {
            get
            {
                if (index is int)
                    return items[(int)index];
                string name = Convert.ToString(index, CultureInfo.InvariantCulture);
                IDTSCustomProperty90 found = items.Find(p => p.Name == name);
                if (found == null && Open)
                    found = Add(name, "");
                if (found == null)
                    throw new ArgumentException("The custom property '" + name + "' does not exist.", "index");
                return found;
            }
        }

        internal IDTSCustomProperty90 Add(string name, object value)
        {
            IDTSCustomProperty90 property = New();
            property.Name = name;
            property.Value = value;
            return property;
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = PipeXml.Child(parent, "properties");
            foreach (IDTSCustomProperty90 p in items)
            {
                XmlElement e = PipeXml.Child(list, "property");
                PipeXml.Set(e, "id", p.ID);
                e.SetAttribute("name", p.Name);
                e.SetAttribute("containsID", p.ContainsID.ToString());
                DtsXml.WriteValue(e, p.Value);
            }
        }

        internal void ReadXml(XmlElement parent)
        {
            items.Clear();
            foreach (XmlElement e in parent.SelectNodes("properties/property"))
            {
                IDTSCustomProperty90 p = new IDTSCustomProperty90(PipeXml.GetInt(e, "id"));
                pipe.UseId(p.ID);
                p.Name = e.GetAttribute("name");
                p.ContainsID = bool.Parse(e.GetAttribute("containsID"));
                p.Value = DtsXml.ReadValue(e);
                items.Add(p);
            }
        }
    }

    public class IDTSRuntimeConnection90
    {
        internal IDTSRuntimeConnection90(int id)
        {
            ID = id;
            Name = "";
            ConnectionManagerID = "";
        }

        public int ID { get; private set; }
        public string Name { get; set; }
        public string ConnectionManagerID { get; set; }
        public IDTSConnectionManager90 ConnectionManager { get; set; }
    }

    public class IDTSRuntimeConnectionCollection90 : PipeCollection<IDTSRuntimeConnection90>
    {
        internal IDTSRuntimeConnectionCollection90()
        {
        }

        /// <summary>
        /// A name that is not found throws ArgumentException here, where SSIS throws a
        /// COMException.
        /// </summary>
        public IDTSRuntimeConnection90 this[object index]
        {
            get
            {
                if (index is int)
                    return items[(int)index];
                string name = Convert.ToString(index, CultureInfo.InvariantCulture);
                IDTSRuntimeConnection90 found = items.Find(c => c.Name == name);
                if (found == null)
                    throw new ArgumentException("The runtime connection '" + name + "' does not exist.", "index");
                return found;
            }
        }
    }

    public class IDTSInput90
    {
        private readonly IDTSComponentMetaData90 component;
        private readonly IDTSInputColumnCollection90 columns = new IDTSInputColumnCollection90();
        private readonly IDTSExternalMetadataColumnCollection90 externalColumns;

        internal IDTSInput90(IDTSComponentMetaData90 component, int id)
        {
            this.component = component;
            ID = id;
            component.Pipe.UseId(id);
            Name = "";
            externalColumns = new IDTSExternalMetadataColumnCollection90(component.Pipe);
        }

        public int ID { get; private set; }
        public string Name { get; set; }

        public IDTSComponentMetaData90 Component
        {
            get { return component; }
        }

        public IDTSInputColumnCollection90 InputColumnCollection
        {
            get { return columns; }
        }

        public IDTSExternalMetadataColumnCollection90 ExternalMetadataColumnCollection
        {
            get { return externalColumns; }
        }

        public IDTSVirtualInput90 GetVirtualInput()
        {
            return new IDTSVirtualInput90(VirtualColumns());
        }

        internal List<IDTSVirtualInputColumn90> VirtualColumns()
        {
            List<IDTSVirtualInputColumn90> result = new List<IDTSVirtualInputColumn90>();
            IDTSOutput90 upstream = component.Pipe.UpstreamOutput(this);
            if (upstream == null)
                return result;
            if (upstream.SynchronousInputID != 0)
                foreach (IDTSInput90 input in upstream.Component.InputCollection.Items)
                    if (input.ID == upstream.SynchronousInputID)
                        result.AddRange(input.VirtualColumns());
            foreach (IDTSOutputColumn90 column in upstream.OutputColumnCollection.Items)
                result.Add(new IDTSVirtualInputColumn90(column.LineageID, column.Name, upstream.Component.Name));
            return result;
        }

        internal void RemoveColumnsWithoutUpstream()
        {
            List<int> lineages = new List<int>();
            foreach (IDTSVirtualInputColumn90 column in VirtualColumns())
                lineages.Add(column.LineageID);
            columns.Items.RemoveAll(c => !lineages.Contains(c.LineageID));
        }

        internal void WriteXml(XmlElement e)
        {
            PipeXml.Set(e, "id", ID);
            e.SetAttribute("name", Name);
            XmlElement list = PipeXml.Child(e, "inputColumns");
            foreach (IDTSInputColumn90 c in columns.Items)
            {
                XmlElement x = PipeXml.Child(list, "inputColumn");
                PipeXml.Set(x, "id", c.ID);
                x.SetAttribute("name", c.Name);
                PipeXml.Set(x, "lineageId", c.LineageID);
                PipeXml.Set(x, "externalMetadataColumnId", c.ExternalMetadataColumnID);
            }
            externalColumns.WriteXml(e);
        }

        internal void ReadXml(XmlElement e)
        {
            Name = e.GetAttribute("name");
            foreach (XmlElement x in e.SelectNodes("inputColumns/inputColumn"))
            {
                IDTSInputColumn90 c = new IDTSInputColumn90(PipeXml.GetInt(x, "id"));
                component.Pipe.UseId(c.ID);
                c.Name = x.GetAttribute("name");
                c.LineageID = PipeXml.GetInt(x, "lineageId");
                c.ExternalMetadataColumnID = PipeXml.GetInt(x, "externalMetadataColumnId");
                columns.Items.Add(c);
            }
            externalColumns.ReadXml(e);
        }
    }

    public class IDTSInputCollection90 : PipeCollection<IDTSInput90>
    {
        internal IDTSInputCollection90()
        {
        }

        public IDTSInput90 this[object index]
        {
            get { return items[Convert.ToInt32(index, CultureInfo.InvariantCulture)]; }
        }
    }

    public class IDTSInputColumn90
    {
        internal IDTSInputColumn90(int id)
        {
            ID = id;
            Name = "";
        }

        public int ID { get; private set; }
        public string Name { get; internal set; }
        public int LineageID { get; internal set; }
        public int ExternalMetadataColumnID { get; set; }
    }

    public class IDTSInputColumnCollection90 : PipeCollection<IDTSInputColumn90>
    {
        internal IDTSInputColumnCollection90()
        {
        }
    }

    public class IDTSOutput90
    {
        private readonly IDTSComponentMetaData90 component;
        private readonly IDTSOutputColumnCollection90 columns;
        private readonly IDTSExternalMetadataColumnCollection90 externalColumns;

        internal IDTSOutput90(IDTSComponentMetaData90 component, int id)
        {
            this.component = component;
            ID = id;
            component.Pipe.UseId(id);
            Name = "";
            columns = new IDTSOutputColumnCollection90(component.Pipe);
            externalColumns = new IDTSExternalMetadataColumnCollection90(component.Pipe);
        }

        public int ID { get; private set; }
        public string Name { get; set; }
        public int SynchronousInputID { get; internal set; }
        public bool IsErrorOut { get; internal set; }

        public IDTSComponentMetaData90 Component
        {
            get { return component; }
        }

        public IDTSOutputColumnCollection90 OutputColumnCollection
        {
            get { return columns; }
        }

        public IDTSExternalMetadataColumnCollection90 ExternalMetadataColumnCollection
        {
            get { return externalColumns; }
        }

        internal void WriteXml(XmlElement e)
        {
            PipeXml.Set(e, "id", ID);
            e.SetAttribute("name", Name);
            PipeXml.Set(e, "synchronousInputId", SynchronousInputID);
            e.SetAttribute("isErrorOut", IsErrorOut.ToString());
            columns.WriteXml(e);
            externalColumns.WriteXml(e);
        }

        internal void ReadXml(XmlElement e)
        {
            Name = e.GetAttribute("name");
            SynchronousInputID = PipeXml.GetInt(e, "synchronousInputId");
            IsErrorOut = bool.Parse(e.GetAttribute("isErrorOut"));
            columns.ReadXml(e);
            externalColumns.ReadXml(e);
        }
    }

    public class IDTSOutputCollection90 : PipeCollection<IDTSOutput90>
    {
        internal IDTSOutputCollection90()
        {
        }

        public IDTSOutput90 this[object index]
        {
            get { return items[Convert.ToInt32(index, CultureInfo.InvariantCulture)]; }
        }
    }

    public class IDTSOutputColumn90
    {
        private readonly IDTSCustomPropertyCollection90 customProperties;

        internal IDTSOutputColumn90(MainPipe pipe, int id)
        {
            ID = id;
            LineageID = id;
            Name = "";
            ErrorOrTruncationOperation = "";
            customProperties = new IDTSCustomPropertyCollection90(pipe);
        }

        public int ID { get; private set; }
        public int LineageID { get; internal set; }
        public string Name { get; set; }
        public string ErrorOrTruncationOperation { get; set; }
        public DTSRowDisposition ErrorRowDisposition { get; set; }
        public DTSRowDisposition TruncationRowDisposition { get; set; }
        public DataType DataType { get; private set; }
        public int Length { get; private set; }
        public int Precision { get; private set; }
        public int Scale { get; private set; }
        public int CodePage { get; private set; }

        public IDTSCustomPropertyCollection90 CustomPropertyCollection
        {
            get { return customProperties; }
        }

        /// <summary>
        /// The five values are stored as given; SSIS rejects a length, precision, scale or code
        /// page that does not fit the data type.
        /// </summary>
        public void SetDataTypeProperties(DataType eDataType, int lLength, int lPrecision, int lScale, int lCodePage)
        {
            DataType = eDataType;
            Length = lLength;
            Precision = lPrecision;
            Scale = lScale;
            CodePage = lCodePage;
        }

        internal void WriteXml(XmlElement e)
        {
            PipeXml.Set(e, "id", ID);
            PipeXml.Set(e, "lineageId", LineageID);
            e.SetAttribute("name", Name);
            e.SetAttribute("dataType", DataType.ToString());
            PipeXml.Set(e, "length", Length);
            PipeXml.Set(e, "precision", Precision);
            PipeXml.Set(e, "scale", Scale);
            PipeXml.Set(e, "codePage", CodePage);
            e.SetAttribute("errorOrTruncationOperation", ErrorOrTruncationOperation);
            e.SetAttribute("errorRowDisposition", ErrorRowDisposition.ToString());
            e.SetAttribute("truncationRowDisposition", TruncationRowDisposition.ToString());
            customProperties.WriteXml(e);
        }

        internal void ReadXml(XmlElement e)
        {
            LineageID = PipeXml.GetInt(e, "lineageId");
            Name = e.GetAttribute("name");
            SetDataTypeProperties((DataType)Enum.Parse(typeof(DataType), e.GetAttribute("dataType")), PipeXml.GetInt(e, "length"),
                                  PipeXml.GetInt(e, "precision"), PipeXml.GetInt(e, "scale"), PipeXml.GetInt(e, "codePage"));
            ErrorOrTruncationOperation = e.GetAttribute("errorOrTruncationOperation");
            ErrorRowDisposition = (DTSRowDisposition)Enum.Parse(typeof(DTSRowDisposition), e.GetAttribute("errorRowDisposition"));
            TruncationRowDisposition = (DTSRowDisposition)Enum.Parse(typeof(DTSRowDisposition), e.GetAttribute("truncationRowDisposition"));
            customProperties.ReadXml(e);
        }
    }

    public class IDTSOutputColumnCollection90 : PipeCollection<IDTSOutputColumn90>
    {
        private readonly MainPipe pipe;

        internal IDTSOutputColumnCollection90(MainPipe pipe)
        {
            this.pipe = pipe;
        }

        public IDTSOutputColumn90 New()
        {
            IDTSOutputColumn90 column = new IDTSOutputColumn90(pipe, pipe.NextId());
            items.Add(column);
            return column;
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = PipeXml.Child(parent, "outputColumns");
            foreach (IDTSOutputColumn90 c in items)
                c.WriteXml(PipeXml.Child(list, "outputColumn"));
        }

        internal void ReadXml(XmlElement parent)
        {
            items.Clear();
            foreach (XmlElement e in parent.SelectNodes("outputColumns/outputColumn"))
            {
                IDTSOutputColumn90 c = new IDTSOutputColumn90(pipe, PipeXml.GetInt(e, "id"));
                pipe.UseId(c.ID);
                c.ReadXml(e);
                items.Add(c);
            }
        }
    }

    public class IDTSExternalMetadataColumn90
    {
        internal IDTSExternalMetadataColumn90(int id)
        {
            ID = id;
            Name = "";
        }

        public int ID { get; private set; }
        public string Name { get; internal set; }
        public DataType DataType { get; internal set; }
        public int Length { get; internal set; }
        public int Precision { get; internal set; }
        public int Scale { get; internal set; }
    }

    public class IDTSExternalMetadataColumnCollection90 : PipeCollection<IDTSExternalMetadataColumn90>
    {
        private readonly MainPipe pipe;

        internal IDTSExternalMetadataColumnCollection90(MainPipe pipe)
        {
            this.pipe = pipe;
            IsUsed = true;
        }

        public bool IsUsed { get; internal set; }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = PipeXml.Child(parent, "externalMetadataColumns");
            list.SetAttribute("isUsed", IsUsed.ToString());
            foreach (IDTSExternalMetadataColumn90 c in items)
            {
                XmlElement e = PipeXml.Child(list, "externalMetadataColumn");
                PipeXml.Set(e, "id", c.ID);
                e.SetAttribute("name", c.Name);
                e.SetAttribute("dataType", c.DataType.ToString());
                PipeXml.Set(e, "length", c.Length);
                PipeXml.Set(e, "precision", c.Precision);
                PipeXml.Set(e, "scale", c.Scale);
            }
        }

        internal void ReadXml(XmlElement parent)
        {
            items.Clear();
            XmlElement list = (XmlElement)parent.SelectSingleNode("externalMetadataColumns");
            if (list == null)
                return;
            IsUsed = bool.Parse(list.GetAttribute("isUsed"));
            foreach (XmlElement e in list.SelectNodes("externalMetadataColumn"))
            {
                IDTSExternalMetadataColumn90 c = new IDTSExternalMetadataColumn90(PipeXml.GetInt(e, "id"));
                pipe.UseId(c.ID);
                c.Name = e.GetAttribute("name");
                c.DataType = (DataType)Enum.Parse(typeof(DataType), e.GetAttribute("dataType"));
                c.Length = PipeXml.GetInt(e, "length");
                c.Precision = PipeXml.GetInt(e, "precision");
                c.Scale = PipeXml.GetInt(e, "scale");
                items.Add(c);
            }
        }
    }

    public class IDTSVirtualInput90
    {
        private readonly IDTSVirtualInputColumnCollection90 columns;

        internal IDTSVirtualInput90(List<IDTSVirtualInputColumn90> columns)
        {
            this.columns = new IDTSVirtualInputColumnCollection90(columns);
        }

        public IDTSVirtualInputColumnCollection90 VirtualInputColumnCollection
        {
            get { return columns; }
        }
    }

    public class IDTSVirtualInputColumn90
    {
        internal IDTSVirtualInputColumn90(int lineageID, string name, string upstreamComponentName)
        {
            LineageID = lineageID;
            Name = name;
            UpstreamComponentName = upstreamComponentName;
        }

        public int LineageID { get; private set; }
        public string Name { get; private set; }
        public string UpstreamComponentName { get; private set; }
    }

    public class IDTSVirtualInputColumnCollection90 : PipeCollection<IDTSVirtualInputColumn90>
    {
        internal IDTSVirtualInputColumnCollection90(List<IDTSVirtualInputColumn90> items) : base(items)
        {
        }
    }

    public class IDTSPath90
    {
        private readonly MainPipe pipe;

        internal IDTSPath90(MainPipe pipe, int id)
        {
            this.pipe = pipe;
            ID = id;
            pipe.UseId(id);
        }

        public int ID { get; private set; }
        public IDTSOutput90 StartPoint { get; private set; }
        public IDTSInput90 EndPoint { get; private set; }

        /// <summary>
        /// Only checks and stores the two endpoints; SSIS also notifies the upstream and downstream
        /// components that the path was attached, so they can update their metadata, which does not
        /// happen here.
        /// </summary>
        public void AttachPathAndPropagateNotifications(IDTSOutput90 pIDTSOutput, IDTSInput90 pIDTSInput)
        {
            if (pIDTSOutput == null || pIDTSInput == null)
                throw new ArgumentNullException(pIDTSOutput == null ? "pIDTSOutput" : "pIDTSInput");
            if (pIDTSOutput.Component.Pipe != pipe || pIDTSInput.Component.Pipe != pipe)
                throw new ArgumentException("The output and the input must belong to the pipeline of the path.");
            foreach (IDTSPath90 other in pipe.PathCollection.Items)
                if (other != this && other.EndPoint == pIDTSInput)
                    throw new InvalidOperationException("The input '" + pIDTSInput.Name + "' is already attached to a path.");
            StartPoint = pIDTSOutput;
            EndPoint = pIDTSInput;
        }
    }

    public class IDTSPathCollection90 : PipeCollection<IDTSPath90>
    {
        private readonly MainPipe pipe;

        internal IDTSPathCollection90(MainPipe pipe)
        {
            this.pipe = pipe;
        }

        public IDTSPath90 New()
        {
            IDTSPath90 path = new IDTSPath90(pipe, pipe.NextId());
            items.Add(path);
            return path;
        }

        public void RemoveAll()
        {
            items.Clear();
        }
    }

    internal static class PipeXml
    {
        public static XmlElement Child(XmlElement parent, string name)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(e);
            return e;
        }

        public static void Set(XmlElement e, string name, int value)
        {
            e.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(XmlElement e, string name)
        {
            return int.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture);
        }
    }

    internal static class ComponentKind
    {
        private const string Melmetix = "MELMETIX.SSIS.CustomTasks.";

        // The class ID without its version suffix ("DTSAdapter.OLEDBSource.3") or, for a managed
        // component, its type name (the part before the first comma).
        public static string Of(string componentClassID)
        {
            string id = (componentClassID ?? "").Trim();
            int comma = id.IndexOf(',');
            if (comma >= 0)
                return id.Substring(0, comma).Trim();
            int dot = id.LastIndexOf('.');
            int version;
            if (dot > 0 && int.TryParse(id.Substring(dot + 1), NumberStyles.None, CultureInfo.InvariantCulture, out version))
                return id.Substring(0, dot);
            return id;
        }

        public static void Provide(IDTSComponentMetaData90 c)
        {
            IDTSCustomPropertyCollection90 p = c.CustomPropertyCollection;
            switch (Of(c.ComponentClassID))
            {
                case "DTSAdapter.OLEDBSource":
                    p.Add("AccessMode", 0);
                    p.Add("OpenRowset", "");
                    p.Add("SqlCommand", "");
                    p.Add("ParameterMapping", "");
                    Source(c, "OLE DB Source Output", "OleDbConnection");
                    c.AddOutput("OLE DB Source Error Output", 0, true);
                    break;
                case "DTSAdapter.OLEDBDestination":
                    p.Add("AccessMode", 0);
                    p.Add("OpenRowset", "");
                    p.Add("FastLoadKeepIdentity", false);
                    p.Add("FastLoadKeepNulls", false);
                    p.Add("FastLoadMaxInsertCommitSize", 0);
                    p.Add("FastLoadOptions", "");
                    c.AddInput("OLE DB Destination Input");
                    c.AddOutput("OLE DB Destination Error Output", 0, true);
                    c.AddConnection("OleDbConnection");
                    break;
                case "DTSAdapter.RecordsetDestination":
                    p.Add("VariableName", "");
                    c.AddInput("Recordset Destination Input");
                    break;
                case "DTSTransform.DataConvert":
                    Transform(c, "Data Conversion");
                    break;
                case "DTSTransform.DerivedColumn":
                    Transform(c, "Derived Column");
                    break;
                case Melmetix + "DataReaderDynamicsCRMOnline.CRMOnlineReader":
                    p.Add("Entity", "");
                    p.Add("Attributes", "");
                    p.Add("BatchSize", 0);
                    p.Add("Criteria", "");
                    Source(c, "Output", "Connection");
                    break;
                case Melmetix + "DataReaderGoogleAnalytics.Task":
                    p.Add("Dimensions", "");
                    p.Add("Mesures", "");
                    p.Add("systemColumns", "");
                    p.Add("TemplateName", "");
                    p.Add("MaxRows", "");
                    p.Add("nrOfDaysToLoopOver", "");
                    p.Open = true;
                    Source(c, "Output", "Connection");
                    break;
                case Melmetix + "DataReaderDynamics365FO.D365FODataReader":
                case Melmetix + "DataReaderDynamics365BC.D365BCDataReader":
                    p.Add("Query", "");
                    Source(c, "Output", "Connection");
                    break;
                case Melmetix + "DataReaderNAVNative.NAVReader":
                    p.Add("SqlCommand", "");
                    p.Add("ParameterMapping", "");
                    Source(c, "Output", "Connection");
                    break;
                case Melmetix + "SimpleExcelDataReader.ExcelReader":
                    p.Add("FileName", "");
                    p.Add("Sheet", "");
                    p.Add("FirstRowColumnNames", "True");
                    c.AddOutput("Output", 0, false);
                    break;
                case Melmetix + "QualityCheckPipeline.QualityCheckPipeline":
                    Transform(c, "Quality Check");
                    c.AddConnection("Connection");
                    break;
                default:
                    throw new InvalidOperationException("The component class '" + c.ComponentClassID + "' is not registered.");
            }
        }

        private static void Source(IDTSComponentMetaData90 c, string output, string connection)
        {
            c.AddOutput(output, 0, false);
            c.AddConnection(connection);
        }

        private static void Transform(IDTSComponentMetaData90 c, string name)
        {
            IDTSInput90 input = c.AddInput(name + " Input");
            c.AddOutput(name + " Output", input.ID, false);
            c.AddOutput(name + " Error Output", 0, true);
        }
    }
}
