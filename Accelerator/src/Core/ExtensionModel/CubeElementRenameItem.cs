/*
 * Records one rename of a cube element: the cube it belongs to, the old name, the new name and
 * whether the element is a measure, a calculation or a dimension. The class is marked
 * serializable, so the four private fields are what gets persisted, and the properties only read
 * and write them.
 */
using System;

namespace Accelerator.Core.ExtensionModel
{
    /// <summary>
    /// Keeps track of a rename made in a Cube element
    /// Cube, From name and To name
    /// </summary>
    [Serializable]
    public class CubeElementRenameItem
    {
        #region Enums
        /// <summary>
        /// Kinds of cube element a rename can apply to; each rename record stores one of these to
        /// say which kind the From name refers to.
        /// </summary>
        public enum CubeElementType
        {
            Measure,
            Calculation,
            Dimension
        }
        #endregion

        #region Fields
        private string cube;
        private string from;
        private string to;
        private CubeElementType type;
        #endregion

        #region Properties
        public string Cube
        {
            get
            {
                return cube;
            }
            set
            {
                cube = value;
            }
        }

        public string From
        {
            get
            {
                return from;
            }
            set
            {
                from = value;
            }
        }

        public string To
        {
            get
            {
                return to;
            }
            set
            {
                to = value;
            }
        }
        
        public CubeElementType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The parameters share the property names but are written straight to the backing fields,
        /// with no checks on null or empty values.
        /// </summary>
        public CubeElementRenameItem(string Cube, string From, string To, CubeElementType Type)
        {
            cube = Cube;
            from = From;
            to = To;
            type = Type;
        }
        #endregion

    }
}
