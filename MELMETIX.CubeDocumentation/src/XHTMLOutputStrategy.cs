/*
 * Builds a single HTML documentation file from an already rendered XML document. RenderStrategy
 * first runs embedded XSLT stylesheets over that document to fill the cubes, measures and, when
 * present, transformations table documents. CreateDocumentation then joins the body contents of
 * embedded heading pages and those tables inside an HTML shell, swaps biavariable placeholders for
 * text, and saves the result. It then edits the saved file as plain text to add the doctype and
 * inline the styles. The table documents are the state shared between the two steps, so
 * CreateDocumentation depends on RenderStrategy having loaded them first.
 */
using System.Xml;
using System.IO;
using System.Text;
using System;
using System.Xml.Xsl;

namespace MELMETIX.CubeDocumentation
{
    public class XHTMLOutputStrategy
    {
        private XmlDocument document;
        private XmlDocument outputDocument;
        private string fileName;
        private XmlDocument CubesTableDocument = new XmlDocument();
        private XmlDocument MeasuresTableDocument = new XmlDocument();
        private XmlDocument DimensionsTableDocument = new XmlDocument();
        private XmlDocument TransformationsTableDocument = new XmlDocument();
        private bool proceed = true;
        private string tmpPath;
        private string OutputHeading;
        public string FinalFileName = "";
        /// <summary>
        /// A null or empty SolutionName both become an empty heading, which feeds the page title
        /// and the fullproductname variable.
        /// </summary>
        public XHTMLOutputStrategy(XmlDocument RenderedDocument, DocumentationWriterInput input)
        {
            document = RenderedDocument;
            OutputHeading = string.IsNullOrEmpty(input.SolutionName) ? "" : input.SolutionName;
            outputDocument = new XmlDocument();
            tmpPath = Path.GetTempPath();
            fileName = input.OutputFileName;

        }

        /// <summary>
        /// Loads the Variables resource and overwrites several of its entries with fixed texts or
        /// the heading. Every variable in that resource, changed or not, is then substituted into
        /// doc.
        /// </summary>
        private void ReplaceVariables(XmlDocument doc)
        {
            XmlDocument variables = new XmlDocument();
            variables.LoadXml(MELMETIX.CubeDocumentation.Properties.Resources.Variables.ToString());
            variables.SelectSingleNode("variables/variable[@name='longproductname']").InnerText = "Project Name";
            variables.SelectSingleNode("variables/variable[@name='shortproductname']").InnerText = "Project Name";
            string buildNumber = string.Format("{0}.{1}.{2}", "Major Version", "Minor Version", "Project Buildnumber");
            variables.SelectSingleNode("variables/variable[@name='buildnumber']").InnerText = "build";
            variables.SelectSingleNode("variables/variable[@name='fullproductname']").InnerText = OutputHeading;
            variables.SelectSingleNode("variables/variable[@name='longsourceproduct']").InnerText = "Long Source Product";
            variables.SelectSingleNode("variables/variable[@name='shortsourceproduct']").InnerText = "Long Source Product";

            XmlNodeList biaVars = variables.SelectNodes("variables/variable");
            foreach (XmlNode biaVar in biaVars)
            {
                // The variable name is spliced into the XPath between single quotes and matched
                // against biavariable elements anywhere in doc.
                XmlNodeList elementsToReplace = doc.SelectNodes("//biavariable[@name='" + biaVar.Attributes["name"].Value + "']");
                for (int i = 0; i < elementsToReplace.Count; i++)
                {
                    XmlNode n = elementsToReplace[i];
                    XmlNode txtNode = doc.CreateTextNode(biaVar.InnerText);
                    // The placeholder element is replaced by a plain text node holding the value,
                    // so the element and any attributes or children it had are dropped.
                    n.ParentNode.ReplaceChild(txtNode, n);
                }
            }
        }

         private void CreateDocumentation()
        {
            string styles = MELMETIX.CubeDocumentation.Properties.Resources.BIAStyles.ToString();
            StringBuilder builder = new StringBuilder();
            // The heading is escaped so characters such as & or < in the solution name still let
            // the assembled string parse at LoadXml below. _STYLE_ is only a marker here; the real
            // styles are put in after the file is saved.
            string documentTop = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/><title>Documentation for " + System.Security.SecurityElement.Escape(this.OutputHeading) + "</title><style>_STYLE_</style></head><body><div id='wrapper'><div id='bodycontainer'>";
            string documentBottom = "</div></div></body></html>";

            builder.Append(documentTop);

            // Each resource page is parsed in turn and only the inner XML of its body is appended.
            // The order is cover, cubes heading, cubes table, measures heading, measures table,
            // then the optional transformations.
            XmlDocument coverPageDocument = new XmlDocument();
            coverPageDocument.LoadXml(MELMETIX.CubeDocumentation.Properties.Resources.Cover_Page.ToString());
            XmlNode body = coverPageDocument.SelectSingleNode("//body");
            builder.Append(body.InnerXml);

            coverPageDocument.LoadXml(MELMETIX.CubeDocumentation.Properties.Resources.Cubes_Heading.ToString());
            body = coverPageDocument.SelectSingleNode("//body");
            builder.Append(body.InnerXml);
            // This needs RenderStrategy to have loaded the table first; on an empty XmlDocument
            // SelectSingleNode returns null and reading InnerXml throws.
            body = CubesTableDocument.SelectSingleNode("//body");
            builder.Append(body.InnerXml);
            coverPageDocument.LoadXml(MELMETIX.CubeDocumentation.Properties.Resources.Measures_Heading.ToString());
            body = coverPageDocument.SelectSingleNode("//body");
            builder.Append(body.InnerXml);
            body = MeasuresTableDocument.SelectSingleNode("//body");
            builder.Append(body.InnerXml);
            // This document stays empty when the source has no transformations element, so a null
            // body skips both the heading and the table.
            body = TransformationsTableDocument.SelectSingleNode("//body");
            if (body != null)
            {
                coverPageDocument.LoadXml(MELMETIX.CubeDocumentation.Properties.Resources.Transformations_Heading.ToString());
                body = coverPageDocument.SelectSingleNode("//body");
                builder.Append(body.InnerXml);
                body = TransformationsTableDocument.SelectSingleNode("//body");
                builder.Append(body.InnerXml);

            }
            builder.Append(documentBottom);
            XmlDocument XHTMLOutput = new XmlDocument();
            // The joined fragments must form well-formed XML, or this parse throws before any file
            // is written.
            XHTMLOutput.LoadXml(builder.ToString());
            ReplaceVariables(XHTMLOutput);
            XHTMLOutput.Save(fileName);

            // The doctype is inserted directly before the first "<html>" in the saved text; if
            // that tag is absent, IndexOf gives -1 and Insert throws. The styles go in by plain
            // text replacement, so their characters are never XML-escaped.
            string contents = File.ReadAllText(fileName);
            int htmlLocation = contents.IndexOf("<html>");
            contents = contents.Insert(htmlLocation, "<!DOCTYPE HTML>\r\n");
            contents = contents.Replace("_STYLE_", styles);
            File.WriteAllText(fileName, contents);
            // FinalFileName is set only once the final write succeeds, and otherwise keeps its
            // empty default.
            FinalFileName = fileName;
            
        }
        /// <summary>
        /// Each table uses a fresh XslCompiledTransform loaded from an embedded stylesheet. The
        /// transform is applied to the whole rendered document, and its string output is parsed
        /// into the matching table document.
        /// </summary>
        public void RenderStrategy()
        {
            try
            {
                if (proceed)
                {
                    StringWriter s = new StringWriter();
                    XslCompiledTransform transform = new XslCompiledTransform();
                    transform.Load(new XmlTextReader(new System.IO.StringReader(MELMETIX.CubeDocumentation.Properties.Resources.XHTMLCubes.ToString())));
                    transform.Transform(document, null, s);
                    CubesTableDocument.LoadXml(s.ToString());
                    s.Flush();
                    s.Close();

                    s = new StringWriter();
                    transform = new XslCompiledTransform();
                    transform.Load(new XmlTextReader(new System.IO.StringReader(MELMETIX.CubeDocumentation.Properties.Resources.XHTMLMeasures.ToString())));
                    transform.Transform(document, null, s);
                    MeasuresTableDocument.LoadXml(s.ToString());
                    s.Flush();
                    s.Close();



                    // The transformations stylesheet runs only when a transformations element
                    // exists anywhere in the document.
                    XmlNode transformationsNode = document.SelectSingleNode("//transformations");
                    if (transformationsNode != null)
                    {

                        s = new StringWriter();
                        transform = new XslCompiledTransform();
                        transform.Load(new XmlTextReader(new System.IO.StringReader(MELMETIX.CubeDocumentation.Properties.Resources.XHTMLTransformations.ToString())));
                        transform.Transform(document, null, s);
                        TransformationsTableDocument.LoadXml(s.ToString());
                        s.Flush();
                        s.Close();
                    }
                }
                CreateDocumentation();
            }
            catch (Exception ex)
            {
                // Any failure from the transforms or from file output is rethrown as a general
                // exception, with the original kept as the inner exception.
                throw new Exception("An unhandled error occured", ex);
            }
        }
    }
}
