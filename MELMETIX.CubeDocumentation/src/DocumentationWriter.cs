/*
 * Validates settings for documenting a cube from a data model file, an XMLA file or a live
 * Analysis Services database, then runs the factory, XML render and XHTML output pipeline. The
 * constructor validates, so every writer holds checked input. When no data model file is given,
 * CreateOutput first calls CreateXMLA. CreateXMLA either scripts the named database into an XMLA
 * file in the temp folder, or confirms that the given XMLA file exists, and records the file in
 * xmlaFile.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using MELMETIX.CubeDocumentation.Properties;
using Microsoft.AnalysisServices;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class DocumentationWriter
    {
        private FileInfo xmlaFile;
        private String nameSpaceURI;
        private DocumentationWriterInput DocWriterInfo;

        public DocumentationWriter(DocumentationWriterInput input)
        {
            ValidateInput(input);
            DocWriterInfo = input;
        }

        private void ValidateInput(DocumentationWriterInput input)
        {
            // With a data model file, the source checks below are skipped. Otherwise exactly one
            // source is accepted: an XMLA file alone, or a server name and database name together.
            // XMLA plus server, server without database, and no source all throw.
            if (!String.IsNullOrEmpty(input.DataModelFileName))
            {
                if (!System.IO.File.Exists(input.DataModelFileName))
                    throw new Exception("Please specify a valid Datamodel file");
            }
            else if (!String.IsNullOrEmpty(input.XMLAFileName) && (!String.IsNullOrEmpty(input.CubeDatabaseName) || !String.IsNullOrEmpty(input.CubeServerName))
                || String.IsNullOrEmpty(input.XMLAFileName) && (String.IsNullOrEmpty(input.CubeDatabaseName) || String.IsNullOrEmpty(input.CubeServerName)))
            {
                throw new Exception("Please specify either a valid XMLA file or names for Cube server/database");
            }
            if (String.IsNullOrEmpty(input.OutputFileName) || !(System.IO.Directory.Exists(new System.IO.FileInfo(input.OutputFileName).DirectoryName)) || new System.IO.FileInfo(input.OutputFileName).Extension != ".html")
            {
                throw new Exception("Please specify a valid output file name: File must have html extension and contain full valid directory path");
            }


            if (!String.IsNullOrEmpty(input.MetaDataFileName) || !String.IsNullOrEmpty(input.MetaDataConnectionName) || !String.IsNullOrEmpty(input.MetaDataLanguageCode))
            {
                if (String.IsNullOrEmpty(input.MetaDataFileName) || String.IsNullOrEmpty(input.MetaDataConnectionName) || String.IsNullOrEmpty(input.MetaDataLanguageCode))
                    throw new Exception("Please specify a valid meta data file, a meta data connection name and a meta data language to translate documentation");
            }

            if (!String.IsNullOrEmpty(input.MetaDataFileName))
            {
                if (!System.IO.File.Exists(input.MetaDataFileName) || new System.IO.FileInfo(input.MetaDataFileName).Extension != ".xml")
                    throw new Exception("Please specify a valid meta data file. File name must have full directory path info and be a valid .xml file");
            }
        }

        /// <summary>
        /// Main method for generating xhtml documentation
        /// </summary>
        public void CreateOutput()
        {
            // CreateXMLA runs outside the try, so its errors surface as they are rather than
            // wrapped as "Error saving documentation".
            if (String.IsNullOrEmpty(DocWriterInfo.DataModelFileName))
            {
                this.CreateXMLA();
            }

            try
            {
                DocumentationFactory factory = new DocumentationFactory(DocWriterInfo);
                DocumentationXmlRender render = new DocumentationXmlRender(factory);
                factory.Load();
                XmlDocument output = render.SaveToXml();
                XHTMLOutputStrategy strategy = new XHTMLOutputStrategy(output, DocWriterInfo);
                strategy.RenderStrategy();
            }
            catch(Exception ex)
            {
                throw new Exception("Error saving documentation", ex);
            }
        }
        public void CreateXMLA()
        {
            Microsoft.AnalysisServices.Server analysisServer = null;
            if (String.IsNullOrEmpty(DocWriterInfo.XMLAFileName))
            {
                try
                {
                    analysisServer = new Microsoft.AnalysisServices.Server();
                    analysisServer.Connect(this.DocWriterInfo.CubeServerName);


                    Microsoft.AnalysisServices.Database database = null;
                    database = analysisServer.Databases.FindByName(this.DocWriterInfo.CubeDatabaseName);


                    if (database != null)
                    {
                        // Scripts a create command for the whole database.
                        MajorObject[] objectsToScript = { database };
                        Scripter s = new Scripter();
                        XmlWriterSettings setting = new XmlWriterSettings();
                        setting.OmitXmlDeclaration = true;
                        // Uses a fixed name in the temp folder, so XmlWriter.Create replaces any
                        // earlier file of that name.
                        this.xmlaFile = new FileInfo(System.IO.Path.GetTempPath() + "TmpXmla.xmla");
                        XmlWriter xmlw = XmlWriter.Create(this.xmlaFile.FullName, setting);
                        try
                        {
                            s.ScriptCreate(objectsToScript, xmlw, true);
                            xmlw.Flush();
                        }
                        finally
                        {
                            // The writer is closed even when scripting throws.
                            xmlw.Close();
                        }
                    }
                    else
                    {
                        throw new Exception("Query datasource error: " + this.DocWriterInfo.CubeDatabaseName);
                    }
                }
                finally
                {
                    // The server connection is closed whether scripting succeeds or throws.
                    if (analysisServer.Connected)
                    {
                        analysisServer.Disconnect();
                    }
                }
            }
            else
            {
                // A given XMLA file must already exist. It is only recorded here, not read.
                FileInfo tempxmla = new FileInfo(this.DocWriterInfo.XMLAFileName);
                if (!tempxmla.Exists)
                {
                    throw new Exception("File does not exist: " + DocWriterInfo.XMLAFileName);
                }
                this.xmlaFile = new FileInfo(this.DocWriterInfo.XMLAFileName);
            }
        }

    }
}
