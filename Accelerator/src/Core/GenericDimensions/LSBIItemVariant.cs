/*
 * Represents one selectable item variant dimension, with its code, names, the cubes and fact
 * tables it applies to, and a check state that starts as true. ColumnName turns the code into a
 * compact column identifier by stripping punctuation instead of encoding it.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.GenericDimensions
{
    public class LSBIItemVariant: ICheckable
    {
        private bool isChecked = true;
        private string code;
        private string name;
        private string translatedName;
        private List<UICube> uiCubes = new List<UICube>();
        private List<String> facttables = new List<String>();

        public String Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        public List<UICube> UICubes
        {
            get
            {
                return uiCubes;
            }
            set
            {
                uiCubes = value;
            }
        }

        public List<String> Facttables
        {
            get
            {
                return facttables;
            }
            set
            {
                facttables = value;
            }
        }

        public string TranslatedName
        {
            get { return translatedName; }
            set { translatedName = value; }
        }

        /// <summary>
        /// The replacements run in order, so underscores created from dots are removed again. For
        /// example, "1.2%" becomes "w1.2%", then "w1_2%", then "w1_2Pct", and finally "w12Pct".
        /// Hyphens, parentheses and spaces are dropped.
        /// </summary>
        public string ColumnName
        {
            get
            {
                return ("w" + Code.Trim()).Replace(".", "_").Replace("%", "Pct") // Portuguese BR use %
                    .Replace("_", "").Replace("-", "").Replace("(", "").Replace(")", "").Replace(".", "").Replace(" ", "");
            }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
            }
        }

        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public void Check(bool checkValue)
        {
            IsChecked = checkValue;
        }

        /// <summary>
        /// Needs an exact, case-sensitive cube name match, and that cube must also be checked.
        /// </summary>
        public bool ContainsCheckedCube(String cubeName)
        {
            bool contains = false;
            foreach (UICube cube in UICubes)
            {
                if (cube.CubeName == cubeName && cube.IsChecked)
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        /// <summary>
        /// Returns true on the first exact, case-sensitive match of the table name.
        /// </summary>
        public bool ContainsFactTable(String factTableName)
        {
            bool contains = false;
            foreach (string factTable in facttables)
            {
                if (factTable == factTableName)
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }
    }
}
