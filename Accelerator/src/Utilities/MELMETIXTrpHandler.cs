/*
 * Rewrites a line-based report file in place. RewriteFile reads the file in code page 1252. A
 * single line goes straight through ReplaceInXml. A run of lines ending in " +" is unquoted by
 * ReplaceSpecialCharsInXml, joined, passed through ReplaceInXml and re-split into quoted chunks by
 * NewSplitXML. ReplaceInXml points database references at the configured connection name and
 * translates titles, captions and formats; in cube-merge mode it redirects cubes and renamed
 * measures to Master through ReplaceRenamedMeasures and MakeOldName. The cubeMatch field is reset
 * per run and carries the first cube reference found across lines for ReplaceRenamedMeasures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Accelerator.Registry;
using Accelerator.Core.ExtensionModel;

namespace Accelerator.Utilities
{
   public  class MELMETIXTrpHandler: MELMETIXViewAndAnalysisHandler
    {
        /// <summary>
        /// Holds the first successful match of a cube="..." attribute in the current file.
        /// ReplaceInXml fills it before any merge rewrite turns that value into Master, so group 2
        /// keeps the original cube name that ReplaceRenamedMeasures compares with rename items.
        /// </summary>
        private Match cubeMatch;

        public MELMETIXTrpHandler(string filename) : base(filename) { }

        public override void RewriteFile(string connectionname)
        {
            try
            {
                // Reset so that a cube found in a file rewritten earlier by this same instance is
                // not reused.
                cubeMatch = null;
                // Counts outer-loop iterations only; lines consumed by the inner continuation loop
                // do not advance it.
                int lineCounter = 0;
                // Collects output pieces that each already end in a line break. The whole file is
                // buffered so the reader is closed before the same path is reopened for writing.
                List<string> text = new List<string>();
                bool hadEndParanthesis = false;
                using (StreamReader sr = new StreamReader(filename, Encoding.GetEncoding(1252)))
                {
                    while (!sr.EndOfStream)
                    {
                        lineCounter++;
                        string line = sr.ReadLine();
                        if (line != "")
                        {
                            // A line not ending in " +" is complete and is rewritten on its own,
                            // keeping its original quoting.
                            if (!line.EndsWith(" +"))
                            {
                                string adjustedline = ReplaceInXml(line);
                                text.Add(adjustedline + "\r\n");
                            }
                            else
                            {
                                // A line ending in " +" continues on the next line. The loop
                                // collects the run until it reaches a line without the marker, an
                                // empty line or the end of the file.
                                string fullline = "";
                                while (line != null && line.EndsWith(" +") && line != "")
                                {
                                    if (line != "")
                                    {
                                        // Example: the line "'<node a=' +" trims and unquotes to
                                        // "<node a=" before it is appended.
                                        string temp = line.Trim();
                                        temp = ReplaceSpecialCharsInXml(temp);

                                        fullline = fullline + temp;
                                    }

                                    line = sr.ReadLine();
                                }

                                // The line that ended the run is its last piece. If the run
                                // stopped on an empty line or at end of file, nothing more is
                                // appended, and that empty line is consumed without being written.
                                if (!string.IsNullOrEmpty(line))
                                {
                                    string temp = line.Replace("\n", "").Trim();
                                    temp = ReplaceSpecialCharsInXml(temp);
                                    // A closing parenthesis after the last quoted piece is removed
                                    // and remembered so NewSplitXML can put it back after the
                                    // re-split text. For example, "'def>')" becomes "def>" with
                                    // hadEndParanthesis set.
                                    if (temp.EndsWith(")"))
                                    {
                                        hadEndParanthesis = true;
                                        temp = temp.Substring(0, temp.Length - 1);
                                    }
                                    else
                                    {
                                        hadEndParanthesis = false;
                                    }
                                    fullline = fullline + temp;
                                }

                                // The joined text is rewritten as one unit so that XML split over
                                // several lines can be parsed and changed as a whole.
                                fullline = ReplaceInXml(fullline);

                                // The re-split output already contains its own line breaks, so
                                // none is added here.
                                string xmlString = NewSplitXML(fullline, hadEndParanthesis);
                                text.Add(xmlString);
                            }
                        }
                        else if (lineCounter > 4)
                        {
                            // Empty lines are dropped while the counter is at most 4 and are kept
                            // as bare line breaks after that.
                            text.Add("\r\n");
                        }
                    }
                }
                // Overwrites the source file in the same code page it was read in.
                using (StreamWriter sw = new StreamWriter(filename, false, Encoding.GetEncoding(1252)))
                {
                    foreach (var item in text)
                    {
                        sw.Write(item);
                    }
                    // One extra line break is always written after the last piece.
                    sw.Write("\r\n");
                    sw.Flush();
                    sw.Close();
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Wraps inputString in single quotes in chunks of 64 characters. Chunks are joined with "
        /// +" line ends, and the last one is closed with ")" when endWithParanthesis is set.
        /// Example: 150 characters give two 64-character lines ending in " +" and a final
        /// 22-character line. Input of exactly 64 characters stays one line, and empty input yields
        /// a pair of empty quotes.
        /// </summary>
        private string NewSplitXML(string inputString, bool endWithParanthesis)
        {
            int splitInputValue = 64;
            string rest = inputString;
            StringBuilder data = new StringBuilder();
            while (rest.Length > splitInputValue)
            {
                string partOfData = rest.Substring(0, splitInputValue);
                rest = rest.Remove(0, splitInputValue);
                data.Append(string.Format("\'{0}\' +\r\n", partOfData));
            }

            if (endWithParanthesis)
            {
                data.Append(string.Format("\'{0}\')\r\n", rest));
            }
            else
            {
                data.Append(string.Format("\'{0}\'\r\n", rest));
            }
            return data.ToString();
        }

        /// <summary>
        /// Applies every content rewrite to one line or joined run and returns the result. The
        /// platform-specific XML fixes run first, then connection-name replacement, then
        /// translation, and, when cubes are merged, the Master redirects.
        /// </summary>
        private string ReplaceInXml(string data)
        {
            string dataToEdit = data;
            Match regExmatch;

            // The two dimension and member fixes apply only when the platform name is InMemory and
            // the product id is not the one excluded here.
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory" &&
                GlobalsRegistry.Product.Id != "intellidealer")
            {
                #region Fix dim.hier (1)

                if (dataToEdit.Contains("<metadata"))
                {
                    bool isMarkedString = false;
                    // Content wrapped in single quotes is unwrapped so it can parse as XML, then
                    // rewrapped afterwards; surrounding whitespace is dropped in that case.
                    if (dataToEdit.Trim().StartsWith("'") && dataToEdit.Trim().EndsWith("'"))
                    {
                        isMarkedString = true;
                        dataToEdit = dataToEdit.Trim().TrimStart("'".ToCharArray()).TrimEnd("'".ToCharArray());
                    }

                    XmlDocument doc = null;
                    bool loadOk = true;
                    bool dataChanged = false;
                    try
                    {
                        doc = new XmlDocument();
                        // The text must be one well-formed XML document. Anything else, such as a
                        // fragment without a single root, fails to load and is left unchanged.
                        doc.LoadXml(dataToEdit);
                        var root = doc.DocumentElement;
                    }
                    catch
                    {
                        loadOk = false;
                    }

                    if (loadOk)
                    {
                        var nodes = doc.SelectNodes("//metadata");
                        foreach (XmlNode node in nodes)
                        {
                            // Both attributes become the joined "dimension.hierarchy" value; for
                            // example, dimension "Customer" and hierarchy "Country" both become
                            // "Customer.Country".
                            if (node.Attributes["dimension"] != null && node.Attributes["hierarchy"] != null)
                            {
                                string fulldim = node.Attributes["dimension"].Value+"."+ node.Attributes["hierarchy"].Value;
                                node.Attributes["dimension"].Value = fulldim;
                                node.Attributes["hierarchy"].Value = fulldim;
                                dataChanged = true;
                            }
                        }

                        if (dataChanged)
                        {
                            // The text is reserialized only when something changed, so unmodified
                            // content keeps its original formatting.
                            dataToEdit = doc.OuterXml;
                        }
                    }

                    if (isMarkedString)
                    {
                        dataToEdit = "'" + dataToEdit + "'";
                    }
                }

                #endregion

                #region Fix dim.hier (2)

                // This block works on the output of the first one and triggers on any occurrence
                // of "member", not only on member elements; it parses the text afresh.
                if (dataToEdit.Contains("member"))
                {
                    bool isMarkedString = false;
                    if (dataToEdit.Trim().StartsWith("'") && dataToEdit.Trim().EndsWith("'"))
                    {
                        isMarkedString = true;
                        dataToEdit = dataToEdit.Trim().TrimStart("'".ToCharArray()).TrimEnd("'".ToCharArray());
                    }

                    XmlDocument doc = null;
                    bool loadOk = true;
                    bool dataChanged = false;
                    try
                    {
                        doc = new XmlDocument();
                        doc.LoadXml(dataToEdit);
                        var root = doc.DocumentElement;
                    }
                    catch
                    {
                        loadOk = false;
                    }

                    if (loadOk)
                    {
                        var nodes = doc.SelectNodes("//member");
                        foreach (XmlNode node in nodes)
                        {
                            // Update supports autopath syntax to support replacement of old dates
                            // [Dim Time].[Dim Time.Hierarchy].[Calendar Year].&[2017]
                            // -->
                            // [Calendar Year].&[2017]
                            if (node.Attributes["key"] != null)
                            {
                                string key = node.Attributes["key"].Value;
                                // The key is cut to its last bracketed level before ".&[". A key
                                // with one level, such as "[Year].&[2017]", has its last "[" at
                                // position 0 and stays unchanged, as does a key that starts with
                                // ".&[".
                                int start = key.IndexOf(".&[");
                                if (start > 0)
                                {
                                    string rest = key.Substring(start);
                                    key = key.Remove(start);
                                    start = key.LastIndexOf("[");
                                    if (start > 0)
                                    {
                                        key = key.Substring(start);
                                        node.Attributes["key"].Value = key + rest;
                                        dataChanged = true;
                                    }
                                }
                            }
                        }

                        if (dataChanged)
                        {
                            dataToEdit = doc.OuterXml;
                        }
                    }

                    if (isMarkedString)
                    {
                        dataToEdit = "'" + dataToEdit + "'";
                    }
                }

                #endregion
            }


            // Captured once per file: after a success, later lines do not overwrite the field;
            // until then, every line is tried.
            if (cubeMatch == null || !cubeMatch.Success )
            { 
                cubeMatch = Regex.Match(dataToEdit, @"cube=(.*?)""(.+?)""");
            }

            // Each pattern below sets the attribute's quoted value to the connection name and
            // normalizes the text between the name and the equals sign. For example,
            // defaultDatabase = "Old" becomes defaultDatabase="<connection>".
            dataToEdit = Regex.Replace(dataToEdit, @"defaultDatabase(.*?)=(.*?)""(.+?)""", @"defaultDatabase=""" + GlobalsRegistry.Instance.EMConnectionName + "\"");

            dataToEdit = Regex.Replace(dataToEdit, @"dbName(.*?)=(.*?)""(.+?)""", @"dbName=""" + GlobalsRegistry.Instance.EMConnectionName + "\"");
            // The named group keeps whatever follows "<database" up to the equals sign, so
            // <database name="Old" becomes <database name="<connection>".
            dataToEdit = Regex.Replace(dataToEdit, @"<database(?<name>.*?)=(.*?)""(.+?)""", @"<database${name}=""" + GlobalsRegistry.Instance.EMConnectionName + "\"");

            dataToEdit = Regex.Replace(dataToEdit, @"DatabaseName(.*?)=(.*?)'(.+?)'", "DatabaseName = '" + GlobalsRegistry.Instance.EMConnectionName + "'");
            dataToEdit = Regex.Replace(dataToEdit, @"<metadata database(.*?)=(.*?)""(.+?)""", @"<metadata database=""" + GlobalsRegistry.Instance.EMConnectionName + "\"");

            // The modified-by user is always set to a fixed value.
            dataToEdit = Regex.Replace(dataToEdit, @"<modified user(.*?)=(.*?)""(.+?)""", @"<modified user=""MELMETIX BI Accelerator""");

            // Group 3 holds the single-quoted value, which is translated and written back in the
            // "ReportTitle = '...'" form; Caption below is handled the same way.
            regExmatch = Regex.Match(dataToEdit, @"ReportTitle(.*?)=(.*?)'(.+?)'");

            if (regExmatch.Success)
            {
                string text = regExmatch.Groups[3].ToString();
                text = Translator.TranslateVFS(text);
                dataToEdit = Regex.Replace(dataToEdit, @"ReportTitle(.*?)=(.*?)'(.+?)'", "ReportTitle = '" + text + "'");
            }

            regExmatch = Regex.Match(dataToEdit, @"Caption(.*?)=(.*?)'(.+?)'");

            if (regExmatch.Success)
            {
                string text = regExmatch.Groups[3].ToString();
                text = Translator.TranslateVFS(text);
                dataToEdit = Regex.Replace(dataToEdit, @"Caption(.*?)=(.*?)'(.+?)'", "Caption = '" + text + "'");
            }

            // Each <text> element gets one following element per product language, named by the
            // language code and holding the translation. For example, with languages da and de,
            // <text>Sales</text> becomes <text>Sales</text><da>...</da><de>...</de>.
            var titleMatches = Regex.Matches(dataToEdit, @"<text>(.*?)</text>");
            var handledTexts = new HashSet<string>();
            foreach (Match match in titleMatches)
            {
                string textToSearch = match.Groups[1].ToString();
                // String.Replace below rewrites every occurrence of the same text at once, so a
                // repeated text is skipped; otherwise the language elements would be appended a
                // second time.
                if (!handledTexts.Add(textToSearch))
                {
                    continue;
                }
                var fullMatchValue = match.Groups[0].ToString();
                foreach (AccLanguage lang in GlobalsRegistry.ProductLanguages)
                {
                    var translatedTitle = Translator.TranslateVFSToLanguage(textToSearch, lang.Code);
                    // The translation's UTF-8 bytes are read back as code page 1252 characters, so
                    // writing the file in 1252 stores the UTF-8 byte sequence.
                    translatedTitle = Encoding.GetEncoding(1252).GetString(Encoding.UTF8.GetBytes(translatedTitle));
                    fullMatchValue = fullMatchValue + "<"+lang.Code+">"+ translatedTitle+ "</"+ lang.Code+">";
                }
                dataToEdit = dataToEdit.Replace("<text>" + textToSearch + "</text>", fullMatchValue);
            }

            // Only the first <title> inside each <formula> is translated, with the same code page
            // 1252 re-encoding.
            var formulaMatches = Regex.Matches(dataToEdit, @"<formula>(.*?)</formula>");
            foreach (Match match in formulaMatches)
            {
                var fullMatchValue = match.Groups[0].ToString();
                Match titleMatch = Regex.Match(fullMatchValue, @"<title>(.*?)</title>");
                if (titleMatch != null && titleMatch.Success)
                {
                    var translatedTitle = Translator.TranslateVFS(titleMatch.Groups[1].ToString());
                    translatedTitle = Encoding.GetEncoding(1252).GetString(Encoding.UTF8.GetBytes(translatedTitle));
                    var newFormulaValue = fullMatchValue.Replace(titleMatch.Groups[0].ToString(), "<title>"+ translatedTitle + "</title>");
                    dataToEdit = dataToEdit.Replace(fullMatchValue, newFormulaValue);
                }
            }


            // The format attribute of each dynamic member format is translated and re-encoded the
            // same way.
            var formatMatches = Regex.Matches(dataToEdit, @"<dynamicmemberformat>(.*?)</dynamicmemberformat>");
            foreach (Match match in formatMatches)
            {
                var fullMatchValue = match.Groups[0].ToString();
                Match formatMatch = Regex.Match(fullMatchValue, @"format=""(.*?)""/>");
                if (formatMatch != null && formatMatch.Success)
                {
                    var translatedformat = Translator.TranslateVFS(formatMatch.Groups[1].ToString());
                    translatedformat = Encoding.GetEncoding(1252).GetString(Encoding.UTF8.GetBytes(translatedformat));
                    var newFormatValue = fullMatchValue.Replace(formatMatch.Groups[0].ToString(), "format=\"" + translatedformat + "\"/>");
                    dataToEdit = dataToEdit.Replace(fullMatchValue, newFormatValue);
                }
            }

            // For reverse-sign formats, the text between the first ">" and the next "<" is taken
            // as the format string.
            var reverseformatMatches = Regex.Matches(dataToEdit, @"<format reversesign(.*?)</format>");
            foreach (Match match in reverseformatMatches)
            {
                var fullMatchValue = match.Groups[0].ToString();
                Match formatMatch = Regex.Match(fullMatchValue, @">(.*?)<");
                if (formatMatch != null)
                {
                    var formatString = formatMatch.Groups[1].ToString();
                    // A sectioned format containing letters is split on ";". Only sections that
                    // contain letters and are wrapped in double quotes are translated and
                    // requoted; for example, 0;"Loss" keeps 0 and translates Loss. Empty sections
                    // fail the letter test first, so they never reach the quote checks.
                    if (Regex.Matches(formatString, @"[a-zA-Z]").Count > 0 && formatString.Contains(";"))
                    {
                        var resformatString = "";
                        var formatstrings = formatString.Split(new[] { ";" }, StringSplitOptions.None);
                        for (int i = 0; i < formatstrings.Length; i++)
                        {
                            if (Regex.Matches(formatstrings[i], @"[a-zA-Z]").Count > 0 && formatstrings[i].Substring(0, 1) == "\"" && formatstrings[i].Substring(formatstrings[i].Length - 1, 1) == "\"")
                            {
                                var tempFormat = formatstrings[i].Replace("\"", "");
                                var translatedText = Translator.TranslateVFS(tempFormat);
                                resformatString = resformatString + (i > 0 ? ";" : "") + "\"" + translatedText + "\"";
                            }
                            else
                            {
                                resformatString = resformatString + (i > 0 ? ";" : "") + formatstrings[i];
                            }
                        }
                        var newreverseFormatValue = fullMatchValue.Replace(formatMatch.Groups[0].ToString(), ">" + resformatString + "<");
                        dataToEdit = dataToEdit.Replace(fullMatchValue, newreverseFormatValue);
                    }
                    else if (Regex.Matches(formatString, @"[a-zA-Z]").Count > 0 && formatString.Substring(0, 1) == "\"" && formatString.Substring(formatString.Length - 1, 1) == "\"" && (formatString.Length - formatString.Replace("\"", "").Length) == 2)
                    {
                        // A format without sections is translated only when it contains letters
                        // and exactly two double quotes, one at each end.
                        formatString = formatString.Replace("\"", "");
                        var translatedText = Translator.TranslateVFS(formatString);
                        var newreverseFormatValue = fullMatchValue.Replace(formatMatch.Groups[0].ToString(), ">\"" + translatedText + "\"<");
                        dataToEdit = dataToEdit.Replace(fullMatchValue, newreverseFormatValue);
                    }
                }
            }


            // The merge rewrites apply only when cubes are merged and the base cubes are not kept.
            if (GlobalsRegistry.Instance.MergeCubes && !GlobalsRegistry.Instance.MergeCubesKeepBase)
            {
                // Renamed measures are replaced first, because the cube-prefix replacement below
                // can rewrite the same cube-name text that the old measure names begin with.
                dataToEdit = ReplaceRenamedMeasures(dataToEdit);

                // The remaining references through CubeName, cubeorigin and cube all become
                // Master.
                dataToEdit = Regex.Replace(dataToEdit, @"CubeName(.*?)=(.*?)'(.+?)'", "CubeName = 'Master'");
                dataToEdit = Regex.Replace(dataToEdit, @"cubeorigin=(.*?)""(.+?)""", "cubeorigin=\"Master\"");
                dataToEdit = Regex.Replace(dataToEdit, @"cube=(.*?)""(.+?)""", "cube=\"Master\"");

                foreach (var cube in SDEModelRepository.Instance.Cubes)
                {
                    string cubeNameNoSpaceInName = cube.Name.Replace(" ", "");
                    // For each cube in the model, a quoted prefix made of the cube name without
                    // spaces is moved to Master; for a cube named Sales Cube, 'SalesCube_ becomes
                    // 'Master_.
                    dataToEdit = dataToEdit.Replace("\'" + cubeNameNoSpaceInName + "_", "'Master_");
                }
            }

            return dataToEdit;
        }

        private string ReplaceSpecialCharsInXml(string data)
        {
            // Removes the "' +" continuation marker first, then the literal #13 and #10 tokens,
            // then every remaining single quote. If the quotes went first, a bare " +" would be
            // left behind.
            return data.Replace("\' +", "").Replace("#13", "").Replace("#10", "").Replace("\'", "");
        }

        /// <summary>
        /// Handles each measure or calculation rename item; items of other types are ignored. It
        /// replaces the old prompt-string name, built by MakeOldName from cube and measure, with
        /// the Master-based name built from the new measure name. When the file's captured cube
        /// equals the item's cube, it also renames the matching &lt;metadata measure="..."/&gt;
        /// element.
        /// </summary>
        private string ReplaceRenamedMeasures(string data)
        {
            string res = data;

            // Repeats the caller's merge condition, so the method returns data unchanged when
            // called outside merge mode.
            if (GlobalsRegistry.Instance.MergeCubes && !GlobalsRegistry.Instance.MergeCubesKeepBase)
            {

                foreach (var item in SDEModelRepository.Instance.CubeElementsForRenaming)
                {
                    if (item.Type == CubeElementRenameItem.CubeElementType.Measure || item.Type == CubeElementRenameItem.CubeElementType.Calculation)
                    {
                        // Replace in prompt string
                        // e.g.      avg_0064D1E0_0046_1044_1D65(M.MelmetixInfoLastNumberOfValidDays)_0064DDD0_6F72_10C1_B64D(SalesAmount)
                        // becomes   avg_0064D1E0_0046_1044_1D65(M.MelmetixInfoLastNumberOfValidDays)_Master_SalesAmount
                        string oldItemFullName = MakeOldName(item.Cube) + "_" + MakeOldName(item.From);
                        // MakeOldName("Master") is "Master", so an item in cube Sales that renames
                        // Amount to SalesAmount turns Sales_Amount into Master_SalesAmount.
                        string newItemFullName = MakeOldName("Master") + "_" + MakeOldName(item.To);

                        res = res.Replace(oldItemFullName, newItemFullName);


                        // Replace in metadata dimension/hierarchy/member references
                        //  <metadata measure="SalesAmount" />
                        if (cubeMatch.Success && cubeMatch.Groups[2].ToString() == item.Cube)
                        {
                            // Only the exact self-closing form, with no space before "/>", is
                            // replaced. cubeMatch is non-null here because ReplaceInXml sets it
                            // before calling this method.
                            res = res.Replace(@"<metadata measure=""" + item.From + @"""/>", @"<metadata measure=""" + item.To + @"""/>");
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Builds a name from letters, digits and underscores. A dot becomes "_". A character above
        /// 255 becomes four lowercase hex digits, low byte first, with an "F" prefix when nothing
        /// has been output yet. Every other character, including spaces and characters 128 to 255,
        /// is dropped. Examples: "Sales Amount" gives "SalesAmount", "M.Value" gives "M_Value", and
        /// a leading U+0100 gives "F0001".
        /// </summary>
        private string MakeOldName(string input)
        {
            string res = "";
            foreach (char ch in input.ToCharArray())
            {
                UInt32 code = (UInt32)ch;
                if (ch.ToString() == ".")
                {
                    res += "_";
                }
                else if (ch > 255)
                {
                    if (res == "")
                    {
                        res = "F";
                    }
                    res += (((code) & 255).ToString("x2") + (((code) >> 8).ToString("x2")));
                }
                else if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_".Contains(ch.ToString()))
                {
                    res += ch.ToString();
                }
            }
            return res;
        }
    }
}
