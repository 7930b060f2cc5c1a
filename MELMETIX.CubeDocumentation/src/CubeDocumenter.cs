/*
 * Validates the settings for documenting a data model file, then runs the documentation pipeline.
 * This file also holds the shared base class for documented items and the transformation item.
 * RelationalDocumentationWriter checks its input in the constructor, so any writer that exists has
 * passed validation. CreateOutput has a DocumentationFactory load the model, a
 * DocumentationXmlRender turn it into an XmlDocument, and an XHTMLOutputStrategy render that
 * document. Each DocumentationItem subclass appends its own element under a given parent node in
 * SaveToXml.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using MELMETIX.CubeDocumentation.Properties;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class RelationalDocumentationWriter
    {
        private System.IO.FileInfo xmlaFile;
        private String nameSpaceURI;
        private DocumentationWriterInput DocWriterInfo;

        /// <summary>
        /// Validation runs before the input is stored, so invalid input throws here and no writer
        /// is created.
        /// </summary>
        public RelationalDocumentationWriter(DocumentationWriterInput input)
        {
            ValidateInput(input);
            DocWriterInfo = input;
        }

        /// <summary>
        /// Checks run in this order and throw a plain Exception at the first failure: data model
        /// file, output file, metadata settings, metadata file.
        /// </summary>
        private void ValidateInput(DocumentationWriterInput input)
        {
            if (!String.IsNullOrEmpty(input.DataModelFileName))
            {
                if (!System.IO.File.Exists(input.DataModelFileName))
                    throw new System.Exception("Please specify a valid Datamodel file");
            }
            else
            {
                throw new System.Exception("Please specify a valid Datamodel file");
            }

            // The extension test is exact and case-sensitive, so "doc.HTML" and "doc.htm" are
            // rejected. FileInfo resolves a relative name against the current directory, so that
            // directory is the one checked.
            if (String.IsNullOrEmpty(input.OutputFileName) || !(System.IO.Directory.Exists(new System.IO.FileInfo(input.OutputFileName).DirectoryName)) || new System.IO.FileInfo(input.OutputFileName).Extension != ".html")
            {
                throw new System.Exception("Please specify a valid output file name: File must have html extension and contain full valid directory path");
            }

            // The three metadata settings are all or nothing: if any one is set, all three must be
            // set. If none is set, translation is not checked.
            if (!String.IsNullOrEmpty(input.MetaDataFileName) || !String.IsNullOrEmpty(input.MetaDataConnectionName) || !String.IsNullOrEmpty(input.MetaDataLanguageCode))
            {
                if (String.IsNullOrEmpty(input.MetaDataFileName) || String.IsNullOrEmpty(input.MetaDataConnectionName) || String.IsNullOrEmpty(input.MetaDataLanguageCode))
                    throw new System.Exception("Please specify a valid meta data file, a meta data connection name and a meta data language to translate documentation");
            }

            if (!String.IsNullOrEmpty(input.MetaDataFileName))
            {
                if (!System.IO.File.Exists(input.MetaDataFileName) || new System.IO.FileInfo(input.MetaDataFileName).Extension != ".xml")
                    throw new System.Exception("Please specify a valid meta data file. File name must have full directory path info and be a valid .xml file");
            }
        }

        /// <summary>
        /// Main method for generating xhtml documentation
        /// </summary>
        public void CreateOutput()
        {

            // Any failure in loading, building the XML or rendering is rethrown as one Exception,
            // with the original kept as the inner exception.
            try
            {
                DocumentationFactory factory = new DocumentationFactory(DocWriterInfo);
                // The renderer only stores the factory reference, so it can be created before Load
                // as long as its SaveToXml runs after Load.
                DocumentationXmlRender render = new DocumentationXmlRender(factory);
                factory.Load();
                XmlDocument output = render.SaveToXml();
                XHTMLOutputStrategy strategy = new XHTMLOutputStrategy(output, DocWriterInfo);
                strategy.RenderStrategy();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Error saving documentation", ex);
            }
        }
    }
}

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    /// <summary>
    /// Base for documented items. It holds the common identity and display data, and each subclass
    /// writes itself as a child of a given XML node.
    /// </summary>
    public abstract class DocumentationItem
    {
        private String id;
        private String name;
        private String translatedName;
        private String description;
        private Boolean visible;

        public abstract void SaveToXml(XmlNode sourceNode);

        public String ID
        {
            get { return id; }
            set { id = value; }
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Reading falls back to Name while no translation is set. An empty string counts as set
        /// and is returned as is.
        /// </summary>
        public String TranslatedName
        {
            get { return HandleTranslatedName(); }
            set { translatedName = value; }
        }

        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        public Boolean Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public DocumentationItem()
        {
            visible = true;
        }

        private String HandleTranslatedName()
        {
            if (translatedName != null)
            {
                return translatedName;
            }
            else
            {
                return name;
            }
        }
    }


    public class DocumentationTransformation : DocumentationItem
    {
        private string sourceTable;
        private string targetTable;
        private string erpSourceTable;
        private List<DocumentationColumnTransformation> transformations;

        public DocumentationTransformation()
        {
            transformations = new List<DocumentationColumnTransformation>();
        }

        public string SourceTable { get => sourceTable; set => sourceTable = value; }
        public string TargetTable { get => targetTable; set => targetTable = value; }
        public string ErpSourceTable { get => erpSourceTable; set => erpSourceTable = value; }
        public List<DocumentationColumnTransformation> Transformations { get => transformations; set => transformations = value; }

        public override void SaveToXml(XmlNode sourceNode)
        {
            XmlNode childNode = sourceNode.OwnerDocument.CreateElement("transformation");
            // The source table name serves as both name and translated name, with an empty
            // description and visibility true.
            DocumentationUtilities.WriteDecoration(childNode, this.sourceTable, "", true, this.sourceTable);
            sourceNode.AppendChild(childNode);
            XmlAttribute src = sourceNode.OwnerDocument.CreateAttribute("sourcetable");
            // With one $, as in "X$Item", the lazy pattern matches "X$I" and replaces it with "I",
            // which leaves "Item". Names without $ pass unchanged.
            string tempSource = sourceTable;
            if (tempSource.Contains("$"))
            { tempSource = System.Text.RegularExpressions.Regex.Replace(tempSource, @"(?<company>.+?)\$(?<table>.+?)", "${table}", System.Text.RegularExpressions.RegexOptions.Singleline); }
            src.Value = tempSource;
            XmlAttribute trg = sourceNode.OwnerDocument.CreateAttribute("targettable");
            // A target that starts with "tstage" in any case has those six characters replaced by
            // "f", so "tStageSales" becomes "fSales". Other names pass unchanged.
            trg.Value = targetTable.ToLower().StartsWith("tstage") ? "f" + targetTable.Substring(6) : targetTable;
            childNode.Attributes.Append(src);
            childNode.Attributes.Append(trg);

            // Column transformations are written inside this transformation element, in list
            // order.
            foreach (DocumentationColumnTransformation trans in transformations)
            {
                trans.SaveToXml(childNode);
            }
        }
    }
}
