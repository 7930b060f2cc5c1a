using System;
using System.Collections.Generic;

namespace Accelerator.Core.DSVModel
{
    [Serializable]
    public class DSVTable : ICloneable
    {
        private string dsvName;
        private string friendlyName;
        private string schemaName;
        private string dbTableName;
        private string tableType;
        private string inMemoryTableModifier = "";
        private bool usedInCubeElements = true;
        private List<DSVRelationship> relationships;

        public DSVTable()
        {
            relationships = new List<DSVRelationship>();
        }

        #region Properties

        /// <summary>
        /// Name of the table in the DSV
        /// </summary>
        public string DSVName
        {
            get { return dsvName; }
            set { dsvName = value; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            set { friendlyName = value; }
        }

        /// <summary>
        /// How was "SchemaName" defined in the source table object
        /// If Schema Name was not defined or the table object does not have the property (in case of CSV tables), is left blank
        /// </summary>
        public string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        /// <summary>
        /// Name of the table in the staging database.
        /// </summary>
        public string DBTableName
        {
            get { return dbTableName; }
            set { dbTableName = value; }
        }

        /// <summary>
        /// Record, Fact, Snapshot
        /// </summary>
        public string TableType
        {
            get { return tableType; }
            set { tableType = value; }
        }

        public string InMemoryTableModifier
        {
            get { return inMemoryTableModifier; }
            set { inMemoryTableModifier = value; }
        }

        public bool UsedInCubeElements
        {
            get { return usedInCubeElements; }
            set { usedInCubeElements = value; }
        }

        public List<DSVRelationship> Relationships
        {
            get { return relationships; }
            set { relationships = value; }
        }

        #endregion
        public object Clone()
        {
            DSVTable t = new DSVTable();
            t.dsvName = dsvName;
            t.friendlyName = friendlyName;
            t.schemaName = schemaName;
            t.dbTableName = dbTableName;
            t.tableType = tableType;
            t.inMemoryTableModifier = inMemoryTableModifier;
            t.usedInCubeElements = usedInCubeElements;
            t.relationships = new List<DSVRelationship>();
            foreach (DSVRelationship r in relationships)
                t.relationships.Add((DSVRelationship)r.Clone());
            return t;
        }
    }
}
