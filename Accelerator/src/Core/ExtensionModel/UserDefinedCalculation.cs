/*
 * Stores a user-defined calculation whose Expression uses "?" placeholders, filled left to right
 * from MeasureNames. Three methods render it in different syntaxes, and Clone copies it.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.ExtensionModel
{
    public class UserDefinedCalculation : ICloneable
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Expression { get; set; }
        public string FormatString { get; set; }
        
        public ExtensionDisplayFolder DisplayFolder { get; set; }
        public List<string> MeasureNames { get; set; }

        public UserDefinedCalculation()
        {
            MeasureNames = new List<string>();
        }

        /// <summary>
        /// Each "?" is replaced in order by the next measure name in [Measures].[name] form; e.g.
        /// "? / ?" with Sales and Cost gives "[Measures].[Sales] / [Measures].[Cost]". MeasureNames
        /// needs at least as many entries as there are placeholders, otherwise indexing it throws.
        /// </summary>
        public string GetTransformedExpression()
        {
            string transformedExpression = Expression;
            int index = transformedExpression.IndexOf("?");
            int measureNameIndex = 0;
            while (index >= 0)
            {
                transformedExpression = transformedExpression.Remove(index, 1);
                transformedExpression = transformedExpression.Insert(index, string.Format("[Measures].[{0}]", MeasureNames[measureNameIndex]));
                measureNameIndex = measureNameIndex + 1;
                // The search resumes after the replaced position rather than from the start of the
                // string.
                index = transformedExpression.IndexOf("?", index + 1);
            }
            return transformedExpression;
        }
        /// <summary>
        /// Same substitution for the in-memory syntax, wrapping each measure as coalesce([name],0)
        /// so a missing value counts as zero; "? + 1" with Sales gives "coalesce([Sales],0) + 1".
        /// </summary>
        public string GetTransformedInMemoryExpression()
        {
            string transformedExpression = Expression;
            int index = transformedExpression.IndexOf("?");
            int measureNameIndex = 0;
            while (index >= 0)
            {
                transformedExpression = transformedExpression.Remove(index, 1);
                transformedExpression = transformedExpression.Insert(index, string.Format("coalesce([{0}],0)", MeasureNames[measureNameIndex]));
                measureNameIndex = measureNameIndex + 1;
                index = transformedExpression.IndexOf("?", index + 1);
            }
            return transformedExpression;
        }

        /// <summary>
        /// The preview form uses bare bracketed names, e.g. "[Sales]".
        /// </summary>
        public string GetPreviewExpression()
        {
            string transformedExpression = Expression;
            int index = transformedExpression.IndexOf("?");
            int measureNameIndex = 0;
            while (index >= 0)
            {
                transformedExpression = transformedExpression.Remove(index, 1);
                transformedExpression = transformedExpression.Insert(index, string.Format("[{0}]", MeasureNames[measureNameIndex]));
                measureNameIndex = measureNameIndex + 1;
                index = transformedExpression.IndexOf("?", index + 1);
            }
            return transformedExpression;
        }

        public object Clone()
        {
            UserDefinedCalculation clone = new UserDefinedCalculation();
            clone.Name = Name;
            clone.DisplayName = DisplayName;
            clone.Expression = Expression;
            clone.FormatString = FormatString;
            // MeasureNames gets a new list, so edits to the clone's names leave the original
            // alone; DisplayFolder is assigned directly, not cloned.
            clone.MeasureNames = new List<string>();
            clone.MeasureNames.AddRange(MeasureNames);
            clone.DisplayFolder = DisplayFolder;
            return clone;
        }


    }
}
