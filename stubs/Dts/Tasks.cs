// Stand-in: replaces the stock SSIS tasks the code builds (Execute SQL task, Execute Package task,
// Analysis Services processing task) and the Foreach ADO / Item enumerators. They hold and persist
// their settings; running them is not possible here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;

namespace Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask
{
    /// <summary>
    /// This stub's enum holds only DirectInput, while the real SqlStatementSourceType also offers
    /// FileConnection and Variable.
    /// </summary>
    public enum SqlStatementSourceType
    {
        DirectInput = 1
    }

    /// <summary>
    /// Only ResultSetType_None is declared here, while the real enum also has SingleRow, Rowset and
    /// XML.
    /// </summary>
    public enum ResultSetType
    {
        ResultSetType_None = 1
    }

    /// <summary>
    /// The real ParameterDirections also has ReturnValue, which this stub lacks.
    /// </summary>
    public enum ParameterDirections
    {
        Input = 1,
        Output = 2
    }

    public class IDTSParameterBinding
    {
        internal IDTSParameterBinding()
        {
            ParameterName = "";
            DtsVariableName = "";
            ParameterDirection = ParameterDirections.Input;
            ParameterSize = -1;
        }

        public object ParameterName { get; set; }
        public string DtsVariableName { get; set; }
        public ParameterDirections ParameterDirection { get; set; }
        public int DataType { get; set; }
        public int ParameterSize { get; set; }
    }

    public class IDTSParameterBindings : IEnumerable
    {
        private readonly List<IDTSParameterBinding> items = new List<IDTSParameterBinding>();

        internal IDTSParameterBindings()
        {
        }

        public IDTSParameterBinding Add()
        {
            IDTSParameterBinding binding = new IDTSParameterBinding();
            items.Add(binding);
            return binding;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<IDTSParameterBinding>(items).GetEnumerator();
        }

        internal List<IDTSParameterBinding> Items
        {
            get { return items; }
        }
    }

    public class IDTSResultBinding
    {
        internal IDTSResultBinding()
        {
            ResultName = "";
            DtsVariableName = "";
        }

        public object ResultName { get; set; }
        public string DtsVariableName { get; set; }
    }

    public class IDTSResultBindings : IEnumerable
    {
        private readonly List<IDTSResultBinding> items = new List<IDTSResultBinding>();

        internal IDTSResultBindings()
        {
        }

        public IDTSResultBinding Add()
        {
            IDTSResultBinding binding = new IDTSResultBinding();
            items.Add(binding);
            return binding;
        }

        public IDTSResultBinding GetBinding(object index)
        {
            if (index is int)
                return items[(int)index];
            string name = Convert.ToString(index, CultureInfo.InvariantCulture);
            IDTSResultBinding found = items.Find(b => Convert.ToString(b.ResultName, CultureInfo.InvariantCulture) == name);
            if (found == null)
                throw new ArgumentException("The result binding " + name + " was not found.", "index");
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<IDTSResultBinding>(items).GetEnumerator();
        }

        internal List<IDTSResultBinding> Items
        {
            get { return items; }
        }
    }

    public class ExecuteSQLTask : Task, IDTSComponentPersist
    {
        private readonly IDTSParameterBindings parameterBindings = new IDTSParameterBindings();
        private readonly IDTSResultBindings resultSetBindings = new IDTSResultBindings();

        public ExecuteSQLTask()
        {
            Connection = "";
            SqlStatementSource = "";
            SqlStatementSourceType = SqlStatementSourceType.DirectInput;
            ResultSetType = ResultSetType.ResultSetType_None;
        }

        public string Connection { get; set; }
        public string SqlStatementSource { get; set; }
        public SqlStatementSourceType SqlStatementSourceType { get; set; }
        public bool IsStoredProcedure { get; set; }
        public ResultSetType ResultSetType { get; set; }

        public IDTSParameterBindings ParameterBindings
        {
            get { return parameterBindings; }
        }

        public IDTSResultBindings ResultSetBindings
        {
            get { return resultSetBindings; }
        }

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            XmlElement root = doc.CreateElement("SqlTaskData");
            doc.AppendChild(root);
            root.SetAttribute("Connection", Connection);
            root.SetAttribute("SqlStatementSourceType", SqlStatementSourceType.ToString());
            root.SetAttribute("IsStoredProcedure", IsStoredProcedure.ToString());
            root.SetAttribute("ResultSetType", ResultSetType.ToString());
            XmlElement source = doc.CreateElement("SqlStatementSource");
            source.InnerText = SqlStatementSource ?? "";
            root.AppendChild(source);
            foreach (IDTSParameterBinding p in parameterBindings.Items)
            {
                XmlElement e = doc.CreateElement("ParameterBinding");
                e.SetAttribute("ParameterName", Convert.ToString(p.ParameterName, CultureInfo.InvariantCulture));
                e.SetAttribute("DtsVariableName", p.DtsVariableName);
                e.SetAttribute("ParameterDirection", p.ParameterDirection.ToString());
                e.SetAttribute("DataType", p.DataType.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("ParameterSize", p.ParameterSize.ToString(CultureInfo.InvariantCulture));
                root.AppendChild(e);
            }
            foreach (IDTSResultBinding r in resultSetBindings.Items)
            {
                XmlElement e = doc.CreateElement("ResultBinding");
                e.SetAttribute("ResultName", Convert.ToString(r.ResultName, CultureInfo.InvariantCulture));
                e.SetAttribute("DtsVariableName", r.DtsVariableName);
                root.AppendChild(e);
            }
        }

        public void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents)
        {
            Connection = node.GetAttribute("Connection");
            SqlStatementSourceType = (SqlStatementSourceType)Enum.Parse(typeof(SqlStatementSourceType), node.GetAttribute("SqlStatementSourceType"));
            IsStoredProcedure = bool.Parse(node.GetAttribute("IsStoredProcedure"));
            ResultSetType = (ResultSetType)Enum.Parse(typeof(ResultSetType), node.GetAttribute("ResultSetType"));
            XmlNode source = node.SelectSingleNode("SqlStatementSource");
            SqlStatementSource = source == null ? "" : source.InnerText;
            parameterBindings.Items.Clear();
            foreach (XmlElement e in node.SelectNodes("ParameterBinding"))
            {
                IDTSParameterBinding p = parameterBindings.Add();
                p.ParameterName = e.GetAttribute("ParameterName");
                p.DtsVariableName = e.GetAttribute("DtsVariableName");
                p.ParameterDirection = (ParameterDirections)Enum.Parse(typeof(ParameterDirections), e.GetAttribute("ParameterDirection"));
                p.DataType = int.Parse(e.GetAttribute("DataType"), CultureInfo.InvariantCulture);
                p.ParameterSize = int.Parse(e.GetAttribute("ParameterSize"), CultureInfo.InvariantCulture);
            }
            resultSetBindings.Items.Clear();
            foreach (XmlElement e in node.SelectNodes("ResultBinding"))
            {
                IDTSResultBinding r = resultSetBindings.Add();
                r.ResultName = e.GetAttribute("ResultName");
                r.DtsVariableName = e.GetAttribute("DtsVariableName");
            }
        }
    }
}

namespace Microsoft.SqlServer.Dts.Tasks.ExecutePackageTask
{
    public class ExecutePackageTask : Task, IDTSComponentPersist
    {
        public ExecutePackageTask()
        {
            Connection = "";
        }

        public string Connection { get; set; }
        public bool ExecuteOutOfProcess { get; set; }

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            XmlElement root = doc.CreateElement("ExecutePackageData");
            doc.AppendChild(root);
            root.SetAttribute("Connection", Connection);
            root.SetAttribute("ExecuteOutOfProcess", ExecuteOutOfProcess.ToString());
        }

        public void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents)
        {
            Connection = node.GetAttribute("Connection");
            ExecuteOutOfProcess = bool.Parse(node.GetAttribute("ExecuteOutOfProcess"));
        }
    }
}

namespace Microsoft.DataTransformationServices.Tasks.DTSProcessingTask
{
    public class DTSProcessingTask : Task, IDTSComponentPersist
    {
        public DTSProcessingTask()
        {
            ConnectionName = "";
            ProcessingCommands = "";
        }

        public string ConnectionName { get; set; }
        public string ProcessingCommands { get; set; }

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            XmlElement root = doc.CreateElement("ProcessingData");
            doc.AppendChild(root);
            root.SetAttribute("ConnectionName", ConnectionName);
            XmlElement commands = doc.CreateElement("ProcessingCommands");
            commands.InnerText = ProcessingCommands ?? "";
            root.AppendChild(commands);
        }

        public void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents)
        {
            ConnectionName = node.GetAttribute("ConnectionName");
            XmlNode commands = node.SelectSingleNode("ProcessingCommands");
            ProcessingCommands = commands == null ? "" : commands.InnerText;
        }
    }
}

namespace Microsoft.SqlServer.Dts.Runtime.Enumerators
{
}

namespace Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO
{
    /// <summary>
    /// Only EnumerateRowsInFirstTable is declared here, while the real ADOEnumerationType also has
    /// EnumerateAllRows and EnumerateTables.
    /// </summary>
    public enum ADOEnumerationType
    {
        EnumerateRowsInFirstTable = 0
    }

    public class ForEachADOEnumerator : IDTSComponentPersist
    {
        public ForEachADOEnumerator()
        {
            DataObjectVariable = "";
        }

        public ADOEnumerationType Type { get; set; }
        public string DataObjectVariable { get; set; }

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            XmlElement root = doc.CreateElement("ADOEnumerator");
            doc.AppendChild(root);
            root.SetAttribute("Type", Type.ToString());
            root.SetAttribute("DataObjectVariable", DataObjectVariable);
        }

        public void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents)
        {
            Type = (ADOEnumerationType)Enum.Parse(typeof(ADOEnumerationType), node.GetAttribute("Type"));
            DataObjectVariable = node.GetAttribute("DataObjectVariable");
        }
    }
}

namespace Microsoft.SqlServer.Dts.Runtime.Enumerators.Item
{
    public class ForEachItemValue
    {
        internal ForEachItemValue()
        {
        }

        public object Value { get; set; }
    }

    public class ForEachItem : IEnumerable
    {
        private readonly List<ForEachItemValue> values = new List<ForEachItemValue>();

        internal ForEachItem()
        {
        }

        public ForEachItemValue Add()
        {
            ForEachItemValue value = new ForEachItemValue();
            values.Add(value);
            return value;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        internal List<ForEachItemValue> Values
        {
            get { return values; }
        }
    }

    public class ForEachItems : IEnumerable
    {
        private readonly List<ForEachItem> items = new List<ForEachItem>();

        internal ForEachItems()
        {
        }

        public ForEachItem Add()
        {
            ForEachItem item = new ForEachItem();
            items.Add(item);
            return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal List<ForEachItem> Items
        {
            get { return items; }
        }
    }

    public class ForEachItemEnumerator : IDTSComponentPersist
    {
        private readonly ForEachItems items = new ForEachItems();

        public ForEachItems Items
        {
            get { return items; }
        }

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            XmlElement root = doc.CreateElement("ItemEnumerator");
            doc.AppendChild(root);
            foreach (ForEachItem item in items.Items)
            {
                XmlElement e = doc.CreateElement("Item");
                root.AppendChild(e);
                foreach (ForEachItemValue value in item.Values)
                {
                    XmlElement v = doc.CreateElement("Value");
                    TypeCode code = value.Value == null ? TypeCode.Empty : System.Type.GetTypeCode(value.Value.GetType());
                    v.SetAttribute("Type", code.ToString());
                    v.InnerText = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                    e.AppendChild(v);
                }
            }
        }

        public void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents)
        {
            items.Items.Clear();
            foreach (XmlElement e in node.SelectNodes("Item"))
            {
                ForEachItem item = items.Add();
                foreach (XmlElement v in e.SelectNodes("Value"))
                {
                    TypeCode code = (TypeCode)Enum.Parse(typeof(TypeCode), v.GetAttribute("Type"));
                    item.Add().Value = code == TypeCode.Empty ? null : Convert.ChangeType(v.InnerText, code, CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
