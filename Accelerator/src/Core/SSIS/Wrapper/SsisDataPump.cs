/*
 * Captures a snapshot of one SSIS data-flow pump: source and target table names, parsed source
 * parameter mappings, copies of the source component's custom properties, and one
 * SsisDataTransformation per destination input column that traces that column back to its source
 * output column. The constructor does all of the work from an SsisPump and reads custom properties
 * by fixed names such as AccessMode, ParameterMapping, OpenRowset and SqlCommand.
 * AddTransformation appends further mappings after construction.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Accelerator.Core.SSIS.Model;

namespace Accelerator.Core.SSIS.Wrapper
{
	public class SsisDataPump
	{
		/// <summary>
		/// Set only when AccessMode is 0 or 2; for any other mode it stays null.
		/// </summary>
		public string SourceTableName;
		public SsisPump SourcePump;

		public string TargetTableName;
		
		public List<SsisDataTransformation> Transformations = new List<SsisDataTransformation>();
		
		public string ConvertComponentClassID;
		public string ConvertDescription;

		public List<SsisCustomProperty> ConvertCustomProperties = new List<SsisCustomProperty>();

		public string SourceName;
		public string TargetName;

        public List<SourceParameterMapping> sourceParameterMappings=new List<SourceParameterMapping>();
        public string ParameterVariable;
        /// <summary>
        /// Holds the SqlCommand text when AccessMode is 2, and stays empty otherwise.
        /// </summary>
        public String PumpSql = "";

		private int AccessMode;

        /// <summary>
        /// Names of source output columns that also appear in the same output's external metadata,
        /// each added once per match.
        /// </summary>
        public List<string> MetaColumns = new List<string>();
		public SsisDataPump(SsisPump Pump)
		{
			
			// The cast throws unless the property holds a boxed int.
			AccessMode = (int)Pump.StartComponent.CustomPropertyCollection["AccessMode"].Value;
			string pCollection = (string)Pump.StartComponent.CustomPropertyCollection["ParameterMapping"].Value;


            // Parsing needs the package variables from SsisPackageWrapper, so it runs before the
            // other fields are copied.
            sourceParameterMappings = ParseSourceParameterMappings(pCollection);

			ConvertComponentClassID = Pump.StartComponent.ComponentClassID;
			ConvertDescription = Pump.StartComponent.Description;
			SourceName = Pump.StartComponent.Name;
			TargetName = Pump.EndComponent.Name;

			// Copies every custom property, including AccessMode and ParameterMapping.
			foreach (IDTSCustomProperty90 CP in Pump.StartComponent.CustomPropertyCollection)
			{
				SsisCustomProperty ssisCustomProperty = new SsisCustomProperty();
				ssisCustomProperty.Name = CP.Name;
				ssisCustomProperty.Value = CP.Value;

				ConvertCustomProperties.Add(ssisCustomProperty);
			}

			SourcePump = Pump;

			if (AccessMode == 0)
			{   // ACCESSMODE_TABLE
				SourceTableName = Pump.StartComponent.CustomPropertyCollection["OpenRowset"].Value.ToString();
				// For [dbo].[Customer], the text after the last bracket is Customer], and the next
				// line drops the final character to give Customer.
				SourceTableName = SourceTableName.Substring(SourceTableName.LastIndexOf('[') + 1);
				SourceTableName = SourceTableName.Substring(0, SourceTableName.Length - 1);
			}
			else if (AccessMode == 2)
			{   // ACCESSMODE_SQLCOMMAND
				PumpSql = Pump.StartComponent.CustomPropertyCollection["SqlCommand"].Value.ToString();
				string tempStr = PumpSql;
				// Searches for the first uppercase FROM and moves past it to start the name scan.
				int idx = tempStr.IndexOf("FROM");
				idx += 4;
                int nameStart = idx;
                idx = tempStr.IndexOf('[', idx);
                if (idx < 0)
                {
                    // Without brackets, the first word after FROM is taken and its schema prefix
                    // removed: FROM dbo.Orders WHERE gives Orders.
                    string[] words = tempStr.Substring(nameStart).Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    tempStr = words.Length > 0 ? words[0].Substring(words[0].LastIndexOf('.') + 1) : "";
                }
                else
                {
                    int idx2 = tempStr.IndexOf(']', idx);
                    // Steps over chained bracketed parts such as [db].[dbo].[Orders], moving idx
                    // to each next opening bracket so that only the last part, Orders, is
                    // extracted.
                    while (idx2 >= 0 && idx2 + 2 < tempStr.Length && tempStr[idx2 + 1] == '.' && tempStr[idx2 + 2] == '[')
                    {
                        idx = idx2 + 2;
                        idx2 = tempStr.IndexOf(']', idx);
                    }
                    tempStr = tempStr.Substring(idx + 1, idx2 - idx - 1);
                }
				SourceTableName = string.Format("{0}", tempStr);
			}

			TargetTableName = Pump.EndComponent.CustomPropertyCollection["OpenRowset"].Value.ToString();
			// Strips the destination OpenRowset in the same way as the table-mode source.
			TargetTableName = TargetTableName.Substring(TargetTableName.LastIndexOf('[') + 1);
			TargetTableName = TargetTableName.Substring(0, TargetTableName.Length - 1);
            //find which columns are in the metadata tables.
            foreach (IDTSOutput90 output in Pump.StartComponent.OutputCollection)
            {
                // Only outputs whose external metadata collection is in use are compared.
                if (output.ExternalMetadataColumnCollection.IsUsed)
                {
                    foreach (IDTSExternalMetadataColumn90 externalColumn in output.ExternalMetadataColumnCollection)
                    {
                        foreach (IDTSOutputColumn90 column in output.OutputColumnCollection)
                        {
                            if (column.Name == externalColumn.Name)
                            {
                                MetaColumns.Add(externalColumn.Name);
                                break;
                            }
                        }
                    }
                }
            }

            // translate the column name for this component (TargetTable)
            // back into the original external column name
            foreach (IDTSInputColumn90 InputColumn in Pump.EndComponent.InputCollection[0].InputColumnCollection)
            {
                // A transformation is added for every destination input column, even one with no
                // matching external column, in which case its names stay null.
                SsisDataTransformation SsisDataTransformation = new SsisDataTransformation();
                Transformations.Add(SsisDataTransformation);
                foreach (IDTSExternalMetadataColumn90 ExternalMetadataColumn in Pump.EndComponent.InputCollection[0].ExternalMetadataColumnCollection)
                {
                    if (ExternalMetadataColumn.ID == InputColumn.ExternalMetadataColumnID)
                    {
                        SsisDataTransformation.TargetColumnName = ExternalMetadataColumn.Name;
                        SsisDataTransformation.DataType = ExternalMetadataColumn.DataType;
                        SsisDataTransformation.Length = ExternalMetadataColumn.Length;
                        SsisDataTransformation.Precision = ExternalMetadataColumn.Precision;
                        SsisDataTransformation.Scale = ExternalMetadataColumn.Scale;

                        IDTSInputColumn90 InputColumn2 = InputColumn;
                        // Walks backward from the component before the destination toward the
                        // source. At each step it finds the output column with the current lineage
                        // ID: at component 0 its name is the source column, and at an intermediate
                        // component the SourceInputColumnLineageID property leads to the input
                        // column to follow next. Only input and output index 0 of each component
                        // are examined.
                        for (int y = Pump.Components.Count - 2; y >= 0; y--)
                        {
                            foreach (IDTSOutputColumn90 OutputColumn in Pump.Components[y].OutputCollection[0].OutputColumnCollection)
                            {
                                if (OutputColumn.LineageID == InputColumn2.LineageID)
                                {
                                    if (y == 0)
                                    {
                                        SsisDataTransformation.SourceColumnName = OutputColumn.Name;
                                        break;
                                    }
                                    else
                                    {
                                        foreach (IDTSInputColumn90 InputColumn3 in Pump.Components[y].InputCollection[0].InputColumnCollection)
                                        {
                                            if (InputColumn3.LineageID == (int)OutputColumn.CustomPropertyCollection["SourceInputColumnLineageID"].Value)
                                            {
                                                InputColumn2 = InputColumn3;
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        // Stops at the first external column whose ID matches.
                        break;
                    }
                }
            }

		}

        /// <summary>
        /// Splits the mapping string on semicolons, dropping empty entries, then splits each entry
        /// on a comma. The first part, with quotes removed and trimmed, is the parameter name; the
        /// second, with braces removed, is the variable id; the trimmed second part with its braces
        /// looks up the package variable to get its qualified name. An entry without a comma throws
        /// IndexOutOfRangeException.
        /// </summary>
        private List<SourceParameterMapping> ParseSourceParameterMappings(String parameterString)
        {
            List<SourceParameterMapping> pList = new List<SourceParameterMapping>();
            String[] pArray = parameterString.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            
            foreach (String s in pArray)
            {
                SourceParameterMapping pMapping = new SourceParameterMapping();
                String[] tmpset = s.Split(new char[] {','});
                pMapping.ParameterName = tmpset[0].Replace("\"", "").Trim();
                pMapping.VariableId = tmpset[1].Replace("{", "").Replace("}", "").Trim();
                pMapping.VariableName = SsisPackageWrapper.Instance.Package.Variables[tmpset[1].Trim()].QualifiedName;
                pList.Add(pMapping);
            }

            return pList;
        }

        /// <summary>
        /// Appends a mapping built from the arguments; Skipped keeps its default of false.
        /// </summary>
        public void AddTransformation(string SourceColumnName, string TargetColumnName, DataType DataType, int Length, int Precision, int Scale)
        {
            SsisDataTransformation t = new SsisDataTransformation();
            t.SourceColumnName = SourceColumnName;
            t.TargetColumnName = TargetColumnName;
            t.DataType = DataType;
            t.Length = Length;
            t.Precision = Precision;
            t.Scale = Scale;
            this.Transformations.Add(t);
        }
	}
}
