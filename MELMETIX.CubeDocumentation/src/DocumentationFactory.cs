/*
 * Builds an in-memory documentation model of analysis cubes. It reads either an XMLA full-database
 * create script or, when a data model file name is given, a relational analysisDatabase XML file.
 * The constructor picks the mode and file paths, Load parses the file and fills the cube list, and
 * SaveToXml then writes the cubes and any transformations under a supplied XML node. Each cube is
 * loaded in a fixed order: dimensions, then measure groups with their measures, then calculations,
 * whose referenced measures are finally mapped to measure groups. The namespace manager and the
 * loaded data model document are fields shared by all the loaders, and names pass through
 * Translator as each element is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;

namespace MELMETIX.CubeDocumentation
{
    /// <summary>
    /// Holds the parse state for one input. Load adds to the same cube list each time it runs, so a
    /// second call adds every cube again.
    /// </summary>
    public class DocumentationFactory
    {
        #region "Properties"

        /// <summary>
        /// Cubes in load order. The constructor creates it empty and LoadCubeDatabase appends to
        /// it.
        /// </summary>
        private List<DocumentationCube> cubes;
        /// <summary>
        /// Exposes the list itself, so a caller who changes it also changes what SaveToXml writes.
        /// </summary>
        public List<DocumentationCube> Cubes
        {
            get { return cubes; }
            set { cubes = value; }
        }

        /// <summary>
        /// Linear search that returns the first cube whose Name equals the given name exactly
        /// (case-sensitive). Returns null when nothing matches or the list is empty. The found flag
        /// stops the loop at the first hit.
        /// </summary>
        private DocumentationCube FindCube(string name)
        {
            DocumentationCube result = null;
            bool found = false;
            for (int i = 0; !found && i < cubes.Count; i++)
            {
                if (cubes[i].Name == name)
                {
                    found = true;
                    result = cubes[i];
                }
            }
            return result;
        }

        #endregion

        #region "Methods"
        /// <summary>
        /// Maps the xmla prefix to the script's root namespace. It is set only in the XMLA branch
        /// of LoadCubes, and every xmla: XPath below needs it set before LoadCubeDatabase runs.
        /// </summary>
        private XmlNamespaceManager nsmgr;
        /// <summary>
        /// Holds either the caller's script path or a fixed file name in the temp folder when none
        /// was given.
        /// </summary>
        private String XmlaFileName = null;
        private String DataModelFileName = null;
        private String languageCode = null;
        /// <summary>
        /// Only its emptiness is checked. When it is empty, relational dimensions and single-level
        /// attributes keep their raw names instead of being translated.
        /// </summary>
        private String MetaDataFileName = null;
        /// <summary>
        /// Caller options read during loading (hidden elements, expression cleanup) and handed to
        /// every Translator call.
        /// </summary>
        private DocumentationWriterInput docWriterInfo = null;
        /// <summary>
        /// True when the constructor fell back to the temp file. LoadCubes then deletes that file
        /// after a successful XMLA load.
        /// </summary>
        bool DeleteFileOnCompletion = false;
        private String MetaDataConnectionName = null;

        /// <summary>
        /// Selects the relational branch in LoadCubes and LoadCubeDatabase. It is set whenever a
        /// data model file name is supplied, even if an XMLA path was also given.
        /// </summary>
        private Boolean IsRelationalDataModel = false;
        /// <summary>
        /// The loaded relational model. The relational measure, measure-group and dimension loaders
        /// query it from its root by cube or dimension name.
        /// </summary>
        private XmlDocument DataModelDocument = null;

        /// <summary>
        /// Only records settings and decides the mode; no file is opened until Load. A null or
        /// empty XMLAFileName points the script path at TmpXmla.xmla in the temp folder and marks
        /// that file for deletion after loading.
        /// </summary>
        public DocumentationFactory(DocumentationWriterInput input)
        {
            if (string.IsNullOrEmpty(input.XMLAFileName))
            {
                DeleteFileOnCompletion = true;
            }

            // Path.GetTempPath ends with a directory separator, so plain concatenation yields a
            // file inside the temp folder.
            XmlaFileName = string.IsNullOrEmpty(input.XMLAFileName) ? Path.GetTempPath() + "TmpXmla.xmla" : input.XMLAFileName;
            languageCode = input.MetaDataLanguageCode;
            MetaDataConnectionName = input.MetaDataConnectionName;
            Transformations = input.Transformations;
            MetaDataFileName = input.MetaDataFileName;
            docWriterInfo = input;
            cubes = new List<DocumentationCube>();
            DataModelFileName = input.DataModelFileName;

            // A data model file switches loading to the relational format. The XMLA path is still
            // stored but is never read in that mode.
            if (!string.IsNullOrEmpty(input.DataModelFileName))
            {
                IsRelationalDataModel = true;
            }
        }

        /// <summary>
        /// Writes a cubes element with one child per cube through each cube's own SaveToXml, then a
        /// transformations element. The transformations element is added only when the list has
        /// entries. Cubes stays empty until Load runs or the Cubes property is set, so calling this
        /// first writes an empty cubes element.
        /// </summary>
        public void SaveToXml(XmlNode sourceNode)
        {
            // Elements are created through sourceNode.OwnerDocument. sourceNode must therefore be
            // a node inside a document, not the XmlDocument itself, whose OwnerDocument is null.
            var cubesNode = sourceNode.OwnerDocument.CreateElement("cubes");
            sourceNode.AppendChild(cubesNode);
            foreach (DocumentationCube cube in cubes)
            {
                cube.SaveToXml(cubesNode);
            }
            // A null or empty list writes no transformations element at all, rather than an empty
            // one.
            if (Transformations != null && Transformations.Count > 0)
            {
                var transformationsNode = sourceNode.OwnerDocument.CreateElement("transformations");
                sourceNode.AppendChild(transformationsNode);
                foreach (DocumentationTransformation sql in Transformations)
                {
                    sql.SaveToXml(transformationsNode);
                }
            }
        }
        /// <summary>
        /// Copied from the input in the constructor and read only by SaveToXml.
        /// </summary>
        List<DocumentationTransformation> Transformations;
        /// <summary>
        /// Public entry point for parsing; all the work happens in LoadCubes.
        /// </summary>
        public void Load()
        {
            LoadCubes();
        }

        /// <summary>
        /// Finds the first lowercase "from " (case-sensitive, so FROM gives ""). It then scans
        /// forward until a space or carriage return outside quotes, or until the last character.
        /// The scanned span goes to ExtractTableNameFromADOName, which keeps the last quoted part.
        /// Example with [ and ]: "select * from [dbo].[Sales] where x" gives the span [dbo].[Sales]
        /// and the result Sales.
        /// </summary>
        protected string ExtractTableNameFromSQL(string SQL, char QuoteBegin, char QuoteEnd)
        {
            string tableName = "";
            int endOfFromPos = SQL.IndexOf("from ");
            if (endOfFromPos != -1)
            {

                endOfFromPos = endOfFromPos + 5;
                int endOfTableName = endOfFromPos;
                // Tracks whether the scan is between QuoteBegin and QuoteEnd, so spaces inside a
                // quoted name do not end it.
                bool isInQuote = false;
                while (true)
                {
                    //ongoing quote
                    if (isInQuote)
                    {
                        //at end of qoute
                        if (SQL[endOfTableName] == QuoteEnd)
                        {
                            isInQuote = false;
                        }
                    }
                    else if (SQL[endOfTableName] == QuoteBegin)
                    {
                        isInQuote = true;
                    }
                    else if (SQL[endOfTableName] == ' ' || SQL[endOfTableName] == '\r')
                    {
                        // Steps back off the space so the span ends on the last character of the
                        // name.
                        endOfTableName--;
                        break;
                    }

                    // Stops at the final character, so a name that ends the statement is included
                    // whole.
                    if (endOfTableName == SQL.Length - 1)
                    {
                        break;
                    }

                    endOfTableName++;
                }

                // The length is end minus start plus one because endOfTableName points at the last
                // character of the name, not past it.
                tableName = ExtractTableNameFromADOName(SQL.Substring(endOfFromPos, endOfTableName - endOfFromPos + 1), QuoteBegin.ToString(), QuoteEnd.ToString());
            }
            return tableName;
        }

        /// <summary>
        /// Returns everything after the first lowercase "where " with all square brackets removed,
        /// or "" when it is absent. For example, "select a from t where [x] = 1" gives "x = 1". The
        /// match is case-sensitive and takes the rest of the string, including any later clauses.
        /// </summary>
        protected string ExtractWhereClauseFromSQL(string SQL)
        {
            string whereClause = "";
            int startOfWherePos = SQL.IndexOf("where ");
            if (startOfWherePos != -1)
            {
                whereClause = SQL.Substring(startOfWherePos + 6);
                whereClause = whereClause.Replace("[", "");
                whereClause = whereClause.Replace("]", "");
            }
            return whereClause;
        }

        /// <summary>
        /// Returns the text inside the last QuoteBegin…QuoteEnd pair, or the input unchanged when
        /// no pair is found. [dbo].[Sales] yields Sales, and Sales stays Sales.
        /// </summary>
        protected string ExtractTableNameFromADOName(string ADOName, string QuoteBegin, string QuoteEnd)
        {
            string tableName = ADOName;
            // An opening bracket is special in a regular expression, so it is escaped before the
            // pattern is built. A lone closing bracket outside a character class is taken
            // literally by .NET.
            QuoteBegin = QuoteBegin.Replace("[", "\\[");
            QuoteEnd = QuoteEnd.Replace("[", "\\[");

            var r = new Regex(QuoteBegin + "(.+?)" + QuoteEnd);
            // Each match overwrites tableName, so the final quoted segment wins.
            for (Match qmatch = r.Match(ADOName); qmatch.Success; qmatch = qmatch.NextMatch())
            {
                tableName = qmatch.Groups[1].Value;
            }
            return tableName;
        }

        /// <summary>
        /// Reads the input file, checks its root shape and passes the database node to
        /// LoadCubeDatabase. A wrong shape throws before any cube is added.
        /// </summary>
        private void LoadCubes()
        {
            if (IsRelationalDataModel)
            {
                DataModelDocument = new XmlDocument();
                // The third argument lets StreamReader honour a byte order mark instead of
                // Encoding.Default.
                using (StreamReader sr = new StreamReader(DataModelFileName, Encoding.Default, true))
                    DataModelDocument.Load(sr);

                // Relational files must have analysisDatabase as the document element. nsmgr is
                // still null at this point, so the path uses no prefixes.
                XmlNode databaseNode = DataModelDocument.SelectSingleNode("analysisDatabase", nsmgr);
                if (databaseNode == null)
                {
                    throw new Exception("Invalid or unsupported Datamodel.");
                }
                LoadCubeDatabase(databaseNode);
            }
            else
            {
                XmlDocument aDocument = new XmlDocument();
                using (StreamReader sr = new StreamReader(XmlaFileName, Encoding.Default, true))
                    aDocument.Load(sr);

                // The prefix is bound to whatever namespace the root element carries, so the xmla:
                // paths follow that namespace URI.
                nsmgr = new XmlNamespaceManager(aDocument.NameTable);
                nsmgr.AddNamespace("xmla", aDocument.DocumentElement.NamespaceURI);

                // Only a Create command wrapping a full Database definition is accepted; any other
                // script shape throws.
                XmlNode databaseNode = aDocument.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database", nsmgr);
                if (databaseNode == null)
                {
                    throw new Exception("Invalid or unsupported xmla script format. Only full database scripts are supported");
                }
                LoadCubeDatabase(databaseNode);
                // Deletion happens only after the whole database has loaded. If parsing throws,
                // the temp file is left in place.
                if (DeleteFileOnCompletion)
                {
                    File.Delete(XmlaFileName);
                }
            }
        }

        /// <summary>
        /// Creates one DocumentationCube per cube node and adds it to cubes before filling it. Each
        /// cube then loads its parts in order: dimensions, then measure groups (their dimension
        /// lists are looked up on the cube by ID), then calculations, whose rewriting looks up
        /// measures. Measure-group resolution of calculations runs last because it needs both
        /// MeasureGroups and Calculations assigned.
        /// </summary>
        private void LoadCubeDatabase(XmlNode databaseNode)
        {
            if (IsRelationalDataModel)
            {
                // Only cubes marked virtual='virtual' are documented. Their dimension children
                // become dimensions and their nested cube children become measure groups.
                XmlNodeList cubeNodes = databaseNode.SelectNodes("cubes/cube[@virtual='virtual']");
                foreach (XmlNode cubeNode in cubeNodes)
                {
                    DocumentationCube cube = new DocumentationCube();
                    cube.IncludeHiddenElements = docWriterInfo.DisplayHiddenElements;
                    cubes.Add(cube);
                    // A name attribute is required on each virtual cube.
                    cube.Name = cubeNode.Attributes["name"].Value;
                    cube.TranslatedName = Translator.TranslateCubeMetaDataElement(cube.Name, MetaDataElementType.Cube, docWriterInfo);
                    cube.Description = "";
                    // The relational model carries no cube description or visibility here, so
                    // fixed defaults are used.
                    cube.Visible = true;

                    XmlNodeList dimensionNodes = cubeNode.SelectNodes("dimension");

                    // Each nested cube element names a top-level cube, which the measure-group
                    // loaders look up by that name.
                    XmlNodeList measureGroupNodes = cubeNode.SelectNodes("cube");


                    cube.Dimensions = LoadRelationalModelDimensions(cube.Name, dimensionNodes);

                    cube.MeasureGroups = LoadRelationalModelMeasureGroups(measureGroupNodes, cube);

                    //Load calculations
                    cube.Calculations = LoadRelationalCalculations(cubeNode, cube);
                    // Runs after Calculations is assigned, so references to other calculations can
                    // be followed through cube.FindCalculation.
                    foreach (DocumentationCalculation calc in cube.Calculations)
                    {
                        ResolveCalculationMeasureGroups(cube, calc, calc.ReferencedMeasuresAndCalculations);
                    }
                }
            }
            else
            {

                // XMLA branch: each Cube element supplies a required Name, an optional Description
                // and a Visible flag. A missing Visible flag means visible, and the text
                // comparison ignores case.
                XmlNodeList cubeNodes = databaseNode.SelectNodes("xmla:Cubes/xmla:Cube", nsmgr);
                foreach (XmlNode cubeNode in cubeNodes)
                {
                    string cubeName = cubeNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                    string cubeDesc = cubeNode.SelectSingleNode("xmla:Description/text()", nsmgr) != null ? cubeNode.SelectSingleNode("xmla:Description/text()", nsmgr).Value : "";
                    bool cubeVisible = cubeNode.SelectSingleNode("xmla:Visible/text()", nsmgr) != null ? cubeNode.SelectSingleNode("xmla:Visible/text()", nsmgr).Value.ToLower() == "true" : true;

                    DocumentationCube cube = new DocumentationCube();
                    cube.IncludeHiddenElements = docWriterInfo.DisplayHiddenElements;
                    cubes.Add(cube);
                    cube.Name = cubeName;
                    cube.TranslatedName = Translator.TranslateCubeMetaDataElement(cube.Name, MetaDataElementType.Cube, docWriterInfo);
                    cube.Description = CleanDescription(cubeDesc);
                    cube.Visible = cubeVisible;

                    XmlNode dimensionsNode = cubeNode.SelectSingleNode("xmla:Dimensions", nsmgr);
                    XmlNode measureGroupsNode = cubeNode.SelectSingleNode("xmla:MeasureGroups", nsmgr);

                    //Load dimensions
                    cube.Dimensions = LoadDimensions(cube.Name, dimensionsNode);

                    //Load measuregroups
                    cube.MeasureGroups = LoadMeasureGroups(measureGroupsNode, cube);

                    //Load calculations
                    XmlNode MDXCalculationsNode = cubeNode.SelectSingleNode("xmla:MdxScripts", nsmgr);
                    // Loaded after the measure groups because the expression rewrites look
                    // measures up on the cube.
                    cube.Calculations = LoadCalculations(MDXCalculationsNode, cube);
                    foreach (DocumentationCalculation calc in cube.Calculations)
                    {
                        ResolveCalculationMeasureGroups(cube, calc, calc.ReferencedMeasuresAndCalculations);
                    }
                }
            }
        }

        private List<DocumentationCalculation> LoadCalculations(XmlNode MDXCalculationsNode, DocumentationCube cube)
        {

            List<DocumentationCalculation> documentationCalulcations = new List<DocumentationCalculation>();
            if (MDXCalculationsNode != null)
            {
                XmlNodeList calculationNodes = MDXCalculationsNode.SelectNodes("xmla:MdxScript", nsmgr);
                foreach (XmlNode calculationNode in calculationNodes)
                {
                    // Every Command under every MdxScript is scanned, and each Command needs a
                    // Text element.
                    XmlNodeList calculationCmdNodes = calculationNode.SelectNodes("xmla:Commands/xmla:Command", nsmgr);
                    foreach (XmlNode commandNodes in calculationCmdNodes)
                    {
                        XmlNode textNode = commandNodes.SelectSingleNode("xmla:Text", nsmgr);
                        String tempString = textNode.InnerText;

                        for (int startIndex = 0; startIndex < tempString.Length; )
                        {
                            int findComment = tempString.IndexOf("/*");
                            if (findComment < 0)
                            {
                                break;
                            }
                            else
                            {
                                int findCommentEnd = tempString.IndexOf("*/");
                                if (findComment >= 0 && findCommentEnd >= 0 && (findComment > findCommentEnd))
                                {
                                    tempString = tempString.Remove(findCommentEnd, 2);
                                }
                                else if (findComment >= 0 && findCommentEnd > findComment)
                                {
                                    tempString = tempString.Remove(findComment, findCommentEnd - findComment + 2);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            startIndex = findComment;
                        }
                        tempString = tempString.Replace("*/", "");
                        tempString = tempString.Replace("/*", "");
                        // The name is the text in the second bracket pair, and content is the text
                        // after AS up to the first semicolon. Singleline lets a statement span
                        // lines, and the unescaped dots in the pattern match any character.
                        Regex rMDXStatements = new Regex(@"CREATE MEMBER CURRENTCUBE.\[MEASURES\].\[(?<name>.+?)\].*?AS.*?(?<content>.*?)\;", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        foreach (Match m in rMDXStatements.Matches(tempString))
                        {
                            if (m.Success)
                            {
                                String function = "";
                                String expression = "";
                                // A calculation counts as visible only when its content contains
                                // visible = 1 or visible=1, in any case. Without either it is
                                // treated as hidden.
                                Boolean calculationIsmeasure = m.Groups["content"].Value.ToLower().Contains("visible = 1");
                                if (calculationIsmeasure == false)
                                {
                                    calculationIsmeasure = m.Groups["content"].Value.ToLower().Contains("visible=1");
                                }
                                String calcName = m.Groups["name"].Value;
                                String rawContent = m.Groups["content"].Value;
                                String tempContent = rawContent;
                                if (docWriterInfo.CalculationExpressionCleanup)
                                {
                                    // These replacements are case-sensitive, so only upper-case
                                    // VISIBLE clauses are removed.
                                    tempContent = tempContent.Replace("VISIBLE = 0", "");
                                    tempContent = tempContent.Replace("VISIBLE=0", "");
                                    tempContent = tempContent.Replace("VISIBLE = 1", "");
                                    tempContent = tempContent.Replace("VISIBLE=1", "");
                                    // Removes FORMAT_STRING up to a quoted value followed by a
                                    // comma, such as FORMAT_STRING = "#,#",. The next pattern
                                    // catches the unspaced form that has no trailing comma.
                                    tempContent = Regex.Replace(tempContent, @"FORMAT_STRING.*?\""(.*?)\"",", "");
                                    tempContent = Regex.Replace(tempContent, @"FORMAT_STRING=\""(.*?)\""", "");
                                    // Removes NON_EMPTY_BEHAVIOR together with its braced list and
                                    // trailing comma.
                                    tempContent = Regex.Replace(tempContent, @"NON_EMPTY_BEHAVIOR.*?\{.*?\},", "");

                                    // Cuts each DISPLAY_FOLDER clause from the keyword through its
                                    // closing single quote, so DISPLAY_FOLDER = 'Sales' disappears
                                    // entirely. With no quote after the keyword, only the keyword
                                    // is removed. The search restarts from the beginning after
                                    // each removal.
                                    int indexOfDisplayFolder = tempContent.IndexOf("DISPLAY_FOLDER");
                                    while (indexOfDisplayFolder >= 0)
                                    {
                                        int startIndexofQuote = tempContent.IndexOf("'", indexOfDisplayFolder);
                                        if (startIndexofQuote >= 0)
                                        {
                                            int endIndexofQuote = tempContent.IndexOf("'", startIndexofQuote + 1);
                                            tempContent = tempContent.Remove(indexOfDisplayFolder, endIndexofQuote - indexOfDisplayFolder + 1);
                                        }
                                        else
                                        {
                                            tempContent = tempContent.Remove(indexOfDisplayFolder, "DISPLAY_FOLDER".Length);
                                        }
                                        indexOfDisplayFolder = tempContent.IndexOf("DISPLAY_FOLDER");
                                    }

                                    // Applies the same removal to ASSOCIATED_MEASURE_GROUP,
                                    // reusing the index variable. The value itself is read
                                    // separately from the script's CalculationProperties.
                                    indexOfDisplayFolder = tempContent.IndexOf("ASSOCIATED_MEASURE_GROUP");
                                    while (indexOfDisplayFolder >= 0)
                                    {
                                        int startIndexofQuote = tempContent.IndexOf("'", indexOfDisplayFolder);
                                        if (startIndexofQuote >= 0)
                                        {
                                            int endIndexofQuote = tempContent.IndexOf("'", startIndexofQuote + 1);
                                            tempContent = tempContent.Remove(indexOfDisplayFolder, endIndexofQuote - indexOfDisplayFolder + 1);
                                        }
                                        else
                                        {
                                            tempContent = tempContent.Remove(indexOfDisplayFolder, "ASSOCIATED_MEASURE_GROUP".Length);
                                        }
                                        indexOfDisplayFolder = tempContent.IndexOf("ASSOCIATED_MEASURE_GROUP");
                                    }
                                    // Trims the commas, spaces and line breaks left by the
                                    // removals. Example: content [Measures].[A]/[Measures].[B],
                                    // FORMAT_STRING = "#,#", VISIBLE = 1 ends as
                                    // [Measures].[A]/[Measures].[B].
                                    tempContent = tempContent.Trim(new char[] { ',', ' ', '\r', '\n' });

                                    function = "";
                                }
                                expression = tempContent;
                                DocumentationCalculation calc = new DocumentationCalculation();
                                // References are taken before any rewriting, while they still
                                // carry the [Measures]. prefix that the extractor's pattern
                                // requires.
                                calc.ReferencedMeasuresAndCalculations = ExtractReferencedMeasuresAndCalculations(calcName, expression);
                                calc.Name = calcName;
                                calc.TranslatedName = Translator.TranslateCubeMetaDataElement(cube.Name, calc.Name, MetaDataElementType.Measure, docWriterInfo);
                                calc.Visible = calculationIsmeasure;
                                calc.Function = function;
                                calc.Expression = expression;
                                // Display folder, description and associated group come from the
                                // script's CalculationProperties by calculation name. Each is null
                                // when no property matches.
                                calc.DisplayFolder = CalculationDisplayFolder(calculationNode, calcName);
                                calc.Description = CalculationDescription(calculationNode, calcName);
                                calc.AssociatedMeasureGroup = AssociatedMeasureGroup(calculationNode, calcName);

                                //apply Rules
                                String expr = string.Empty;
                                String fun = function;
                                if (docWriterInfo.CalculationExpressionCleanup)
                                {
                                    // ApplyRules always returns true, so every visible calculation
                                    // goes through the rewrite chain. The order matters:
                                    // ReplaceMeasures first turns [Measures].[X] into [X], then
                                    // function wrappers are unwrapped, and then three-part
                                    // references are mapped to source columns.
                                    if (calculationIsmeasure == true && ApplyRules(expression, out expr, out fun) == true)
                                    {
                                        calc.ModifiedExpression = ReplaceMeasures(expr, cube, 0);
                                        calc.ModifiedExpression = ReplaceFunctionElements(calc.ModifiedExpression, cube);
                                        calc.ModifiedExpression = ReplaceDimensions(calc.ModifiedExpression, cube, 0);
                                    }
                                    else
                                    {
                                        // For hidden calculations expr is still empty because
                                        // ApplyRules was skipped, so the fallback below restores
                                        // the cleaned expression.
                                        calc.ModifiedExpression = expr;
                                    }

                                    // A function label from ApplyRules (End Balance or YTD)
                                    // replaces the empty default.
                                    if (!string.IsNullOrEmpty(fun))
                                    {
                                        calc.Function = fun;

                                    }
                                    // This fallback also covers rules that empty the expression,
                                    // such as the End Balance form when it has no [Measures]
                                    // reference.
                                    if (string.IsNullOrEmpty(calc.ModifiedExpression))
                                    {
                                        calc.ModifiedExpression = calc.Expression;
                                    }
                                }
                                else
                                {
                                    // Without cleanup, the raw content is kept for both
                                    // expressions. The rules and rewrites never run and Function
                                    // stays empty.
                                    calc.Expression = rawContent;
                                    calc.ModifiedExpression = rawContent;
                                }
                                documentationCalulcations.Add(calc);
                            }
                        }
                    }
                }
            }

            // Translation runs after every calculation is parsed, so an expression can name a
            // calculation defined later in the script. Hidden calculations are skipped unless
            // hidden elements are displayed.
            foreach (DocumentationCalculation calculation in documentationCalulcations)
            {
                if (calculation.Visible || docWriterInfo.DisplayHiddenElements)
                {
                    calculation.ModifiedExpression = TranslateCalculationExpression(0, cube, calculation.ModifiedExpression, documentationCalulcations);
                }
            }

            return documentationCalulcations;
        }

        /// <summary>
        /// Builds one calculation per direct calculation child of the virtual cube. The name and
        /// visible attributes are required, and visible counts only when it is true in any case.
        /// displayfolder is optional, and the expression is the element text. References are every
        /// bracketed name, and ModifiedExpression is the expression with its coalesce wrappers
        /// removed. Names inside the expression are not translated here.
        /// </summary>
        private List<DocumentationCalculation> LoadRelationalCalculations(XmlNode virtualCubeNode, DocumentationCube cube)
        {

            List<DocumentationCalculation> documentationCalulcations = new List<DocumentationCalculation>();

            XmlNodeList calculationNodes = virtualCubeNode.SelectNodes("calculation");
            foreach (XmlNode calculationNode in calculationNodes)
            {
                DocumentationCalculation calc = new DocumentationCalculation();
                calc.Name = calculationNode.Attributes["name"].Value;
                calc.Function = "";
                calc.Expression = calculationNode.InnerText;
                calc.ModifiedExpression = calc.Expression;
                calc.ReferencedMeasuresAndCalculations = ExtractReferencedMeasuresAndCalculationsRelational(calc.Name, calc.Expression);
                calc.TranslatedName = Translator.TranslateCubeMetaDataElement(cube.Name, calc.Name, MetaDataElementType.Measure, docWriterInfo);
                calc.Visible = calculationNode.Attributes["visible"].Value.ToLower() == "true" ? true : false;
                calc.Function = "";
                calc.DisplayFolder = calculationNode.Attributes["displayfolder"] != null ? calculationNode.Attributes["displayfolder"].Value : "";
                calc.Description = "";
                calc.AssociatedMeasureGroup = "";

                documentationCalulcations.Add(calc);
            }

            // Overwrites the copy set above with the coalesce-free form.
            foreach (DocumentationCalculation calculation in documentationCalulcations)
            {
                calculation.ModifiedExpression = ReplaceRelationalFunctionElements(calculation.Expression);
            }

            return documentationCalulcations;
        }

        /// <summary>
        /// Removes every coalesce( opener (any case) and every ,0) closer, turning
        /// coalesce([Sales],0) into [Sales]. It acts only when coalesce( occurs, and then removes
        /// ,0) anywhere in the string, not just inside a coalesce.
        /// </summary>
        private string ReplaceRelationalFunctionElements(string expression)
        {
            if (expression.ToLower().Contains("coalesce("))
            {
                expression = Regex.Replace(expression, @"coalesce\(", "", RegexOptions.IgnoreCase);
                expression = expression.Replace(",0)", "");
            }

            return expression;
        }

        /// <summary>
        /// Rewrites bracketed names one at a time from startIndex. The first [name] found is looked
        /// up as a measure, then as a calculation in the passed list, then as a dimension, and is
        /// replaced by [translated name]; an unmatched name is rewritten unchanged. It then
        /// recurses from just past the inserted text, so translated names are not scanned again.
        /// Example: with Sales translated to Umsatz, [Sales]/[Qty] becomes [Umsatz]/[Qty] and the
        /// next search starts at index 8.
        /// </summary>
        private string TranslateCalculationExpression(int startIndex, DocumentationCube cube, string expression, List<DocumentationCalculation> calculations)
        {
            Match m = Regex.Match(expression.Substring(startIndex), @"\[(.+?)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            if (m.Groups.Count > 1)
            {
                // The group index is relative to the substring, so startIndex is added back. The
                // +1 and −2 strip the brackets.
                String toTranslate = expression.Substring(m.Groups[0].Index + 1 + startIndex, m.Groups[0].Length - 2);
                String translated = toTranslate;
                DocumentationMeasure foundMeasure = cube.FindMeasure(toTranslate);
                if (foundMeasure != null)
                {
                    translated = foundMeasure.TranslatedName;
                }
                else
                {
                    // Calculations are matched case-insensitively in the passed list. Measures and
                    // dimensions go through the cube's own finders.
                    DocumentationCalculation foundCalc = calculations.FirstOrDefault(s => s.Name.Equals(toTranslate, StringComparison.InvariantCultureIgnoreCase));
                    if (foundCalc != null)
                    {
                        translated = foundCalc.TranslatedName;
                    }
                    else
                    {
                        DocumentationDimension foundDimension = cube.FindDimension(toTranslate);
                        if (foundDimension != null)
                        {
                            translated = foundDimension.TranslatedName;
                        }
                    }
                }

                translated = "[" + translated + "]";
                // Removing and then inserting at the same absolute index swaps the name even when
                // the translated text has a different length.
                expression = expression.Remove(m.Groups[0].Index + startIndex, m.Groups[0].Length);
                expression = expression.Insert(m.Groups[0].Index + startIndex, translated);

                return TranslateCalculationExpression(m.Groups[0].Index + startIndex + translated.Length,
                     cube, expression, calculations);
            }

            return expression;
        }

        /// <summary>
        /// Scans the script's CalculationProperty entries for one whose CalculationReference names
        /// this calculation and which has an AssociatedMeasureGroupID. Returns that ID, or null
        /// when none matches. The reference text loses its first 12 characters and every ], so
        /// [Measures].[Margin] compares as Margin, case-insensitively. The first match wins.
        /// </summary>
        private string AssociatedMeasureGroup(XmlNode script, String calculationName)
        {
            String retVal = null;
            XmlNodeList properties = script.SelectNodes("xmla:CalculationProperties/xmla:CalculationProperty", nsmgr);
            foreach (XmlNode property in properties)
            {
                XmlNode name = property.SelectSingleNode("xmla:CalculationReference", nsmgr);
                XmlNode value = property.SelectSingleNode("xmla:AssociatedMeasureGroupID", nsmgr);
                if (name != null && value != null)
                {
                    String referencedCalculation = name.InnerText.Substring(12);
                    referencedCalculation = referencedCalculation.Replace("]", "");
                    if (referencedCalculation.Equals(calculationName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        retVal = value.InnerText;
                        break;
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Same lookup as AssociatedMeasureGroup, returning the DisplayFolder text of the first
        /// matching property, or null.
        /// </summary>
        private string CalculationDisplayFolder(XmlNode script, String calculationName)
        {
            String retVal = null;
            XmlNodeList properties = script.SelectNodes("xmla:CalculationProperties/xmla:CalculationProperty", nsmgr);
            foreach (XmlNode property in properties)
            {
                XmlNode name = property.SelectSingleNode("xmla:CalculationReference", nsmgr);
                XmlNode value = property.SelectSingleNode("xmla:DisplayFolder", nsmgr);
                if (name != null && value != null)
                {
                    String referencedCalculation = name.InnerText.Substring(12);
                    referencedCalculation = referencedCalculation.Replace("]", "");
                    if (referencedCalculation.Equals(calculationName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        retVal = value.InnerText;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same lookup again for the Description text. The result is returned as is, without
        /// CleanDescription.
        /// </summary>
        private string CalculationDescription(XmlNode script, String calculationName)
        {
            String retVal = null;
            XmlNodeList properties = script.SelectNodes("xmla:CalculationProperties/xmla:CalculationProperty", nsmgr);
            foreach (XmlNode property in properties)
            {
                XmlNode name = property.SelectSingleNode("xmla:CalculationReference", nsmgr);
                XmlNode value = property.SelectSingleNode("xmla:Description", nsmgr);
                if (name != null && value != null)
                {
                    String referencedCalculation = name.InnerText.Substring(12);
                    referencedCalculation = referencedCalculation.Replace("]", "");
                    if (referencedCalculation.Equals(calculationName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        retVal = value.InnerText;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Collects distinct names from [Measures].[name] references in order of first appearance,
        /// skipping the calculation's own name. For example,
        /// [Measures].[A]+[Measures].[B]-[Measures].[A] gives A, B. ResolveCalculationMeasureGroups
        /// later maps these names to measure groups.
        /// </summary>
        private List<string> ExtractReferencedMeasuresAndCalculations(String name, String expression)
        {
            List<String> measures = new List<string>();
            //Find out every measure refered. So this measure can depend on whether or not all of these measures are visible
            Regex m = new Regex(@"\[Measures\]\.\[([^\]]+)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in m.Matches(expression))
            {
                // Both checks are case-sensitive, so a and A are kept as two names.
                if (!measures.Contains(match.Groups[1].Value) && name != match.Groups[1].Value)
                {
                    measures.Add(match.Groups[1].Value);
                }
            }
            return measures;
        }

        /// <summary>
        /// Relational variant: every bracketed name counts, not only [Measures].[…] references.
        /// [Sales]/[Qty] gives Sales, Qty.
        /// </summary>
        private List<string> ExtractReferencedMeasuresAndCalculationsRelational(String name, String expression)
        {
            List<String> measures = new List<string>();
            //Find out every measure refered. So this measure can depend on whether or not all of these measures are visible
            Regex m = new Regex(@"\[([^\]]+)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in m.Matches(expression))
            {
                if (!measures.Contains(match.Groups[1].Value) && name != match.Groups[1].Value)
                {
                    measures.Add(match.Groups[1].Value);
                }
            }
            return measures;
        }

        /// <summary>
        /// Strips MDX wrappers from an expression that has already passed through ReplaceMeasures.
        /// iif(condition, null, value) keeps value, ValidMeasure(x) keeps x, and Round(x, n) keeps
        /// x, so Round([A]/[B], 2) becomes [A]/[B]. The patterns ignore case and are lazy, so each
        /// kept part ends at the first closing parenthesis after it. Any lower-case iif( left over
        /// is then deleted as plain text.
        /// </summary>
        private String ReplaceFunctionElements(string expr, DocumentationCube cube)
        {
            String result = expr;

            if (result.ToLower().Contains("iif("))
            {
                string s = @"iif\((?<first>.+?),\S*?null\S*?,.\S*?(?<second>.+?)\)";
                string t = @"${second}";
                result = Regex.Replace(result, s, t, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            }
            if (result.ToLower().Contains("validmeasure("))
            {
                string s = @"validmeasure\((?<first>.+?)\)";
                string t = @"${first}";
                result = Regex.Replace(result, s, t, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            }
            if (result.ToLower().Contains("round("))
            {
                string s = @"round\((?<first>.+?),.\S*?(?<second>.+?)\)";
                string t = @"${first}";
                result = Regex.Replace(result, s, t, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            }
            if (result.ToLower().Contains("iif("))
            {
                result = result.Replace("iif(", "");
            }

            return result;
        }

        /// <summary>
        /// Rewrites a cleaned visible expression and names its function, always returning true.
        /// CalculationPassValue(x,-4097) keeps x. A Union(Filter(Ascendants(strtomember( form is
        /// labelled End Balance and reduced to its first [Measures].[…] reference. iif(condition,
        /// null, value) keeps value. A sum(ytd( form is labelled YTD. Each rule sees the output of
        /// the earlier ones, and a later label overwrites an earlier one.
        /// </summary>
        private bool ApplyRules(string data, out string expression, out string func)
        {
            func = "";
            bool expressionResult = true;
            expression = data;

            if (expression.ToLower().Contains("calculationpassvalue"))
            {
                // Only \S*? may sit between the comma and -4097, so a space before the number
                // stops the match and leaves the wrapper in place.
                string s = @"CalculationPassValue\((?<content>.+?),\S*?-4097\)";
                string t = @"${content}";
                expression = Regex.Replace(expression, s, t, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            // This test is case-sensitive, unlike the other rules.
            if (expression.Contains("Union(Filter(Ascendants(strtomember("))
            {
                func = "End Balance";
                // Value is the whole first match, for example [Measures].[Balance]. When nothing
                // matches, the expression becomes empty.
                expression = Regex.Match(expression, @"\[Measures\]\.\[(.+?)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value;

            }
            if (expression.ToLower().Contains("iif("))
            {
                // Unlike in ReplaceFunctionElements, the value part here is greedy and runs to the
                // last closing parenthesis, so nested calls inside the value survive.
                string s = @"iif\((?<first>.+?),\S*?null\S*?,\S*?(?<second>.+)\)";
                string t = @"${second}";
                expression = Regex.Replace(expression, s, t, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            }

            // Each "text,measure)" run is replaced by its measure part. Sum(YTD([Date].[H]),
            // [Measures].[Sales]) becomes " [Measures].[Sales]", keeping the leading space.
            if (expression.ToLower().Contains("sum(ytd("))
            {
                func = "YTD";
                string s = @"(.*?),(?<measure>.*?)\)";
                string t = @"${measure}";
                expression = Regex.Replace(expression, s, t, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }

            return expressionResult;
        }

        /// <summary>
        /// Turns each [Measures].[name] (any case, any single character between the two bracket
        /// pairs) into [name]. When FindMeasure finds the measure on the cube, that measure's Name
        /// is used. It handles the first reference, then recurses on the rewritten string. Example:
        /// [Measures].[Sales]-[Measures].[Cost] becomes [Sales]-[Measures].[Cost], then
        /// [Sales]-[Cost].
        /// </summary>
        private string ReplaceMeasures(string data, DocumentationCube cube, int startIndex)
        {
            var result = data;
            if (!string.IsNullOrEmpty(data))
            {
                // Substring(0) is the whole string, so each pass scans from the start. Progress
                // comes from rewritten references no longer having the [Measures] prefix.
                Match m = Regex.Match(data.Substring(0), @"\[measures\].\[(.+?)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                if (m.Groups.Count > 1)
                {
                    string measure = m.Groups[1].Value;
                    var searchMeasuer = cube.FindMeasure(measure);
                    // The match is removed before the lookup result is used. Both branches then
                    // insert their replacement at the same index.
                    result = result.Remove(m.Groups[0].Index, m.Groups[0].Length);
                    if (searchMeasuer != null)
                    {
                        string replaceString = "[" + searchMeasuer.Name + "]";
                        result = result.Insert(m.Index, replaceString);
                        return ReplaceMeasures(result, cube, startIndex += (m.Index + replaceString.Length));
                    }
                    else
                    {
                        string replaceString = "[" + measure + "]";
                        result = result.Insert(m.Index, replaceString);
                        return ReplaceMeasures(result, cube, startIndex += (m.Index + replaceString.Length));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Examines the first three-part reference. When its first part names a cube measure, the
        /// whole reference is replaced with that measure's SourceTable.SourceColumn and the method
        /// recurses on the result. When the first such reference does not name a measure, the
        /// string is returned as it stands, and later references are not examined.
        /// </summary>
        private string ReplaceDimensions(string data, DocumentationCube cube, int startIndex)
        {
            var result = data;
            if (!string.IsNullOrEmpty(data))
            {
                // Between the second and third bracket pairs the pattern needs a dot plus any
                // single character, as with .& in [Product].[Color].&[Red].
                Match m = Regex.Match(data.Substring(0), @"\[(.+?)\]\.\[(.+?)\]\..\[(.+?)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                if (m.Groups.Count > 1)
                {
                    string measure = m.Groups[1].Value;
                    var searchMeasuer = cube.FindMeasure(measure);
                    if (searchMeasuer != null)
                    {
                        result = result.Remove(m.Groups[0].Index, m.Groups[0].Length);
                        // The replacement has no brackets, for example FactSales.Amount, so the
                        // rewritten part cannot match the pattern again.
                        string replaceString = searchMeasuer.SourceTable + "." + searchMeasuer.SourceColumn;
                        result = result.Insert(m.Index, replaceString);
                        return ReplaceDimensions(result, cube, startIndex += (m.Index + replaceString.Length));
                    }
                }

            }
            return result;
        }
        /// <summary>
        /// Builds one measure group per MeasureGroup element from its required ID and Name.
        /// Description and visibility are not read, so every group gets "" and visible. Measures
        /// are tagged with the group ID, and the group's dimensions are resolved against dimensions
        /// already on the cube. measureGroupsNode must not be null.
        /// </summary>
        private List<DocumentationMeasureGroup> LoadMeasureGroups(XmlNode measureGroupsNode, DocumentationCube cube)
        {
            List<DocumentationMeasureGroup> retValue = new List<DocumentationMeasureGroup>();
            XmlNodeList measureGroupNodes = measureGroupsNode.SelectNodes("xmla:MeasureGroup", nsmgr);
            foreach (XmlNode measureGroupNode in measureGroupNodes)
            {
                string measureGroupId = measureGroupNode.SelectSingleNode("xmla:ID/text()", nsmgr).Value;
                string measureGroupName = measureGroupNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                string measureGroupDesc = "";
                bool measureGroupVisible = true;

                DocumentationMeasureGroup measureGroup = new DocumentationMeasureGroup();
                measureGroup.IncludeHiddenElements = docWriterInfo.DisplayHiddenElements;
                measureGroup.ID = measureGroupId;
                measureGroup.Name = measureGroupName;
                measureGroup.Description = CleanDescription(measureGroupDesc);
                measureGroup.Visible = measureGroupVisible;


                XmlNode measuresNode = measureGroupNode.SelectSingleNode("xmla:Measures", nsmgr);
                measureGroup.Measures = LoadMeasures(measuresNode, cube, measureGroup.ID);

                measureGroup.Dimensions = LoadMeasureGroupDimensions(measureGroupNode, cube);

                retValue.Add(measureGroup);
            }

            return retValue;
        }

        /// <summary>
        /// Relational variant: each nested cube element of a virtual cube becomes a group whose ID
        /// and Name are both its name attribute. Measures and dimensions are read from the
        /// top-level cube element with that same name.
        /// </summary>
        private List<DocumentationMeasureGroup> LoadRelationalModelMeasureGroups(XmlNodeList measureGroupNodes, DocumentationCube cube)
        {
            List<DocumentationMeasureGroup> retValue = new List<DocumentationMeasureGroup>();
            foreach (XmlNode measureGroupNode in measureGroupNodes)
            {
                DocumentationMeasureGroup measureGroup = new DocumentationMeasureGroup();
                measureGroup.IncludeHiddenElements = docWriterInfo.DisplayHiddenElements;
                measureGroup.ID = measureGroupNode.Attributes["name"].Value;
                measureGroup.Name = measureGroupNode.Attributes["name"].Value;

                measureGroup.Description = "";
                measureGroup.Visible = true;


                measureGroup.Measures = LoadRelationalModelMeasures(measureGroupNode, cube, measureGroup.ID);

                measureGroup.Dimensions = LoadRelationalModelMeasureGroupDimensions(measureGroupNode, cube);

                retValue.Add(measureGroup);
            }

            return retValue;
        }

        /// <summary>
        /// Maps each CubeDimensionID under the group's Dimensions element to a dimension already
        /// loaded on the cube and drops IDs that do not resolve. The cube must therefore have its
        /// dimensions before this runs.
        /// </summary>
        private List<DocumentationDimension> LoadMeasureGroupDimensions(XmlNode measureGroupsNode, DocumentationCube cube)
        {
            List<DocumentationDimension> retValue = new List<DocumentationDimension>();
            XmlNode dimensionsNode = measureGroupsNode.SelectSingleNode("xmla:Dimensions", nsmgr);
            XmlNodeList dimensionNodes = dimensionsNode.SelectNodes("xmla:Dimension", nsmgr);
            foreach (XmlNode dimensionNode in dimensionNodes)
            {
                string dimensionID = dimensionNode.SelectSingleNode("xmla:CubeDimensionID/text()", nsmgr).Value;

                DocumentationDimension dimension = cube.FindDimensionByID(dimensionID);
                if (dimension != null)
                {
                    retValue.Add(dimension);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Finds the top-level cube with the group's name and takes the part before the first dot
        /// of each of its dimension names, keeping each part once. Each part is then resolved by ID
        /// on the cube. Relational dimension IDs are set to that same first part, so Date.Year and
        /// Date.Month both resolve to the single Date dimension. When no top-level cube matches,
        /// the list is empty.
        /// </summary>
        private List<DocumentationDimension> LoadRelationalModelMeasureGroupDimensions(XmlNode measureGroupsNode, DocumentationCube cube)
        {
            List<DocumentationDimension> retValue = new List<DocumentationDimension>();
            XmlNode measureGroupNode = DataModelDocument.SelectSingleNode("analysisDatabase/cubes/cube[@name=" + Translator.XPathLiteral(measureGroupsNode.Attributes["name"].Value) + "]");
            if (measureGroupNode != null)
            {
                XmlNodeList dimensionNodes = measureGroupNode.SelectNodes("dimension", nsmgr);

                List<String> dimensionNames = new List<string>();
                foreach (XmlNode dimensionNode in dimensionNodes)
                {
                    // Split drops empty parts, so a leading dot does not produce an empty
                    // dimension name.
                    string[] dimensionName = dimensionNode.Attributes["name"].Value.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                    if (!dimensionNames.Contains(dimensionName[0]))
                        dimensionNames.Add(dimensionName[0]);

                }

                foreach (String dimensionName in dimensionNames)
                {
                    DocumentationDimension dimension = cube.FindDimensionByID(dimensionName);
                    if (dimension != null)
                    {
                        retValue.Add(dimension);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Reads each Measure element. ID and Name are required, and Description defaults to "".
        /// Visible defaults to true when absent; otherwise it is true only for the exact lower-case
        /// text true. AggregateFunction defaults to Sum. Expression is always empty for these
        /// measures.
        /// </summary>
        private List<DocumentationMeasure> LoadMeasures(XmlNode measuresNode, DocumentationCube cube, String measureGroupID)
        {
            List<DocumentationMeasure> retValue = new List<DocumentationMeasure>();
            XmlNodeList measureNodes = measuresNode.SelectNodes("xmla:Measure", nsmgr);
            foreach (XmlNode measureNode in measureNodes)
            {
                string measureId = measureNode.SelectSingleNode("xmla:ID/text()", nsmgr).Value;
                string measureName = measureNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                string measureDesc = measureNode.SelectSingleNode("xmla:Description/text()", nsmgr) != null ? measureNode.SelectSingleNode("xmla:Description/text()", nsmgr).Value : "";
                bool measureVisible = measureNode.SelectSingleNode("xmla:Visible", nsmgr) != null ? measureNode.SelectSingleNode("xmla:Visible/text()", nsmgr).Value == "true" : true;
                string measureAggregationType = measureNode.SelectSingleNode("xmla:AggregateFunction", nsmgr) != null ? measureNode.SelectSingleNode("xmla:AggregateFunction/text()", nsmgr).Value : "Sum";
                string measureExpression = "";
                string measureDisplay = measureNode.SelectSingleNode("xmla:DisplayFolder", nsmgr) != null ? measureNode.SelectSingleNode("xmla:DisplayFolder/text()", nsmgr).Value.ToString() : "";

                string measureSourceTable = "";
                string measureSourceColumn = "";
                XmlNode measureSourceNode = measureNode.SelectSingleNode("xmla:Source", nsmgr);

                if (measureSourceNode != null)
                {
                    // Table and column IDs come only from a Source nested inside Source. Inside
                    // that element a missing ID becomes N/A; with any other shape both stay "".
                    XmlNode measureSourceSourceNode = measureSourceNode.SelectSingleNode("xmla:Source", nsmgr);

                    if (measureSourceSourceNode != null)
                    {
                        measureSourceTable = measureSourceSourceNode.SelectSingleNode("xmla:TableID/text()", nsmgr) != null ? measureSourceSourceNode.SelectSingleNode("xmla:TableID/text()", nsmgr).Value : "N/A";
                        measureSourceColumn = measureSourceSourceNode.SelectSingleNode("xmla:ColumnID/text()", nsmgr) != null ? measureSourceSourceNode.SelectSingleNode("xmla:ColumnID/text()", nsmgr).Value : "N/A";
                    }
                }

                DocumentationMeasure measure = new DocumentationMeasure();
                measure.ID = measureId;
                measure.Name = measureName;
                measure.TranslatedName = Translator.TranslateCubeMetaDataElement(cube.Name, measure.Name, MetaDataElementType.Measure, docWriterInfo);
                measure.Description = CleanDescription(measureDesc);
                measure.Visible = measureVisible;
                measure.AggregationType = measureAggregationType;
                measure.Expression = measureExpression;
                measure.MeasureGroup = measureGroupID;
                measure.DisplayFolder = measureDisplay;
                // A Count measure without a ColumnID documents its source column as Rows. dbo_ is
                // removed wherever it occurs in the table ID, so dbo_FactSales becomes FactSales.
                measure.SourceColumn = measureSourceColumn == "N/A" && measureAggregationType.ToLower() == "count" ? "Rows" : measureSourceColumn;
                measure.SourceTable = measureSourceTable.Replace("dbo_", "");
                // The reference is the cube and measure names joined by a dot, for example
                // Sales.Amount.
                measure.MeasureReference = String.Format("{0}.{1}", cube.Name, measureName);
                retValue.Add(measure);
            }

            return retValue;
        }
        /// <summary>
        /// For each measure child of the group element, looks up the same-named measure on the
        /// top-level cube that has the group's name, and documents it from there. Measures without
        /// a match are skipped. The top-level cube's fact attribute gives the source table, and the
        /// matched measure's text gives the source column.
        /// </summary>
        private List<DocumentationMeasure> LoadRelationalModelMeasures(XmlNode measureGroupNode, DocumentationCube cube, String measureGroupID)
        {
            List<DocumentationMeasure> retValue = new List<DocumentationMeasure>();
            XmlNodeList measureNodes = measureGroupNode.SelectNodes("measure");
            foreach (XmlNode measureNode in measureNodes)
            {
                string measureId = measureNode.Attributes["name"].Value;
                string measureName = measureNode.Attributes["name"].Value;
                string measureDesc = "";
                // The group's top-level cube is looked up again for every measure.
                XmlNode cubeNode = DataModelDocument.SelectSingleNode("analysisDatabase/cubes/cube[@name=" + Translator.XPathLiteral(measureGroupNode.Attributes["name"].Value) + "]");
                XmlNode cubeMeasureNode = null;
                if (cubeNode != null)
                {
                    cubeMeasureNode = cubeNode.SelectSingleNode("measure[@name=" + Translator.XPathLiteral(measureName) + "]");
                }
                if (cubeMeasureNode != null)
                {
                    // On a matched measure the visible and aggregate attributes are required;
                    // visible accepts true in any case.
                    bool measureVisible = cubeMeasureNode.Attributes["visible"].Value.ToLower() == "true" ? true : false;
                    string measureAggregationType = cubeMeasureNode.Attributes["aggregate"].Value;
                    string measureExpression = "";
                    string measureDisplay = cubeMeasureNode.Attributes["displayfolder"] != null ? cubeMeasureNode.Attributes["displayfolder"].Value : "";
                    string measureSourceTable = cubeNode.Attributes["fact"].Value;
                    string measureSourceColumn = cubeMeasureNode.InnerText;

                    DocumentationMeasure measure = new DocumentationMeasure();
                    measure.ID = measureId;
                    measure.Name = measureName;
                    measure.TranslatedName = Translator.TranslateCubeMetaDataElement(cube.Name, measure.Name, MetaDataElementType.Measure, docWriterInfo);
                    measure.Description = CleanDescription(measureDesc);
                    measure.Visible = measureVisible;
                    measure.AggregationType = measureAggregationType;
                    measure.Expression = measureExpression;
                    measure.MeasureGroup = measureGroupID;
                    measure.DisplayFolder = measureDisplay;
                    measure.SourceColumn = measureSourceColumn == "N/A" && measureAggregationType.ToLower() == "count" ? "Rows" : measureSourceColumn;
                    measure.SourceTable = measureSourceTable.Replace("dbo_", "");
                    measure.MeasureReference = String.Format("{0}.{1}", cube.Name, measureName);
                    // Columns starting with closebal (any case) are documented as Balance at Date.
                    // The source column is reduced to a bare column name, and the helper receives
                    // the table name before dbo_ is stripped.
                    if (measureSourceColumn.ToLower().StartsWith("closebal"))
                    {
                        measure.AggregationType = "Balance at Date";
                        measure.SourceColumn = ModifyRelationalBalanceMeasureExpression(measureSourceTable, measureSourceColumn);
                    }
                    retValue.Add(measure);
                }


            }

            return retValue;
        }

        /// <summary>
        /// Reduces a closebal expression to a bare column name. It removes each [table] plus the
        /// one character after it, drops the first 8 characters (the length of closebal) and
        /// removes parentheses. It then cuts one character short of the first comma and removes
        /// brackets. Example with table Fact: closebal([Fact].[Amount] ,[Date]) → closebal([Amount]
        /// ,[Date]) → ([Amount] ,[Date]) → [Amount] ,[Date] → [Amount] → Amount.
        /// </summary>
        private String ModifyRelationalBalanceMeasureExpression(string table, string expression)
        {
            Regex m = new Regex(@"\[" + table + @"\].", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in m.Matches(expression))
            {
                expression = expression.Replace(match.Value, "");
            }
            expression = expression.Substring(8);
            expression = expression.Replace("(", "");
            expression = expression.Replace(")", "");
            expression = expression.Substring(0, expression.IndexOf(",") - 1);
            expression = expression.Replace("[", "");
            expression = expression.Replace("]", "");

            return expression;
        }

        /// <summary>
        /// Merges dimension nodes into one dimension per first name part and returns them sorted by
        /// translated name.
        /// </summary>
        private List<DocumentationDimension> LoadRelationalModelDimensions(string cube, XmlNodeList dimensionNodes)
        {
            List<DocumentationDimension> retValue = new List<DocumentationDimension>();


            foreach (XmlNode dimensionNode in dimensionNodes)
            {
                AppendRelationalModelDimensionAttribute(retValue, dimensionNode, cube);
            }

            // OrderBy is stable, so dimensions with equal translated names keep the order in which
            // they were first seen.
            retValue = retValue.OrderBy(x => x.TranslatedName).ToList();

            return retValue;
        }
        /// <summary>
        /// Finds or creates the dimension named by the part before the first dot. The shared
        /// dimension with the full name then decides what is added: a single level becomes an
        /// attribute, and any other level count, including none, becomes a hierarchy with one level
        /// per level element. Without a matching shared dimension nothing is added. Returns the
        /// dimension that was found or created.
        /// </summary>
        private DocumentationDimension AppendRelationalModelDimensionAttribute(List<DocumentationDimension> dimensions, XmlNode dimensionNode, String cube)
        {
            DocumentationDimension dimension = null;

            string[] dimensionName = dimensionNode.Attributes["name"].Value.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

            foreach (DocumentationDimension dimo in dimensions)
            {
                // Names sharing a first part share one object, so Date.Year and Date.Calendar both
                // land in Date.
                if (dimensionName[0] == dimo.Name)
                {
                    dimension = dimo;
                    break;
                }
            }

            if (dimension == null)
            {
                dimension = new DocumentationDimension();
                dimension.ID = dimensionName[0];
                dimension.Name = dimensionName[0];
                dimension.DisplayFolder = "";
                // The display folder comes from the shared dimension with the full dotted name. A
                // missing node or attribute leaves it empty.
                XmlNode dimensionNode2 = DataModelDocument.SelectSingleNode("analysisDatabase/shareddimensions/dimension[@name=" + Translator.XPathLiteral(dimensionNode.Attributes["name"].Value) + "]");
                if (dimensionNode2 != null)
                {
                    dimension.DisplayFolder = dimensionNode2.Attributes["displayfolder"] != null ? dimensionNode2.Attributes["displayfolder"].Value : "";

                }
                // Without a metadata file the raw name is kept. Otherwise the translator receives
                // the full dotted name and the display folder.
                if (String.IsNullOrEmpty(MetaDataFileName))
                {
                    dimension.TranslatedName = dimension.Name;
                }
                else
                {
                    dimension.TranslatedName = Translator.TranslateCubeDimensionRelational(cube, dimensionNode.Attributes["name"].Value, dimension.DisplayFolder, docWriterInfo);
                }
                dimension.Visible = true;
                dimension.Description = "";
                dimension.Expression = "";
                dimension.SourceTableName = "";

                //add to dimensions 
                dimensions.Add(dimension);
            }

            // Repeats the shared-dimension lookup for existing dimensions too, since each node
            // contributes its own attribute or hierarchy. When a node matches, its name must
            // contain a second dotted part.
            XmlNode dimensionNode3 = DataModelDocument.SelectSingleNode("analysisDatabase/shareddimensions/dimension[@name=" + Translator.XPathLiteral(dimensionNode.Attributes["name"].Value) + "]");
            if (dimensionNode3 != null)
            {
                XmlNodeList hierachilevelNode = dimensionNode3.SelectNodes("level");
                // Exactly one level makes a plain attribute; zero or several levels make a
                // hierarchy.
                if (hierachilevelNode.Count == 1)
                {
                    DocumentationAttribute attribute = new DocumentationAttribute();
                    attribute.Name = dimensionName[1];
                    if (String.IsNullOrEmpty(MetaDataFileName))
                    {
                        attribute.TranslatedName = attribute.Name;
                    }
                    else
                    {
                        attribute.TranslatedName = Translator.TranslateCubeMetaDataElement(cube, dimensionNode.Attributes["name"].Value, dimensionNode.Attributes["name"].Value, MetaDataElementType.Hierarchy, docWriterInfo);
                    }


                    attribute.Description = "";
                    attribute.Visible = true;
                    // That level's namecolumn and table children are required. The attribute's
                    // source column is the bare column name, unlike hierarchy levels below.
                    attribute.SourceColumn = hierachilevelNode.Item(0).SelectSingleNode("namecolumn").InnerText;
                    attribute.SourceTable = hierachilevelNode.Item(0).SelectSingleNode("table").InnerText;
                    attribute.Type = "unknown";
                    dimension.Attributes.Add(attribute);
                }
                else
                {
                    DocumentationHierarchy hierarchy = new DocumentationHierarchy();

                    hierarchy.Name = dimensionName[1];
                    // Hierarchy names are translated even without a metadata file, unlike the
                    // single-level attribute above.
                    hierarchy.TranslatedName = Translator.TranslateCubeMetaDataElement(cube, dimensionNode.Attributes["name"].Value, dimensionNode.Attributes["name"].Value, MetaDataElementType.Hierarchy, docWriterInfo);
                    hierarchy.Description = "";
                    hierarchy.Visible = true;
                    hierarchy.Levels = new List<DocumentationAttribute>();
                    foreach (XmlNode hierachilevelNode2 in hierachilevelNode)
                    {
                        DocumentationAttribute attribute2 = new DocumentationAttribute();
                        attribute2.Name = hierachilevelNode2.Attributes["name"].Value;

                        attribute2.TranslatedName = Translator.TranslateCubeMetaDataElement(cube, dimensionNode.Attributes["name"].Value, dimensionNode.Attributes["name"].Value, attribute2.Name, MetaDataElementType.HierarchyLevel, docWriterInfo);

                        attribute2.Description = "";
                        attribute2.Visible = true;
                        // Level source columns are written as table.namecolumn, for example
                        // DimDate.MonthName.
                        attribute2.SourceColumn = hierachilevelNode2.SelectSingleNode("table").InnerText + "." + hierachilevelNode2.SelectSingleNode("namecolumn").InnerText;
                        attribute2.SourceTable = hierachilevelNode2.SelectSingleNode("table").InnerText;
                        attribute2.Usage = "";
                        attribute2.Type = "unknown";
                        hierarchy.Levels.Add(attribute2);
                    }


                    // Adds to the dimension's Hierarchies list, which may already hold hierarchies
                    // from other nodes with the same first part.
                    dimension.Hierarchies.Add(hierarchy);
                }


            }
            return dimension;


        }

        /// <summary>
        /// For each cube Dimension element, reads its ID, name and visibility (a missing Visible
        /// means visible, in any case). It then finds the database-level Dimension whose ID matches
        /// DimensionID. Attributes, hierarchies and the base description come from that database
        /// dimension. The result is sorted by translated name, so the list order can differ from
        /// the script order.
        /// </summary>
        private List<DocumentationDimension> LoadDimensions(string cube, XmlNode dimensionsNode)
        {
            List<DocumentationDimension> retValue = new List<DocumentationDimension>();
            XmlNodeList dimensionNodes = dimensionsNode.SelectNodes("xmla:Dimension", nsmgr);
            foreach (XmlNode dimensionNode in dimensionNodes)
            {
                bool dimensionVisible = dimensionNode.SelectSingleNode("xmla:Visible/text()", nsmgr) != null ? dimensionNode.SelectSingleNode("xmla:Visible/text()", nsmgr).Value.ToLower() == "true" : true;
                string dimensionID = dimensionNode.SelectSingleNode("xmla:ID", nsmgr).InnerText;
                string dimensionDatabaseID = dimensionNode.SelectSingleNode("xmla:DimensionID", nsmgr).InnerText;
                // Searches the whole document, not just this cube, and places the ID between
                // single quotes in the XPath.
                XmlNode dimensionInfoNode = dimensionNode.OwnerDocument.SelectSingleNode("//xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:Dimensions/xmla:Dimension[xmla:ID='" + dimensionDatabaseID + "']", nsmgr);
                string dimensionName = dimensionNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                string dimensionDesc = dimensionInfoNode.SelectSingleNode("xmla:Description/text()", nsmgr) != null ? dimensionInfoNode.SelectSingleNode("xmla:Description/text()", nsmgr).Value : "";
                string dimensionRelationshipDesc = dimensionNode.SelectSingleNode("xmla:Description/text()", nsmgr) != null ? dimensionNode.SelectSingleNode("xmla:Description/text()", nsmgr).Value : "";
                // The cube-level description is appended to the database one. "Customers" and
                // "Linked via orders" give "Customers. Linked via orders", while "Customers." gets
                // only a space before the appended text.
                if (dimensionRelationshipDesc != "")
                {
                    if (dimensionDesc != "")
                    {
                        string seperator = dimensionDesc.EndsWith(".") ? " " : ". ";
                        dimensionDesc = dimensionDesc + seperator + dimensionRelationshipDesc;
                    }
                    else
                    {
                        dimensionDesc = dimensionRelationshipDesc;
                    }
                }
                XmlNode attributesNode = dimensionInfoNode.SelectSingleNode("xmla:Attributes", nsmgr);
                XmlNode hierarchiesNode = dimensionInfoNode.SelectSingleNode("xmla:Hierarchies", nsmgr);

                DocumentationDimension dimension = new DocumentationDimension();
                dimension.ID = dimensionID;
                dimension.Name = dimensionName;
                dimension.TranslatedName = Translator.TranslateCubeMetaDataElement(cube, dimension.Name, MetaDataElementType.Dimension, docWriterInfo);
                dimension.Visible = dimensionVisible;
                dimension.Description = CleanDescription(dimensionDesc);
                dimension.Expression = "";
                dimension.SourceTableName = "";
                // Attributes are read from the database dimension, which must have an Attributes
                // element.
                dimension.Attributes = LoadAttributes(attributesNode, cube, dimension.Name);
                dimension.Hierarchies = LoadHierarchies(hierarchiesNode, cube, dimension.Name);

                retValue.Add(dimension);
            }

            retValue = retValue.OrderBy(x => x.TranslatedName).ToList();

            return retValue;
        }

        /// <summary>
        /// Returns an empty list when the dimension has no Hierarchies element. Otherwise each
        /// Hierarchy gives a required Name, an optional Description, a fixed visible flag and an
        /// empty display folder, with its levels from LoadLevels.
        /// </summary>
        private List<DocumentationHierarchy> LoadHierarchies(XmlNode hierarchiesNode, string cube, string dimension)
        {
            List<DocumentationHierarchy> retValue = new List<DocumentationHierarchy>();
            if (hierarchiesNode != null)
            {

                XmlNodeList hierarchyNodes = hierarchiesNode.SelectNodes("xmla:Hierarchy", nsmgr);
                foreach (XmlNode hierarchyNode in hierarchyNodes)
                {
                    string hierarchyName = hierarchyNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                    string hierarchyDesc = hierarchyNode.SelectSingleNode("xmla:Description/text()", nsmgr) != null ? hierarchyNode.SelectSingleNode("xmla:Description/text()", nsmgr).Value : "";
                    string hierarchyDisplay = "";

                    DocumentationHierarchy hierarchy = new DocumentationHierarchy();
                    hierarchy.Name = hierarchyName;
                    hierarchy.TranslatedName = Translator.TranslateCubeMetaDataElement(cube, dimension, hierarchy.Name, MetaDataElementType.Hierarchy, docWriterInfo);
                    hierarchy.Description = CleanDescription(hierarchyDesc);
                    hierarchy.Visible = true;
                    hierarchy.DisplayFolder = hierarchyDisplay;

                    XmlNode levelsNode = hierarchyNode.SelectSingleNode("xmla:Levels", nsmgr);
                    // A Levels element is required for each hierarchy.
                    hierarchy.Levels = LoadLevels(cube, dimension, hierarchy.Name, levelsNode);

                    retValue.Add(hierarchy);
                }
            }

            return retValue;
        }
        /// <summary>
        /// Walks up from node through ParentNode until an element whose qualified name equals name,
        /// and returns it; the starting node itself counts. Because the qualified name is compared,
        /// a prefixed element would not match a bare name.
        /// </summary>
        private XmlNode FindParentNode(XmlNode node, String name)
        {
            bool done = false;
            XmlNode retVal = null;
            while (!done)
            {
                if (node.Name == name)
                {
                    done = true;
                    retVal = node;
                }
                else
                {
                    node = node.ParentNode;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Each Level supplies its name and SourceAttributeID. The enclosing Dimension is found by
        /// walking up, and the attribute with that ID provides the documented source column. That
        /// source column is the attribute's Name, not a table column. SourceTable and Type stay
        /// unknown.
        /// </summary>
        private List<DocumentationAttribute> LoadLevels(string cube, string dimension, string hierarchy, XmlNode levelsNode)
        {
            List<DocumentationAttribute> retValue = new List<DocumentationAttribute>();
            XmlNodeList levelNodes = levelsNode.SelectNodes("xmla:Level", nsmgr);
            foreach (XmlNode levelNode in levelNodes)
            {
                string levelName = levelNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                string levelAttributeID = levelNode.SelectSingleNode("xmla:SourceAttributeID/text()", nsmgr).Value;
                string levelDesc = levelNode.SelectSingleNode("xmla:Description/text()", nsmgr) != null ? levelNode.SelectSingleNode("xmla:Description/text()", nsmgr).Value : "";

                // The nearest Dimension ancestor is the database dimension, which holds both the
                // hierarchies and the attributes.
                XmlNode dimensionNode = FindParentNode(levelNode, "Dimension");
                // The ID is matched as text between single quotes, so a Level with
                // SourceAttributeID Month selects the Attribute whose ID is Month.
                XmlNode attributeNode = dimensionNode.SelectSingleNode("xmla:Attributes/xmla:Attribute[xmla:ID/text() = '" + levelAttributeID + "']", nsmgr);
                string attributeName = attributeNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;

                DocumentationAttribute attribute = new DocumentationAttribute();
                attribute.Name = levelName;
                attribute.TranslatedName = Translator.TranslateCubeMetaDataElement(cube, dimension, hierarchy, attribute.Name, MetaDataElementType.HierarchyLevel, docWriterInfo);
                attribute.Description = CleanDescription(levelDesc);
                attribute.Visible = true;
                attribute.SourceColumn = attributeName;
                attribute.SourceTable = "unknown";
                attribute.Usage = "";
                attribute.Type = "unknown";
                retValue.Add(attribute);
            }

            return retValue;
        }

        /// <summary>
        /// Reads each Attribute: a required Name, an optional Description and visibility from
        /// AttributeHierarchyVisible (a missing value means visible). The source is
        /// NameColumn/Source, or the first KeyColumn's Source when that is absent. Usage defaults
        /// to N/A. A failure on one attribute is written to the console and that attribute is
        /// skipped, so the rest still load.
        /// </summary>
        private List<DocumentationAttribute> LoadAttributes(XmlNode attributesNode, string cube, string dimension)
        {
            List<DocumentationAttribute> retValue = new List<DocumentationAttribute>();
            XmlNodeList attributeNodes = attributesNode.SelectNodes("xmla:Attribute", nsmgr);
            foreach (XmlNode attributeNode in attributeNodes)
            {
                try
                {
                    string attributeName = attributeNode.SelectSingleNode("xmla:Name/text()", nsmgr).Value;
                    string attributeDesc = attributeNode.SelectSingleNode("xmla:Description/text()", nsmgr) != null ? attributeNode.SelectSingleNode("xmla:Description/text()", nsmgr).Value : "";
                    bool attributeVisible = attributeNode.SelectSingleNode("xmla:AttributeHierarchyVisible/text()", nsmgr) != null ? attributeNode.SelectSingleNode("xmla:AttributeHierarchyVisible/text()", nsmgr).Value.ToLower() == "true" : true;
                    XmlNode attributeSourceNode = attributeNode.SelectSingleNode("xmla:NameColumn/xmla:Source", nsmgr) ?? attributeNode.SelectSingleNode("xmla:KeyColumns/xmla:KeyColumn/xmla:Source", nsmgr);
                    string attributeSourceColumn = attributeSourceNode.SelectSingleNode("xmla:ColumnID/text()", nsmgr).Value;
                    // dbo_ is removed from the table ID, so dbo_DimCustomer becomes DimCustomer.
                    string attributeSourceTable = attributeSourceNode.SelectSingleNode("xmla:TableID/text()", nsmgr).Value.Replace("dbo_", "");
                    string attributeUsage = attributeNode.SelectSingleNode("xmla:Usage/text()", nsmgr) != null ? attributeNode.SelectSingleNode("xmla:Usage/text()", nsmgr).Value : "N/A";

                    DocumentationAttribute attribute = new DocumentationAttribute();
                    attribute.Name = attributeName;
                    // Attributes are translated as Hierarchy-type elements of their dimension.
                    attribute.TranslatedName = Translator.TranslateCubeMetaDataElement(cube, dimension, attribute.Name, MetaDataElementType.Hierarchy, docWriterInfo);
                    attribute.Description = CleanDescription(attributeDesc);
                    attribute.Visible = attributeVisible;
                    attribute.SourceColumn = attributeSourceColumn;
                    attribute.SourceTable = attributeSourceTable;
                    attribute.Usage = attributeUsage;
                    attribute.Type = "unknown";
                    retValue.Add(attribute);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception loading attributes: " + e.Message);

                }



            }

            return retValue;
        }

        /// <summary>
        /// Adds the measure group of each referenced measure to calculation.RelatedMeasureGroups,
        /// once each. A reference to another calculation is followed into that calculation's own
        /// references, still adding to the original calculation. Example: C references B, and B
        /// references Sales in group Fact, so C gets Fact. Names that are neither a measure nor a
        /// calculation are ignored.
        /// </summary>
        private void ResolveCalculationMeasureGroups(DocumentationCube cube, DocumentationCalculation calculation, List<string> referencedMeasuresAndCalculation)
        {
            foreach (String s in referencedMeasuresAndCalculation)
            {
                DocumentationMeasure m = cube.FindMeasure(s);
                if (m != null)
                {
                    // Groups are compared by their ID string, so two measures in one group add it
                    // only once.
                    if (!calculation.RelatedMeasureGroups.Contains(m.MeasureGroup))
                    {
                        calculation.RelatedMeasureGroups.Add(m.MeasureGroup);
                    }
                }
                else
                {
                    DocumentationCalculation MDXCalculation = cube.FindCalculation(s);
                    if (MDXCalculation != null)
                    {
                        ResolveCalculationMeasureGroups(cube, calculation, MDXCalculation.ReferencedMeasuresAndCalculations);
                    }
                }
            }

        }
        /// <summary>
        /// Removes every #|…|# span, shortest first, so "Net #|x|#sales #|y|#total" becomes "Net
        /// sales total". The input must not be null; the callers pass "" for missing descriptions.
        /// </summary>
        private string CleanDescription(String input)
        {
            String returnString = input;
            //remove label tags from description strings
            returnString = Regex.Replace(returnString, @"#\|(.*?)\|#", "");

            return returnString;
        }
    }
    #endregion
}
