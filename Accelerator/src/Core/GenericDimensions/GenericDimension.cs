/*
 * Represents one selectable dimension attribute: its code, display names, check state, values-view
 * metadata and the cubes and fact tables it applies to. The table and fact-column name properties
 * turn the code or name into an identifier. They add the "gd" prefix, change dots to underscores,
 * and replace every other character that is not an ASCII letter, digit or underscore with its
 * numeric character code between underscores. AXDimensionMetadata holds the dimension type and the
 * view its values come from.
 */
using Accelerator.Core.XMLAModel;
using Microsoft.AnalysisServices;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace Accelerator.Core.GenericDimensions
{
    public class GenericDimension : ICheckable
    {
        private String code;
        private String name;
        private string translatedName;
        private bool isChecked;
        private String indentation;
        private AXDimensionMetadata axDimensionMetaData;
        private List<UICube> uiCubes = new List<UICube>();
        private List<string> facttables = new List<string>();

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
        
        public AXDimensionMetadata AxDimensionMetadata
        {
            get
            {
                return axDimensionMetaData;
            }
            set
            {
                axDimensionMetaData = value;
            }
        }

        public string TranslatedName
        {
            get { return translatedName; }
            set { translatedName = value; }
        }

        /// <summary>
        /// Derives the dimension table name from Code. For example, a code of " 12.3 " is trimmed
        /// and prefixed to "gd12.3", and the dot becomes an underscore, giving "gd12_3".
        /// </summary>
        public String TableName
        {
            get 
            {
                string naminPattern = "gd" + Code.Trim();

                // Replace special characters in the identifier
                naminPattern = naminPattern.Replace(".", "_");
                naminPattern = ReplaceIllegalCharacters(naminPattern);

                return naminPattern;
            }
        }

        /// <summary>
        /// Derives the name from Name the same way. For example, "Cost center" gives
        /// "gdCost_32_center", because the space is character code 32.
        /// </summary>
        public String TableNameFromName
        {
            get
            {
                string naminPattern = "gd" + Name.Trim();

                // Replace special characters in the identifier
                naminPattern = naminPattern.Replace(".", "_");
                naminPattern = ReplaceIllegalCharacters(naminPattern);

                return naminPattern;
            }
        }

        /// <summary>
        /// Gives the TableName form with "Code" appended, so a code of "12.3" gives "gd12_3Code".
        /// </summary>
        public String FactColumnName
        {
            get 
            {
                string naminPattern = string.Format("gd{0}", Code.Trim() + "Code");

                // Replace special characters in the identifier
                naminPattern = naminPattern.Replace(".", "_");
                naminPattern = ReplaceIllegalCharacters(naminPattern);

                return naminPattern;
            }
        }

        /// <summary>
        /// Gives the TableNameFromName form with "Code" appended, so "Cost center" gives
        /// "gdCost_32_centerCode".
        /// </summary>
        public String FactColumnNameFromName
        {
            get
            {
                string naminPattern = string.Format("gd{0}", Name.Trim() + "Code");

                // Replace special characters in the identifier
                naminPattern = naminPattern.Replace(".", "_");
                naminPattern = ReplaceIllegalCharacters(naminPattern);

                return naminPattern;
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

        public String Indentation
        {
            get
            {
                return indentation;
            }
            set
            {
                indentation = value;
            }
        }
        public void Check(bool checkValue)
        {
            IsChecked = checkValue;
        }

        /// <summary>
        /// Needs an exact, case-sensitive match on the cube name, and that cube must itself be
        /// checked.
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
        /// Uses an exact, case-sensitive comparison of table names.
        /// </summary>
        public bool ContainsFactTable(String factTableName)
        {
            bool contains = false;
            foreach (String factTable in facttables)
            {
                if (factTable == factTableName)
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        /// <summary>
        /// The allowed characters are ASCII letters, digits and underscore. Contains here is the
        /// LINQ extension on the array.
        /// </summary>
        private char[] charArray = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890_".ToCharArray();
        /// <summary>
        /// Copies allowed characters unchanged and replaces each other character with "_", its
        /// numeric code and "_". For example, "é" becomes "_233_" and "%" becomes "_37_". Because
        /// dots are replaced by the callers first, a dot ends up as a single underscore rather than
        /// "_46_".
        /// </summary>
        private string ReplaceIllegalCharacters(string input)
        {
            string identifier = "";

            string name = input;
            for (int j = 0; j < name.Length; j++)
            {
                char charName = name[j];
                if (charArray.Contains(charName))
                {
                    identifier += charName;
                }
                else
                {
                    identifier += "_" + (int)charName + "_";
                }
            }
            return identifier;
        }
    }

    /// <summary>
    /// Holds the dimension type and the name of the view that supplies its values.
    /// PopulateGenericDimensions overwrites ValuesViewName with the name reported by the ERP table
    /// it reads.
    /// </summary>
    public class AXDimensionMetadata
    {
        public AXDimensionType Type { get; set; }
        public String ValuesViewName { get; set; }

        public AXDimensionMetadata(AXDimensionType type, String viewname)
        {
            Type = type;
            ValuesViewName = viewname;
        }
    }
}
