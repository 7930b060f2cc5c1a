/*
 * Serializable description of a relationship from a source table to a destination table: a name, a
 * logical flag and two lists of key columns. Clone gives the copy new key lists, so adding or
 * removing keys on the copy leaves the original's lists unchanged. The strings inside the lists
 * are shared, which is harmless because strings are immutable.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.DSVModel
{
    [Serializable]
    public class DSVRelationship : ICloneable
    {
        private string name;
        private string sourceTable;
        private string destinationTable;
        private bool isLogical;
        private List<string> sourceKeys;
        private List<string> destinationKeys;

        /// <summary>
        /// Both key lists start empty rather than null, which Clone needs because it reads their
        /// Count.
        /// </summary>
        public DSVRelationship()
        {
            sourceKeys = new List<string>();
            destinationKeys = new List<string>();
        }

        #region Propeties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string SourceTable
        {
            get { return sourceTable; }
            set { sourceTable = value; }
        }

        public string DestinationTable
        {
            get { return destinationTable; }
            set { destinationTable = value; }
        }

        public bool IsLogical
        {
            get { return isLogical; }
            set { isLogical = value; }
        }

        /// <summary>
        /// The setter replaces the list reference itself. Assigning null here would make Clone
        /// throw when it reads Count.
        /// </summary>
        public List<string> SourceKeys
        {
            get { return sourceKeys; }
            set { sourceKeys = value; }
        }

        public List<string> DestinationKeys
        {
            get { return destinationKeys; }
            set { destinationKeys = value; }
        }

        #endregion

        public object Clone()
        {
            // GetRange(0, Count) copies the whole list into a new one. For example, two source
            // keys give a new two-element list holding the same strings.
            return new DSVRelationship()
            {
                name = name,
                sourceTable = sourceTable,
                destinationTable = destinationTable,
                isLogical = isLogical,
                sourceKeys = sourceKeys.GetRange(0, sourceKeys.Count),
                destinationKeys = destinationKeys.GetRange(0, destinationKeys.Count)
            };
        }
    }
}
