using System;
using System.Collections.Generic;
using System.Linq;
using Accelerator.Utilities;
using Accelerator.Registry;
using System.Xml;
using System.Data;
using System.Data.OleDb;
using Microsoft.AnalysisServices;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.DSVModel;
using Accelerator.Core.XMLAModel;

namespace Accelerator.Core.InstallationActions
{
    /// <summary>
    /// Installation action whose Execute delegates to InstConfigureInMemoryDataModel. Its state is
    /// the dataModel document, created fresh by LoadDataModelFromXML on each run, and the modified
    /// string, fixed when the instance is constructed; the public helpers EnsureDSVTable and
    /// EnsureDSVRelation act on SDEModelRepository.Instance rather than on the document.
    /// </summary>
    public class ConfigureInMemoryDataModel : IInstallAction
    {
        /// <summary>
        /// Timestamp taken once when the instance is created, in XmlConvert's UTC round-trip form.
        /// Every lastmodified attribute this class writes uses it, so all nodes touched in one run
        /// carry the same value, and a second Execute on the same instance reuses it.
        /// </summary>
        string modified = XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);

        /// <summary>
        /// Working copy of the analysisDatabase tree. It is null until LoadDataModelFromXML runs,
        /// so every other helper relies on that call having come first; each run replaces it with a
        /// new document.
        /// </summary>
        private XmlDocument dataModel;

        /// <summary>
        /// 
        ///     <analysisDatabase color="#bababa ">
        ///      
        ///         <shareddimensions>
        ///          
        ///     <cubes>
        ///      
        ///     <tablerelations>
        ///      
        /// </summary>
        public ActionStatus Execute(out string message)
        {
            // Extensions should be translated into Measures/Calculations in Cube XML and Dimensions/hierarchies in shared dimensions and DSV Schemas

            return InstConfigureInMemoryDataModel(out message);
        }

        /// <summary>
        /// Runs the whole build in a fixed order inside one try block. Message starts empty and
        /// status Success; the first exception from any step stops the remaining steps, is logged,
        /// and its message becomes the out message with status Error. Because publishing is the
        /// last statement of the try, a failed run never assigns
        /// GlobalsRegistry.Instance.InMemoryDataModel, although repository objects changed by
        /// ConfigureTableDuplication stay changed.
        /// </summary>
        private ActionStatus InstConfigureInMemoryDataModel(out string Message)
        {
            Message = "";
            ActionStatus status = ActionStatus.Success;

            try
            {
                // create a Data Model Document - instead of downloading / deriving the data model, simply use the active data model, and only change what
                // is needed
                // create a data model document
                LoadDataModelFromXML();

                // remove elements from the DM that should not be installed
                RemoveElementsFromDataModel();

                // update data model attributes where this is needed (if they are standard)
                this.UpdateDataModelStandardElements();

                // The products ga and intellidealer skip the four extension steps but still get
                // removal, standard attributes, time definitions and table pruning. The order
                // inside matters: duplication adds repository copies that ConfigureExtensionDSV
                // then writes as tablerelations nodes, those nodes must exist before
                // AddCompanyDimension can join a fact table, and the extension fact cubes made by
                // ConfigureExtensionMeasures must exist before ConfigureExtensionDimensions calls
                // AddCubeUsages.
                if (GlobalsRegistry.Product.Id != "ga" && GlobalsRegistry.Product.Id != "intellidealer")
                {
                    // create a virtual table for each compamy and each table with company columns
                    ConfigureTableDuplication();

                    // add the extension model DSv tables and relations to active model
                    ConfigureExtensionDSV();

                    // For Each cube that has been selected, add measures (and calcs) plus extension cubes and data items for company and extension columns
                    ConfigureExtensionMeasures();

                    // For Each shared dimension that has been selected, add extension attributes and hierarchies
                    ConfigureExtensionDimensions();

                }

                // Pops one entry off the XML log whether or not the extension steps ran.
                GlobalsRegistry.XmlLog.PopEntry();

                // Generic dimensions are optional; the two AX product ids and any id not listed
                // fall through unchanged, and only the two NAV-family ids call the generic
                // dimension service.
                if (GlobalsRegistry.IncludeGenericDimensions)
                {
                    switch (GlobalsRegistry.Product.Id)
                    {
                        case "dynamicsax":
                        case "axapta":
                            break;
                        case "financials":
                        case "dynamicsnav":
                            // add generic dimensions for Navision
                            Core.GenericDimensions.DynamicNAVGenericDimensionService navService = new Core.GenericDimensions.DynamicNAVGenericDimensionService();
                            // The service receives the working document itself, so whatever it
                            // changes there still goes through the time-definition pass and
                            // RemoveUnusedTables below.
                            navService.CreateGenericDimensions(dataModel);
                            break;
                    }
                }

                // Version 2 models identify shared dimensions by their name attribute, older ones
                // by bia-element; every suffix test in the loop below reads this attribute.
                // Example: with DataModelVersion 2 a dimension with name "Fiscal Hierarchy" is
                // tested as "Fiscal Hierarchy" whatever its bia-element says.
                string nodeType = GlobalsRegistry.Product.DataModelVersion == 2 ? "name" : "bia-element";

                // Selects every shared dimension typed time, including any time-typed copies
                // ConfigureExtensionDimensions cloned earlier in this run, so each copy also gets
                // a timedef.
                XmlNodeList timeDimensions = dataModel.SelectNodes("analysisDatabase/shareddimensions/dimension[@type='time']");

                // Set to true and not reassigned in the loop, so each conditional template choice
                // below takes its first string.
                bool isCalendarStandardTime = true;
                foreach (XmlNode timeDim in timeDimensions)
                {
                    // First level child of the dimension; its type attribute decides the template
                    // for the single-level branches below.
                    XmlNode dimLevel = timeDim.SelectSingleNode("level");
                    // The timedef element is appended before any branch is tested, so a dimension
                    // whose name or level type matches no branch still ends up with an empty
                    // timedef.
                    XmlNode timeDefNode = dataModel.CreateElement("timedef");
                    timeDim.AppendChild(timeDefNode);

                    // Branches are tested in order and the first match wins, which is why each
                    // broad suffix test excludes the more specific suffixes handled further down.
                    // A name ending in Hierarchy, other than Calendar Hierarchy or Week Hierarchy,
                    // gets the four-part template, and in shifted mode ",Offset:-" plus
                    // ShiftedMonths is appended; for example ShiftedMonths 6 appends ",Offset:-6".
                    if (timeDim.Attributes[nodeType].Value.ToString().EndsWith("Hierarchy") && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Hierarchy") && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("Week Hierarchy"))
                    {
                        if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                        {
                            timeDefNode.InnerText = isCalendarStandardTime ? "&[<>].&[<YYYYQ>].&[<YYYYMM>].&[<YYYYMMDD>]" : "&[<>].&[<>].&[<>].&[<YYYYMMDD>]";
                        }
                        else
                        {
                            timeDefNode.InnerText = isCalendarStandardTime ? "&[<>].&[<YYYYQ>].&[<YYYYMM>].&[<YYYYMMDD>],Offset:-" + (AcceleratorTimeRegistry.Instance.ShiftedMonths) : "&[<>].&[<>].&[<>].&[<YYYYMMDD>],Offset:-" + (AcceleratorTimeRegistry.Instance.ShiftedMonths);
                        }
                    }
                    else if (timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Hierarchy"))
                    {
                        // Calendar Hierarchy gets the same four-part template as the branch above
                        // but never an offset, whether or not the shifted calendar is on.
                        timeDefNode.InnerText = isCalendarStandardTime ? "&[<>].&[<YYYYQ>].&[<YYYYMM>].&[<YYYYMMDD>]" : "&[<>].&[<>].&[<>].&[<YYYYMMDD>]";
                    }
                    else if (timeDim.Attributes[nodeType].Value.ToString().EndsWith("Week Hierarchy"))
                    {
                        // Week Hierarchy uses a three-part template with a week segment and no
                        // offset in either calendar mode.
                        timeDefNode.InnerText = "&[<>].&[<YYYYWW>].&[<YYYYMMDD>]";
                    }
                    else if ((timeDim.Attributes[nodeType].Value.ToString().EndsWith("Year") || timeDim.Attributes[nodeType].Value.ToString().EndsWith("Quarter") || timeDim.Attributes[nodeType].Value.ToString().EndsWith("Month") || timeDim.Attributes[nodeType].Value.ToString().EndsWith("Date")) && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Year") && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Quarter") && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Month") && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Date") && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("Week Year") && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("wYearMonth") && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("wYearQuarter"))
                    {
                        // Single-level names ending in Year, Quarter, Month or Date reach here
                        // only if they are not the Calendar variants, Week Year, wYearMonth or
                        // wYearQuarter; the last two end in Month and Quarter and would otherwise
                        // be caught here instead of by their own branches. The first level's type
                        // then chooses: year, quarter and month levels share one template, day
                        // levels take the date template, and any other type leaves timedef empty.
                        if (dimLevel.Attributes["type"].Value.ToString() == "timeyears" || dimLevel.Attributes["type"].Value.ToString() == "timequarters" || dimLevel.Attributes["type"].Value.ToString() == "timemonths")
                        {
                            if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                            {
                                timeDefNode.InnerText = "&[<>]";
                            }
                            else
                            {
                                // In shifted mode the offset suffix is concatenated onto the same
                                // template; ShiftedMonths 3 yields that template followed by
                                // ",Offset:-3".
                                timeDefNode.InnerText = "&[<>],Offset:-" + (AcceleratorTimeRegistry.Instance.ShiftedMonths);
                            }
                        }
                        else if (dimLevel.Attributes["type"].Value.ToString() == "timedays")
                        {
                            if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                            {
                                timeDefNode.InnerText = "&[<YYYYMMDD>]";
                            }
                            else
                            {
                                // Day levels in shifted mode get the date template plus the same
                                // offset suffix.
                                timeDefNode.InnerText = "&[<YYYYMMDD>],Offset:-" + (AcceleratorTimeRegistry.Instance.ShiftedMonths);
                            }
                        }
                    }
                    else if (timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Year") || timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Quarter") || timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Month") || timeDim.Attributes[nodeType].Value.ToString().EndsWith("Calendar Date"))
                    {
                        // Calendar Year, Quarter, Month and Date follow the same level-type rule
                        // as the branch above but never receive an offset, even in shifted mode.
                        if (dimLevel.Attributes["type"].Value.ToString() == "timeyears" || dimLevel.Attributes["type"].Value.ToString() == "timequarters" || dimLevel.Attributes["type"].Value.ToString() == "timemonths")
                        {
                            timeDefNode.InnerText = "&[<>]";
                        }
                        else if (dimLevel.Attributes["type"].Value.ToString() == "timedays")
                        {
                            timeDefNode.InnerText = "&[<YYYYMMDD>]";
                        }
                    }
                    else if (timeDim.Attributes[nodeType].Value.ToString().EndsWith("wYearMonth") && dimLevel.Attributes["type"].Value.ToString() == "timemonths")
                    {
                        // A wYearMonth dimension only gets a timedef when its first level is a
                        // month level; shifted mode appends the offset suffix as elsewhere.
                        if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                        {
                            timeDefNode.InnerText = "&[<YYYYMM>]";
                        }
                        else
                        {
                            timeDefNode.InnerText = "&[<YYYYMM>],Offset:-" + (AcceleratorTimeRegistry.Instance.ShiftedMonths);
                        }
                    }
                    else if (timeDim.Attributes[nodeType].Value.ToString().EndsWith("wYearQuarter") && dimLevel.Attributes["type"].Value.ToString() == "timequarters")
                    {
                        // A wYearQuarter dimension only gets a timedef when its first level is a
                        // quarter level, again with the offset suffix in shifted mode.
                        if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                        {
                            timeDefNode.InnerText = "&[<YYYYQ>]";
                        }
                        else
                        {
                            timeDefNode.InnerText = "&[<YYYYQ>],Offset:-" + (AcceleratorTimeRegistry.Instance.ShiftedMonths);
                        }
                    }
                    else if ((timeDim.Attributes[nodeType].Value.ToString().EndsWith("Week") || timeDim.Attributes[nodeType].Value.ToString().EndsWith("Week Year")) && !timeDim.Attributes[nodeType].Value.ToString().EndsWith("wYearWeek"))
                    {
                        // Names ending in Week or Week Year land here, Week Year having been kept
                        // out of the Year branch above; wYearWeek also ends in Week, so it is
                        // excluded here to reach the next branch.
                        timeDefNode.InnerText = "&[<>]";
                    }
                    else if (timeDim.Attributes[nodeType].Value.ToString().EndsWith("wYearWeek"))
                    {
                        // wYearWeek gets the week template with no offset.
                        timeDefNode.InnerText = "&[<YYYYWW>]";
                    }
                    
          
                        // Only in unshifted mode, every time dimension whose name contains
                        // Calendar is deleted together with the cube dimension links that
                        // reference it by name. The listed cases are all covered by the when
                        // clause too, which also catches names such as "Sales Calendar Week"; in
                        // shifted mode nothing is removed here.
                        if(!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                    {
                        switch (timeDim.Attributes[nodeType].Value.ToString())
                        {
                            case "Calendar Year":
                            case "Calendar Quarter":
                            case "Calendar Month":
                            case "Calendar Date":
                            case "Calendar Hierarchy":
                            case String a when a.Contains("Calendar"):
                                //Remove the hierarchy and all cube links if we are not in shifted mode because we have the fiscal calendar hierarchy to cover for the calendar hierarchy in unshifted mode
                                XmlNode hierarchytodelete = dataModel.SelectSingleNode("analysisDatabase/shareddimensions/dimension[@type='time' and @" + nodeType + "='" + timeDim.Attributes[nodeType].Value.ToString() + "']");
                                // Cube links are collected before the shared dimension is removed,
                                // because the XPath needs the dimension's name attribute.
                                XmlNodeList cubeLinksToDelete = dataModel.SelectNodes("analysisDatabase/cubes/cube/dimension[@name='" + hierarchytodelete.Attributes["name"].Value.ToString() + "']");
                                hierarchytodelete.ParentNode.RemoveChild(hierarchytodelete);
                                foreach (XmlNode cubetodelete in cubeLinksToDelete)
                                {
                                    cubetodelete.ParentNode.RemoveChild(cubetodelete);
                                }
                                break;
                        }
                    }
                }

                // Runs after every addition and removal above, so a table counts as used only if a
                // remaining level or cube fact still names it; tables used only by deleted
                // Calendar dimensions are dropped here.
                RemoveUnusedTables();

                // Built last so it sees the final set of cubes, measures and calculations; it only
                // changes anything for the intellidealer product.
                CreateMasterCube();

                // Publishing is the final step, so only a run that reached this point replaces the
                // registry's model.
                GlobalsRegistry.Instance.InMemoryDataModel = dataModel;

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; callers see it only through the Error
                // status and message.
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                status = ActionStatus.Error;
            }


            return status;
        }

        /// <summary>
        /// For the intellidealer product only, appends one virtual cube named Master that unites
        /// what users can see. Every cube with a virtual attribute or visible="true" is a source:
        /// their dimension names are collected once each in first-seen order, the virtual cubes'
        /// own calculations are copied in full, and cube names are collected from virtual cubes'
        /// bindings and from visible regular cubes themselves. Example: virtual V with dimensions
        /// A, B and bindings X, Y plus visible Z with dimensions B, C yield dimensions A, B, C and
        /// bindings X, Y, Z.
        /// </summary>
        private void CreateMasterCube()
        {
            if (GlobalsRegistry.Product.Id == "intellidealer")
            {
                //<cube virtual="true" lastmodified="2017-04-27T06:08:09.7973153Z" name="Master">
                XmlNode masterCubeNode = dataModel.CreateElement("cube");
                XmlAttribute virtualAttribute = dataModel.CreateAttribute("virtual");
                virtualAttribute.Value = "true";
                masterCubeNode.Attributes.Append(virtualAttribute);
                XmlAttribute nameAttribute = dataModel.CreateAttribute("name");
                nameAttribute.Value = "Master";
                masterCubeNode.Attributes.Append(nameAttribute);
                XmlAttribute modifiedAttribute = dataModel.CreateAttribute("lastmodified");
                modifiedAttribute.Value = this.modified;
                masterCubeNode.Attributes.Append(modifiedAttribute);

                // Sources are gathered into a list before anything is built; Master itself is only
                // appended to the document at the very end, so it never appears in these
                // selections.
                List<XmlNode> virtualCubesToAdd = new List<XmlNode>();
                foreach (XmlNode cubeNode in dataModel.SelectNodes("analysisDatabase/cubes/cube"))
                {
                    // The virtual attribute counts by presence alone, while visible must equal
                    // "true" exactly; a regular cube with visible="True" is not a source.
                    if (cubeNode.Attributes["virtual"] != null || (cubeNode.Attributes["visible"] != null && cubeNode.Attributes["visible"].Value.ToString() == "true"))
                    {
                        virtualCubesToAdd.Add(cubeNode);
                    }
                }

                List<string> cubesToAdd = new List<string>();
                List<string> dimensionsToAdd = new List<string>();
                foreach (XmlNode virtualCubeNode in virtualCubesToAdd)
                {
                    //Add dimensions
                    foreach (XmlNode dimensionNode in virtualCubeNode.SelectNodes("dimension"))
                    {
                        // The list check keeps each dimension name once even when several source
                        // cubes reference it.
                        if (!dimensionsToAdd.Contains(dimensionNode.Attributes["name"].Value.ToString()))
                        {
                            dimensionsToAdd.Add(dimensionNode.Attributes["name"].Value.ToString());
                        }
                    }

                    //Add calculations
                    if (virtualCubeNode.Attributes["virtual"] != null)
                    {
                        foreach (XmlNode calcNode in virtualCubeNode.SelectNodes("calculation"))
                        {
                            // Full deep copies: these calculation nodes are duplicated, not
                            // referenced by name, and since dimensions are only appended after
                            // this loop, calculations come before dimension references among
                            // Master's children.
                            XmlNode newCalc = dataModel.ImportNode(calcNode.CloneNode(true), true);
                            masterCubeNode.AppendChild(newCalc);
                        }
                    }

                    //Add cubes
                    if (virtualCubeNode.Attributes["virtual"] != null)
                    {
                        // A virtual cube contributes the cubes it binds to, not itself.
                        foreach (XmlNode cubeNode in virtualCubeNode.SelectNodes("cube"))
                        {
                            if (!cubesToAdd.Contains(cubeNode.Attributes["name"].Value.ToString()))
                            {
                                cubesToAdd.Add(cubeNode.Attributes["name"].Value.ToString());
                            }
                        }
                    }
                    else
                    {
                        // A visible regular cube contributes its own name.
                        if (!cubesToAdd.Contains(virtualCubeNode.Attributes["name"].Value.ToString()))
                        {
                            cubesToAdd.Add(virtualCubeNode.Attributes["name"].Value.ToString());
                        }
                    }
                }

                //append dimension nodes to virtual cube node
                foreach (string dimensionName in dimensionsToAdd)
                {
                    // Master's dimension references carry only a name; no bia or shared attributes
                    // are copied.
                    XmlNode dimensionNode = dataModel.CreateElement("dimension");
                    XmlAttribute dimensionNameAttribute = dataModel.CreateAttribute("name");
                    dimensionNameAttribute.Value = dimensionName;
                    dimensionNode.Attributes.Append(dimensionNameAttribute);
                    masterCubeNode.AppendChild(dimensionNode);
                }

                //append measures/calc nodes to virtual cube node
                foreach (string cubeName in cubesToAdd)
                {
                    // Looks up the top-level cube by name; a collected name with no matching cube,
                    // for example one removed by RemoveElementsFromDataModel, is skipped without
                    // error.
                    XmlNode cubeNode = dataModel.SelectSingleNode("analysisDatabase/cubes/cube[@name='" + cubeName + "']");
                    if (cubeNode != null)
                    {
                        XmlNode cubeBinding = dataModel.CreateElement("cube");
                        XmlAttribute cubeNameAttribute = dataModel.CreateAttribute("name");
                        cubeNameAttribute.Value = cubeNode.Attributes["name"].Value.ToString();
                        cubeBinding.Attributes.Append(cubeNameAttribute);
                        // Each bound cube gets ignoreunrelatedcriteria="true", the same flag
                        // ConfigureExtensionMeasures sets on its extension bindings.
                        XmlAttribute ignoreUnrelatedAttribute = dataModel.CreateAttribute("ignoreunrelatedcriteria");
                        ignoreUnrelatedAttribute.Value = "true";
                        cubeBinding.Attributes.Append(ignoreUnrelatedAttribute);

                        masterCubeNode.AppendChild(cubeBinding);

                        // Measures and calculations are referenced by name only; their definitions
                        // stay in the source cube.
                        foreach (XmlNode measureNode in cubeNode.SelectNodes("measure"))
                        {
                            XmlNode measureBinding = dataModel.CreateElement("measure");
                            XmlAttribute measureNameAttribute = dataModel.CreateAttribute("name");
                            measureNameAttribute.Value = measureNode.Attributes["name"].Value.ToString();
                            measureBinding.Attributes.Append(measureNameAttribute);
                            cubeBinding.AppendChild(measureBinding);
                        }

                        foreach (XmlNode calcNode in cubeNode.SelectNodes("calculation"))
                        {
                            XmlNode calcBinding = dataModel.CreateElement("calculation");
                            XmlAttribute calcNameAttribute = dataModel.CreateAttribute("name");
                            calcNameAttribute.Value = calcNode.Attributes["name"].Value.ToString();
                            calcBinding.Attributes.Append(calcNameAttribute);
                            cubeBinding.AppendChild(calcBinding);
                        }
                    }
                }

                //append master calcs to virtual cube node
                foreach (XmlNode calcNode in GlobalsRegistry.Instance.InMemoryXml.SelectNodes("inMemoryModel/datamodel/mastercalculations/calculation"))
                {
                    // Master-level calculations come straight from the in-memory XML rather than
                    // dataModel; ImportNode copies each into this document so it can be appended.
                    XmlNode newCalc = dataModel.ImportNode(calcNode.CloneNode(true), true);
                    masterCubeNode.AppendChild(newCalc);
                }

                // Appended last among the cubes, after every cube it references.
                dataModel.SelectSingleNode("analysisDatabase/cubes").AppendChild(masterCubeNode);
            }
        }

        /// <summary>
        /// Load the data model
        /// </summary>
        private void LoadDataModelFromXML()
        {
            // this is done from the in memory model, because additional datamodel elements have been deposited in the in-memory model
            // for the selected product
            dataModel = new XmlDocument();
            // DocumentElement is still null on the new document, and InsertBefore with a null
            // reference node appends, so the declaration becomes the first child ahead of the root
            // imported below.
            XmlDeclaration xmldecl = dataModel.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            XmlElement root = dataModel.DocumentElement;
            dataModel.InsertBefore(xmldecl, root);

            // Deep-clones the analysisDatabase element and imports it into this document, so later
            // edits leave the in-memory XML untouched. If that path is missing, SelectSingleNode
            // returns null, the clone call throws, and the caller reports Error.
            XmlNode nwNode = dataModel.ImportNode(GlobalsRegistry.Instance.InMemoryXml.SelectSingleNode("inMemoryModel/datamodel/analysisDatabase").CloneNode(true), true);
            dataModel.AppendChild(nwNode);
        }

        /// <summary>
        /// Remove cubes, dimensions and tables
        /// And Remove Related Joins
        /// That are no longer needed
        /// </summary>
        private void RemoveElementsFromDataModel()
        {

            // these are the cubes in accelerator data model
            XmlNodeList cubeList = dataModel.SelectNodes("analysisDatabase/cubes/cube");
            // Version 2 models match cubes by name and also keep regular cubes that a kept virtual
            // or visible cube binds to; other versions test each cube on its own.
            if (GlobalsRegistry.Product.DataModelVersion == 2)
            {
                // The keep-list is completed before any cube is removed, so a bound cube is still
                // kept even when it appears in the document before the virtual cube that binds it.
                List<string> cubesInBA = new List<string>();
                // for each cube - need to see if it is and should be displayed
                foreach (XmlNode cubeNode in cubeList)
                {
                    // Only cubes the XMLA model places in a business area start the keep-list.
                    if (XmlaModelService.Instance.IsCubeInBusinessAreas(cubeNode.Attributes["name"].Value.ToString()))
                    {
                        cubesInBA.Add(cubeNode.Attributes["name"].Value.ToString());

                        XmlAttribute isVirtual = cubeNode.Attributes["virtual"];
                        XmlAttribute isVisible = cubeNode.Attributes["visible"];
                        // When the cube's virtual attribute is present or its visible value is
                        // "true" in any case, its child cube bindings are kept too. Example: a
                        // kept virtual cube V binding X and Y keeps X and Y even if the business
                        // areas list only V.
                        if (isVirtual != null || isVisible.Value.ToString().ToLower() == "true")
                        {
                            // this is a virtual cube, virtual cubes contain links to other non-virtual cubes
                            // let's make sure we add these to the cube list as well
                            foreach (XmlNode bindingCube in cubeNode.SelectNodes("cube"))
                            {
                                cubesInBA.Add(bindingCube.Attributes["name"].Value.ToString());
                            }
                        }
                    }
                }

                // if we didn't find the cube, remove it
                foreach (XmlNode cubeNode in cubeList)
                {
                    // if this cube does not exist in our list, remove it
                    if (!cubesInBA.Contains(cubeNode.Attributes["name"].Value.ToString()))
                    {
                        // Every cube whose name never entered the keep-list is removed.
                        cubeNode.ParentNode.RemoveChild(cubeNode);
                    }
                }
            }
            else
            {
                foreach (XmlNode cubeNode in cubeList)
                {
                    string cubeName = "";
                    // Virtual cubes are checked by their own name, regular cubes by their bia-cube
                    // attribute, so regular cubes sharing one bia-cube value are kept or removed
                    // together.
                    if (cubeNode.Attributes["virtual"] != null)
                    {
                        cubeName = cubeNode.Attributes["name"].Value.ToString();
                    }
                    else
                    {
                        cubeName = cubeNode.Attributes["bia-cube"].Value.ToString();
                    }
                    // cube name in business areas?
                    if (!XmlaModelService.Instance.IsCubeInBusinessAreas(cubeName))
                    {
                        // remove cube
                        cubeNode.ParentNode.RemoveChild(cubeNode);
                    }
                }
            }

            // intellidealer models keep all shared dimensions, primary keys and joins. For other
            // products this pruning runs after cube removal, so dimensions used only by removed
            // cubes go too.
            if (GlobalsRegistry.Product.Id != "intellidealer")
            {
                // dimension names in shareddimension: accelerator model - shared dimensions e.g. <dimension name="Company" type="regular" bia-dimension="Company" bia-element="Company" lastmodified="2017-01-18T09:30:10.7747842Z">
                // does not contain any extension model shared dimensions, nor intellidealer shared dimensions
                foreach (XmlNode dimensionNode in dataModel.SelectNodes("analysisDatabase/shareddimensions/dimension"))
                {
                    // A shared dimension survives only if some remaining cube has a dimension
                    // child with the same name.
                    XmlNodeList cubeDims = dataModel.SelectNodes("analysisDatabase/cubes/cube/dimension[@name='" + dimensionNode.Attributes["name"].Value.ToString() + "']");
                    // if it is not used by any cube, remove it (this has been left as practical, but this should not happen)
                    if (cubeDims.Count == 0)
                    {
                        dimensionNode.ParentNode.RemoveChild(dimensionNode);
                    }
                }

                // remove any tables that don't exist which might have been included as IAC data modifications
                foreach (XmlNode tableNode in dataModel.SelectNodes("analysisDatabase/shareddimensions/bia-dimensionproperties/bia-primarykey"))
                {
                    // bia-primarykey entries whose bia-table is neither a base table nor a view in
                    // the warehouse are removed.
                    string tableName = tableNode.Attributes["bia-table"].Value.ToString();
                    if (!DatawarehouseFactory.Instance.Datawarehouse.ExistsBaseTableOrView(tableName))
                    {
                        // remove join from model
                        tableNode.ParentNode.RemoveChild(tableNode);
                    }
                }


                
                
                {
                    // remove joins that are not needed
                    XmlNodeList joinTableNodes = dataModel.SelectNodes("analysisDatabase/tablerelations/table");

                    // Version 2 judges join tables by use inside the model through TableInUse;
                    // other versions judge them by existence in the warehouse, reading bia-table.
                    if (GlobalsRegistry.Product.DataModelVersion == 2)
                    {
                        foreach (XmlNode joinTableNode in joinTableNodes)
                        {
                            //this will test if the fact table (main) will be used based on whether a dimension is using it or a cube
                            if (!TableInUse(joinTableNode.Attributes["name"].Value.ToString()))
                            {
                                //we can safely remove this table node and all DSV relationships
                                joinTableNode.ParentNode.RemoveChild(joinTableNode);
                            }
                            else
                            {
                                //since the Parent Table is still valid, test the child tables are existing
                                //otherwise remove the levels and relations
                                foreach (XmlNode joinNode in joinTableNode.SelectNodes("join"))
                                {
                                    // For a kept table each join is checked on its detailtable; a
                                    // join to an unused table is removed while the parent table
                                    // node stays.
                                    if (!TableInUse(joinNode.Attributes["detailtable"].Value.ToString()))
                                    {
                                        //remove that join
                                        joinNode.ParentNode.RemoveChild(joinNode);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (XmlNode joinTableNode in joinTableNodes)
                        {
                            //multiple data sources: need to ask GlobalsRegistry for the connection
                            Core.DW.IDatawarehouse dwhCore = DatawarehouseFactory.Instance.Datawarehouse;
                            
                            // Here both the table and its joins are checked through their
                            // bia-table attribute, not name or detailtable.
                            if (!dwhCore.ExistsBaseTableOrView(joinTableNode.Attributes["bia-table"].Value.ToString()))
                            {
                                //we can safely remove this table node and all references to it
                                joinTableNode.ParentNode.RemoveChild(joinTableNode);
                            }
                            else
                            {
                                //since the Parent Table is still valid, test the child tables are existing
                                //otherwise remove the levels and relations
                                foreach (XmlNode joinNode in joinTableNode.SelectNodes("join"))
                                {
                                    if (!dwhCore.ExistsBaseTableOrView(joinNode.Attributes["bia-table"].Value.ToString()))
                                    {
                                        //remove that join
                                        joinNode.ParentNode.RemoveChild(joinNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// A table is in use when some shared dimension level's table element has exactly that
        /// text, or some cube names it as fact. The match is exact, so a level table written with
        /// an in-memory modifier, such as "CUST-x", does not count as use of "CUST"; the answer
        /// also reflects only cubes and dimensions still in the document.
        /// </summary>
        private bool TableInUse(string tableName)
        {
            bool tableInUse = false;

            XmlNode factTable = dataModel.SelectSingleNode("analysisDatabase/shareddimensions/dimension/level/table[text() = '" + tableName + "']");
            XmlNode mainTable = dataModel.SelectSingleNode("analysisDatabase/cubes/cube[@fact = '" + tableName + "']");

            if (factTable != null || mainTable != null)
            {
                tableInUse = true;
            }

            return tableInUse;
        }

        /// <summary>
        /// Update (data model) existing XML Nodes and
        /// attributes related to a specific database
        /// as well as the XMLA Database visual 
        /// attributes
        /// </summary>
        private void UpdateDataModelStandardElements()
        {
            // General Settings
            // this required because we need to "customize" these for the datawarehouse
            XmlNode analysisDatabaseNode = dataModel.SelectSingleNode("analysisDatabase");
            // set XMLA connection name
            analysisDatabaseNode.Attributes["name"].Value = GlobalsRegistry.Instance.EMConnectionName;
            // Attribute names rewritten on every descendant element below analysisDatabase.
            List<string> nodeNameToUpdateCatalogSchema = new List<string>();
            nodeNameToUpdateCatalogSchema.Add("catalog");
            nodeNameToUpdateCatalogSchema.Add("detailcatalog");
            nodeNameToUpdateCatalogSchema.Add("factcatalog");
            nodeNameToUpdateCatalogSchema.Add("schema");
            nodeNameToUpdateCatalogSchema.Add("detailschema");
            nodeNameToUpdateCatalogSchema.Add("factschema");
            nodeNameToUpdateCatalogSchema.Add("lastmodified");
            foreach (string attributeName in nodeNameToUpdateCatalogSchema)
            {
                string updateValue = "";
                // Tested in order: any name containing catalog or schema is cleared to an empty
                // string, and lastmodified, matching neither, gets the run timestamp. Example:
                // detailcatalog contains catalog and becomes "".
                if (attributeName.Contains("catalog"))
                {
                    updateValue = "";
                }
                else if (attributeName.Contains("schema"))
                {
                    updateValue = "";
                }
                else if (attributeName.Contains("modified"))
                {
                    updateValue = modified;
                }
                // Each name triggers a full walk of the tree, so the document is traversed seven
                // times. The walk starts at the root's children, so the analysisDatabase element's
                // own attributes are not changed, and only attributes that already exist are
                // overwritten; none are added.
                UpdateAllChildNodeAttributes(analysisDatabaseNode, attributeName, updateValue);
            }

            // XMLA Specific Attributes
            if (analysisDatabaseNode.Attributes["standard"] == null
                && analysisDatabaseNode.Attributes["locked"] == null
                && analysisDatabaseNode.Attributes["color"] == null)
            {
                // Color is needed so that users can easily distinguish new databases from Accelerator Standard Databases 
                XmlAttribute standardAttribute = dataModel.CreateAttribute("color");
                // The three attributes are added together, and only when the root has none of
                // them; a root that already has any one of standard, locked or color keeps its
                // attributes as they are.
                standardAttribute.Value = "#bababa";
                analysisDatabaseNode.Attributes.Append(standardAttribute);

                // Locked is needed to prevent users from changing database
                XmlAttribute lockedAttribute = dataModel.CreateAttribute("locked");
                lockedAttribute.Value = "true";
                analysisDatabaseNode.Attributes.Append(lockedAttribute);

                // Standard is needed to prevent users from changing database
                XmlAttribute standardDatabaseAttribute = dataModel.CreateAttribute("standard");
                standardDatabaseAttribute.Value = "true";
                analysisDatabaseNode.Attributes.Append(standardDatabaseAttribute);
            }
        }

        /// <summary>
        /// Repeats process to update (data model) existing XML Nodes and
        /// attributes recursively, if any are found. Process stops once 
        /// there are no more child nodes to update
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attributeName"></param>
        /// <param name="updateValue"></param>
        private void UpdateAllChildNodeAttributes(XmlNode node, string attributeName, string updateValue)
        {
            // Depth-first walk over child nodes. Non-element children such as text and comments
            // are skipped, since their Attributes collection is null; recursion happens for every
            // element whether or not it carried the attribute, so matches at any depth are
            // reached.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    if (childNode.Attributes[attributeName] != null)
                    {
                        childNode.Attributes[attributeName].Value = updateValue;
                    }
                    UpdateAllChildNodeAttributes(childNode, attributeName, updateValue);
                }
            }
        }

        /// <summary>
        /// Adds extension measures and calculations. Existing virtual cubes plus a new virtual cube
        /// per user-created extension cube are walked; for each selected measure an extension fact
        /// cube keyed by bia-cube and fact table is found or created, the measure is written in
        /// full there and by name into the matching binding inside the virtual cube. Calculations
        /// go directly on the virtual cube node.
        /// </summary>
        private void ConfigureExtensionMeasures()
        {
            GlobalsRegistry.XmlLog.Log("Preparing Extension Measure/Calculations", LogType.Normal, false, false);

            //create virutal cube if it doesn't yet exist
            //Virtual Cube Format:
            //<cube virtual="true">
            //<measure name="Total SLA KPI Instance Cases" />
            //<measure name="SLA KPI Instance Success Cases" />
            //<cube name="GP" ignoreunrouted="true" />
            //<cube name="Quote KPI Instance" />
            //<calculation name="Success Rate" />

            List<XmlNode> virtualCubes = GetVirtualCubeNodes();

            // make sure all cubes are created with extensions
            foreach (ExtensionCube userCube in SDEModelRepository.Instance.Cubes)
            {
                // User-created cubes have no node yet, so one is created and added to the list
                // taken above, which makes the loop below visit it as well.
                if (userCube.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated)
                {
                    // make sure virtual cube is created for user created cube
                    virtualCubes.Add(AddVirtualCubeNode(userCube.Name));
                }
            }



            foreach (XmlNode cubeNode in virtualCubes)
            {
                GlobalsRegistry.XmlLog.Log("Cube: " + cubeNode.Attributes["name"].Value.ToString(), LogType.Normal, true, false);

                // Each virtual cube node is matched to its extension cube by name; the measures
                // and calculations written below come from that entry.
                ExtensionCube extensionCube = SDEModelRepository.Instance.FindCube(cubeNode.Attributes["name"].Value.ToString());

                foreach (ExtensionSelectedMeasure measure in extensionCube.SelectedExtensionMeasures)
                {

                    XmlNode virtualcubeModifier = null;
                    // An extension fact cube is identified by bia-cube equal to the virtual cube's
                    // name and fact equal to the measure's source table, so all measures from one
                    // table in one cube share a single node. Example: two measures from table
                    // ORDERS selected for cube Sales both land in one cube node, the second
                    // finding the node the first created.
                    XmlNode extensionCubeNode = dataModel.SelectSingleNode("analysisDatabase/cubes/cube[@bia-cube='" + cubeNode.Attributes["name"].Value.ToString() + "' and @fact='" + measure.SourceTable.DSVTable.DBTableName + "']");
                    if (extensionCubeNode == null)
                    {
                        // AddCubeNode names the new cube "<cube>.<stripped table> Extension";
                        // Sales with a stripped table name Orders gives "Sales.Orders Extension".
                        // AddCompanyDimension then adds the company join to the fact table and
                        // shared company dimension references to the new cube.
                        extensionCubeNode = AddCubeNode(cubeNode.Attributes["name"].Value.ToString(), measure.SourceTable.DSVTable.DBTableName, CompanyRegistry.Instance.StripCompanyName(measure.SourceTable.ErpSourceTable.Name), false);
                        AddCompanyDimension(measure.SourceTable.DSVTable.DBTableName, extensionCubeNode, true);

                        // complete with shared dimensions so users can browse..
                        virtualcubeModifier = cubeNode.SelectSingleNode("cube[@name='" + extensionCubeNode.Attributes["name"].Value.ToString() + "']");
                        if (virtualcubeModifier == null)
                        {
                            virtualcubeModifier = dataModel.CreateElement("cube");
                            XmlAttribute cubeNameAttribute = dataModel.CreateAttribute("name");
                            // Built with the same pattern AddCubeNode uses, so the binding's name
                            // equals the extension cube's name and the lookup in the else branch
                            // finds it for later measures.
                            cubeNameAttribute.Value = cubeNode.Attributes["name"].Value.ToString() + "." + CompanyRegistry.Instance.StripCompanyName(measure.SourceTable.ErpSourceTable.Name) + " Extension";
                            virtualcubeModifier.Attributes.Append(cubeNameAttribute);
                            XmlAttribute ignoreUnrelatedAttribute = dataModel.CreateAttribute("ignoreunrelatedcriteria");
                            ignoreUnrelatedAttribute.Value = "true";
                            virtualcubeModifier.Attributes.Append(ignoreUnrelatedAttribute);
                            cubeNode.AppendChild(virtualcubeModifier);
                        }

                    }
                    else
                    {
                        // The extension cube already existed, so its binding inside the virtual
                        // cube is looked up by name rather than created.
                        virtualcubeModifier = cubeNode.SelectSingleNode("cube[@name='" + extensionCubeNode.Attributes["name"].Value.ToString() + "']");
                    }

                    // non-virtual measure
                    AddMeasureNode(extensionCubeNode, measure, false);

                    // virtual measure
                    AddMeasureNode(virtualcubeModifier, measure, true);

                }

                // create calculations
                if (extensionCube.SelectedExtensionCalculations.Count > 0)
                {
                    GlobalsRegistry.XmlLog.Log("Creating Calculations", LogType.Normal, true, false);

                    foreach (UserDefinedCalculation calc in extensionCube.SelectedExtensionCalculations)
                    {
                        GlobalsRegistry.XmlLog.Log("Creating Calculation: " + calc.Name, LogType.Normal, true, false);

                        GlobalsRegistry.XmlLog.Log("Calculation Name: " + calc.Name, LogType.Normal, true, false);
                        GlobalsRegistry.XmlLog.Log("Calculation Display Name: " + calc.DisplayName, LogType.Normal, false, false);
                        GlobalsRegistry.XmlLog.Log("Calculation Format String: " + calc.FormatString, LogType.Normal, false, false);
                        GlobalsRegistry.XmlLog.Log("Calculation Expression: " + calc.Expression, LogType.Normal, false, false);
                        GlobalsRegistry.XmlLog.PopEntry();

                        // Calculations are attached to the virtual cube node itself, not to an
                        // extension fact cube.
                        AddCalculationNode(cubeNode, calc);

                        GlobalsRegistry.XmlLog.PopEntry();
                    }

                    GlobalsRegistry.XmlLog.PopEntry();
                }

                GlobalsRegistry.XmlLog.PopEntry();
            }

        }

        /// <summary>
        /// Maps a function name case-insensitively to the Analysis Services AggregationFunction
        /// enum: distinct, min, max and rowcount get their own members and anything else, including
        /// avg, falls back to Sum. Example: "MAX" gives Max, "avg" gives Sum.
        /// </summary>
        private AggregationFunction GetAggregateFunction(string function)
        {
            AggregationFunction returnValue = AggregationFunction.Sum;

            if (function.ToLower() == "distinct")
            {
                returnValue = AggregationFunction.DistinctCount;
            }
            else if (function.ToLower() == "min")
            {
                returnValue = AggregationFunction.Min;
            }
            else if (function.ToLower() == "max")
            {
                returnValue = AggregationFunction.Max;
            }
            else if (function.ToLower() == "rowcount")
            {
                returnValue = AggregationFunction.Count;
            }
            return returnValue;
        }

        /// <summary>
        /// <dimension type="regular" bia-dimension="Company" bia-element="Company" name="Accelerator.CSAT.nav2018.Customer Group"
        //  displayfolder="Accelerator.CSAT.nav2018\CSAT\Customer" lastmodified="2016-11-15T06:46:15.1461209Z">
        //  <level name="Customer Group" type="regular" order="name" bia-table="CUSTOMER_GROUP_NAV_20160408104550">
        //      <table catalog="" schema="">CUSTOMER_GROUP_NAV_20160408104550</table>
        //      <keycolumn datasize="0" datatype="string">CUSTOMERGROUPCODE</keycolumn>
        //      <namecolumn datasize="0" datatype="string">NAME</namecolumn></level>
        //  <cube name="CSAT.Cost Tracker">
        //      <dimension type="regular" name="Accelerator.CSAT.nav2018.Customer Group" bia-dimension="Company" bia-element="Company - NAV"
        //      displayfolder="Customer Groups" shared="shared" /></cube></dimension>
        /// </summary>

        private void ConfigureExtensionDimensions()
        {
            // Adds extension shared dimensions. User-created regular dimensions get copies of the
            // standard time dimensions and nothing else; other dimensions get one shared dimension
            // per visible selected attribute and one per selected hierarchy, each named
            // "<dimension>.<element>", plus a cube reference cloned from the first existing
            // reference to the same bia-dimension in each cube.
            XmlNode dimensionsNode = dataModel.SelectSingleNode("analysisDatabase/shareddimensions");

            // Fetched once before any copy is appended, so copies made for one dimension are not
            // copied again for later ones.
            List<XmlNode> standardTimeNodes = GetStandardTimeDimensionNodes();

            // iterate for all dims
            foreach (ExtensionSharedDimension extensionSharedDimension in SDEModelRepository.Instance.SharedDimensions)
            {
                // All three conditions are needed; with no standard time dimension a user-created
                // dimension falls through to the attribute and hierarchy path instead.
                if (extensionSharedDimension.DimensionOrigin == ExtensionOrigin.UserCreated && extensionSharedDimension.DimensionType == BIADimensionType.Regular && standardTimeNodes.Count > 0)
                {
                    // create singledim nodes
                    string modifier = "-" + GlobalsRegistry.Instance.ToCamelCase(extensionSharedDimension.Name);
                    // The modifier is "-" followed by ToCamelCase of the dimension name; it is
                    // stored on each copy and appended to the key attribute table name in each
                    // level's table text.
                    foreach (XmlNode timeDim in standardTimeNodes)
                    {
                        //create new copy of dims
                        XmlNode newTimeDimNode = timeDim.CloneNode(true);
                        // update new node name elements
                        newTimeDimNode.Attributes["name"].Value = newTimeDimNode.Attributes["name"].Value.ToString().Replace(newTimeDimNode.Attributes["bia-dimension"].Value.ToString(), extensionSharedDimension.Name);
                        // Every occurrence of the original bia-dimension value in name and
                        // displayfolder is replaced. Example: bia-dimension Date, name "Date.Year"
                        // and extension dimension Delivery give "Delivery.Year".
                        if (newTimeDimNode.Attributes["displayfolder"] != null) newTimeDimNode.Attributes["displayfolder"].Value = newTimeDimNode.Attributes["displayfolder"].Value.ToString().Replace(newTimeDimNode.Attributes["bia-dimension"].Value.ToString(), extensionSharedDimension.Name);

                        // update data
                        newTimeDimNode.Attributes["bia-dimension"].Value = extensionSharedDimension.Name;
                        // The copied time node is expected to carry bia-tablenamemodifier already;
                        // the value is overwritten, not created.
                        newTimeDimNode.Attributes["bia-tablenamemodifier"].Value = modifier;

                        // Each level's table text becomes the key attribute table plus the
                        // modifier, pointing the copy at that table instead of the time table.
                        foreach (object tableNode in newTimeDimNode.SelectNodes("level/table"))
                        {
                            ((XmlNode)tableNode).InnerText = extensionSharedDimension.KeyAttributeTable.DSVTable.DBTableName + modifier;
                        }

                        dimensionsNode.AppendChild(newTimeDimNode);
                    }
                    // Such dimensions skip the attribute and hierarchy handling below.
                    continue;
                }

                // dimension with attribute/hierarchy
                // create attributes
                if (extensionSharedDimension.SelectedExtensionAttributes.Count > 0)
                {
                    foreach (ExtensionAttribute eAttr in extensionSharedDimension.SelectedExtensionAttributes)
                    {
                        // Hidden attributes get no shared dimension and no cube reference here.
                        if (eAttr.Visible)
                        {
                            // create <dimension> node
                            XmlNode newNode = dataModel.CreateElement("dimension");
                            // The node is appended first and filled in afterwards; its attributes
                            // appear in the order they are appended below.
                            dimensionsNode.AppendChild(newNode);

                            // <dimension name="S.Customer Group">
                            XmlAttribute nameAttribute = dataModel.CreateAttribute("name");
                            nameAttribute.Value = extensionSharedDimension.Name + "." + eAttr.Name;
                            newNode.Attributes.Append(nameAttribute);

                            // <dimension displayfolder="Dimension\Folder">
                            XmlAttribute displayFolderAttribute = dataModel.CreateAttribute("displayfolder");
                            // An attribute with its own folder goes in "<dim>\<folder>"; otherwise
                            // in "<dim>", extended with "\<modifier>" when
                            // InMemoryDisplayFolderModifier is set. Example: dimension Customer,
                            // no folder, modifier Ship gives "Customer\Ship".
                            displayFolderAttribute.Value = (eAttr.DisplayFolder != null) ? extensionSharedDimension.Name + "\\" + eAttr.DisplayFolder.Name : extensionSharedDimension.Name + (!string.IsNullOrEmpty(extensionSharedDimension.InMemoryDisplayFolderModifier) ? "\\" + extensionSharedDimension.InMemoryDisplayFolderModifier : "");
                            newNode.Attributes.Append(displayFolderAttribute);

                            // <dimension lastmodified="2016-11-15T06:46:15.1461209Z">
                            XmlAttribute lastModifiedAttribute = dataModel.CreateAttribute("lastmodified");
                            lastModifiedAttribute.Value = modified;
                            newNode.Attributes.Append(lastModifiedAttribute);

                            // <dimension type="regular">
                            XmlAttribute typeAttribute = dataModel.CreateAttribute("type");
                            typeAttribute.Value = "regular";
                            newNode.Attributes.Append(typeAttribute);

                            // <dimension bia-dimension="Customer Group">
                            XmlAttribute biaDimensionAttribute = dataModel.CreateAttribute("bia-dimension");
                            biaDimensionAttribute.Value = extensionSharedDimension.Name;
                            newNode.Attributes.Append(biaDimensionAttribute);

                            // <dimension bia-element="Customer Group">
                            XmlAttribute biaElementAttribute = dataModel.CreateAttribute("bia-element");
                            biaElementAttribute.Value = eAttr.Name;
                            newNode.Attributes.Append(biaElementAttribute);

                            // <dimension level>
                            AddDimensionLevel(newNode, eAttr.Name, "name", eAttr.Columns[0].Name, eAttr.Columns[0].Name, eAttr.SpecificExtensionTable.DSVTable.DBTableName, extensionSharedDimension.InMemoryTableModifier);

                            // add oCube Usage Dims
                            foreach (object cubeNodeAsObj in dataModel.SelectNodes("analysisDatabase/cubes/cube"))
                            {
                                XmlNode cubeNode = (XmlNode)cubeNodeAsObj;
                                //Get a candidate dim
                                XmlNode existingDimNodeToCopy = cubeNode.SelectSingleNode("dimension[@bia-dimension='" + extensionSharedDimension.Name + "']");
                                // Each cube is handled on its own: only cubes that already
                                // reference some dimension with this bia-dimension get the new
                                // reference, and the first such reference is the template, keeping
                                // its other attributes. Because clones are appended at the end,
                                // the original stays first and is the template for later
                                // attributes too.
                                if (existingDimNodeToCopy != null)
                                {
                                    XmlNode newCubeDimNode = existingDimNodeToCopy.CloneNode(true);

                                    //Manipulate it for our needs
                                    //name
                                    newCubeDimNode.Attributes["name"].Value = extensionSharedDimension.Name + "." + eAttr.Name;

                                    //visible
                                    if (newCubeDimNode.Attributes["visible"] != null)
                                        newCubeDimNode.Attributes["visible"].Value = true.ToString().ToLower();

                                    //Add it
                                    existingDimNodeToCopy.ParentNode.AppendChild(newCubeDimNode);

                                }
                            }
                        }

                    }
                }

                // create hierarchies
                if (extensionSharedDimension.SelectedExtensionHierarchies.Count > 0)
                {
                    foreach (ExtensionHierarchy eHier in extensionSharedDimension.SelectedExtensionHierarchies)
                    {
                        // Hierarchy dimensions are built like attribute dimensions, except that
                        // visibility is not checked.
                        XmlNode newNode = dataModel.CreateElement("dimension");
                        dimensionsNode.AppendChild(newNode);

                        XmlAttribute nameAttribute = dataModel.CreateAttribute("name");
                        nameAttribute.Value = extensionSharedDimension.Name + "." + eHier.Name;
                        newNode.Attributes.Append(nameAttribute);

                        XmlAttribute displayFolderAttribute = dataModel.CreateAttribute("displayfolder");
                        // Unlike attributes, hierarchies ignore InMemoryDisplayFolderModifier;
                        // without their own folder they go in "<dim>".
                        displayFolderAttribute.Value = (eHier.DisplayFolder != null) ? extensionSharedDimension.Name + "\\" + eHier.DisplayFolder.Name : extensionSharedDimension.Name;
                        newNode.Attributes.Append(displayFolderAttribute);

                        XmlAttribute lastModifiedAttribute = dataModel.CreateAttribute("lastmodified");
                        lastModifiedAttribute.Value = modified;
                        newNode.Attributes.Append(lastModifiedAttribute);

                        XmlAttribute typeAttribute = dataModel.CreateAttribute("type");
                        typeAttribute.Value = "regular";
                        newNode.Attributes.Append(typeAttribute);

                        XmlAttribute biaDimensionAttribute = dataModel.CreateAttribute("bia-dimension");
                        biaDimensionAttribute.Value = extensionSharedDimension.Name;
                        newNode.Attributes.Append(biaDimensionAttribute);

                        XmlAttribute biaElementAttribute = dataModel.CreateAttribute("bia-element");
                        biaElementAttribute.Value = eHier.Name;
                        newNode.Attributes.Append(biaElementAttribute);


                        // add one level per hierarchy level
                        foreach (string levelName in eHier.Levels)
                        {
                            // Each level name is resolved among all attributes of the dimension,
                            // not only selected or visible ones, and becomes one level in the
                            // listed order, using the attribute's first column as both key and
                            // name.
                            ExtensionAttribute eAttr = extensionSharedDimension.GetAttributeByNameAll(levelName);
                            AddDimensionLevel(newNode, eAttr.Name, "name", eAttr.Columns[0].Name, eAttr.Columns[0].Name, eAttr.SpecificExtensionTable.DSVTable.DBTableName, extensionSharedDimension.InMemoryTableModifier);

                        }

                        // add oCube Usage Dims
                        foreach (object cubeNodeAsObj in dataModel.SelectNodes("analysisDatabase/cubes/cube"))
                        {
                            XmlNode cubeNode = (XmlNode)cubeNodeAsObj;
                            //Get a candidate dim
                            XmlNode existingDimNodeToCopy = cubeNode.SelectSingleNode("dimension[@bia-dimension='" + extensionSharedDimension.Name + "']");
                            // Cube references for hierarchies follow the same cloning rule as for
                            // attributes.
                            if (existingDimNodeToCopy != null)
                            {
                                XmlNode newCubeDimNode = existingDimNodeToCopy.CloneNode(true);

                                //Manipulate it for our needs
                                //name
                                newCubeDimNode.Attributes["name"].Value = extensionSharedDimension.Name + "." + eHier.Name;

                                //visible
                                if (newCubeDimNode.Attributes["visible"] != null)
                                    newCubeDimNode.Attributes["visible"].Value = true.ToString().ToLower();

                                //Add it
                                existingDimNodeToCopy.ParentNode.AppendChild(newCubeDimNode);

                            }
                        }
                    }
                }
            } //end dimension for loop

            // Adds references driven by the cube usages; it checks each target cube by name, so
            // references created above are not duplicated in the named cube.
            AddCubeUsages();

            // Pops one XML log entry when dimension configuration ends.
            GlobalsRegistry.XmlLog.PopEntry();

        }

        /// <summary>
        /// Appends a level with name, lastmodified, type regular and the given order, then table,
        /// keycolumn and namecolumn children in that order. The table text is the table name plus
        /// modifier while bia-table keeps the bare name: CUST with modifier -x gives text "CUST-x"
        /// and bia-table "CUST". Both columns are written as datasize 0 and datatype string
        /// whatever the real column type.
        /// </summary>
        private void AddDimensionLevel(XmlNode dimensionNode, string levelName, string orderBy, string keyColumn, string nameColumn, string tableName, string tableNameModifier)
        {
            XmlNode newNode = dataModel.CreateElement("level");
            dimensionNode.AppendChild(newNode);

            // <level name="Customer Group">
            XmlAttribute nameAttribute = dataModel.CreateAttribute("name");
            nameAttribute.Value = levelName;
            newNode.Attributes.Append(nameAttribute);

            // <level lastmodified="2016-11-15T06:46:15.1461209Z">
            XmlAttribute lastModifiedAttribute = dataModel.CreateAttribute("lastmodified");
            lastModifiedAttribute.Value = modified;
            newNode.Attributes.Append(lastModifiedAttribute);

            // <level type="regular">
            XmlAttribute typeAttribute = dataModel.CreateAttribute("type");
            typeAttribute.Value = "regular";
            newNode.Attributes.Append(typeAttribute);

            // <level order="name">
            XmlAttribute orderAttribute = dataModel.CreateAttribute("order");
            orderAttribute.Value = orderBy;
            newNode.Attributes.Append(orderAttribute);

            // <level><table>
            XmlNode newTableNode = dataModel.CreateElement("table");
            newTableNode.InnerText = tableName + tableNameModifier;
            newNode.AppendChild(newTableNode);

            // <level><table bia-table="BIA_COUNTRY_REGION_20150626094400">COUNtTRY</table>
            XmlAttribute biaTableAttribute = dataModel.CreateAttribute("bia-table");
            biaTableAttribute.Value = tableName;
            newTableNode.Attributes.Append(biaTableAttribute);

            // <level><table catalog="" schema="">
            XmlAttribute catalogAttribute = dataModel.CreateAttribute("catalog");
            catalogAttribute.Value = "";
            newTableNode.Attributes.Append(catalogAttribute);

            XmlAttribute schemaAttribute = dataModel.CreateAttribute("schema");
            schemaAttribute.Value = "";
            newTableNode.Attributes.Append(schemaAttribute);


            // <level>
            //   <keycolumn datasize="0" datatype="string">COUNtTRY</keycolumn>

            XmlNode newKeyColNode = dataModel.CreateElement("keycolumn");
            newKeyColNode.InnerText = keyColumn;
            newNode.AppendChild(newKeyColNode);

            XmlAttribute dataSizeAttribute = dataModel.CreateAttribute("datasize");
            dataSizeAttribute.Value = "0";
            newKeyColNode.Attributes.Append(dataSizeAttribute);

            // dataType should be automatically derived, but not available via this import routine
            XmlAttribute dataTypeAttribute = dataModel.CreateAttribute("datatype");
            dataTypeAttribute.Value = "string";
            newKeyColNode.Attributes.Append(dataTypeAttribute);


            // Name column
            // <level>
            //   <namecolumn datasize="0" datatype="string">FRIENDLY_NAME</namecolumn>

            XmlNode newNameColNode = dataModel.CreateElement("namecolumn");
            newNameColNode.InnerText = nameColumn;
            newNode.AppendChild(newNameColNode);

            XmlAttribute dataSizeAttribute2 = dataModel.CreateAttribute("datasize");
            dataSizeAttribute2.Value = "0";
            newNameColNode.Attributes.Append(dataSizeAttribute2);

            // dataType should be automatically derived, but not available via this import routine
            XmlAttribute dataTypeAttribute2 = dataModel.CreateAttribute("datatype");
            dataTypeAttribute2.Value = "string";
            newNameColNode.Attributes.Append(dataTypeAttribute2);

        }

        /// <summary>
        /// For each cube usage of each extension dimension, adds dimension references to the cube
        /// named by the usage and to its extension fact cubes, those with bia-cube equal to that
        /// name and fact equal to the usage's fact table. References are named
        /// "&lt;dimension&gt;.&lt;element&gt;"; the named cube's references carry no shared
        /// attribute, fact-cube references carry shared="shared". Unlike
        /// ConfigureExtensionDimensions it works over AllAttributes and AllHierarchies.
        /// </summary>
        private void AddCubeUsages()
        {
            // adds dim-shareddim-cube - which is a cube usage for this shared dim
            foreach (ExtensionSharedDimension extensionSharedDimension in SDEModelRepository.Instance.SharedDimensions)
            {
                foreach (ExtensionCubeUsage cubeUsage in extensionSharedDimension.CubeUsages)
                {
                    string cubeName = cubeUsage.Cube.Name;
                    string factTable = cubeUsage.FactTable.DSVTable.DBTableName;

                    // Extension fact cubes created by ConfigureExtensionMeasures; the list is
                    // empty when no selected measure came from this fact table.
                    XmlNodeList cubeNodes = dataModel.SelectNodes("analysisDatabase/cubes/cube[@bia-cube='" + cubeName + "' and @fact='" + factTable + "']");
                    // The cube whose name equals the usage's cube name, the same value the
                    // extension fact cubes carry in bia-cube.
                    XmlNode masterCube = dataModel.SelectSingleNode("analysisDatabase/cubes/cube[@name='" + cubeName + "']");

                    foreach (ExtensionAttribute extensionAttribute in extensionSharedDimension.AllAttributes)
                    {
                        // Hidden attributes are skipped; hierarchies below have no such filter.
                        if (extensionAttribute.Visible)
                        {
                            //Add to master cube
                            XmlNode cubeAttributeNode = masterCube.SelectSingleNode("dimension[@name='" + extensionSharedDimension.Name + "." + extensionAttribute.Name + "']");
                            // The fact cubes are only visited when the named cube lacked the
                            // reference; if it already had one, for example from the cloning in
                            // ConfigureExtensionDimensions, the fact cubes are left as they are.
                            if (cubeAttributeNode == null)
                            {
                                cubeAttributeNode = dataModel.CreateElement("dimension");
                                masterCube.AppendChild(cubeAttributeNode);
                                XmlAttribute cubeDimensionNameAttribute = dataModel.CreateAttribute("name");
                                cubeDimensionNameAttribute.Value = extensionSharedDimension.Name + "." + extensionAttribute.Name;
                                cubeAttributeNode.Attributes.Append(cubeDimensionNameAttribute);

                                XmlAttribute biaCubeDimensionAttribute = dataModel.CreateAttribute("bia-dimension");
                                biaCubeDimensionAttribute.Value = extensionSharedDimension.Name;
                                cubeAttributeNode.Attributes.Append(biaCubeDimensionAttribute);

                                XmlAttribute biaCubeElementAttribute = dataModel.CreateAttribute("bia-element");
                                biaCubeElementAttribute.Value = extensionAttribute.Name;
                                cubeAttributeNode.Attributes.Append(biaCubeElementAttribute);

                                //Add to fact cubes
                                foreach (XmlNode factCubeNode in cubeNodes)
                                {
                                    // The node and attribute variables are reused for each fact
                                    // cube's own reference, each checked by name before it is
                                    // created.
                                    cubeAttributeNode = factCubeNode.SelectSingleNode("dimension[@name='" + extensionSharedDimension.Name + "." + extensionAttribute.Name + "']");
                                    if (cubeAttributeNode == null)
                                    {
                                        cubeAttributeNode = dataModel.CreateElement("dimension");
                                        factCubeNode.AppendChild(cubeAttributeNode);
                                        cubeDimensionNameAttribute = dataModel.CreateAttribute("name");
                                        cubeDimensionNameAttribute.Value = extensionSharedDimension.Name + "." + extensionAttribute.Name;
                                        cubeAttributeNode.Attributes.Append(cubeDimensionNameAttribute);

                                        biaCubeDimensionAttribute = dataModel.CreateAttribute("bia-dimension");
                                        biaCubeDimensionAttribute.Value = extensionSharedDimension.Name;
                                        cubeAttributeNode.Attributes.Append(biaCubeDimensionAttribute);

                                        biaCubeElementAttribute = dataModel.CreateAttribute("bia-element");
                                        biaCubeElementAttribute.Value = extensionAttribute.Name;
                                        cubeAttributeNode.Attributes.Append(biaCubeElementAttribute);

                                        XmlAttribute sharedAttribute = dataModel.CreateAttribute("shared");
                                        sharedAttribute.Value = "shared";
                                        cubeAttributeNode.Attributes.Append(sharedAttribute);
                                    }
                                }
                            }
                        }
                    }

                    foreach (ExtensionHierarchy extensionHierarchy in extensionSharedDimension.AllHierarchies)
                    {
                        XmlNode cubeAttributeNode = masterCube.SelectSingleNode("dimension[@name='" + extensionSharedDimension.Name + "." + extensionHierarchy.Name + "']");
                        // Same rule for hierarchies: fact cubes get a shared reference only when
                        // the named cube had none.
                        if (cubeAttributeNode == null)
                        {
                            cubeAttributeNode = dataModel.CreateElement("dimension");
                            masterCube.AppendChild(cubeAttributeNode);
                            XmlAttribute cubeDimensionNameAttribute = dataModel.CreateAttribute("name");
                            cubeDimensionNameAttribute.Value = extensionSharedDimension.Name + "." + extensionHierarchy.Name;
                            cubeAttributeNode.Attributes.Append(cubeDimensionNameAttribute);

                            XmlAttribute biaCubeDimensionAttribute = dataModel.CreateAttribute("bia-dimension");
                            biaCubeDimensionAttribute.Value = extensionSharedDimension.Name;
                            cubeAttributeNode.Attributes.Append(biaCubeDimensionAttribute);

                            XmlAttribute biaCubeElementAttribute = dataModel.CreateAttribute("bia-element");
                            biaCubeElementAttribute.Value = extensionHierarchy.Name;
                            cubeAttributeNode.Attributes.Append(biaCubeElementAttribute);

                            foreach (XmlNode factCubeNode in cubeNodes)
                            {
                                cubeAttributeNode = factCubeNode.SelectSingleNode("dimension[@name='" + extensionSharedDimension.Name + "." + extensionHierarchy.Name + "']");
                                if (cubeAttributeNode == null)
                                {
                                    cubeAttributeNode = dataModel.CreateElement("dimension");
                                    factCubeNode.AppendChild(cubeAttributeNode);
                                    cubeDimensionNameAttribute = dataModel.CreateAttribute("name");
                                    cubeDimensionNameAttribute.Value = extensionSharedDimension.Name + "." + extensionHierarchy.Name;
                                    cubeAttributeNode.Attributes.Append(cubeDimensionNameAttribute);

                                    biaCubeDimensionAttribute = dataModel.CreateAttribute("bia-dimension");
                                    biaCubeDimensionAttribute.Value = extensionSharedDimension.Name;
                                    cubeAttributeNode.Attributes.Append(biaCubeDimensionAttribute);

                                    biaCubeElementAttribute = dataModel.CreateAttribute("bia-element");
                                    biaCubeElementAttribute.Value = extensionHierarchy.Name;
                                    cubeAttributeNode.Attributes.Append(biaCubeElementAttribute);

                                    XmlAttribute sharedAttribute = dataModel.CreateAttribute("shared");
                                    sharedAttribute.Value = "shared";
                                    cubeAttributeNode.Attributes.Append(sharedAttribute);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function makes sure that every table used by a shared dimension with an in-memory table modifier has a renamed copy,
        /// and that the copies and their relations are registered in the DSVSchema
        /// </summary>
        private void ConfigureTableDuplication()
        {
            // Copies are gathered into local lists and written to the repository only after the
            // loops, so SDEModelRepository.Instance.DSVTables and DSVRelations are not changed
            // while being enumerated. Must run before ConfigureExtensionDSV, which turns the
            // repository entries into tablerelations nodes.
            List<DSVTable> tables = new List<DSVTable>();
            List<DSVRelationship> relations = new List<DSVRelationship>();

            // for every dim which has an in-memory table modifie rthis is because when you modify the shareddim (renaming), you cannot modify the table column names, because
            // these are already registered in the datawarehouse - changing the names will cause this list to break
            foreach (ExtensionSharedDimension extensionSharedDimension in SDEModelRepository.Instance.SharedDimensions)
            {
                // Dimensions without a table modifier need no copies and are skipped entirely,
                // cube usages included.
                if (!string.IsNullOrEmpty(extensionSharedDimension.InMemoryTableModifier))
                {
                    if (extensionSharedDimension.SelectedExtensionAttributes.Count > 0)
                    {
                        foreach (ExtensionAttribute elementToCheck in extensionSharedDimension.SelectedExtensionAttributes)
                        {
                            // check Foreground table
                            string tablename = elementToCheck.SpecificExtensionTable.DSVTable.DBTableName;

                            // Every DSVTable with the attribute's table name is cloned and renamed
                            // to name plus modifier. Two attributes on the same table add two
                            // equal clones; EnsureDSVTable keeps only the first.
                            foreach (DSVTable test in SDEModelRepository.Instance.DSVTables)
                            {
                                if (test.DBTableName == tablename)
                                {
                                    DSVTable newtest = (DSVTable)test.Clone();
                                    newtest.DBTableName = tablename + extensionSharedDimension.InMemoryTableModifier;
                                    tables.Add(newtest);
                                }
                            }

                            foreach (DSVRelationship rel in SDEModelRepository.Instance.DSVRelations)
                            {
                                // Any relation touching the table is cloned, and each side gets
                                // the modifier only if it is the table of some selected attribute
                                // of this dimension. Example: modifier _S with CUST and REGION
                                // both attribute tables turns CUST to REGION into CUST_S to
                                // REGION_S, while CUST to COMPANY becomes CUST_S to COMPANY.
                                if (rel.SourceTable == tablename || rel.DestinationTable == tablename)
                                {
                                    DSVRelationship newrel = (DSVRelationship)rel.Clone();
                                    if (extensionSharedDimension.SelectedExtensionAttributes.Any(a => a.SpecificExtensionTable.DSVTable.DBTableName == rel.SourceTable)) newrel.SourceTable += extensionSharedDimension.InMemoryTableModifier;
                                    if (extensionSharedDimension.SelectedExtensionAttributes.Any(a => a.SpecificExtensionTable.DSVTable.DBTableName == rel.DestinationTable)) newrel.DestinationTable += extensionSharedDimension.InMemoryTableModifier;
                                    relations.Add(newrel);
                                }
                            }

                        }
                    }

                    foreach (ExtensionCubeUsage cubeUsage in extensionSharedDimension.CubeUsages)
                    {
                        // Usages via a fact table change the usage's own relation object, not a
                        // clone: its destination gains the modifier, so CUST with modifier _S
                        // becomes CUST_S on the object the usage holds, and that same object is
                        // queued for the repository.
                        if (cubeUsage.UsageType == ViaUsageType.ViaFact && !string.IsNullOrEmpty(extensionSharedDimension.InMemoryTableModifier))
                        {
                            cubeUsage.DsvRelation.DestinationTable += extensionSharedDimension.InMemoryTableModifier;
                            relations.Add(cubeUsage.DsvRelation);
                        }
                    }
                }
            }
            // Tables before relations; each is added only if the repository does not already hold
            // an equal entry.
            foreach (DSVTable table in tables)
            {
                EnsureDSVTable(table);
            }

            foreach (DSVRelationship relation in relations)
            {
                EnsureDSVRelation(relation);
            }
        }

        /// <summary>
        /// Drops tablerelations entries no longer referenced. Names are collected once each; a name
        /// is removed when no shared dimension level's table text equals it and no cube names it as
        /// fact, the same test as TableInUse. Removal deletes the first table node with that name
        /// and every join, under any table, whose detailtable names it.
        /// </summary>
        private void RemoveUnusedTables()
        {
            // map valid core tables
            List<string> coretablesinmodel = new List<string>();
            List<string> removetables = new List<string>();

            foreach (object xmlObj in dataModel.SelectNodes("analysisDatabase/tablerelations/table"))
            {
                XmlNode node = xmlObj as XmlNode;
                // Duplicate table names collapse to one entry so each name is tested once.
                if (!coretablesinmodel.Contains(node.Attributes["name"].Value)) coretablesinmodel.Add(node.Attributes["name"].Value);
            }

            // check those core tables against whether they are used by a dimension level or as a cube fact table
            foreach (string s in coretablesinmodel)
            {
                XmlNodeList coretables = dataModel.SelectNodes("analysisDatabase/shareddimensions/dimension/level/table[text() = '" + s + "']");
                XmlNodeList factfables = dataModel.SelectNodes("analysisDatabase/cubes/cube[@fact = '" + s + "']");

                // Only names unused by both dimension levels and cube facts are queued for
                // removal.
                if (coretables.Count == 0 && factfables.Count == 0)
                {
                    removetables.Add(s);
                }
            }

            // remove tables no longer used.
            foreach (string s in removetables)
            {
                XmlNode removeTable = dataModel.SelectSingleNode("analysisDatabase/tablerelations/table[@name='" + s + "']");
                if (removeTable != null)
                {
                    removeTable.ParentNode.RemoveChild(removeTable);
                }

                foreach (object joinnodes in dataModel.SelectNodes("analysisDatabase/tablerelations/table/join[@detailtable='" + s + "']"))
                {
                    XmlNode joinnode = joinnodes as XmlNode;
                    joinnode.ParentNode.RemoveChild(joinnode);
                }
            }
        }

        /// <summary>
        /// Writes every repository table first and every relation second; the order matters because
        /// AddDSVRelation only adds a join under a source table node that already exists. Both
        /// helpers skip entries already present, so standard tables and the copies from
        /// ConfigureTableDuplication are each written once.
        /// </summary>
        private void ConfigureExtensionDSV()
        {
            foreach (DSVTable table in SDEModelRepository.Instance.DSVTables)
            {
                AddDSVTable(table);
            }

            foreach (DSVRelationship relation in SDEModelRepository.Instance.DSVRelations)
            {
                AddDSVRelation(relation);
            }
        }

        #region Data Model Manipulation Code

        /// <summary>
        /// Adds a table node with empty catalog and schema and the run timestamp, only if no table
        /// with that name exists under tablerelations; an existing node is left untouched.
        /// </summary>
        private void AddDSVTable(DSVTable table)
        {
            // first of all - check if it's already there....
            XmlNode tableRelations = dataModel.SelectSingleNode("analysisDatabase/tablerelations");

            XmlNode dsvTable = tableRelations.SelectSingleNode("table[@name='" + table.DBTableName + "']");

            if (dsvTable == null)
            {
                //<table name="COMPANY_NAV_20150427054724">
                dsvTable = dataModel.CreateElement("table");
                XmlAttribute message = dataModel.CreateAttribute("name");
                message.Value = table.DBTableName;
                dsvTable.Attributes.Append(message);

                XmlAttribute catalog = dataModel.CreateAttribute("catalog");
                catalog.Value = "";
                dsvTable.Attributes.Append(catalog);

                XmlAttribute visible = dataModel.CreateAttribute("lastmodified");
                visible.Value = modified;
                dsvTable.Attributes.Append(visible);

                XmlAttribute schema = dataModel.CreateAttribute("schema");
                schema.Value = "";
                dsvTable.Attributes.Append(schema);

                tableRelations.AppendChild(dsvTable);
            }
        }

        /// <summary>
        /// Writes a relation as a join under its source table. Relations from a table to itself are
        /// skipped, and nothing is written when the source table has no node or already has a join
        /// to the same destination, so only the first relation between a pair of tables is kept
        /// whatever its keys.
        /// </summary>
        private void AddDSVRelation(DSVRelationship relation)
        {
            if (relation.SourceTable != relation.DestinationTable)
            {
                // CHECK IF already exists
                XmlNode newRelation = null;
                XmlNode parentTable = dataModel.SelectSingleNode("analysisDatabase/tablerelations/table[@name='" + relation.SourceTable + "']");
                if (parentTable != null)
                {
                    newRelation = parentTable.SelectSingleNode("join[@detailtable='" + relation.DestinationTable + "']");
                }

                if (newRelation == null && parentTable != null)
                {
                    // <join detailtable="COMPANY_NAV_20150427054724">
                    newRelation = dataModel.CreateElement("join");
                    XmlAttribute relationNameAttribute = dataModel.CreateAttribute("detailtable");
                    relationNameAttribute.Value = relation.DestinationTable;
                    newRelation.Attributes.Append(relationNameAttribute);

                    XmlAttribute visible = dataModel.CreateAttribute("lastmodified");
                    visible.Value = modified;
                    newRelation.Attributes.Append(visible);

                    XmlAttribute catalogAttribute = dataModel.CreateAttribute("detailcatalog");
                    catalogAttribute.Value = "";
                    newRelation.Attributes.Append(catalogAttribute);

                    XmlAttribute schemaAttribute = dataModel.CreateAttribute("detailschema");
                    schemaAttribute.Value = "";
                    newRelation.Attributes.Append(schemaAttribute);

                    parentTable.AppendChild(newRelation);

                    // iterate through fields..
                    int counter = 0;
                    // Key pairs are matched by position and counted over DestinationKeys, so
                    // SourceKeys needs at least as many entries. Example: source keys [A, B] and
                    // destination keys [C, D] give joincolumns master A with detail C and master B
                    // with detail D.
                    foreach (string sourceKey in relation.DestinationKeys)
                    {
                        // <joincolumn master="Company" detail="Company" />
                        XmlNode relationField = dataModel.CreateElement("joincolumn");
                        XmlAttribute parentFieldAttribute = dataModel.CreateAttribute("master");
                        parentFieldAttribute.Value = relation.SourceKeys[counter];
                        relationField.Attributes.Append(parentFieldAttribute);
                        XmlAttribute childFieldAttribute = dataModel.CreateAttribute("detail");
                        childFieldAttribute.Value = relation.DestinationKeys[counter];
                        relationField.Attributes.Append(childFieldAttribute);
                        newRelation.AppendChild(relationField);
                        counter++;
                    }
                }
            }
        }

        /// <summary>
        /// The first time-typed shared dimension names the standard time model through its
        /// bia-dimension, and every shared dimension with that bia-dimension is returned, whatever
        /// its own type. With no time dimension the list is empty, which turns off time copying in
        /// ConfigureExtensionDimensions.
        /// </summary>
        private List<XmlNode> GetStandardTimeDimensionNodes()
        {
            List<XmlNode> standardTimeNodes = new List<XmlNode>();

            // note - this is only going to work with standard accelerator data models with one standard time model!

            // get shared dimension bared on type "time"
            XmlNode timeNode = dataModel.SelectSingleNode("analysisDatabase/shareddimensions/dimension[@type='time']");
            if (timeNode != null)
            {
                string standardTimeId = timeNode.Attributes["bia-dimension"].Value.ToString();

                foreach (object xmlObj in dataModel.SelectNodes("analysisDatabase/shareddimensions/dimension[@bia-dimension='" + standardTimeId + "']"))
                {
                    XmlNode node = xmlObj as XmlNode;
                    standardTimeNodes.Add(node);
                }
            }

            return standardTimeNodes;
        }

        /// <summary>
        /// A cube counts as virtual when it has a virtual attribute at all; the value is not read,
        /// so both "true" and the "virtual" written by AddVirtualCubeNode qualify. The result is a
        /// list, so cubes appended later are not in it.
        /// </summary>
        private List<XmlNode> GetVirtualCubeNodes()
        {
            List<XmlNode> cubeNodes = new List<XmlNode>();

            foreach (object xmlObj in dataModel.SelectNodes("analysisDatabase/cubes/cube"))
            {
                XmlNode node = xmlObj as XmlNode;
                if (node.Attributes["virtual"] != null)
                {
                    cubeNodes.Add(node);
                }
            }

            return cubeNodes;
        }

        /// <summary>
        /// Creates a cube at the end of the cubes element. A virtual cube gets only its name;
        /// otherwise the name is "&lt;cubeName&gt;.&lt;nameModifier&gt; Extension" and it gets
        /// bia-cube, visible false, fact and empty factcatalog and factschema, the attributes
        /// ConfigureExtensionMeasures and AddCubeUsages later search on. Called here with isVirtual
        /// false.
        /// </summary>
        private XmlNode AddCubeNode(string cubeName, string factTable, string nameModifier, bool isVirtual)
        {
            XmlNode newCube = null;
            XmlNode cubes = dataModel.SelectSingleNode("analysisDatabase/cubes");

            newCube = dataModel.CreateElement("cube");
            XmlAttribute nameAttribute = dataModel.CreateAttribute("name");
            nameAttribute.Value = isVirtual ? cubeName : cubeName + "." + nameModifier + " Extension";
            newCube.Attributes.Append(nameAttribute);

            if (!isVirtual)
            {
                XmlAttribute biaCubeAttribute = dataModel.CreateAttribute("bia-cube");
                biaCubeAttribute.Value = cubeName;
                newCube.Attributes.Append(biaCubeAttribute);

                XmlAttribute visibleAttribute = dataModel.CreateAttribute("visible");
                visibleAttribute.Value = "false";
                newCube.Attributes.Append(visibleAttribute);

                XmlAttribute factNameAttribute = dataModel.CreateAttribute("fact");
                factNameAttribute.Value = factTable;
                newCube.Attributes.Append(factNameAttribute);

                XmlAttribute factNameCatalogAttribute = dataModel.CreateAttribute("factcatalog");
                factNameCatalogAttribute.Value = "";
                newCube.Attributes.Append(factNameCatalogAttribute);

                XmlAttribute factSchemaAttribute = dataModel.CreateAttribute("factschema");
                factSchemaAttribute.Value = "";
                newCube.Attributes.Append(factSchemaAttribute);
            }

            cubes.AppendChild(newCube);

            return newCube;
        }

        /// <summary>
        /// Virtual measures are bare name references inside a cube binding; non-virtual ones carry
        /// the column as text plus visible, lastmodified, aggregate, datatype, format and an
        /// optional displayfolder.
        /// </summary>
        private void AddMeasureNode(XmlNode cubeNode, ExtensionSelectedMeasure measure, bool isVirtual)
        {
            XmlNode measureNode = dataModel.CreateElement("measure");
            cubeNode.AppendChild(measureNode);

            XmlAttribute nameAttribute = dataModel.CreateAttribute("name");
            nameAttribute.Value = measure.Name;
            measureNode.Attributes.Append(nameAttribute);

            // <measure name="Item Cost Amount" datatype="float" format="#,0,,.00 M" aggregate="sum" displayfolder="Folder">Amount</measure>

            if (!isVirtual)
            {
                measureNode.InnerText = measure.DSVColumn;


                XmlAttribute visibleAttribute = dataModel.CreateAttribute("visible");
                // bool.ToString gives True or False, lowered to true or false.
                visibleAttribute.Value = measure.Visible.ToString().ToLower();
                measureNode.Attributes.Append(visibleAttribute);

                XmlAttribute modifiedAttribute = dataModel.CreateAttribute("lastmodified");
                modifiedAttribute.Value = modified;
                measureNode.Attributes.Append(modifiedAttribute);

                XmlAttribute aggregateAttribute = dataModel.CreateAttribute("aggregate");
                // Uses the case-sensitive string mapper GetAggregationFunction, not
                // GetAggregateFunction; DISTINCT gives distinctcount while distinct falls back to
                // sum.
                aggregateAttribute.Value = this.GetAggregationFunction(measure.Function);
                measureNode.Attributes.Append(aggregateAttribute);

                XmlAttribute dataTypeAttribute = dataModel.CreateAttribute("datatype");
                // The data type comes from the warehouse: the source table is found by its DB
                // table name, the column by measure.DSVColumn, and its type is mapped by
                // GetMeasureDataType.
                Core.DW.IDWTable dsvTableInDWH = DatawarehouseFactory.Instance.Datawarehouse.FindTable(measure.SourceTable.DSVTable.DBTableName);
                var dataColumn = dsvTableInDWH.FindColumn(measure.DSVColumn);
                dataTypeAttribute.Value = this.GetMeasureDataType(dataColumn.DataType);
                measureNode.Attributes.Append(dataTypeAttribute);

                XmlAttribute formatStringAttribute = dataModel.CreateAttribute("format");
                formatStringAttribute.Value = measure.FormatString;
                measureNode.Attributes.Append(formatStringAttribute);

                if (measure.DisplayFolder != null)
                {
                    XmlAttribute displayPathAttribute = dataModel.CreateAttribute("displayfolder");
                    displayPathAttribute.Value = measure.DisplayFolder.Name;
                    measureNode.Attributes.Append(displayPathAttribute);
                }
            }

            cubeNode.AppendChild(measureNode);

        }

        /// <summary>
        /// Writes a calculation whose text is the expression transformed for the in-memory model,
        /// with empty datatype and datasize, the calculation's format, visible always true and
        /// displayfolder only when a folder is set. It is appended to whatever cube node is passed,
        /// here the virtual cube.
        /// </summary>
        private void AddCalculationNode(XmlNode cubeNode, UserDefinedCalculation calculation)
        {
            XmlNode calcNode = dataModel.CreateElement("calculation");
            calcNode.InnerText = calculation.GetTransformedInMemoryExpression();

            XmlAttribute messageNode = dataModel.CreateAttribute("name");
            messageNode.Value = calculation.Name;
            calcNode.Attributes.Append(messageNode);

            //<calculation name="This Measure" datatype="float" datasize="" format="currency" description="" visible="true" 
            // displayfolder="This Folder Is A RENAMED Folder" dimension="Item">
            //			([Test Measure1] + [Test Measure 2])
            //		</calculation>

            XmlAttribute dataTypeNode = dataModel.CreateAttribute("datatype");
            dataTypeNode.Value = "";
            calcNode.Attributes.Append(dataTypeNode);

            XmlAttribute dataSizeNode = dataModel.CreateAttribute("datasize");
            dataSizeNode.Value = "";
            calcNode.Attributes.Append(dataSizeNode);

            XmlAttribute formatStringNode = dataModel.CreateAttribute("format");
            formatStringNode.Value = calculation.FormatString;
            calcNode.Attributes.Append(formatStringNode);

            XmlAttribute visibleNode = dataModel.CreateAttribute("visible");
            visibleNode.Value = "true";
            calcNode.Attributes.Append(visibleNode);

            if (calculation.DisplayFolder != null)
            {
                XmlAttribute displayPathNode = dataModel.CreateAttribute("displayfolder");
                displayPathNode.Value = calculation.DisplayFolder.Name;
                calcNode.Attributes.Append(displayPathNode);
            }

            cubeNode.AppendChild(calcNode);

        }


        /// <summary>
        /// Appends a cube with name and virtual="virtual" to the cubes element, then gives it
        /// non-shared references to every company dimension; no fact table is passed, so no company
        /// join is added.
        /// </summary>
        private XmlNode AddVirtualCubeNode(string cubeName)
        {
            XmlNode newCube = null;
            XmlNode cubes = dataModel.SelectSingleNode("analysisDatabase/cubes");

            newCube = dataModel.CreateElement("cube");
            XmlAttribute nameAttribute = cubes.OwnerDocument.CreateAttribute("name");
            nameAttribute.Value = cubeName;
            newCube.Attributes.Append(nameAttribute);

            XmlAttribute virtualAttribute = cubes.OwnerDocument.CreateAttribute("virtual");
            virtualAttribute.Value = "virtual";
            newCube.Attributes.Append(virtualAttribute);

            cubes.AppendChild(newCube);


            // add dimensions
            AddCompanyDimension(null, newCube, false);

            return newCube;
        }


        /// <summary>
        /// Get function and convert to InMemory Function
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        private string GetAggregationFunction(string function)
        {
            // Exact, case-sensitive match on upper-case names; any other value, including null or
            // lower case, maps to sum. Example: ROWCOUNT gives count, Avg gives sum.
            switch (function)
            {
                case "SUM":
                    return "sum";
                case "AVG":
                    return "avg";
                case "MAX":
                    return "max";
                case "MIN":
                    return "min";
                case "DISTINCT":
                    return "distinctcount";
                case "ROWCOUNT":
                    return "count";
                default:
                    return "sum";
            }
        }

        /// <summary>
        /// Maps warehouse type names to in-memory data types: decimal, numeric, float and currency
        /// become float, bigint int64, int and tinyint integer, and datetime stays datetime.
        /// Anything else, such as smallint or varchar, yields UNKNOWN; matching is case-sensitive.
        /// </summary>
        private string GetMeasureDataType(string dataType)
        {
            switch (dataType)
            {
                case "decimal":
                case "numeric":
                case "float":
                case "currency":
                    return "float";
                case "datetime":
                    return "datetime";
                case "bigint":
                    return "int64";
                case "int":
                case "tinyint":
                    return "integer";
                default:
                    return "UNKNOWN";
            }
        }

        #endregion

        #region AddEnumColumn
        /// <summary>
        /// Builds a string column that turns enum ids into their texts, named "dsvEnumText" plus
        /// the source column's DbColumnName extended property. The expression has one when per enum
        /// item and else 'n/a'; for column STATUS with items 1 Open and 2 Closed it reads "case
        /// when STATUS = 1 then 'Open' when STATUS = 2 then 'Closed' else 'n/a' end". The returned
        /// DataItem is always WChar with size 100.
        /// </summary>
        private DataItem AddEnumColumn(DataSourceView dsv, DataTable table, DataColumn column, EnumContainer enums)
        {
            DataColumn enumTextColumn;
            String targetName;

            targetName = "dsvEnumText" + column.ExtendedProperties["DbColumnName"].ToString();
            string enumCase = "case";
            //search enums.. build case..when statement
            foreach (EnumItem e in enums)
            {
                enumCase += " when " + column.ExtendedProperties["DbColumnName"].ToString() + " = " + e.id.ToString() + " then '" + e.value + "'";
            }
            enumCase += " else 'n/a' end";

            // An existing column with the target name is reused unchanged, so the expression just
            // built only takes effect when the column is new.
            enumTextColumn = findDSVTableColumn(table, targetName);
            if (enumTextColumn == null)
            {

                enumTextColumn = new DataColumn();
                // The expression is stored as an extended property rather than as
                // DataColumn.Expression, so the DataTable itself does not evaluate it.
                enumTextColumn.ExtendedProperties.Add("ComputedColumnExpression", enumCase);
                enumTextColumn.DataType = typeof(String);
                enumTextColumn.MaxLength = 100;
                enumTextColumn.ColumnName = targetName;
                table.Columns.Add(enumTextColumn);
            }

            DataItem newDataItem = new DataItem(table.TableName, targetName);
            newDataItem.DataType = OleDbType.WChar;
            newDataItem.DataSize = 100;

            return newDataItem;
        }// end addEnumColumn

        // returns the column with the given name, or null if the table does not contain it
        private DataColumn findDSVTableColumn(DataTable table, String columnName)
        {
            // Linear scan with ordinal, case-sensitive comparison; the first match ends the loop.
            DataColumn returnValue = null;
            foreach (DataColumn c in table.Columns)
            {
                if (columnName == c.ColumnName)
                {
                    returnValue = c;
                    break;
                }
            }
            return returnValue;
        }

        // code to add company relation to fact table and company dimensions to a cube

        private void AddCompanyDimension(string factTable, XmlNode addToNode, bool isShared)
        {
            // if fact table is specified - add company relation to fact table as well
            if (!string.IsNullOrEmpty(factTable))
            {
                // With a fact table name, its tablerelations node is looked up; if that node is
                // missing nothing is joined, which is why the extension DSV tables must be written
                // before measures are configured.
                XmlNode factTableNode = dataModel.SelectSingleNode("analysisDatabase/tablerelations/table[@name='" + factTable + "']");
                if (factTableNode != null)
                {
                    // here we need to add company relation if this has not been added already as part of the table duplication
                    XmlNode joinNode = factTableNode.SelectSingleNode("join[@detailtable='" + AcceleratorRegistry.Instance.CompanyTableName + "']");
                    // A join to the company table is added only if the fact table has none yet; it
                    // pairs CompanyIdColumnName with the same-named column on the company side.
                    if (joinNode == null)
                    {
                        joinNode = dataModel.CreateElement("join");
                        XmlAttribute relationTableAttribute = dataModel.CreateAttribute("detailtable");
                        relationTableAttribute.Value = AcceleratorRegistry.Instance.CompanyTableName;
                        joinNode.Attributes.Append(relationTableAttribute);

                        XmlAttribute visibleAttribute = dataModel.CreateAttribute("lastmodified");
                        visibleAttribute.Value = modified;
                        joinNode.Attributes.Append(visibleAttribute);

                        XmlAttribute catalogAttribute = dataModel.CreateAttribute("detailcatalog");
                        catalogAttribute.Value = "";
                        joinNode.Attributes.Append(catalogAttribute);

                        XmlAttribute schemaAttribute = dataModel.CreateAttribute("detailschema");
                        schemaAttribute.Value = "";
                        joinNode.Attributes.Append(schemaAttribute);

                        factTableNode.AppendChild(joinNode);


                        XmlNode joinColumnNode = dataModel.CreateElement("joincolumn");
                        XmlAttribute masterColumnAttribute = dataModel.CreateAttribute("master");
                        masterColumnAttribute.Value = AcceleratorRegistry.Instance.CompanyIdColumnName;
                        joinColumnNode.Attributes.Append(masterColumnAttribute);
                        XmlAttribute detailColumnAttribute = dataModel.CreateAttribute("detail");
                        detailColumnAttribute.Value = AcceleratorRegistry.Instance.CompanyIdColumnName;
                        joinColumnNode.Attributes.Append(detailColumnAttribute);

                        joinNode.AppendChild(joinColumnNode);
                    }
                }
            }

            // Add Dimension Nodes
            foreach (XmlNode existingDimNodeToCopy in dataModel.SelectNodes("analysisDatabase/shareddimensions/dimension[@bia-dimension='" + AcceleratorRegistry.Instance.CompanyDimensionName + "']"))
            {
                // <dimension name="Company.Company" bia-dimension="Company" bia-element="Company"
                XmlNode newDimNode = dataModel.CreateElement("dimension");

                // Each shared dimension whose bia-dimension is the company dimension name gets one
                // reference copying name, bia-dimension and bia-element. Nothing checks for an
                // existing reference, so each call appends a full set to addToNode.
                XmlAttribute nameAttribute = dataModel.CreateAttribute("name");
                nameAttribute.Value = existingDimNodeToCopy.Attributes["name"].Value.ToString();
                newDimNode.Attributes.Append(nameAttribute);

                XmlAttribute biaDimensionAttribute = dataModel.CreateAttribute("bia-dimension");
                biaDimensionAttribute.Value = existingDimNodeToCopy.Attributes["bia-dimension"].Value.ToString();
                newDimNode.Attributes.Append(biaDimensionAttribute);

                XmlAttribute biaElementAttribute = dataModel.CreateAttribute("bia-element");
                biaElementAttribute.Value = existingDimNodeToCopy.Attributes["bia-element"].Value.ToString();
                newDimNode.Attributes.Append(biaElementAttribute);

                // Extension fact cubes pass true and get shared="shared"; the virtual cube call
                // passes false.
                if (isShared)
                {
                    XmlAttribute sharedAttribute = dataModel.CreateAttribute("shared");
                    sharedAttribute.Value = "shared";
                    newDimNode.Attributes.Append(sharedAttribute);
                }

                // add to end of cube dimension
                addToNode.AppendChild(newDimNode);
            }
        }

        /// <summary>
        /// helper function checking whether table exists in the table set, if yes, nothing happens, if no, it is added
        /// </summary>
        /// <param name="table"></param>
        public void EnsureDSVTable(DSVTable table)
        {
            // Presence is decided by DBTableName alone; when a table with that name is already
            // held, the argument is dropped even if its other fields differ.
            bool exists = false;

            foreach (DSVTable workingtable in SDEModelRepository.Instance.DSVTables)
            {
                if (workingtable.DBTableName == table.DBTableName)
                {
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                SDEModelRepository.Instance.DSVTables.Add(table);
            }
        }

        public void EnsureDSVRelation(DSVRelationship relation)
        {
            bool exists = false;
            foreach (DSVRelationship workingRel in SDEModelRepository.Instance.DSVRelations)
            {
                // Relations are equal when source, destination, key count and every key pair by
                // position match; the same keys in another order count as different, so [A, B] and
                // [B, A] are two relations.
                if (workingRel.SourceTable == relation.SourceTable && workingRel.DestinationTable == relation.DestinationTable && workingRel.SourceKeys.Count == relation.SourceKeys.Count)
                {
                    int index = 0;
                    bool equal = true;
                    // Stops at the first differing pair.
                    while (index < workingRel.SourceKeys.Count && equal != false)
                    {
                        if (workingRel.SourceKeys[index] != relation.SourceKeys[index] || workingRel.DestinationKeys[index] != relation.DestinationKeys[index]) equal = false;
                        index++;
                    }

                    if (equal)
                    {
                        exists = true;
                        break;
                    }
                }
            }

            if (!exists)
            {
                // Added to the shared repository list, which ConfigureExtensionDSV later reads to
                // write joins.
                SDEModelRepository.Instance.DSVRelations.Add(relation);
            }
        }
        #endregion
    }
}
