/*
 * Describes a join between two extension tables through parallel lists of source and destination
 * columns, with an origin flag. Instances come only from CreateInstance, which gives empty column
 * lists and AutoCreated origin.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Accelerator.Core.ExtensionModel
{
    /// <summary>
    /// Represents a normal extension join (also used for custom joins)
    /// </summary>
    [Serializable()]
    public class ExtensionJoin
    {
        private List<ExtensionColumn> sourceColumns;
        private List<ExtensionColumn> destinationColumns;
        private ExtensionTable sourceTable;
        private ExtensionTable destinationTable;

        private ExtensionOrigin joinOrigin;

        public static ExtensionJoin CreateInstance()
        {
            return new ExtensionJoin();
        }

        /// <summary>
        /// Private so that callers go through CreateInstance; the lists start empty rather than
        /// null, so columns can be added without a null check.
        /// </summary>
        private ExtensionJoin()
        {
            sourceColumns = new List<ExtensionColumn>();
            destinationColumns = new List<ExtensionColumn>();
            joinOrigin = ExtensionOrigin.AutoCreated;
        }

        public List<ExtensionColumn> SourceColumns
        {
            get { return sourceColumns; }
            set { sourceColumns = value; }
        }

        public List<ExtensionColumn> DestinationColumns
        {
            get { return destinationColumns; }
            set { destinationColumns = value; }
        }

        public ExtensionTable SourceTable
        {
            get { return sourceTable; }
            set { sourceTable = value; }
        }

        public ExtensionTable DestinationTable
        {
            get { return destinationTable; }
            set { destinationTable = value; }
        }

        public ExtensionOrigin JoinOrigin
        {
            get { return joinOrigin; }
            set { joinOrigin = value; }
        }

        /// <summary>
        /// Two joins are equal when their source and destination tables have the same LogicalName,
        /// compared case-sensitively and in that order; columns and origin are ignored. A join from
        /// A to B does not equal one from B to A, and a missing table on either side makes the
        /// result false.
        /// </summary>
        public override bool Equals(object obj)
        {
            ExtensionJoin typed = obj as ExtensionJoin;
            if (typed == null || typed.SourceTable == null || typed.DestinationTable == null || SourceTable == null || DestinationTable == null)
                return false;
            return typed.SourceTable.LogicalName.Equals(SourceTable.LogicalName) && typed.DestinationTable.LogicalName.Equals(DestinationTable.LogicalName);
        }
    }
}
