/*
 * Configures an Analysis Services database through AMO. It connects with the registry connection
 * string and aligns collations with the server. It widens data source view column sizes and adds
 * user-selected extension tables, relations, measures, calculations and dimensions. It can
 * optionally merge every cube into one master cube, then writes time definitions into
 * time-dimension descriptions and grants a role. All steps share the database's first data source
 * view and read the extension model from a repository singleton. Most helpers save through
 * Database.Update, so each step sees the objects added before it: DSV tables before relations,
 * dimensions before cube usages, merging before role permissions.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

using System;
using System.Data;
using System.Data.OleDb;
using System.Security.Principal;

using Accelerator.Core.Datawarehouse;
using Accelerator.Registry;
using Accelerator.Utilities;
using Accelerator.Core.DW;
using Accelerator.Core.DSVModel;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.XMLAModel;
using Accelerator.MELMETIX_Settings;

// Microsoft
using Microsoft.AnalysisServices;



namespace Accelerator.Core.InstallationActions

{
	/// <summary>
	/// Summary description for ConfigureCubeDatabase.
	/// </summary>
	public class ConfigureCubeDatabase : IInstallAction
	{
		/// <summary>
		/// Called to do the configuration of the cube.
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public ActionStatus Execute(out string message)
		{
			// Delegates to the full configuration. On failure the status is Error and the message
			// holds the exception text; on success the message stays empty.
			return InstConfigureCubeDatabase(out message);
		}

		/// <summary>
		/// Records that source measure group sourceGroupID was carried into destinationGroupID
		/// during a merge. A pair is added only when that exact source and destination pair is not
		/// listed yet, so one source can still map to several destinations, e.g. G1 to G1 and G1 to
		/// a split distinct-count group.
		/// </summary>
		private void AddUniqueMeasureGroupReplacement(List<DoubleStringObject> groupReplacements, string sourceGroupID, string destinationGroupID)
		{
			bool found = false;

			foreach (var item in groupReplacements)
			{
				if (item.String1 == sourceGroupID && item.String2 == destinationGroupID)
				{
					found = true;
					break;
				}
			}

			if (!found)
			{
				groupReplacements.Add(new DoubleStringObject(sourceGroupID, destinationGroupID));
			}
		}

		/// <summary>
		/// Returns the destination of the first pair added for sourceGroupID, or null when the
		/// group was never mapped. With pairs (G1, G1) and then (G1, G1 Sales 1) the result is G1,
		/// so the earliest recorded mapping wins.
		/// </summary>
		private string GetMeasureGroupReplacement(List<DoubleStringObject> groupReplacements, string sourceGroupID)
		{
			string destination = null;

			foreach (var item in groupReplacements)
			{
				if (item.String1 == sourceGroupID)
				{
					destination = item.String2;
					break;
				}
			}

			return destination;
		}

		/// <summary>
		/// Returns the first measure group with any partition bound directly to the given DSV table
		/// ID, or null. Query-bound partitions never match. Extension measure groups use the result
		/// to copy the dimension usages of an existing group over the same fact table.
		/// </summary>
		private MeasureGroup FindMeasureGroupFromSourceTable(string sourceTableName, Cube cube)
		{
			MeasureGroup foundMeasureGroup = null;

			foreach (MeasureGroup group in cube.MeasureGroups)
			{
				foreach (Partition partition in group.Partitions)
				{
					if (partition.Source is Microsoft.AnalysisServices.DsvTableBinding && ((Microsoft.AnalysisServices.DsvTableBinding)partition.Source).TableID == sourceTableName)
					{
						return group;
					}
				}
			}

			return foundMeasureGroup;
		}

		/// <summary>
		/// Configures the cube database with the actual data.
		/// Description:
		/// Data, like DSV objects, names, uniqueness and much more, is inserted
		/// into the cube database. After this process the cube needs to be build
		/// to make the result valid.
		/// 
		/// </summary>
		/// <param name="Message"></param>
		/// <returns>Status</returns>
		private ActionStatus InstConfigureCubeDatabase(out string Message)
		{
			Message = "";
			ActionStatus retvalue = ActionStatus.Success;

			#region Settings

			// The server object is created outside both try blocks so that each finally can test
			// Connected and disconnect, whichever stage fails.
			Microsoft.AnalysisServices.Server amoServer = new Microsoft.AnalysisServices.Server();
			#endregion

			try
			{
				amoServer.Connect(ConnectionStringRegistry.Instance.CubeConnectionString);
				try
				{
					// The target database is looked up by the name kept in the registry; every
					// step below works on this object and pushes its changes with Update calls.
					Database amoDatabase = amoServer.Databases[GlobalsRegistry.Data.SsasDatabaseName];

					// The server collation becomes the collation of the database, every dimension
					// and every WChar name and key column below; a missing value is only logged as
					// None, while the null itself is what gets assigned.
					var serverCollation = amoServer.ServerProperties["CollationName"].Value;
					string serverCollationString = serverCollation != null ? serverCollation : "None";
					string existingCollation = amoDatabase.Collation != null ? amoDatabase.Collation : "None";

					GlobalsRegistry.XmlLog.Log("Changing Collation", LogType.Normal, false);
					GlobalsRegistry.XmlLog.Log("Changing database collation: " + existingCollation + " >> " + serverCollationString, LogType.Normal, true);
					GlobalsRegistry.XmlLog.PopEntry();
					amoDatabase.Collation = serverCollation;

					// Runs before the attribute pass so that DSV text columns are widened first;
					// the DataSize checks further down compare against these refreshed MaxLength
					// values.
					RefreshDSVColumnLengths(amoDatabase);

					// The extension DSV step runs first because the measure and dimension steps
					// look up their tables and columns in the DSV; all three extension steps are
					// skipped when the product id is ga.
					if (GlobalsRegistry.Product.Id != "ga") { 
						ConfigureExtensionDSV(amoDatabase);
						ConfigureExtensionMeasures(amoDatabase);
						ConfigureExtensionDimensions(amoDatabase);
					}

					GlobalsRegistry.XmlLog.PopEntry();

					
					//Generic dimension support
					if (GlobalsRegistry.IncludeGenericDimensions)
					{
						// The generic dimension service is chosen by product id; ids not listed in
						// the switch get no generic dimensions.
						switch (GlobalsRegistry.Product.Id)
						{
							case "dynamicsax":
							case "axapta":
								var AxGenericService = new Accelerator.Core.Modifiers.GenericDimensions.Axapta.Implementation.DynamicAXGenericDimensionService();
								AxGenericService.CreateGenericDimensions(amoDatabase);
								break;

							case "financials":
							case "dynamicsnav":
								var NavGenericService = new Accelerator.Core.GenericDimensions.DynamicNAVGenericDimensionService();
								NavGenericService.CreateGenericDimensions(amoDatabase);
								break;
						}
					}

					// Merging runs after the extension steps so the master cube also receives
					// extension measure groups and calculations, and before the role step so that
					// cube read permissions reach the merged cube.
					MergeCubesToMasterCube(amoDatabase);


					foreach (Cube cube in amoDatabase.Cubes)
					{
						if (cube.Collation != null)
						{
							string cubeCollation = cube.Collation;
						}
						// Every cube gets the server Language property parsed as an integer; a
						// value that is not numeric throws here and is reported through the catch
						// below as an error.
						cube.Language = Int32.Parse(amoServer.ServerProperties["Language"].Value);
					}

					#region Dimension
					GlobalsRegistry.XmlLog.Log("Preparing Dimensions", LogType.Normal, true);

					foreach (Dimension dimension in amoDatabase.Dimensions)
					{
						GlobalsRegistry.XmlLog.Log("Preparing dimension: " + dimension.Name, LogType.Normal, true);
						string dimensionCollation = dimension.Collation != null ? dimension.Collation : "None";
						GlobalsRegistry.XmlLog.Log("Changing dimension collation: " + dimensionCollation + " >> " + serverCollation, LogType.Normal, true);
						GlobalsRegistry.XmlLog.PopEntry();
						// The collation change stays in memory until dimension.Update at the end
						// of this loop body sends it together with the attribute changes.
						dimension.Collation = serverCollation;

						#region Time Dim
						if (dimension.Type == DimensionType.Time)
						{
							// The presence of an attribute named wYearMonth selects between two
							// timedef layouts for the hierarchy named Hierarchy. With it, the
							// quarter and month levels carry YYYYQ and YYYYMM key patterns;
							// without it, only the date level has one.
							bool timeDimHasIsoAttributes = DimensionContainsAttributeByName(dimension, "wYearMonth");
							GlobalsRegistry.XmlLog.Log("Inserting time definitions (timedefs)", LogType.Normal, true);
							GlobalsRegistry.XmlLog.PopEntry();
							foreach (Microsoft.AnalysisServices.Hierarchy hierarchy in dimension.Hierarchies)
							{
								if (hierarchy.Name == "Hierarchy")
								{
									// The descriptions are written verbatim. With a shifted
									// calendar an Offset of minus ShiftedMonths is appended, so
									// ShiftedMonths 6 yields ',Offset:-6' just before the closing
									// marker.
									if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
									{
										hierarchy.Description = timeDimHasIsoAttributes
											? "#|Timedef:&[<>].&[<YYYYQ>].&[<YYYYMM>].&[<YYYYMMDD>]|#"
											: "#|Timedef:&[<>].&[<>].&[<>].&[<YYYYMMDD>]|#";
									}
									else
									{
										hierarchy.Description = !timeDimHasIsoAttributes
											? "#|Timedef:&[<>].&[<>].&[<>].&[<YYYYMMDD>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#"
											: "#|Timedef:&[<>].&[<YYYYQ>].&[<YYYYMM>].&[<YYYYMMDD>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
									}
								}
							}

							foreach (Microsoft.AnalysisServices.DimensionAttribute attrib in dimension.Attributes)
							{
								// Attributes named Year, Quarter, Month or Date are tagged by
								// attribute type: year, quarter and month types get an empty key
								// pattern, day types get YYYYMMDD, and other types under these
								// names are left as they are.
								if (attrib.Name == "Year" || attrib.Name == "Quarter" || attrib.Name == "Month" || attrib.Name == "Date")
								{
									if (attrib.Type == Microsoft.AnalysisServices.AttributeType.Years ||
										attrib.Type == Microsoft.AnalysisServices.AttributeType.Quarters ||
										attrib.Type == Microsoft.AnalysisServices.AttributeType.Months)
									{
										if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
											attrib.Description = "#|Timedef:&[<>]|#";
										else
											attrib.Description = "#|Timedef:&[<>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
									}
									else if (attrib.Type == Microsoft.AnalysisServices.AttributeType.Days)
									{
										if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
											attrib.Description = "#|Timedef:&[<YYYYMMDD>]|#";
										else
											attrib.Description = "#|Timedef:&[<YYYYMMDD>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
									}
								}
								else if (attrib.Name == "wYearMonth" && attrib.Type == Microsoft.AnalysisServices.AttributeType.Months)
								{
									// wYearMonth and wYearQuarter are tagged only when their
									// attribute type is Months or Quarters respectively; the same
									// offset rule as above applies.
									if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
										attrib.Description = "#|Timedef:&[<YYYYMM>]|#";
									else
										attrib.Description = "#|Timedef:&[<YYYYMM>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
								}
								else if (attrib.Name == "wYearQuarter" && attrib.Type == Microsoft.AnalysisServices.AttributeType.Quarters)
								{
									if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
										attrib.Description = "#|Timedef:&[<YYYYQ>]|#";
									else
										attrib.Description = "#|Timedef:&[<YYYYQ>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
								}
								else if (attrib.Name == "Calendar Year" || attrib.Name == "Calendar Quarter" || attrib.Name == "Calendar Month" || attrib.Name == "Calendar Date")
								{
									// Without a shifted calendar the four Calendar attribute
									// hierarchies are hidden; with one they keep their visibility.
									// The cube pass below hides the Calendar Hierarchy under the
									// same condition.
									if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
										attrib.AttributeHierarchyVisible = false;
								}
							}
						}
						#endregion

						GlobalsRegistry.XmlLog.Log("Prepare attributes", LogType.Normal, true);

						foreach (Microsoft.AnalysisServices.DimensionAttribute attribute in dimension.Attributes)
						{
							GlobalsRegistry.XmlLog.Log("Preparing Attribute: " + attribute.Name, LogType.Normal, true);
							// Only name columns of OLE DB type WChar are changed; for these the
							// collation, invalid XML handling and size are aligned with the server
							// and the DSV.
							if (attribute.NameColumn != null && attribute.NameColumn.DataType == System.Data.OleDb.OleDbType.WChar)
							{
								// Change collation on text columns
								attribute.NameColumn.Collation = serverCollation;
								if (attribute.NameColumn.Collation != null)
								{
									string columnCollation = attribute.NameColumn.Collation;
								}
								GlobalsRegistry.XmlLog.Log("Changing NameColumn collation: " + dimensionCollation + " >> " + serverCollation, LogType.Normal, true);

								// Make sure the datasize is a least as big as the largest column.
								if (attribute.NameColumn.Source is Microsoft.AnalysisServices.ColumnBinding)
								{
									// The size check follows the column binding into the
									// dimension's DSV schema. If the DSV column allows 50
									// characters and DataSize is 30, DataSize becomes 50. It is
									// never reduced, and a missing table or column leaves it as
									// is.
									Microsoft.AnalysisServices.ColumnBinding binding = (Microsoft.AnalysisServices.ColumnBinding)attribute.NameColumn.Source;
									DataTable table = dimension.DataSourceView.Schema.Tables[binding.TableID];
									if (table != null)
									{
										DataColumn column = table.Columns[binding.ColumnID];
										if (column != null && column.MaxLength > attribute.NameColumn.DataSize)
										{
											attribute.NameColumn.DataSize = column.MaxLength;
										}
									}
								}
								// Invalid XML characters in the column data are set to be removed.
								attribute.NameColumn.InvalidXmlCharacters = Microsoft.AnalysisServices.InvalidXmlCharacters.Remove;
								int length = attribute.NameColumn.DataSize;
								GlobalsRegistry.XmlLog.PopEntry();
							}

							// Each attribut can have multiple key columns - all are checked
							foreach (Microsoft.AnalysisServices.DataItem keyColumn in attribute.KeyColumns)
							{
								// Every WChar key column gets the same collation, XML handling and
								// size treatment as the name column, so composite keys are covered
								// column by column.
								if (keyColumn.DataType == System.Data.OleDb.OleDbType.WChar)
								{
									// Change collation on text columns
									keyColumn.Collation = serverCollation;
									keyColumn.InvalidXmlCharacters = Microsoft.AnalysisServices.InvalidXmlCharacters.Remove;
									string columnCollation = keyColumn.Collation != null ? keyColumn.Collation : "None";
									string log = "Changing KeyColumn collation: " + columnCollation + " >> " + serverCollation;

									// Make sure the datasize is a least as big as the largest column.
									if (keyColumn.Source is Microsoft.AnalysisServices.ColumnBinding)
									{
										Microsoft.AnalysisServices.ColumnBinding binding = (Microsoft.AnalysisServices.ColumnBinding)keyColumn.Source;
										DataTable table = dimension.DataSourceView.Schema.Tables[binding.TableID];
										if (table != null)
										{
											DataColumn column = table.Columns[binding.ColumnID];
											if (column != null && column.MaxLength > keyColumn.DataSize)
											{
												keyColumn.DataSize = column.MaxLength;
											}
										}
									}

									int length = keyColumn.DataSize;

									GlobalsRegistry.XmlLog.Log(log, LogType.Normal, false);
								}
							}

							GlobalsRegistry.XmlLog.PopEntry();
						}

						// Save the changes
						dimension.Update();
						// Each dimension has been sent to the server on its own before the cube
						// pass starts.
						GlobalsRegistry.XmlLog.PopEntry();
						GlobalsRegistry.XmlLog.PopEntry();
					}
					GlobalsRegistry.XmlLog.PopEntry();

					#endregion

					#region Cube

					foreach (Cube cube in amoDatabase.Cubes)
					{
						// Without a shifted calendar, the Calendar Hierarchy of each time-type
						// cube dimension is hidden in the cube, matching the hidden Calendar
						// attribute hierarchies set on the dimension above.
						if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
						{
							foreach (CubeDimension cubeDim in cube.Dimensions)
							{
								if (cubeDim.Dimension.Type == DimensionType.Time)
								{
									foreach (Microsoft.AnalysisServices.CubeHierarchy hierarchy in cubeDim.Hierarchies)
									{
										if (hierarchy.Hierarchy.Name == "Calendar Hierarchy")
										{
											hierarchy.Visible = false;
										}
									}
								}

								cube.Update();
							}
						}

						// ExpandFull sends the cube together with its child objects, carrying the
						// language set earlier and the hidden hierarchies.
						cube.Update(UpdateOptions.ExpandFull);
					}
					#endregion


					// Common - cubes and dimensions:
					CreateRole(amoDatabase);

					GlobalsRegistry.XmlLog.PopEntry();
					GlobalsRegistry.XmlLog.PopEntry();
				}
				catch (Exception ex)
				{
					// Errors after connecting are logged, and their text is returned as the
					// message with status Error; the finally then disconnects.
					GlobalsRegistry.XmlLog.LogException("Error", ex);
					Message = ex.Message;
					retvalue = ActionStatus.Error;
				}
				finally
				{
					if (amoServer.Connected)
					{
						amoServer.Disconnect();
					}
				}
			}
			catch (Exception ex)
			{
				// Catches connection failures and anything thrown by the inner finally, with the
				// same logging, message and status.
				GlobalsRegistry.XmlLog.LogException("Error", ex);
				Message = ex.Message;
				retvalue = ActionStatus.Error;
			}
			finally
			{
				if (amoServer.Connected)
				{
					amoServer.Disconnect();
				}
			}

			return retvalue;
		}

		/// <summary>
		/// Creates the administrators role in the cube database. Does not record any special configuration.
		/// </summary>
		/// <param name="amoDatabase">The database</param>
		private void CreateRole(Database amoDatabase)
		{
			try
			{
				// The logon account from the suite settings is turned into the account name that
				// the role member needs.
				string login = MELMETIXSuiteSettings.Instance.ANTServerLogonAccount;

				// LocalSystem, and logins containing \NetworkService or \LocalService, are
				// resolved through the well-known SIDs S-1-5-18, S-1-5-20 and S-1-5-19 and
				// translated to the local account name. Any other login is used as given unless it
				// starts with a dot.
				string logonAccount;
				// LocalSystem, NT Authority\Network Service, NT AUTHORITY\LOCAL SERVICE and MachineName\Account
				// to Active Directory
				if (login == "LocalSystem")
					logonAccount = ((NTAccount)(new SecurityIdentifier("S-1-5-18").Translate(typeof(NTAccount)))).Value.ToString();
				else if (login.Contains("\\NetworkService"))
					logonAccount = ((NTAccount)(new SecurityIdentifier("S-1-5-20").Translate(typeof(NTAccount)))).Value.ToString();
				else if (login.Contains("\\LocalService"))
					logonAccount = ((NTAccount)(new SecurityIdentifier("S-1-5-19").Translate(typeof(NTAccount)))).Value.ToString();
				else if (login.StartsWith(".", true, System.Globalization.CultureInfo.InvariantCulture)) // remote machines
				{
					// A login starting with a dot refers to the local machine: '.\svc' becomes
					// MACHINE\svc, with the dot dropped and leading backslashes trimmed after the
					// machine name.
					logonAccount = Environment.MachineName + @"\";
					logonAccount = logonAccount + login.Substring(1).TrimStart('\\');
				}
				else
					logonAccount = login;

				// The role has a fixed name and is saved first, so its ID exists on the server
				// before the database and cube permissions refer to it.
				Microsoft.AnalysisServices.Role role = amoDatabase.Roles.Add("MELMETIX");
				role.Update();

				// Add DB permissions
				DatabasePermission dbPermission = amoDatabase.DatabasePermissions.Add(role.ID);
				dbPermission.Read = ReadAccess.Allowed;
				dbPermission.ReadDefinition = ReadDefinitionAccess.Allowed;
				// The role gets read, definition read and administer rights on the whole database.
				dbPermission.Administer = true;
				dbPermission.Update();

				// Add Cube permissions
				foreach (Cube cube in amoDatabase.Cubes)
				{
					// A read permission is added on every cube present at this point, which
					// includes the merged cube when merging ran.
					CubePermission cubePermission = cube.CubePermissions.Add(role.ID);
					cubePermission.Read = ReadAccess.Allowed;
					cubePermission.Update();
				}

				// Add users
				role.Members.Add(new Microsoft.AnalysisServices.RoleMember(logonAccount));
				// The member is added last and the role is saved again. Any exception anywhere in
				// this method, such as a login that cannot be translated, ends it without
				// rethrowing.
				role.Update();

			}
			catch (Exception)
			{
				// Do not throw exception. Run without security.
			}
		}

		/// <summary>
		/// Adds the user-selected extension measures and calculations to the existing cubes and to
		/// new user-created cubes. Measures are grouped by source table, and dimension usages are
		/// copied from a group on that table or taken from the company dimension; calculations are
		/// appended to the cube's MDX script.
		/// </summary>
		private void ConfigureExtensionMeasures(Microsoft.AnalysisServices.Database amoDatabase)
		{
			GlobalsRegistry.XmlLog.Log("Preparing Extension Measure/Calculations", LogType.Normal, false);

			// Existing cubes are copied into a list first, so cubes added in the next loop join
			// the list without altering the collection being enumerated.
			List<Cube> extensionCubes = new List<Cube>();

			foreach (Cube cube in amoDatabase.Cubes)
			{
				extensionCubes.Add(cube);
			}

			foreach (ExtensionCube c in SDEModelRepository.Instance.Cubes)
			{
				if (c.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated)
				{
					// A user-created cube is bound to the first data source view with MOLAP
					// storage and gets its measure groups in the loop below.
					Cube cube = amoDatabase.Cubes.Add(c.Name);
					cube.Source = new Microsoft.AnalysisServices.DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
					cube.StorageMode = Microsoft.AnalysisServices.StorageMode.Molap;
					extensionCubes.Add(cube);
				}
			}

			foreach (Cube cube in extensionCubes)
			{
				GlobalsRegistry.XmlLog.Log("Cube: " + cube.Name, LogType.Normal, true);
				// Every cube, existing or new, needs a repository entry with the same name, since
				// its selected measures are read on the next line.
				ExtensionCube extensionCube = SDEModelRepository.Instance.FindCube(cube.Name);
				// The distinct DB table names of the selected measures; each yields its own
				// measure groups. Two measures over SalesLine and one over Ledger give [SalesLine,
				// Ledger].
				List<string> distinctExtensionMeasures = extensionCube.SelectedExtensionMeasures.Select(x => x.SourceTable.DSVTable.DBTableName).Distinct().ToList();

				foreach (string tableName in distinctExtensionMeasures)
				{
					DataTable dsvTable = GetDSVTableByName(amoDatabase.DataSourceViews[0], tableName);

					// An existing group over the same DSV table, if there is one, is the template
					// for the dimension usages of every new group for this table.
					MeasureGroup existingMeasureGroup = FindMeasureGroupFromSourceTable(dsvTable.TableName, cube);

					#region Non-distinct measures
					extensionCube.SelectedExtensionMeasures.Where(sem => sem.SourceTable.DSVTable.DBTableName == tableName && sem.Function != "DISTINCT").ToList().ForEach(nondistinct =>
					{
						// All non-distinct measures of one table share one group named '<table>
						// Extension Measures'. The first measure creates it, and the others find
						// it by name.
						string newGroupName = String.Format("{0} Extension Measures", tableName);
						MeasureGroup measureGroup = cube.MeasureGroups.FindByName(newGroupName);
						if (measureGroup == null)
						{
							GlobalsRegistry.XmlLog.Log("Creating Measuregroup: " + newGroupName, LogType.Normal, true);
							measureGroup = cube.MeasureGroups.Add(newGroupName);
							// The partition is bound to the whole DSV table with MOLAP storage,
							// and its ID is derived from '<table> Partition'.
							Partition partition = measureGroup.Partitions.Add(tableName + " Partition", Utils.GetSyntacticallyValidID(tableName + " Partition", typeof(Partition)));
							partition.StorageMode = Microsoft.AnalysisServices.StorageMode.Molap;
							partition.Source = new Microsoft.AnalysisServices.DsvTableBinding(cube.DataSourceView.ID, dsvTable.TableName);

							// Check reuse
							if (existingMeasureGroup != null)
							{
								// Attach dimensions
								foreach (MeasureGroupDimension dimension in existingMeasureGroup.Dimensions)
								{
									GlobalsRegistry.XmlLog.Log("Attaching to dimension: " + dimension.Dimension.Name, LogType.Normal, true);
									// Dimension usages are cloned from the template group, so the
									// new group joins the same dimensions at the same granularity.
									MeasureGroupDimension newDim = dimension.Clone();
									measureGroup.Dimensions.Add(newDim);
									GlobalsRegistry.XmlLog.PopEntry();
								}
							}
							else
							{
								// Without a template, the group is linked only to the company
								// dimension through the fact table's company column.
								AddCompanyDimension(amoDatabase, cube, measureGroup, tableName);
							}

							GlobalsRegistry.XmlLog.PopEntry();
						}

						GlobalsRegistry.XmlLog.Log("Creating Measure", LogType.Normal, true);
						measureGroup.Measures.Add(CreateMeasure(nondistinct, cube));
						GlobalsRegistry.XmlLog.PopEntry();
					});

					#endregion

					#region Distinct-count measures

					extensionCube.SelectedExtensionMeasures.Where(sem => sem.SourceTable.DSVTable.DBTableName == tableName && sem.Function == "DISTINCT").ToList().ForEach(distinct =>
					{
						// Each distinct measure gets a group of its own, named '<table> <measure>
						// Extension'; for table SalesLine and measure Customers that gives
						// 'SalesLine Customers Extension'. Its dimensions are wired the same way
						// as the shared group.
						string newGroupName = String.Format("{0} {1} Extension", tableName, distinct.Name);
						GlobalsRegistry.XmlLog.Log("Creating Measuregroup (for distinct): " + newGroupName, LogType.Normal, true);
						MeasureGroup measureGroup = cube.MeasureGroups.Add(newGroupName);
						Partition partition = measureGroup.Partitions.Add(tableName + " Partition", Utils.GetSyntacticallyValidID(tableName + " Partition", typeof(Partition)));
						partition.StorageMode = Microsoft.AnalysisServices.StorageMode.Molap;
						partition.Source = new Microsoft.AnalysisServices.DsvTableBinding(cube.DataSourceView.ID, dsvTable.TableName);

						GlobalsRegistry.XmlLog.Log("Creating Distinct Measure", LogType.Normal, true);
						measureGroup.Measures.Add(CreateMeasure(distinct, cube));
						GlobalsRegistry.XmlLog.PopEntry();

						// Check reuse
						if (existingMeasureGroup != null)
						{
							// Attach dimensions
							foreach (MeasureGroupDimension dimension in existingMeasureGroup.Dimensions)
							{
								GlobalsRegistry.XmlLog.Log("Attaching to dimension: " + dimension.Dimension.Name, LogType.Normal, true);
								MeasureGroupDimension newDim = dimension.Clone();
								measureGroup.Dimensions.Add(newDim);
								GlobalsRegistry.XmlLog.PopEntry();
							}
						}
						else
						{
							AddCompanyDimension(amoDatabase, cube, measureGroup, tableName);
						}

						GlobalsRegistry.XmlLog.PopEntry();
					});
					#endregion
				}

				// The cube is saved with its new groups before calculations are added, whether or
				// not any calculation is selected.
				cube.Update(UpdateOptions.ExpandFull);

				#region Calculations
				if (extensionCube.SelectedExtensionCalculations.Count > 0)
				{
					GlobalsRegistry.XmlLog.Log("Creating Calculations", LogType.Normal, true);
					MdxScript script = null;
					// The script named MdxScript is reused when present, otherwise one is added.
					// Its first command receives the new members; a script without commands is
					// seeded with CALCULATE;.
					if (cube.MdxScripts.Contains("MdxScript"))
					{
						script = cube.MdxScripts["MdxScript"];
					}
					else
					{
						script = cube.MdxScripts.Add();
					}
					Microsoft.AnalysisServices.Command command = null;
					if (script.Commands.Count > 0)
					{
						command = script.Commands[0];
					}
					else
					{
						command = new Microsoft.AnalysisServices.Command("CALCULATE;");
						script.Commands.Add(command);
					}
					string existingCommand = "";
					foreach (UserDefinedCalculation calc in extensionCube.SelectedExtensionCalculations)
					{
						GlobalsRegistry.XmlLog.Log("Creating Calculation: " + calc.Name, LogType.Normal, true);
						GlobalsRegistry.XmlLog.Log("Calculation Name: " + calc.Name, LogType.Normal, true);
						GlobalsRegistry.XmlLog.Log("Calculation Display Name: " + calc.DisplayName, LogType.Normal, false);
						GlobalsRegistry.XmlLog.Log("Calculation Format String: " + calc.FormatString, LogType.Normal, false);
						GlobalsRegistry.XmlLog.Log("Calculation Expression: " + calc.Expression, LogType.Normal, false);

						// Each calculation appends a statement such as CREATE MEMBER
						// CURRENTCUBE.[MEASURES].[Margin] AS <expression>, VISIBLE=1,
						// FORMAT_STRING="<format>"; built from the name, the transformed
						// expression and the format string.
						existingCommand += String.Format("\n\nCREATE MEMBER CURRENTCUBE.[MEASURES].[{0}] AS {1},\nVISIBLE=1,\nFORMAT_STRING=\"{2}\";",
							calc.Name,
							calc.GetTransformedExpression(),
							calc.FormatString);

						GlobalsRegistry.XmlLog.PopEntry();

						// A display folder is stored as a calculation property keyed
						// [MEASURES].[name]. It is added only when the calculation has a folder
						// and no property with that key exists yet, so a rerun does not add it
						// twice.
						if (calc.DisplayFolder != null && !script.CalculationProperties.Contains(String.Format("[MEASURES].[{0}]", calc.Name)))
						{
							CalculationProperty property = new CalculationProperty(String.Format("[MEASURES].[{0}]", calc.Name), CalculationType.Member);
							property.DisplayFolder = calc.DisplayFolder.Name;
							script.CalculationProperties.Add(property);
						}
						GlobalsRegistry.XmlLog.PopEntry();
					}
					// The collected statements are appended once to the existing command text,
					// after which the script and the cube are saved.
					command.Text = command.Text + existingCommand;
					script.Update();
					cube.Update();
					GlobalsRegistry.XmlLog.PopEntry();
				}
				#endregion

				GlobalsRegistry.XmlLog.PopEntry();
			}
		}

		/// <summary>
		/// Finds a measure ID not used in any measure group of the cube by appending a counter. For
		/// name Amount with IDs Amount and Amount 1 taken, it returns Amount 2. Each candidate is
		/// checked after the same ID cleanup that CreateMeasure applies.
		/// </summary>
		private string GenerateNewMeasureId(Cube cube, string name)
		{
			int number = 1;
			string nextID = name;

			while (cube.MeasureGroups.Cast<MeasureGroup>().Any(group => group.Measures.Contains(Utils.GetSyntacticallyValidID(nextID, typeof(Measure)))))
			{
				nextID = name + " " + number.ToString();
				number++;
			}

			return nextID;
		}

		/// <summary>
		/// Maps a function name, ignoring case, to an AMO aggregation: distinct to DistinctCount,
		/// min to Min, max to Max and rowcount to Count. Any other text, such as sum or avg, yields
		/// Sum.
		/// </summary>
		private Microsoft.AnalysisServices.AggregationFunction GetAggregateFunction(string function)
		{
			Microsoft.AnalysisServices.AggregationFunction func = Microsoft.AnalysisServices.AggregationFunction.Sum;

			if (function.ToLower() == "distinct")
				func = Microsoft.AnalysisServices.AggregationFunction.DistinctCount;
			else if (function.ToLower() == "min")
				func = Microsoft.AnalysisServices.AggregationFunction.Min;
			else if (function.ToLower() == "max")
				func = Microsoft.AnalysisServices.AggregationFunction.Max;
			else if (function.ToLower() == "rowcount")
				func = Microsoft.AnalysisServices.AggregationFunction.Count;

			return func;
		}

		/// <summary>
		/// Builds an AMO measure from a selected extension measure. The ID comes from
		/// GenerateNewMeasureId, so it is unique within the cube, while the name is kept as given.
		/// </summary>
		private Measure CreateMeasure(ExtensionSelectedMeasure measure, Cube cube)
		{
			string generatedID = GenerateNewMeasureId(cube, measure.Name);

			Measure newMeasure = new Measure(measure.Name, Utils.GetSyntacticallyValidID(generatedID, typeof(Measure)));
			newMeasure.AggregateFunction = GetAggregateFunction(measure.Function);
			newMeasure.FormatString = measure.FormatString;
			newMeasure.Visible = measure.Visible;

			DataTable dsvTable = GetDSVTableByName(cube.DataSourceView, measure.SourceTable.DSVTable.DBTableName);

			// Row counts bind to the whole table row with BigInt types, so they need no DSV
			// column.
			if (measure.Function.ToLower() == "rowcount")
			{
				newMeasure.DataType = MeasureDataType.BigInt;
				newMeasure.Source = new DataItem(new RowBinding(dsvTable.TableName));
				newMeasure.Source.DataType = OleDbType.BigInt;
			}
			else
			{
				// Other functions bind to the named DSV column, found by DB column name ignoring
				// case. The OLE DB type is mapped from the column's .NET type, and only WChar
				// sources carry a size, taken from MaxLength; all others use 0.
				DataColumn column = GetDSVColumn(cube.DataSourceView, dsvTable, measure.DSVColumn);
				newMeasure.Source = new DataItem(dsvTable.TableName, column.ColumnName, ErpDatabase.ConvertAttributeType(column.DataType));

				if (newMeasure.Source.DataType == System.Data.OleDb.OleDbType.WChar)
				{
					newMeasure.Source.DataSize = column.MaxLength;
				}
				else
				{
					newMeasure.Source.DataSize = 0;
				}

				newMeasure.DataType = MeasureDataType.Inherited;

				// Distinct counts are stored as Integer, while other column measures inherit their
				// data type from the source.
				if (measure.Function.ToLower() == "distinct")
					newMeasure.DataType = MeasureDataType.Integer;
			}

			if (measure.DisplayFolder != null)
				newMeasure.DisplayFolder = measure.DisplayFolder.Name;

			GlobalsRegistry.XmlLog.Log("Measure Name: " + measure.Name, LogType.Normal, true);
			GlobalsRegistry.XmlLog.Log("Measure Display Name: " + measure.DisplayName, LogType.Normal, false);
			GlobalsRegistry.XmlLog.Log("Measure Function: " + newMeasure.AggregateFunction.ToString(), LogType.Normal, false);
			GlobalsRegistry.XmlLog.Log("Measure Format String: " + newMeasure.FormatString, LogType.Normal, false);
			GlobalsRegistry.XmlLog.Log("Measure Source: " + String.Format("{0}.{1}", measure.SourceTable.DSVTable.DBTableName, measure.DSVColumn), LogType.Normal, false);
			GlobalsRegistry.XmlLog.PopEntry();

			return newMeasure;
		}

		/// <summary>
		/// Creates or extends the shared dimensions of the extension model in the database, then
		/// links them to cubes through fact tables and through intermediate dimensions.
		/// </summary>
		private void ConfigureExtensionDimensions(Microsoft.AnalysisServices.Database amoDatabase)
		{
			GlobalsRegistry.XmlLog.Log("Preparing Extension Dimensions", LogType.Normal, false);
			GlobalsRegistry.XmlLog.Log("Creating extended dimension attributes", LogType.Normal, true);

			DataSourceView dsvView = amoDatabase.DataSourceViews[0];
			// The first Time dimension in the database serves as the template for user-created
			// time dimensions.
			Dimension stdTimeDimension = GetStandardTimeDimension(amoDatabase);

			foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
			{
				if (dimension.DimensionOrigin == ExtensionOrigin.UserCreated && dimension.DimensionType == BIADimensionType.Time)
				{
					// A user-created time dimension is a full clone of the template under a new
					// name and ID, and it is saved at once.
					Dimension extraTimeDimension = stdTimeDimension.Clone();
					extraTimeDimension.Name = Utils.GetSyntacticallyValidName(dimension.Name, typeof(Dimension));
					extraTimeDimension.ID = Utils.GetSyntacticallyValidID(dimension.Name, typeof(Dimension));

					amoDatabase.Dimensions.Add(extraTimeDimension);
					amoDatabase.Update(UpdateOptions.ExpandFull);
				}
				else
				{
					// The key is searched among all attributes of the model dimension, not only
					// the selected ones, so a new AMO dimension gets a key even when the key
					// attribute itself is not selected.
					ExtensionAttribute selectedKeyAttribute = FindKeyAttribute(dimension);
					Microsoft.AnalysisServices.DimensionAttribute amoKeyAttribute = null;
					bool updatedDimension = false;

					if (dimension.SelectedExtensionAttributes.Count > 0)
					{
						updatedDimension = true;
						Dimension extensionDimension = GetDimension(amoDatabase, dimension.Name);
						if (extensionDimension == null)
						{
							// A missing dimension is created as Regular and MOLAP, bound to the
							// first DSV, with a visible unknown member named n/a and an all member
							// named 'All <name>'.
							extensionDimension = amoDatabase.Dimensions.Add(dimension.Name, Utils.GetSyntacticallyValidID(dimension.Name, typeof(Dimension)));
							extensionDimension.Type = DimensionType.Regular;
							extensionDimension.UnknownMember = UnknownMemberBehavior.Visible;
							extensionDimension.AttributeAllMemberName = "All " + dimension.Name;
							extensionDimension.Source = new Microsoft.AnalysisServices.DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
							extensionDimension.StorageMode = Microsoft.AnalysisServices.DimensionStorageMode.Molap;
							extensionDimension.UnknownMemberName = "n/a";

							if (selectedKeyAttribute != null)
							{
								// Only a newly created dimension gets its key attribute here; an
								// existing one keeps its current key, which is looked up in the
								// else branch.
								amoKeyAttribute = AddAttribute(amoDatabase, dsvView, extensionDimension, dimension, selectedKeyAttribute);
							}
						}
						else
						{
							// For an existing dimension, the key is taken from its attributes with
							// Key usage.
							amoKeyAttribute = this.FindAmoKeyAttribute(extensionDimension);
						}

						foreach (ExtensionAttribute attribute in dimension.SelectedExtensionAttributes)
						{
							Microsoft.AnalysisServices.DimensionAttribute amoAttribute = null;

							// Non-key attributes are added as new AMO attributes. A selected key
							// attribute reuses the AMO key instead, so the key is never added
							// twice.
							if (attribute.UsageType != UsageType.Key)
							{
								amoAttribute = AddAttribute(amoDatabase, dsvView, extensionDimension, dimension, attribute);

								// Attributes whose names are reserved member property words get an
								// explicit relationship from the key attribute, named with a
								// trailing underscore, e.g. 'Name_'.
								if (GlobalsRegistry.IsMemberPropertyReservedWord(attribute.Name) && amoKeyAttribute != null)
								{
									AttributeRelationship relation = amoKeyAttribute.AttributeRelationships.Add(amoAttribute.ID);
									relation.Name = amoAttribute.Name + "_";
								}
							}
							else
							{
								amoAttribute = amoKeyAttribute;
							}


							if (attribute.OrderByColumn != null && attribute.OrderByColumn.ErpColumn != null)
							{
								// A sort column is modelled as a hidden clone of the attribute
								// that holds only the order-by column and no enums, so its name
								// column is a formatted value rather than enum text. The original
								// attribute then orders by this helper's key. For attribute Status
								// the helper is 'Status SortOrderAttribute'.
								ExtensionAttribute sortOrderAttribute = (ExtensionAttribute)attribute.Clone();
								sortOrderAttribute.Columns.Clear();
								sortOrderAttribute.Columns.Add(attribute.OrderByColumn);
								sortOrderAttribute.Name = attribute.Name + " SortOrderAttribute";
								sortOrderAttribute.DisplayName = attribute.DisplayName;
								sortOrderAttribute.Visible = false;

								if (sortOrderAttribute.Enums != null)
								{
									sortOrderAttribute.Enums.Clear();
								}

								Microsoft.AnalysisServices.DimensionAttribute orderAttribute = AddAttribute(amoDatabase, dsvView, extensionDimension, dimension, sortOrderAttribute);
								AttributeRelationship relation = amoAttribute.AttributeRelationships.Add(orderAttribute.ID);
								relation.Name = orderAttribute.Name + "_";
								relation.Visible = false;

								amoAttribute.OrderBy = OrderBy.AttributeKey;
								amoAttribute.OrderByAttributeID = orderAttribute.ID;
							}
						}
					}
					// Hierarchies are built only on a dimension that exists in the database by
					// now, and each level points at the attribute with the same name.
					if (dimension.SelectedExtensionHierarchies.Count > 0)
					{
						updatedDimension = true;
						Dimension amoDimension = GetDimension(amoDatabase, dimension.Name);

						if (amoDimension != null)
							foreach (ExtensionHierarchy selectedHierarchy in dimension.SelectedExtensionHierarchies)
							{
								GlobalsRegistry.XmlLog.Log("Creating hierarchy: " + dimension.Name + "." + selectedHierarchy.Name, LogType.Normal, true);
								Microsoft.AnalysisServices.Hierarchy newHierarchy = amoDimension.Hierarchies.Add(selectedHierarchy.Name, Utils.GetSyntacticallyValidID(selectedHierarchy.Name, typeof(Microsoft.AnalysisServices.Hierarchy)));
								newHierarchy.AllMemberName = "All " + selectedHierarchy.Name;
								if (selectedHierarchy.DisplayFolder != null)
									newHierarchy.DisplayFolder = selectedHierarchy.DisplayFolder.Name;
								foreach (string level in selectedHierarchy.Levels)
								{
									GlobalsRegistry.XmlLog.Log("Level: " + level, LogType.Normal, true);
									GlobalsRegistry.XmlLog.PopEntry();
									DimensionAttribute amoParentAttribute = FindAttributeByName(amoDimension, level);
									newHierarchy.Levels.Add(level).SourceAttributeID = amoParentAttribute.ID;
								}
								GlobalsRegistry.XmlLog.PopEntry();
							}
					}

					// The database is saved with ExpandFull only when attributes or hierarchies
					// were processed for this dimension.
					if (updatedDimension)
					{
						amoDatabase.Update(UpdateOptions.ExpandFull);
					}
				}
			}

			// Fact usages are created first; the reference usages added next require the
			// intermediate dimension to be on the measure group already.
			CreateViaFactCubeUsages(amoDatabase, dsvView);
			CreateViaDimensionCubeUsages(amoDatabase, dsvView);

			GlobalsRegistry.XmlLog.PopEntry();
		}

		/// <summary>
		/// For each shared dimension with ViaFact usages, attaches it to every measure group whose
		/// fact table matches. The AMO key attribute is the granularity, and the DSV relation's
		/// source key columns are the fact-side keys.
		/// </summary>
		private void CreateViaFactCubeUsages(Database amoDatabase, DataSourceView dsvView)
		{
			foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
			{
				if (dimension.CubeUsages.Count > 0)
				{
					ExtensionAttribute selectedKeyAttribute = FindKeyAttribute(dimension);

					Dimension targetDimension = GetDimension(amoDatabase, dimension.Name);

					foreach (ExtensionCubeUsage usage in dimension.CubeUsages)
					{
						if (usage.UsageType == ViaUsageType.ViaFact)
						{
							Cube cube = GetCube(amoDatabase, usage.Cube.Name);
							CubeDimension newCubeDimension;

							// The cube dimension is reused when the cube already has one with the
							// usage's name; otherwise one is added for the target dimension under
							// the model dimension name.
							if (cube.Dimensions.ContainsName(usage.CubeDimension.Name))
							{
								newCubeDimension = cube.Dimensions.GetByName(usage.CubeDimension.Name);
							}
							else
							{
								newCubeDimension = cube.Dimensions.Add(targetDimension.ID, dimension.Name, Utils.GetSyntacticallyValidID(dimension.Name, typeof(CubeDimension)));
							}

							List<MeasureGroup> measureGroups = GetMeasureGroupsByFact(cube, usage.FactTable.DSVTable.DBTableName);
							foreach (MeasureGroup measureGroup in measureGroups)
							{
								// Each matching group gets a new usage of the cube dimension, with
								// the key attribute of the AMO dimension as its granularity
								// attribute.
								MeasureGroupAttribute attrib = measureGroup.Dimensions.Add(newCubeDimension.ID).Attributes.Add(targetDimension.KeyAttribute.ID);
								attrib.Type = MeasureGroupAttributeType.Granularity;

								DataTable factDsvTable = GetDSVTableByName(amoDatabase.DataSourceViews[0], usage.DsvRelation.SourceTable);
								// Fact key columns come from the relation's source table and
								// source keys in list order, so keys [DataAreaId, ItemId] give two
								// key columns. WChar keys carry their DSV MaxLength, and all
								// others size 0.
								foreach (string keyColumn in usage.DsvRelation.SourceKeys)
								{
									DataColumn factDsvColumn = GetDSVColumn(amoDatabase.DataSourceViews[0], factDsvTable, keyColumn);
									DataItem keyItem = new DataItem(factDsvTable.TableName, factDsvColumn.ColumnName, ErpDatabase.ConvertAttributeType(factDsvColumn.DataType));

									if (keyItem.DataType == System.Data.OleDb.OleDbType.WChar)
									{
										keyItem.DataSize = factDsvColumn.MaxLength;
									}
									else
									{
										keyItem.DataSize = 0;
									}

									attrib.KeyColumns.Add(keyItem);
								}
							}
						}
					}

					// The database is saved once for each shared dimension that has cube usages.
					amoDatabase.Update(UpdateOptions.ExpandFull);
				}
			}
		}

		/// <summary>
		/// For ViaDimension usages, links the target dimension to measure groups through an
		/// intermediate cube dimension as AMO reference usages.
		/// </summary>
		private void CreateViaDimensionCubeUsages(Database amoDatabase, DataSourceView dsvView)
		{
			foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
			{
				if (dimension.CubeUsages.Count > 0)
				{
					ExtensionAttribute selectedKeyAttribute = FindKeyAttribute(dimension);
					Dimension targetDimension = GetDimension(amoDatabase, dimension.Name);

					foreach (ExtensionCubeUsage cubeUsage in dimension.CubeUsages)
					{
						if (cubeUsage.UsageType == ViaUsageType.ViaDimension)
						{
							Cube existingCube = GetCube(amoDatabase, cubeUsage.Cube.Name);
							CubeDimension existingViaCubeDimension = GetCubeDimension(existingCube, cubeUsage.ViaDimension.Name);
							ExtensionSharedDimension existingViaSharedDimension = SDEModelRepository.Instance.FindDimensionFromName(cubeUsage.ViaDimension.SharedDimension.Name);
							// The 'pk' (parent key) attribute
							string newViaAttributeName = cubeUsage.ViaDimension.Name + "_" + cubeUsage.Join.SourceTable.DSVTable.DBTableName + " to " + cubeUsage.CubeDimension.Name + " link";
							// Only groups over the usage's fact table that already use the
							// intermediate cube dimension are considered.
							List<MeasureGroup> measureGroups = GetMeasureGroupsByFactAndCubeDimension(existingCube, cubeUsage.FactTable.DSVTable.DBTableName, existingViaCubeDimension);

							foreach (MeasureGroup measureGroup in measureGroups)
							{
								// Now check for existing attributes
								DimensionAttribute existingAMOAttribute = FindAttributeByName(existingViaCubeDimension.Dimension, newViaAttributeName);
								// The hidden link attribute is created once per intermediate
								// dimension, keyed on the relation's source key columns from its
								// source table; later groups find and reuse it by name.
								if (existingAMOAttribute == null)
								{
									// Create it
									ExtensionAttribute newViaAttribute = new ExtensionAttribute();
									newViaAttribute.Name = newViaAttributeName;
									newViaAttribute.UsageType = UsageType.Regular;
									newViaAttribute.Visible = false;
									newViaAttribute.SpecificExtensionTable = new ExtensionTable();
									newViaAttribute.SpecificExtensionTable.DSVTable = new DSVTable();
									newViaAttribute.SpecificExtensionTable.DSVTable.DBTableName = cubeUsage.DsvRelation.SourceTable;
									newViaAttribute.SpecificExtensionTable.ErpSourceTable = cubeUsage.Join.SourceTable.ErpSourceTable;
									newViaAttribute.SpecificExtensionTable.LogicalName = "";
									newViaAttribute.SpecificExtensionTable.IsExtendable = true;
									newViaAttribute.SpecificExtensionTable.TableState = ExternalTableState.Internal;
									newViaAttribute.SpecificExtensionTable.Type = ExtensionType.Extended;
									foreach (string keyColumn in cubeUsage.DsvRelation.SourceKeys)
									{
										ExtensionColumn newColumn = new ExtensionColumn();
										newColumn.ErpColumn = null;
										// Columns are given by name only; AddAttribute resolves
										// them in the DSV table named by the specific extension
										// table.
										newColumn.Name = keyColumn;
										newViaAttribute.Columns.Add(newColumn);
									}

									existingAMOAttribute = AddAttribute(amoDatabase, dsvView, existingViaCubeDimension.Dimension, existingViaSharedDimension, newViaAttribute);
								}

								CubeDimension cubeDimension;
								// The target cube dimension is reused by name or added for the
								// target dimension.
								if (existingCube.Dimensions.ContainsName(cubeUsage.CubeDimension.Name))
								{
									cubeDimension = existingCube.Dimensions.GetByName(cubeUsage.CubeDimension.Name);
								}
								else
								{
									cubeDimension = existingCube.Dimensions.Add(targetDimension.ID, cubeUsage.CubeDimension.Name, Utils.GetSyntacticallyValidID(cubeUsage.CubeDimension.Name, typeof(CubeDimension)));
								}

								MeasureGroupDimension viaDim = FindMeasureGroupDimensionByName(measureGroup, cubeUsage.ViaDimension.Name);
								MeasureGroupDimension targetDim = FindMeasureGroupDimensionByName(measureGroup, cubeUsage.CubeDimension.Name);
								// Check if it already exist
								if (viaDim != null && targetDim == null)
								{
									// A reference usage is added only when the intermediate
									// dimension is on the group and the target is not, so repeated
									// usages do not add it twice. Its intermediate granularity is
									// the link attribute.
									ReferenceMeasureGroupDimension newDimension = new ReferenceMeasureGroupDimension();
									newDimension.CubeDimensionID = cubeDimension.ID;
									newDimension.IntermediateCubeDimensionID = viaDim.CubeDimensionID;
									newDimension.IntermediateGranularityAttributeID = existingAMOAttribute.ID;
									newDimension.Materialization = ReferenceDimensionMaterialization.Regular;
									measureGroup.Dimensions.Add(newDimension);
								}
							}
						}
					}

					amoDatabase.Update(UpdateOptions.ExpandFull);
				}
			}
		}

		/// <summary>
		/// Adds the extension model's DSV tables and relations to the first data source view, then
		/// saves the database. Tables come first because each relation looks up its key columns in
		/// those tables.
		/// </summary>
		private void ConfigureExtensionDSV(Microsoft.AnalysisServices.Database amoDatabase)
		{
			DataSourceView dsv = amoDatabase.DataSourceViews[0];

			/* Prepare */
			foreach (DSVTable table in SDEModelRepository.Instance.DSVTables)
			{
				EnsureDSVTable(amoDatabase.DataSourceViews[0], table);
			}

			foreach (DSVRelationship relation in SDEModelRepository.Instance.DSVRelations)
			{
				EnsureDSVRelation(amoDatabase.DataSourceViews[0], relation);
			}

			amoDatabase.Update(UpdateOptions.ExpandFull);
		}

		/// <summary>
		/// Widens DSV string columns to the warehouse length. Only columns that are String in the
		/// DSV and nvarchar in the warehouse are checked, and tables or columns missing from the
		/// DSV are skipped.
		/// </summary>
		private void RefreshDSVColumnLengths(Microsoft.AnalysisServices.Database amoDatabase)
		{
			DataSourceView dsv = amoDatabase.DataSourceViews[0];
			bool updated = false;

			foreach (IDWTable table in DatawarehouseFactory.Instance.Datawarehouse.Tables)
			{
				foreach (IDWColumn column in table.Columns)
				{
					// First - get the datatable from the DSV for the match
					DataTable dsvTable = GetDSVTableByName(dsv, table.Name);
					if (dsvTable != null)
					{
						// Ok - now for the column as well
						DataColumn dsvColumn = GetDSVColumn(dsv, dsvTable, column.Name);
						if (dsvColumn != null)
						{
							// Alrite, time to check for string / (nvarchar) and longness - so two major things
							if (dsvColumn.DataType.FullName == "System.String" && column.DataType == "nvarchar")
							{
								// Check the max lengths are equal
								if (column.Length > dsvColumn.MaxLength)
								{
									// Example: a warehouse nvarchar(60) column with DSV MaxLength
									// 30 becomes 60, while a DSV column that is already longer is
									// left unchanged, so lengths only grow.
									dsvColumn.MaxLength = (int)column.Length;
									updated = true;
								}
							}
						}
					}
				}
			}

			// The database is saved only when at least one length changed.
			if (updated)
			{
				// Update the amo database
				amoDatabase.Update(UpdateOptions.ExpandFull);
			}
		}

		/// <summary>
		/// Returns the first attribute whose name matches exactly, case-sensitive, or null.
		/// </summary>
		private Microsoft.AnalysisServices.DimensionAttribute FindAttributeByName(Microsoft.AnalysisServices.Dimension dimension, string attributeName)
		{
			Microsoft.AnalysisServices.DimensionAttribute att = null;
			foreach (Microsoft.AnalysisServices.DimensionAttribute attr in dimension.Attributes)
			{
				if (attr.Name == attributeName)
				{
					att = attr;
					break;
				}
			}

			return att;
		}

		/// <summary>
		/// Returns the first attribute with exactly this ID, or null.
		/// </summary>
		private Microsoft.AnalysisServices.DimensionAttribute FindAttributeByID(Microsoft.AnalysisServices.Dimension dimension, string ID)
		{
			Microsoft.AnalysisServices.DimensionAttribute att = null;
			foreach (Microsoft.AnalysisServices.DimensionAttribute attr in dimension.Attributes)
			{
				if (attr.ID == ID)
				{
					att = attr;
					break;
				}
			}

			return att;
		}

		/// <summary>
		/// Returns the first usage in the group for this cube dimension ID, or null.
		/// </summary>
		private MeasureGroupDimension FindMeasureGroupDimensionByCubeDimensionID(MeasureGroup measureGroup, string ID)
		{
			MeasureGroupDimension measureGroupDimension = null;
			foreach (MeasureGroupDimension dimension in measureGroup.Dimensions)
			{
				if (dimension.CubeDimensionID == ID)
				{
					measureGroupDimension = dimension;
					break;
				}
			}

			return measureGroupDimension;
		}

		/// <summary>
		/// Collects every usage in the group whose database dimension has this ID; there can be
		/// several when one dimension is used through more than one cube dimension.
		/// </summary>
		private List<MeasureGroupDimension> FindMeasureGroupDimensionsByDimensionID(MeasureGroup measureGroup, string ID)
		{
			List<MeasureGroupDimension> measureGroupDimension = new List<MeasureGroupDimension>();
			foreach (MeasureGroupDimension dimension in measureGroup.Dimensions)
			{
				if (dimension.Dimension.ID == ID)
				{
					measureGroupDimension.Add(dimension);
				}
			}

			return measureGroupDimension;
		}

		/// <summary>
		/// The loop does not stop at a match, so it returns the last attribute with Key usage, or
		/// null when there is none.
		/// </summary>
		private Microsoft.AnalysisServices.DimensionAttribute FindAmoKeyAttribute(Microsoft.AnalysisServices.Dimension dimension)
		{
			Microsoft.AnalysisServices.DimensionAttribute keyAttribute = null;
			foreach (Microsoft.AnalysisServices.DimensionAttribute attribute in dimension.Attributes)
			{
				if (attribute.Usage == Microsoft.AnalysisServices.AttributeUsage.Key)
				{
					keyAttribute = attribute;
				}
			}
			return keyAttribute;
		}

		/// <summary>
		/// Adds an AMO attribute for a model attribute. It finds a free ID, picks a display folder,
		/// and binds one key column per model column, each paired with a text name column.
		/// </summary>
		private Microsoft.AnalysisServices.DimensionAttribute AddAttribute(Database amoDatabase, DataSourceView dsvView, Microsoft.AnalysisServices.Dimension dimension, ExtensionSharedDimension extensionDimension, ExtensionAttribute selectedAttribute)
		{
			GlobalsRegistry.XmlLog.Log("Creating attribute: " + extensionDimension.Name + "." + selectedAttribute.Name, LogType.Normal, true);
			GlobalsRegistry.XmlLog.Log("Extension table: " + selectedAttribute.SpecificExtensionTable.ErpSourceTable.Name, LogType.Normal, true);
			foreach (ExtensionColumn column in selectedAttribute.Columns)
			{
				if (column.ErpColumn != null)
				{
					GlobalsRegistry.XmlLog.Log("Extension column: " + column.ErpColumn.Name, LogType.Normal, false);
				}
			}
			GlobalsRegistry.XmlLog.PopEntry();
			GlobalsRegistry.XmlLog.PopEntry();

			Microsoft.AnalysisServices.DimensionAttribute newDimensionAttibute;

			int number = 1;
			string attributeID = selectedAttribute.Name;

			// IDs get a counter suffix until free: for Name, with Name already taken, the ID
			// becomes Name 1, then Name 2.
			while (dimension.Attributes.Contains(Utils.GetSyntacticallyValidID(attributeID, typeof(Microsoft.AnalysisServices.DimensionAttribute))))
			{
				attributeID = selectedAttribute.Name + " " + number.ToString();
				number++;
			}

			newDimensionAttibute = dimension.Attributes.Add(selectedAttribute.Name, Utils.GetSyntacticallyValidID(attributeID, typeof(Microsoft.AnalysisServices.DimensionAttribute)));
			newDimensionAttibute.Name = selectedAttribute.Name;
			// Usage follows the model usage type. The attribute is typed Text and ordered by key,
			// which the sort-order step in ConfigureExtensionDimensions may change afterwards.
			newDimensionAttibute.Usage = selectedAttribute.UsageType == UsageType.Key ? Microsoft.AnalysisServices.AttributeUsage.Key : Microsoft.AnalysisServices.AttributeUsage.Regular;
			newDimensionAttibute.Type = Microsoft.AnalysisServices.AttributeType.Text;
			newDimensionAttibute.AttributeHierarchyVisible = selectedAttribute.Visible;
			newDimensionAttibute.OrderBy = OrderBy.Key;
			// Folder choice: the model folder if set; an empty folder when the XMLA model has no
			// shared dimension of that name; otherwise the folder of that dimension's key
			// attribute, if it has one.
			if (selectedAttribute.DisplayFolder != null)
				newDimensionAttibute.AttributeHierarchyDisplayFolder = selectedAttribute.DisplayFolder.Name;
			else if (XmlaModelService.Instance.FindSharedDimensionFromName(extensionDimension.Name) == null)
			{
				//Table was manually selected by developer and not found in DWCheck
				newDimensionAttibute.AttributeHierarchyDisplayFolder = "";
			}
			else
			{
				var displayfolder = XmlaModelService.Instance.FindSharedDimensionFromName(extensionDimension.Name).KeyAttributeDisplayFolder();

				if (displayfolder != null)
				{
					newDimensionAttibute.AttributeHierarchyDisplayFolder = displayfolder.Name;
				}
			}


			// Key columns are resolved in the DSV table whose DbTableName equals the attribute's
			// specific extension table.
			DataTable table = GetDSVTable(amoDatabase.DataSourceViews[0], selectedAttribute.SpecificExtensionTable.DSVTable);

			foreach (ExtensionColumn column in selectedAttribute.Columns)
			{
				DataColumn amodbColumn = GetDSVColumn(amoDatabase.DataSourceViews[0], table, column.Name);
				// The data item binds to the column's DbColumnName property, not to the
				// DataColumn's own name.
				Microsoft.AnalysisServices.DataItem amoErpColumn = new Microsoft.AnalysisServices.DataItem(table.TableName, amodbColumn.ExtendedProperties["DbColumnName"].ToString());
				amoErpColumn.DataType = ErpDatabase.ConvertAttributeType(amodbColumn.DataType);

				if (amoErpColumn.DataType == System.Data.OleDb.OleDbType.WChar)
				{
					amoErpColumn.DataSize = amodbColumn.MaxLength;
				}
				else
				{
					amoErpColumn.DataSize = 0;
				}

				newDimensionAttibute.KeyColumns.Add(amoErpColumn);
				// The name column is set on each pass, so with several key columns the last one
				// decides it. Integer or BigInt columns with enums get a CASE text column, and all
				// others get a formatted text column.
				if ((amoErpColumn.DataType == System.Data.OleDb.OleDbType.Integer || amoErpColumn.DataType == System.Data.OleDb.OleDbType.BigInt) && selectedAttribute.Enums.Count() > 0)
				{
					newDimensionAttibute.NameColumn = AddEnumColumn(dsvView, table, amodbColumn, selectedAttribute.Enums);
				}
				else
				{
					newDimensionAttibute.NameColumn = AddFormattedNameColumn(dsvView, table, amodbColumn);
				}
			}

			return newDimensionAttibute;
		}

		/// <summary>
		/// Returns the first model attribute with Key usage among all attributes, or null.
		/// </summary>
		private ExtensionAttribute FindKeyAttribute(ExtensionSharedDimension inputDimension)
		{
			ExtensionAttribute keyAttribute = null;
			foreach (ExtensionAttribute attribute in inputDimension.AllAttributes)
			{
				if (attribute.UsageType == UsageType.Key)
				{
					keyAttribute = attribute;
					break;
				}
			}
			return keyAttribute;
		}

		/// <summary>
		/// Adds a DSV table for the model table when none has the same DbTableName, then adds each
		/// warehouse column that is not found by DB column name. Existing columns are left
		/// unchanged.
		/// </summary>
		private void EnsureDSVTable(DataSourceView dsv, DSVTable table)
		{
			// First we search for the table
			DataTable dsvTable = GetDSVTable(dsv, table);

			if (dsvTable == null)
			{
				dsvTable = dsv.Schema.Tables.Add(table.DBTableName);
				dsvTable.ExtendedProperties.Add("TableType", "Table");
				dsvTable.ExtendedProperties.Add("DbSchemaName", "dbo");
				dsvTable.ExtendedProperties.Add("DbTableName", table.DBTableName);
				dsvTable.ExtendedProperties.Add("FriendlyName", table.DBTableName);
			}

			// Update columns
			foreach (IDWColumn column in DatawarehouseFactory.Instance.Datawarehouse.FindTable(table.DBTableName).Columns)
			{
				if (GetDSVColumn(dsv, dsvTable, column.Name) == null)
				{
					DataColumn dsvColumn = dsvTable.Columns.Add(column.Name);
					dsvColumn.DataType = column.SystemDataType;
					// String columns get MaxLength from the warehouse length. Other types, and
					// columns with a null length, keep the DataColumn default.
					if (column.Length != null && column.SystemDataType.FullName == "System.String")
						dsvColumn.MaxLength = (int)column.Length;
					dsvColumn.ExtendedProperties.Add("DbColumnName", column.Name);
				}
			}
		}

		/// <summary>
		/// Adds a DSV relation for a model relationship unless an equal one exists; relations from
		/// a table to itself are not added.
		/// </summary>
		private void EnsureDSVRelation(DataSourceView dsv, DSVRelationship relation)
		{
			if (GetDSVRelation(dsv, relation) == null)
			{
				// No relation between a table and itself
				if (relation.SourceTable != relation.DestinationTable)
				{
					int i;

					// Key arrays are filled in model order: source keys from the source table,
					// destination keys from the destination table.
					DataColumn[] targetColumns = new DataColumn[relation.DestinationKeys.Count];
					DataColumn[] sourceColumns = new DataColumn[relation.SourceKeys.Count];

					i = 0;
					foreach (string keyName in relation.SourceKeys)
					{
						sourceColumns[i] = GetDSVColumn(dsv, GetDSVTableByName(dsv, relation.SourceTable), keyName);
						i++;
					}

					i = 0;
					foreach (string keyName in relation.DestinationKeys)
					{
						targetColumns[i] = GetDSVColumn(dsv, GetDSVTableByName(dsv, relation.DestinationTable), keyName);
						i++;
					}

					// Relation names get a numeric suffix until free: A-B-Ext, then A-B-Ext-1,
					// then A-B-Ext-2.
					int number = 1;
					string relationName = relation.SourceTable + "-" + relation.DestinationTable + "-Ext";

					while (dsv.Schema.Relations.Contains(relationName))
					{
						relationName = relation.SourceTable + "-" + relation.DestinationTable + "-Ext" + "-" + number.ToString();
						number++;
					}

					// Destination columns are the parent side and source columns the child side.
					// False skips creating constraints, and the IsLogical flag is set on the new
					// relation.
					DataRelation dsvRelation = dsv.Schema.Relations.Add(relationName, targetColumns, sourceColumns, false);
					dsvRelation.ExtendedProperties.Add("IsLogical", true);
				}
			}
		}

		/// <summary>
		/// Finds the DSV table whose DbTableName property equals the model table's name,
		/// case-sensitive; returns null when there is none.
		/// </summary>
		private DataTable GetDSVTable(DataSourceView dsv, DSVTable table)
		{
			DataTable dsvTable = null;

			foreach (DataTable aTable in dsv.Schema.Tables)
			{
				if (aTable.ExtendedProperties["DbTableName"].ToString() == table.DBTableName)
				{
					dsvTable = aTable;
					break;
				}
			}

			return dsvTable;
		}

		/// <summary>
		/// Same lookup as GetDSVTable, but by a plain DB table name.
		/// </summary>
		private DataTable GetDSVTableByName(DataSourceView dsv, string table)
		{
			DataTable dsvTable = null;

			foreach (DataTable aTable in dsv.Schema.Tables)
			{
				if (aTable.ExtendedProperties["DbTableName"].ToString() == table)
				{
					dsvTable = aTable;
					break;
				}
			}

			return dsvTable;
		}

		/// <summary>
		/// Matches a relation whose child table is the source and parent table the destination,
		/// with the same child column count, and every child and parent DB column name in the key
		/// lists. Order is ignored, so keys [A, B] match columns B, A.
		/// </summary>
		private DataRelation GetDSVRelation(DataSourceView dsv, DSVRelationship relation)
		{
			DataRelation dsvRelation = null;

			foreach (DataRelation aRelation in dsv.Schema.Relations)
			{
				// Check the from part
				if (aRelation.ChildTable.ExtendedProperties["DbTableName"].ToString() == relation.SourceTable &&
					aRelation.ParentTable.ExtendedProperties["DbTableName"].ToString() == relation.DestinationTable &&
					aRelation.ChildColumns.Length == relation.SourceKeys.Count)
				{
					//Check the children columns
					bool destinationMatch = true;
					bool sourceMatch = true;

					foreach (DataColumn column in aRelation.ChildColumns)
					{
						if (!relation.SourceKeys.Contains(column.ExtendedProperties["DbColumnName"].ToString()))
						{
							sourceMatch = false;
							break;
						}
					}

					//Check the parent columns
					foreach (DataColumn column in aRelation.ParentColumns)
					{
						if (!relation.DestinationKeys.Contains(column.ExtendedProperties["DbColumnName"].ToString()))
						{
							destinationMatch = false;
							break;
						}
					}

					if (destinationMatch && sourceMatch)
					{
						dsvRelation = aRelation;
						break;
					}
				}
			}

			return dsvRelation;
		}

		/// <summary>
		/// Returns every relation whose parent table has this DB table name, that is, every
		/// relation pointing at that table.
		/// </summary>
		private List<DataRelation> GetDSVRelationsFromDestination(DataSourceView dsv, string dbTableName)
		{
			List<DataRelation> matches = new List<DataRelation>();

			foreach (DataRelation aRelation in dsv.Schema.Relations)
			{
				// Check the from part
				if (aRelation.ParentTable.ExtendedProperties["DbTableName"].ToString() == dbTableName)
				{
					matches.Add(aRelation);
				}
			}

			return matches;
		}

		/// <summary>
		/// Matches DbColumnName ignoring case. Columns without that property, such as the computed
		/// columns added by the name column helpers, are never returned.
		/// </summary>
		private DataColumn GetDSVColumn(DataSourceView dsv, DataTable table, string column)
		{
			DataColumn dsvColumn = null;

			foreach (DataColumn aColumn in table.Columns)
			{
				if (aColumn.ExtendedProperties["DbColumnName"] != null && aColumn.ExtendedProperties["DbColumnName"].ToString().Equals(column, StringComparison.InvariantCultureIgnoreCase))
				{
					dsvColumn = aColumn;
					break;
				}
			}

			return dsvColumn;
		}

		/// <summary>
		/// Resolves the table by DB name first; returns null when either the table or the column is
		/// missing.
		/// </summary>
		private DataColumn GetDSVColumn(Database amoDatabase, string tableName, string columnName)
		{
			DataColumn dsvColumn = null;

			DataTable dsvTable = GetDSVTableByName(amoDatabase.DataSourceViews[0], tableName);
			if (dsvTable != null)
			{
				dsvColumn = GetDSVColumn(amoDatabase.DataSourceViews[0], dsvTable, columnName);
			}

			return dsvColumn;
		}

		/// <summary>
		/// Returns the first database dimension with exactly this name, or null.
		/// </summary>
		private Dimension GetDimension(Database amoDatabase, string dimensionName)
		{
			Dimension dimension = null;

			foreach (Dimension aDimension in amoDatabase.Dimensions)
			{
				if (aDimension.Name == dimensionName)
				{
					dimension = aDimension;
					break;
				}
			}

			return dimension;
		}

		/// <summary>
		/// Returns the first dimension of Time type, or null when the database has none.
		/// </summary>
		private Dimension GetStandardTimeDimension(Database amoDatabase)
		{
			Dimension dimension = null;

			foreach (Dimension aDimension in amoDatabase.Dimensions)
			{
				if (aDimension.Type == DimensionType.Time)
				{
					dimension = aDimension;
					break;
				}
			}

			return dimension;
		}

		/// <summary>
		/// Returns the first cube dimension with exactly this name, or null.
		/// </summary>
		private CubeDimension GetCubeDimension(Cube cube, string dimensionName)
		{
			CubeDimension dimension = null;

			foreach (CubeDimension aDimension in cube.Dimensions)
			{
				if (aDimension.Name == dimensionName)
				{
					dimension = aDimension;
					break;
				}
			}

			return dimension;
		}

		/// <summary>
		/// Returns the first cube with exactly this name, or null.
		/// </summary>
		private Cube GetCube(Database amoDatabase, string cubeName)
		{
			Cube cube = null;

			foreach (Cube aCube in amoDatabase.Cubes)
			{
				if (aCube.Name == cubeName)
				{
					cube = aCube;
					break;
				}
			}

			return cube;
		}


		/// <summary>
		/// Collects the groups over a fact table, judged by the first partition. A DSV table
		/// binding gives its table's DbTableName; a query binding gives the table of the first
		/// measure's column or row binding. Any other binding never matches.
		/// </summary>
		private List<MeasureGroup> GetMeasureGroupsByFact(Cube cube, string factTableName)
		{
			List<MeasureGroup> measureGroups = new List<MeasureGroup>();
			foreach (MeasureGroup measureGroup in cube.MeasureGroups)
			{
				string tableName = null;

				if (measureGroup.Partitions[0].Source is DsvTableBinding)
				{
					tableName = cube.DataSourceView.Schema.Tables[((DsvTableBinding)measureGroup.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString();
				}
				else if (measureGroup.Partitions[0].Source is QueryBinding)
				{
					if (measureGroup.Measures[0].Source.Source is ColumnBinding)
					{
						tableName = cube.DataSourceView.Schema.Tables[((ColumnBinding)measureGroup.Measures[0].Source.Source).TableID].ExtendedProperties["DbTableName"].ToString();
					}
					else if (measureGroup.Measures[0].Source.Source is RowBinding)
					{
						tableName = cube.DataSourceView.Schema.Tables[((RowBinding)measureGroup.Measures[0].Source.Source).TableID].ExtendedProperties["DbTableName"].ToString();
					}
					else
					{
						tableName = null;
					}
				}

				if (tableName != null && tableName == factTableName)
				{
					measureGroups.Add(measureGroup);
				}
			}
			return measureGroups;   
		}

		/// <summary>
		/// Uses the same fact match as GetMeasureGroupsByFact, further limited to groups that
		/// already use the given cube dimension.
		/// </summary>
		private List<MeasureGroup> GetMeasureGroupsByFactAndCubeDimension(Cube cube, string factTableName, CubeDimension dimension)
		{
			List<MeasureGroup> measureGroups = new List<MeasureGroup>();
			foreach (MeasureGroup measureGroup in cube.MeasureGroups)
			{
				string tableName = null;

				if (measureGroup.Partitions[0].Source is DsvTableBinding)
				{
					tableName = cube.DataSourceView.Schema.Tables[((DsvTableBinding)measureGroup.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString();
				}
				else if (measureGroup.Partitions[0].Source is QueryBinding)
				{
					if (measureGroup.Measures[0].Source.Source is ColumnBinding)
					{
						tableName = cube.DataSourceView.Schema.Tables[((ColumnBinding)measureGroup.Measures[0].Source.Source).TableID].ExtendedProperties["DbTableName"].ToString();
					}
					else if (measureGroup.Measures[0].Source.Source is RowBinding)
					{
						tableName = cube.DataSourceView.Schema.Tables[((RowBinding)measureGroup.Measures[0].Source.Source).TableID].ExtendedProperties["DbTableName"].ToString();
					}
					else
					{
						tableName = null;
					}
				}

				if (tableName != null && tableName == factTableName)
				{
					foreach (MeasureGroupDimension measureGroupDimension in measureGroup.Dimensions)
					{
						if (measureGroupDimension.CubeDimensionID == dimension.ID)
						{
							measureGroups.Add(measureGroup);
							break;
						}
					}
				}
			}
			return measureGroups;
		}

		/// <summary>
		/// Returns a text name column for an attribute, adding a computed DSV column when the
		/// source is a date or a double.
		/// </summary>
		private DataItem AddFormattedNameColumn(DataSourceView dsv, DataTable table, DataColumn column)
		{
			Microsoft.AnalysisServices.DataItem strErpColumn;
			DataColumn strDsvTable;
			System.Data.OleDb.OleDbType mappedColumnType = ErpDatabase.ConvertAttributeType(column.DataType);

			if (ErpDatabase.ConvertAttributeType(column.DataType) == OleDbType.Date)
			{
				// Dates become a computed nvarchar(10) column labelled 'dsvDateFormat<column>',
				// using the convert style from the time registry; for column PostingDate the label
				// is dsvDateFormatPostingDate.
				string calculationFormat = AcceleratorTimeRegistry.Instance.CalendarDateFormat;
				string calculationLabel = "dsvDateFormat" + column.ExtendedProperties["DbColumnName"].ToString();
				string calculationExpression = "convert(nvarchar(10),[" + column.ExtendedProperties["DbColumnName"].ToString() + "]," + AcceleratorTimeRegistry.Instance.SQLDateFormatModifier() + ")";

				// An existing computed column with the same label is reused, so several attributes
				// on one column share it.
				strDsvTable = findDSVTableColumn(table, calculationLabel);

				if (strDsvTable == null)
				{
					strDsvTable = new DataColumn();
					strDsvTable.ExtendedProperties.Add("ComputedColumnExpression", calculationExpression);
					strDsvTable.DataType = typeof(string);
					strDsvTable.MaxLength = 10;
					strDsvTable.ColumnName = calculationLabel;
					table.Columns.Add(strDsvTable);
				}

				strErpColumn = new DataItem(table.TableName, calculationLabel);
				strErpColumn.DataType = OleDbType.WChar;
				strErpColumn.DataSize = 10;
			}
			// Ok - deal with numbers -- generic
			else if (ErpDatabase.ConvertAttributeType(column.DataType) == OleDbType.Double)
			{

				string calculationFormat = AcceleratorTimeRegistry.Instance.CalendarDateFormat;
				string calculationLabel = "dsvAmountFormat" + column.ExtendedProperties["DbColumnName"].ToString();
				// Doubles become a computed column labelled 'dsvAmountFormat<column>', converted
				// to money and then to nvarchar(100).
				string calculationExpression = "convert(nvarchar(100),convert(money,[" + column.ExtendedProperties["DbColumnName"].ToString() + "]))";

				strDsvTable = findDSVTableColumn(table, calculationLabel);

				if (strDsvTable == null)
				{
					strDsvTable = new DataColumn();
					strDsvTable.ExtendedProperties.Add("ComputedColumnExpression", calculationExpression);
					strDsvTable.DataType = typeof(string);
					strDsvTable.MaxLength = 100;
					strDsvTable.ColumnName = calculationLabel;
					table.Columns.Add(strDsvTable);
				}

				strErpColumn = new DataItem(table.TableName, calculationLabel);
				strErpColumn.DataType = OleDbType.WChar;
				strErpColumn.DataSize = 100;
			}
			else
			{
				// Other types bind to the column itself. DataSize is MaxLength for WChar and 0
				// otherwise, and the type is then set to WChar.
				string columnName = column.ExtendedProperties["DbColumnName"].ToString();
				strErpColumn = new DataItem(table.TableName, columnName);
				strErpColumn.DataType = mappedColumnType;

				if (strErpColumn.DataType == System.Data.OleDb.OleDbType.WChar)
				{
					strErpColumn.DataSize = column.MaxLength;
				}
				else
				{
					strErpColumn.DataSize = 0;
				}

				strErpColumn.DataType = System.Data.OleDb.OleDbType.WChar;
			}

			return strErpColumn;
		}

		/// <summary>
		/// Adds, or reuses by label, a computed DSV column labelled 'dsvEnumText&lt;column&gt;'
		/// that maps enum ids to their texts with a SQL CASE expression, and returns it as a
		/// 100-character WChar item.
		/// </summary>
		private DataItem AddEnumColumn(DataSourceView dsv, DataTable table, DataColumn column, Accelerator.Utilities.EnumContainer enums)
		{
			string calculationLabel = "dsvEnumText" + column.ExtendedProperties["DbColumnName"].ToString();
			string calculationExpression = "case";
			foreach (Accelerator.Utilities.EnumItem item in enums)
			{
				// For Status with items 1 Open and 2 It's, the text is: case when Status = 1 then
				// 'Open' when Status = 2 then 'It''s' else 'n/a' end. Quotes are doubled, and a
				// null value becomes empty text.
				calculationExpression += " when " + column.ExtendedProperties["DbColumnName"].ToString() + " = " + item.id.ToString() + " then '" + (item.value + "").Replace("'", "''") + "'";
			}
			calculationExpression += " else 'n/a' end";

			DataColumn strDsvTable = findDSVTableColumn(table, calculationLabel);

			if (strDsvTable == null)
			{
				strDsvTable = new DataColumn();
				strDsvTable.ExtendedProperties.Add("ComputedColumnExpression", calculationExpression);
				strDsvTable.DataType = typeof(string);
				strDsvTable.MaxLength = 100;
				strDsvTable.ColumnName = calculationLabel;
				table.Columns.Add(strDsvTable);
			}
			return new DataItem(table.TableName, calculationLabel)
			{
				DataType = OleDbType.WChar,
				DataSize = 100
			};
		}

		/// <summary>
		/// Matches the DataColumn name exactly, which is where the computed labels are stored.
		/// </summary>
		private DataColumn findDSVTableColumn(DataTable table, string columnName)
		{
			DataColumn dsvTable = null;

			foreach (DataColumn existingColumn in table.Columns)
			{
				if (columnName == existingColumn.ColumnName)
				{
					dsvTable = existingColumn;
					break;
				}
			}

			return dsvTable;
		}

		/// <summary>
		/// Returns the first usage whose cube dimension name matches exactly, or null.
		/// </summary>
		private MeasureGroupDimension FindMeasureGroupDimensionByName(MeasureGroup measureGroup, string dimensionName)
		{
			MeasureGroupDimension measureGroupDimension = null;
			foreach (MeasureGroupDimension dimension in measureGroup.Dimensions)
			{
				if (dimension.CubeDimension.Name == dimensionName)
				{
					measureGroupDimension = dimension;
					break;
				}
			}

			return measureGroupDimension;
		}

		/// <summary>
		/// Links a new extension measure group to the company dimension, using the fact table's
		/// company columns as keys.
		/// </summary>
		private void AddCompanyDimension(Database amoDatabase, Cube cube, MeasureGroup measureGroup, string factTable)
		{
			ExtensionSharedDimension sharedCompanyDimension = SDEModelRepository.Instance.FindDimensionFromName(AcceleratorRegistry.Instance.CompanyDimensionName);
			ExtensionAttribute selectedKeyAttribute = FindKeyAttribute(sharedCompanyDimension);
			Dimension dimension = GetDimension(amoDatabase, sharedCompanyDimension.Name);
			// The company dimension must exist both in the model and in the database; its AMO key
			// attribute supplies the key columns that are matched on the fact side.
			Microsoft.AnalysisServices.DimensionAttribute amoKeyAttribute = this.FindAmoKeyAttribute(dimension);

			CubeDimension newCubeDimension;

			if (cube.Dimensions.ContainsName(sharedCompanyDimension.Name))
			{
				newCubeDimension = cube.Dimensions.GetByName(sharedCompanyDimension.Name);
			}
			else
			{
				newCubeDimension = cube.Dimensions.Add(dimension.ID, dimension.Name, dimension.Name);
			}

			MeasureGroupAttribute attrib = measureGroup.Dimensions.Add(newCubeDimension.ID).Attributes.Add(dimension.KeyAttribute.ID);
			attrib.Type = MeasureGroupAttributeType.Granularity;

			foreach (DataItem key in amoKeyAttribute.KeyColumns)
			{
				DataTable factDsvTable = GetDSVTableByName(amoDatabase.DataSourceViews[0], factTable);
				DataColumn factDsvColumn;

				if (GlobalsRegistry.Product.Id == "dynamicsax")
				{
					// For the dynamicsax product id, the text after the first dot of the key's
					// source decides: partition, in any case, selects fact column Partition, and
					// anything else selects DataAreaID. Other products use the column name from
					// the company column template.
					if (key.Source.ToString().Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)[1].ToLower() == "partition")
						factDsvColumn = GetDSVColumn(amoDatabase.DataSourceViews[0], factDsvTable, "Partition");
					else
						factDsvColumn = GetDSVColumn(amoDatabase.DataSourceViews[0], factDsvTable, "DataAreaID");
				}
				else
				{
					var addCompanyPostModifier = new Accelerator.Core.PostModifiers.AddCompanyModifier();
					factDsvColumn = GetDSVColumn(amoDatabase.DataSourceViews[0], factDsvTable, addCompanyPostModifier.GetCompanyColumnTemplate().Name);
				}

				// Each key column of the company key attribute adds one fact key, so composite
				// company keys get matching fact columns in the same order.
				DataItem keyItem = new DataItem(factDsvTable.TableName, factDsvColumn.ColumnName, ErpDatabase.ConvertAttributeType(factDsvColumn.DataType));

				if (keyItem.DataType == System.Data.OleDb.OleDbType.WChar)
				{
					keyItem.DataSize = factDsvColumn.MaxLength;
				}
				else
				{
					keyItem.DataSize = 0;
				}

				attrib.KeyColumns.Add(keyItem);
			}
		}

		/// <summary>
		/// When merging is switched on, merges all current cubes into a cube named Master,
		/// optionally removes the originals, and saves the database.
		/// </summary>
		private void MergeCubesToMasterCube(Database amoDatabase)
		{
			if (GlobalsRegistry.Instance.MergeCubes)
			{
				// The cube list is taken before merging, so Master is not merged into itself and
				// survives when the originals are removed.
				List<Cube> cubes = new List<Cube>();

				foreach (Cube cube in amoDatabase.Cubes)
				{
					cubes.Add(cube);
				}

				MergeCubes(amoDatabase, cubes, "Master");

				if (!GlobalsRegistry.Instance.MergeCubesKeepBase)
				{
					foreach (Cube cube in cubes)
					{
						amoDatabase.Cubes.Remove(cube);
					}
				}

				// The database is saved with ExpandFull after the merge and any removals.
				amoDatabase.Update(UpdateOptions.ExpandFull);
			}
		}

		/// <summary>
		/// Pairs a cloned cube dimension with the equal dimension that is already in the merged
		/// cube.
		/// </summary>
		class DimensionReplaceItem
		{
			public CubeDimension ChangeFrom;
			public CubeDimension ChangeTo;

			public DimensionReplaceItem(CubeDimension changeFrom, CubeDimension changeTo)
			{
				ChangeFrom = changeFrom;
				ChangeTo = changeTo;
			}
		}

		/// <summary>
		/// Pairs a measure with the measure that replaces it or that it is mapped to.
		/// </summary>
		class MeasureReplaceItem
		{
			public Measure ChangeFrom;
			public Measure ChangeTo;

			public MeasureReplaceItem(Measure changeFrom, Measure changeTo)
			{
				ChangeFrom = changeFrom;
				ChangeTo = changeTo;
			}
		}

		/// <summary>
		/// Selects how FindSimilarMeasureGroup compares groups: by partition source, by ID or by
		/// name.
		/// </summary>
		enum CubeElementSearchType
		{
			Name,
			ID,
			Source
		}

		/// <summary>
		/// Builds the merged cube from the given cubes in order. It shares equal dimensions, merges
		/// measure groups with the same source, renames clashing groups, measures and calculations,
		/// rewrites scripts and drillthrough actions, and publishes all renames to the repository.
		/// </summary>
		private void MergeCubes(Database amoDatabase, List<Cube> cubes, string mergedCubeName)
		{
			List<CubeElementRenameItem> renameItems = new List<CubeElementRenameItem>();

			// New Cube
			Cube newCube = new Cube(mergedCubeName);
			newCube.Source = new Microsoft.AnalysisServices.DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
			amoDatabase.Cubes.Add(newCube);

			foreach (Cube oldCube in cubes)
			{
				// Maps this cube's group IDs to their merged groups, for the associated measure
				// groups of the calculation properties further down.
				List<DoubleStringObject> measureGroupReplacements = new List<DoubleStringObject>();

				// Get the script if it exist
				MdxScript script = null;
				// The merged cube's MdxScript and its first command are created once and then
				// reused for each later cube, starting with CALCULATE;.
				if (newCube.MdxScripts.Contains("MdxScript"))
				{
					script = newCube.MdxScripts["MdxScript"];
				}
				else
				{
					script = newCube.MdxScripts.Add();
				}
				Microsoft.AnalysisServices.Command command = null;
				if (script.Commands.Count > 0)
				{
					command = script.Commands[0];
				}
				else
				{
					command = new Microsoft.AnalysisServices.Command("CALCULATE;");
					script.Commands.Add(command);
				}

				// Resolve dimensions
				List<DimensionReplaceItem> dimensionReplaceItems = new List<DimensionReplaceItem>();
				foreach (CubeDimension dimension in oldCube.Dimensions)
				{
					CubeDimension clone = dimension.Clone();

					// A dimension is shared when the merged cube already has one with the same
					// name and database dimension ID; otherwise the clone is added.
					CubeDimension similarDimension = FindSimilarCubeDimension(newCube, clone);

					if (similarDimension == null)
					{
						newCube.Dimensions.Add(clone);
					}
					else
					{
						dimensionReplaceItems.Add(new DimensionReplaceItem(clone, similarDimension));
					}
				}

				foreach (MeasureGroup group in oldCube.MeasureGroups)
				{
					List<MeasureReplaceItem> measureReplaceItems = new List<MeasureReplaceItem>();

					// Look for similar measure groups by looking at partitions.
					// No need to check the partitions, they always match up on source 
					// and Molap storage mode
					MeasureGroup clone = group.Clone();

					// First time we check the partition names - there is a collision
					MeasureGroup similarMeasureGroup = FindSimilarMeasureGroup(newCube, clone, CubeElementSearchType.Source);

					// When no merged group reads the same source, the clone is added. On an ID or
					// name clash it is renamed '<group> <cube>', then '<group> <cube> 1', '<group>
					// <cube> 2' until free, so Sales in cube Finance becomes Sales Finance.
					if (similarMeasureGroup == null)
					{
						if (
							FindSimilarMeasureGroup(newCube, clone, CubeElementSearchType.ID) != null ||
							FindSimilarMeasureGroup(newCube, clone, CubeElementSearchType.Name) != null)
						{
							clone.ID = Utils.GetSyntacticallyValidID(clone.Name + " " + oldCube.Name, typeof(MeasureGroup));
							clone.Name = clone.Name + " " + oldCube.Name;

							// Check if we have a existing ID / Name -- if so make it unique - iterativly
							int iteration = 1;
							while (
							FindSimilarMeasureGroup(newCube, clone, CubeElementSearchType.ID) != null ||
							FindSimilarMeasureGroup(newCube, clone, CubeElementSearchType.Name) != null)
							{
								clone.ID = Utils.GetSyntacticallyValidID(group.Name + " " + oldCube.Name + " " + iteration.ToString(), typeof(MeasureGroup));
								clone.Name = group.Name + " " + oldCube.Name + " " + iteration.ToString();
								iteration++;
							}
						}

						foreach (Measure measure in clone.Measures)
						{
							// Measure folders are prefixed with the cube name: Amounts in cube
							// Finance becomes Finance\Amounts, and no folder becomes Finance.
							measure.DisplayFolder = measure.DisplayFolder == null ? oldCube.Name : oldCube.Name + "\\" + measure.DisplayFolder;
							// Look for existing measures
							Measure similarMeasure = FindSimilarMeasure(newCube, measure, CubeElementSearchType.ID);

							// Uniqueness by ID and name
							if (similarMeasure != null)
							{
								// The ID collides - we need to create a new measure
								Measure renamedMeasure = measure.Clone();
								// On an ID clash the copy gets the ID from '<name> - <cube>'. Its
								// name becomes that text only if it equals the clashing measure's
								// name ignoring case, or clashes with another measure or a
								// calculation already in the master script.
								renamedMeasure.ID = Utils.GetSyntacticallyValidID(measure.Name + " - " + oldCube.Name, typeof(Measure));

								if (similarMeasure.Name.Equals(renamedMeasure.Name, StringComparison.InvariantCultureIgnoreCase))
								{
									renamedMeasure.Name = renamedMeasure.Name + " - " + oldCube.Name;
								}
								else if (FindSimilarMeasure(newCube, renamedMeasure, CubeElementSearchType.Name) != null || FindSimilarCalculation(renamedMeasure.Name, command.Text))
								{
									renamedMeasure.Name = renamedMeasure.Name + " - " + oldCube.Name;
								}

								// Add to lists
								measureReplaceItems.Add(new MeasureReplaceItem(measure, renamedMeasure));
								// Renames are recorded with their source cube so that scripts and
								// drillthrough actions can be rewritten further down.
								renameItems.Add(new CubeElementRenameItem(oldCube.Name, measure.Name, renamedMeasure.Name, CubeElementRenameItem.CubeElementType.Measure));
							}
							else if (FindSimilarMeasure(newCube, measure, CubeElementSearchType.Name) != null || FindSimilarCalculation(measure.Name, command.Text))
							{
								// The name collides with a measure or a calculation - only the name is changed
								Measure renamedMeasure = measure.Clone();
								// Only the name clashes here, so the ID is kept and the name gets
								// ' - <cube>', e.g. Amount in Finance becomes Amount - Finance.
								renamedMeasure.Name = renamedMeasure.Name + " - " + oldCube.Name;

								// Add to lists
								measureReplaceItems.Add(new MeasureReplaceItem(measure, renamedMeasure));
								renameItems.Add(new CubeElementRenameItem(oldCube.Name, measure.Name, renamedMeasure.Name, CubeElementRenameItem.CubeElementType.Measure));
							}
						}

						// Do the replacements in a separate foreach
						foreach (MeasureReplaceItem item in measureReplaceItems)
						{
							// Replacements are applied after the loop over clone.Measures, so that
							// collection is not changed while it is being enumerated.
							clone.Measures.Remove(item.ChangeFrom);
							clone.Measures.Add(item.ChangeTo);
						}

						//Here we collect group names - could be a replacement or in fact identical to the new group
						newCube.MeasureGroups.Add(clone);
						// The old group ID is mapped to the clone's ID, which is either unchanged
						// or the renamed one.
						AddUniqueMeasureGroupReplacement(measureGroupReplacements, group.ID, clone.ID);
					}
					else
					{
						// A group with the same source already exists, so the old group is mapped
						// to it and its measures are merged into it one by one.
						AddUniqueMeasureGroupReplacement(measureGroupReplacements, group.ID, similarMeasureGroup.ID);

						foreach (Measure m in clone.Measures)
						{
							// Measures match when both are column-bound to the same table and
							// column with the same aggregate function; row-bound measures never
							// match and are added as new.
							Measure similarMeasure = FindSimilarMeasure(similarMeasureGroup, m, CubeElementSearchType.Source);

							//implementation for DISTINCTCOUNT candidate measures in different companies as they need to be put in their own measure groups

							if (similarMeasure == null)
							{
								Measure newMeasure = m.Clone();
								newMeasure.DisplayFolder = newMeasure.DisplayFolder == null ? oldCube.Name : oldCube.Name + "\\" + newMeasure.DisplayFolder;

								// A new distinct count is not placed in a group that already holds
								// one; it gets its own copy of the group instead.
								if (newMeasure.AggregateFunction == AggregationFunction.DistinctCount && MeasureGroupContainsDistinctCount(similarMeasureGroup))
								{
									int iteration = 1;

									// The split group is a copy of the merged group holding only
									// this measure. The first candidate always clashes because the
									// copy keeps the original ID, so names start at '<group>
									// <cube> 1', e.g. Sales Finance 1.
									var groupForDistinctCount = similarMeasureGroup.Clone();
									groupForDistinctCount.Measures.Clear();
									groupForDistinctCount.Measures.Add(newMeasure);

									while (
										FindSimilarMeasureGroup(newCube, groupForDistinctCount, CubeElementSearchType.ID) != null ||
										FindSimilarMeasureGroup(newCube, groupForDistinctCount, CubeElementSearchType.Name) != null)
									{
										groupForDistinctCount.ID = Utils.GetSyntacticallyValidID(similarMeasureGroup.Name + " " + oldCube.Name + " " + iteration.ToString(), typeof(MeasureGroup));
										groupForDistinctCount.Name = similarMeasureGroup.Name + " " + oldCube.Name + " " + iteration.ToString();
										iteration++;
									}

									newCube.MeasureGroups.Add(groupForDistinctCount);

									AddUniqueMeasureGroupReplacement(measureGroupReplacements, group.ID, groupForDistinctCount.ID);
								}
								else
								{
									similarMeasureGroup.Measures.Add(newMeasure);
								}
							}
							else if (!similarMeasure.Name.Equals(m.Name, StringComparison.InvariantCultureIgnoreCase))
							{
								// An equal measure under a different name is recorded as a rename,
								// so this cube's calculations refer to the merged measure's name.
								measureReplaceItems.Add(new MeasureReplaceItem(m, similarMeasure));
								renameItems.Add(new CubeElementRenameItem(oldCube.Name, m.Name, similarMeasure.Name, CubeElementRenameItem.CubeElementType.Measure));
							}
						}
					}
				}

				// Transform calculations to the new cube
				// we create a list of cube element renames
				// since we only support measure renames at the current time

				string oldScriptCommand = oldCube.MdxScripts.Contains("MdxScript") ? oldCube.MdxScripts["MdxScript"].Commands[0].Text : "";

				if (oldScriptCommand != "")
				{
					// Only the text from the first CREATE MEMBER on is carried over, dropping
					// CALCULATE; and anything before it; a script without CREATE MEMBER
					// contributes nothing.
					int firstMemberIndex = oldScriptCommand.IndexOf("CREATE MEMBER");
					oldScriptCommand = firstMemberIndex >= 0 ? oldScriptCommand.Substring(firstMemberIndex) : "";

					// Now prepare the command by replacing transformations
					foreach (CubeElementRenameItem item in renameItems)
					{
						// Measure renames are case-insensitive replacements of bracketed names:
						// From Amount and To Amount - Finance turn [amount] into [Amount -
						// Finance]. The name is regex-escaped and $ is doubled so both are taken
						// literally.
						if (item.Type == CubeElementRenameItem.CubeElementType.Measure)
						{
							// we use a regex to check for the actual replacement
							oldScriptCommand = Regex.Replace(oldScriptCommand, @"\[" + Regex.Escape(item.From) + @"\]", "[" + item.To.Replace("$", "$$") + "]", RegexOptions.IgnoreCase);
						}
					}

					// In house resolving of calculations
					foreach (CalculationExpression expression in ResolveCalculations(oldScriptCommand))
					{
						CalculationProperty found = null;

						// Search for existing calculation properties
						foreach (CalculationProperty calcProperty in oldCube.MdxScripts["MdxScript"].CalculationProperties)
						{
							// The old cube's property for this member is found by its reference,
							// ignoring case, so its display folder and associated group can be
							// carried over.
							if (calcProperty.CalculationReference.Equals("[MEASURES].[" + expression.Name + "]", StringComparison.InvariantCultureIgnoreCase))
							{
								found = calcProperty;
								break;
							}
						}

						// Check for calculation and measure name collision - remove override with renaming
						if (FindSimilarCalculation(expression.Name, command.Text) || FindSimilarMeasureByName(newCube, expression.Name) != null)
						{
							// A calculation whose name already exists in the master script or as a
							// measure is renamed to '<name> - <cube>' in the text and recorded as
							// a rename.
							oldScriptCommand = Regex.Replace(oldScriptCommand, @"\[" + Regex.Escape(expression.Name) + @"\]", "[" + (expression.Name + " - " + oldCube.Name).Replace("$", "$$") + "]", RegexOptions.IgnoreCase);
							renameItems.Add(new CubeElementRenameItem(oldCube.Name, expression.Name, expression.Name + " - " + oldCube.Name, CubeElementRenameItem.CubeElementType.Calculation));
							expression.Name = expression.Name + " - " + oldCube.Name;
						}

						{
							// Create new calculation property
							CalculationProperty calcProperty = new CalculationProperty("[MEASURES].[" + expression.Name + "]", CalculationType.Member);

							if (found != null)
							{
								// The folder gets the cube-name prefix, as measures do, and the
								// associated group ID is mapped to its merged group, or null when
								// it has no mapping.
								calcProperty.DisplayFolder = found.DisplayFolder == null ? oldCube.Name : oldCube.Name + "\\" + found.DisplayFolder;
								calcProperty.AssociatedMeasureGroupID = found.AssociatedMeasureGroupID == null ? null : GetMeasureGroupReplacement(measureGroupReplacements, found.AssociatedMeasureGroupID);
							}
							else
							{
								calcProperty.DisplayFolder = oldCube.Name;
							}

							// Add to the new calculation properties
							script.CalculationProperties.Add(calcProperty);
						}
					}
					// End calculation scripts transformations
					command.Text = command.Text + oldScriptCommand;
				}
				// Lets rename drillthroughs
				foreach (Microsoft.AnalysisServices.Action action in oldCube.Actions)
				{
					// Each drillthrough action is copied as '<action> - <cube>', with its ID
					// derived from '<action>(<cube>)', so actions from different cubes do not
					// clash.
					if (action is DrillThroughAction)
					{
						DrillThroughAction drillThroughAction = (DrillThroughAction)action;
						DrillThroughAction clonedDrillThroughAction = new
						DrillThroughAction(action.Name + " - " + oldCube.Name,
							Utils.GetSyntacticallyValidID(action.Name + "(" + oldCube.Name + ")", typeof(DrillThroughAction)));

						clonedDrillThroughAction.Type = drillThroughAction.Type;
						clonedDrillThroughAction.TargetType = drillThroughAction.TargetType;

						foreach (Binding binding in drillThroughAction.Columns)
						{
							if (binding is MeasureBinding)
							{
								bool renamedColumn = false;
								foreach (CubeElementRenameItem renameItem in renameItems)
								{
									// Only renames from this cube apply. A measure binding whose
									// ID equals the renamed measure's ID in the old cube is
									// pointed at the measure with the new name in the merged cube.
									if (renameItem.Cube == oldCube.Name)
									{
										Measure measure = FindMeasureByName(oldCube, renameItem.From);
										if (measure != null && ((MeasureBinding)binding).MeasureID == measure.ID)
										{
											clonedDrillThroughAction.Columns.Add(new MeasureBinding(
												FindMeasureByName(newCube, renameItem.To).ID));
											renamedColumn = true;
											break;
										}
									}
								}

								if (!renamedColumn)
								{
									clonedDrillThroughAction.Columns.Add(binding.Clone());
								}
							}
							else
							{
								clonedDrillThroughAction.Columns.Add(binding.Clone());
							}
						}

						newCube.Actions.Add(clonedDrillThroughAction);
					}
				}
			}

			// For sharing
			SDEModelRepository.Instance.CubeElementsForRenaming.AddRange(renameItems);

			// After all cubes are merged, the rename items are shared in the repository for later
			// steps and the database is saved.
			amoDatabase.Update(UpdateOptions.ExpandFull);
		}

		/// <summary>
		/// Returns true when any measure in the group aggregates as DistinctCount.
		/// </summary>
		private bool MeasureGroupContainsDistinctCount(MeasureGroup group)
		{
			bool found = false;
			foreach (Measure measure in group.Measures)
			{
				if (measure.AggregateFunction == AggregationFunction.DistinctCount)
				{
					found = true;
					break;
				}
			}
			return found;
		}

		/// <summary>
		/// Requires both the same name and the same database dimension ID, each compared exactly.
		/// </summary>
		private CubeDimension FindSimilarCubeDimension(Cube cube, CubeDimension dimension)
		{
			CubeDimension foundDimension = null;
			foreach (CubeDimension d in cube.Dimensions)
			{
				if (d.Name == dimension.Name && d.DimensionID == dimension.DimensionID)
				{
					foundDimension = d;
					break;
				}
			}
			return foundDimension;
		}

		// Same as above, but finds CubeDimensions by the shared dimension ID only
		private CubeDimension FindSimilarCubeDimensionBySharedID(Cube cube, CubeDimension dimension)
		{
			CubeDimension foundDimension = null;
			foreach (CubeDimension d in cube.Dimensions)
			{

				if (d.DimensionID == dimension.DimensionID)
				{
					foundDimension = d;
					break;
				}
			}
			return foundDimension;
		}

		/// <summary>
		/// Searches the whole cube by name, ignoring case, or by exact ID; the Source type finds
		/// nothing here.
		/// </summary>
		private Measure FindSimilarMeasure(Cube cube, Measure measure, CubeElementSearchType type)
		{
			Measure foundMeasure = null;

			{
				foreach (MeasureGroup group in cube.MeasureGroups)
				{
					foreach (Measure m in group.Measures)
					{
						if (type == CubeElementSearchType.Name && m.Name.Equals(measure.Name, StringComparison.InvariantCultureIgnoreCase))
						{
							foundMeasure = m;
							break;
						}
						else if (type == CubeElementSearchType.ID && m.ID == measure.ID)
						{
							foundMeasure = m;
							break;
						}
					}
					if (foundMeasure != null)
						break;
				}
			}

			return foundMeasure;
		}

		/// <summary>
		/// Within one group, matches measures bound to the same table and column with the same
		/// aggregate function.
		/// </summary>
		private Measure FindSimilarMeasure(MeasureGroup group, Measure measure, CubeElementSearchType type)
		{
			Measure foundMeasure = null;

			foreach (Measure m in group.Measures)
			{
				if (m.Source.Source is ColumnBinding && measure.Source.Source is ColumnBinding)
				{
					if (((ColumnBinding)m.Source.Source).TableID == ((ColumnBinding)measure.Source.Source).TableID &&
						((ColumnBinding)m.Source.Source).ColumnID == ((ColumnBinding)measure.Source.Source).ColumnID && m.AggregateFunction == measure.AggregateFunction)
					{
						foundMeasure = m;
						break;
					}
				}
			}

			return foundMeasure;
		}

		/// <summary>
		/// Returns the first measure in the cube with exactly this name, case-sensitive, or null.
		/// </summary>
		private Measure FindSimilarMeasureByName(Cube cube, string name)
		{
			Measure foundMeasure = null;

			{
				foreach (MeasureGroup group in cube.MeasureGroups)
				{
					foreach (Measure m in group.Measures)
					{
						if (m.Name == name)
						{
							foundMeasure = m;
							break;
						}
					}
					if (foundMeasure != null)
						break;
				}
			}

			return foundMeasure;
		}

		/// <summary>
		/// Returns the first measure in the cube with exactly this ID, or null.
		/// </summary>
		private Measure FindMeasureByID(Cube cube, string ID)
		{
			Measure foundMeasure = null;

			{
				foreach (MeasureGroup group in cube.MeasureGroups)
				{
					foreach (Measure m in group.Measures)
					{
						if (m.ID == ID)
						{
							foundMeasure = m;
							break;
						}
					}
					if (foundMeasure != null)
						break;
				}
			}

			return foundMeasure;
		}

		/// <summary>
		/// Returns the first measure in the cube with exactly this name, or null; the drillthrough
		/// remapping above relies on it.
		/// </summary>
		private Measure FindMeasureByName(Cube cube, string name)
		{
			Measure foundMeasure = null;

			{
				foreach (MeasureGroup group in cube.MeasureGroups)
				{
					foreach (Measure m in group.Measures)
					{
						if (m.Name == name)
						{
							foundMeasure = m;
							break;
						}
					}
					if (foundMeasure != null)
						break;
				}
			}

			return foundMeasure;
		}


		/// <summary>
		/// Source compares partition sources: for a DSV table binding the table's DbTableName,
		/// otherwise the query definition text. ID and Name compare exactly. Only the first
		/// partition of each group is read.
		/// </summary>
		private MeasureGroup FindSimilarMeasureGroup(Cube cube, MeasureGroup group, CubeElementSearchType type)
		{
			MeasureGroup foundGroup = null;

			string partitionSource = group.Partitions[0].Source is DsvTableBinding ?
						cube.DataSourceView.Schema.Tables[((DsvTableBinding)group.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString() :
						((QueryBinding)group.Partitions[0].Source).QueryDefinition;

			foreach (MeasureGroup g in cube.MeasureGroups)
			{
				if (type == CubeElementSearchType.Source)
				{
					if (!((g.Partitions[0].Source is DsvTableBinding ? cube.DataSourceView.Schema.Tables[((DsvTableBinding)g.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString() : ((QueryBinding)g.Partitions[0].Source).QueryDefinition) == partitionSource))
						continue;
					foundGroup = g;
					break;
				}
				else if (type == CubeElementSearchType.ID)
				{
					if (!(g.ID == group.ID))
						continue;
					foundGroup = g;
					break;
				}
				else if (g.Name == group.Name)
				{
					foundGroup = g;
					break;
				}
			}
			return foundGroup;
		}

		/// <summary>
		/// Holds the name and full CREATE MEMBER text of one calculated member taken from a script.
		/// </summary>
		class CalculationExpression
		{
			public string Name;
			public string Expression;

			public CalculationExpression(string name, string expression)
			{
				Name = name;
				Expression = expression;
			}
		}

		/// <summary>
		/// Splits a script at each member header. For 'CALCULATE; CREATE MEMBER
		/// CURRENTCUBE.[MEASURES].[Margin] AS x;' the first piece has no ']' and is skipped; the
		/// second yields Margin, with the header put back in front.
		/// </summary>
		private List<CalculationExpression> ResolveCalculations(string command)
		{
			List<CalculationExpression> calculationItems = new List<CalculationExpression>();

			foreach (string seg in command.Split(new string[] { "CREATE MEMBER CURRENTCUBE.[MEASURES].[" }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (seg.Contains(']'))
				{
					string name = seg.Substring(0, seg.IndexOf(']'));
					string expression = "CREATE MEMBER CURRENTCUBE.[MEASURES].[" + seg;

					calculationItems.Add(new CalculationExpression(name, expression));
				}
			}

			return calculationItems;
		}

		/// <summary>
		/// Returns true when the script declares a calculated member with this name, ignoring case.
		/// </summary>
		private bool FindSimilarCalculation(string calculationName, string cubeCalculationScript)
		{
			bool found = false;

			foreach (CalculationExpression e in ResolveCalculations(cubeCalculationScript))
			{
				if (e.Name.Equals(calculationName, StringComparison.InvariantCultureIgnoreCase))
				{
					found = true;
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// Returns true when the dimension has an attribute with this name, ignoring case.
		/// </summary>
		private bool DimensionContainsAttributeByName(Dimension dim, string attributeName)
		{
			bool found = false;
			foreach (DimensionAttribute attrib in dim.Attributes)
			{
				if (attrib.Name.Equals(attributeName, StringComparison.InvariantCultureIgnoreCase))
				{
					found = true;
					break;
				}
			}
			return found;
		}

		/// <summary>
		/// For the dynamicsax product id with a virtual company, removes DATAAREAID from relations
		/// to each flagged shared dimension's key table. It adds a copy of the dimension without
		/// that key column, and wires the copy into every cube next to the original.
		/// </summary>
		private void ConfigureAXSharedVirtualDimensions(Database amoDatabase)
		{
			if (GlobalsRegistry.Product.Id == "dynamicsax" && CompanyRegistry.Instance.ContainsVirtualCompany())
			{
				DataSourceView dsvView = amoDatabase.DataSourceViews[0];

				foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
				{
					if (dimension.AXSharedDimension)
					{
						Dimension sharedDimension = amoDatabase.Dimensions.FindByName(dimension.Name);
						if (sharedDimension != null)
						{
							List<DataRelation> keyRelations = this.GetDSVRelationsFromDestination(dsvView, dimension.KeyAttributeTable.DSVTable.DBTableName);

							foreach (DataRelation relation in keyRelations)
							{
								List<DataColumn> newChildColumns = new List<DataColumn>();
								List<DataColumn> newParentColumns = new List<DataColumn>();

								bool removedDataAreaID = false;

								// Column pairs are kept by index, and each pair whose child column
								// is named DATAAREAID in any case is dropped; child columns
								// [DATAAREAID, ACCOUNTNUM] leave only the ACCOUNTNUM pair.
								for (int i = 0; i < relation.ChildColumns.Count(); i++)
								{
									if (relation.ChildColumns[i].ColumnName.ToUpper().Equals("DATAAREAID", StringComparison.InvariantCultureIgnoreCase))
									{
										removedDataAreaID = true;
									}
									else
									{
										newChildColumns.Add(relation.ChildColumns[i]);
										newParentColumns.Add(relation.ParentColumns[i]);
									}
								}

								// A changed relation is removed and re-added under the same name
								// with the remaining pairs and the IsLogical flag.
								if (removedDataAreaID)
								{
									string relationName = relation.RelationName;

									dsvView.Schema.Relations.Remove(relation);

									DataRelation newRelation = dsvView.Schema.Relations.Add(relationName, newParentColumns.ToArray(), newChildColumns.ToArray(), false);
									newRelation.ExtendedProperties.Add("IsLogical", true);
								}
							}

							dsvView.Update();

							// The copy gets a suffix on its ID and name and loses its DATAAREAID
							// key column, if it has one.
							Dimension newDimension = sharedDimension.Clone();
							newDimension.ID = sharedDimension.ID + " aaaaaaaa";
							newDimension.Name = sharedDimension.Name + " aaaaaaaa";

							DataItem dataAreaIDDataItem = null;

							foreach (DataItem ditem in newDimension.KeyAttribute.KeyColumns)
							{
								if (ditem.Source is ColumnBinding && ((ColumnBinding)ditem.Source).ColumnID.ToUpper().Equals("DATAAREAID"))
								{
									dataAreaIDDataItem = ditem;
								}
							}

							if (dataAreaIDDataItem != null)
							{
								newDimension.KeyAttribute.KeyColumns.Remove(dataAreaIDDataItem);
							}

							amoDatabase.Dimensions.Add(newDimension);

							// Now we need to add to the cubes
							foreach (Cube cube in amoDatabase.Cubes)
							{
								foreach (CubeDimension cubeDim in cube.Dimensions)
								{
									if (cubeDim.DimensionID == sharedDimension.ID)
									{
										// Each cube dimension of the original gets a copy with the
										// same suffix, pointing at the same database dimension as
										// the original.
										CubeDimension clonedCubeDimension = cubeDim.Clone();
										clonedCubeDimension.ID = cubeDim.ID + " aaaaaaaa";
										clonedCubeDimension.Name = cubeDim.Name + " aaaaaaaa";

										cube.Dimensions.Add(clonedCubeDimension);

										foreach (MeasureGroup group in cube.MeasureGroups)
										{
											foreach (MeasureGroupDimension groupDim in group.Dimensions)
											{
												if (groupDim.CubeDimensionID == cubeDim.ID)
												{
													// Regular usages are cloned for the new cube
													// dimension, keeping only granularity attributes,
													// and drop key columns bound to DATAAREAID.
													// Reference usages are repointed to the copy instead
													// of cloned.
													if (groupDim.GetType().Name == "RegularMeasureGroupDimension")
													{
														RegularMeasureGroupDimension existingRDim = (RegularMeasureGroupDimension)groupDim;
														RegularMeasureGroupDimension newRDim = (RegularMeasureGroupDimension)groupDim.Clone();
														newRDim.CubeDimensionID = clonedCubeDimension.ID;

														foreach (MeasureGroupAttribute attr in existingRDim.Attributes)
														{
															if (attr.Type == MeasureGroupAttributeType.Granularity)
															{
																MeasureGroupAttribute newAttribute = attr.Clone();
																newAttribute.KeyColumns.Clear();

																foreach (DataItem dataItem in attr.KeyColumns)
																{
																	if (dataItem.Source is ColumnBinding && !((ColumnBinding)dataItem.Source).ColumnID.ToUpper().Equals("DATAAREAID"))
																	{
																		newAttribute.KeyColumns.Add(dataItem.Clone());
																	}
																}

																newRDim.Attributes.Add(newAttribute);
															}
														}

														group.Dimensions.Add(newRDim);
													}
													else if (groupDim.GetType().Name == "ReferenceMeasureGroupDimension")
													{
														ReferenceMeasureGroupDimension existingRDim = (ReferenceMeasureGroupDimension)groupDim;
														existingRDim.CubeDimensionID = clonedCubeDimension.ID;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
