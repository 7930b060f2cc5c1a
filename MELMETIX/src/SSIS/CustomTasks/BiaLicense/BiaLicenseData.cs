/*
 * Sets the visibility of the cubes in one Analysis Services database from a license file on the
 * local machine. Execute connects with ConnectionString and finds the server executable through
 * its service registry entry. It reads License.xml from the executable's folder or, when the file
 * minor version is 13 or above, from the base directory named in LocalSettings.xml. A cube listed
 * in an area is made visible only when the license marks that area's option, inside the ProductId
 * group, as true. LoadFromXml and SaveToXml carry ConnectionString, Database, ProductId and Areas
 * through one bialicense element, which is the form the package stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using Microsoft.SqlServer.Dts.Runtime.Design;
using Microsoft.SqlServer.Dts.Runtime;
using DTSExecResult = Microsoft.SqlServer.Dts.Runtime.DTSExecResult;
using MELMETIX.Corelib;
using Microsoft.Win32;
using System.Xml.XPath;
using Microsoft.AnalysisServices;

namespace MELMETIX.SSIS.CustomTasks.BiaLicense
{
    /// <summary>
    /// Ties one license option to the cubes it unlocks. In Execute, LicenseId is matched exactly
    /// against an option name, and each Cubes entry is matched case-sensitively against a cube
    /// name.
    /// </summary>
    public class BiaLicenseArea
    {
        public string LicenseId;
        public List<string> Cubes = new List<string>();
    }

    public class BiaLicenseData
    {
        #region Public fields, properties and methods
        /// <summary>
        /// Set by the designer UI's Initialize; Execute does not read it.
        /// </summary>
        public TaskHost TaskHost;
        public string ConnectionString;
        public string Database;
        /// <summary>
        /// Names the group element in License.xml whose option elements are checked for each area.
        /// </summary>
        public string ProductId;
        /// <summary>
        /// Returns false and reports an error event when the connection fails, the database is
        /// missing or License.xml is absent; otherwise it returns true after updating the cubes.
        /// Exceptions from the registry, file-version or XML reads are not caught here and reach
        /// the caller.
        /// </summary>
        public bool Execute(IDTSComponentEvents ComponentEvents)
        {
            bool Result = true;
            if (Result)
            {
                //determine ANTServer relative path from the registry
                Server server = new Server();
                // Only the connect step is guarded; a failure becomes an SSIS error event and
                // skips all later work.
                try
                {
                    server.Connect(ConnectionString);
                }
                catch (Exception E)
                {
                    ComponentEvents.FireError(-1, "", "Error accessing Analysis Services: "+E.Message, null, 0);
                    Result = false;
                }
                if (Result)
                {
                    // The database is looked up by name in the connected server's collection.
                    if (server.Databases.Contains(Database))
                    {
                        Microsoft.AnalysisServices.Database db = server.Databases[Database];
                        RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\ANTServer");
                        string exepath = "";
                        FileInfo exe = null;
                        // version stays 0 when the service key is missing, so the version 13
                        // branch below, which dereferences exe, is only taken after exe has been
                        // set.
                        int version = 0;
                        string local2 = "";
                        if (regkey != null)
                        {
                            exepath = (string)regkey.GetValue("ImagePath");
                            // ImagePath may be stored in quotes, so one leading and one trailing
                            // quote or backslash are removed; "C:\Apps\ANTServer.exe" in quotes
                            // becomes C:\Apps\ANTServer.exe.
                            if (exepath[0] == '\\' || exepath[0] == '\"')
                            {
                                exepath = exepath.Remove(0, 1);
                            }
                            if (exepath[exepath.Length - 1] == '\\' || exepath[exepath.Length - 1] == '\"')
                            {
                                exepath = exepath.Remove(exepath.Length - 1, 1);
                            }
                            // local2 starts as the executable's folder and is where License.xml is
                            // looked for, unless LocalSettings.xml overrides it.
                            local2 = new FileInfo(exepath).Directory.FullName;
                            exe = new FileInfo(exepath);
                            FileVersionInfo VersionInfo = FileVersionInfo.GetVersionInfo(exe.FullName);
                            version = VersionInfo.FileMinorPart;
                            ComponentEvents.FireInformation(-1, "", string.Format("ANTServer version: {0}", version.ToString()), "", 0,ref this.SSISFireAgain);
                        }
                        if (regkey != null)
                        {
                            regkey.Close();
                        }

                        if( version >= 13 )
                        {
                            // version 13 of BIA supports multiple instances
                            // by checking the LocalSettings.xml
                            FileInfo local2Info = new FileInfo( exe.Directory+"\\LocalSettings.xml" );
                            XmlDocument settingsDoc = new XmlDocument();
                            // A null resolver stops the loader from fetching DTDs or external
                            // entities.
                            settingsDoc.XmlResolver = null;
                            settingsDoc.Load( local2Info.FullName );

                            // Without a basedir element, the executable's folder stays the license
                            // location.
                            XmlNode node = settingsDoc.SelectSingleNode("localsettings/basedir");
                            if( node != null )
                            {
                                local2 = new DirectoryInfo( node.Attributes["path"].Value ).FullName;
                            }
                        }

                        if (System.IO.File.Exists(local2 + @"\License.xml"))
                        {
                          ComponentEvents.FireInformation(-1, "", "License file: " + local2 + @"\License.xml" , "", 0,ref this.SSISFireAgain);
                            XmlDocument License = new XmlDocument();
                            License.XmlResolver = null;
                            License.Load(local2 + @"\License.xml");
                            // Cubes are the outer loop and areas the inner one. A cube named in
                            // several areas is set and updated once per area, so the last matching
                            // area in Areas decides its final visibility.
                            foreach (Cube cube in db.Cubes)
                            {
                                foreach(BiaLicenseArea area in Areas)
                                {
                                    // The option's value attribute is read with an empty default,
                                    // and the comparison ignores case. So True or TRUE makes the
                                    // cube visible, while a missing group, option or attribute
                                    // hides it. With ProductId P and LicenseId A, the query is
                                    // //signed-block/options/group[@name="P"]/option[@name="A"]/@value.
                                    if (area.Cubes.Contains(cube.Name))
                                    {
                                        //Cube has features required by this option area, so we need to 
                                        //set visibility to true if authorised ...
                                        cube.Visible = string.Compare(XmlEx.Value(License, @"//signed-block/options/group[@name="""+ProductId+ @"""]/option[@name="""+area.LicenseId+ @"""]/@value", ""), "true", true) == 0;
                                        // Update sends the changed Visible setting to the server
                                        // for this cube straight away.
                                        cube.Update();
                                    }
                                }
                            }
                        }
                        else
                        {
                            ComponentEvents.FireError(-1, "", "License.xml not found: ", null, 0);
                            Result = false;
                        }
                    }
                    else
                    {
                        ComponentEvents.FireError(-1, "", string.Format("Database {0} not found: ", Database), null, 0);
                        Result = false;
                    }
                }
            }

            return Result;
        }
        #endregion
        #region Public persistence
        /// <summary>
        /// The paths start with /, so they are evaluated from the root of Node's document rather
        /// than from Node, and the document element must be bialicense. Missing connectionstring,
        /// database or productid text gives an empty string, while an area without licenseid or a
        /// cube element without text throws. Areas is appended to, not cleared, so loaded areas add
        /// to any already present.
        /// </summary>
        public void LoadFromXml(XmlNode Node)
        {
            ConnectionString = XmlEx.Value(Node, "/bialicense/connectionstring/text()", "");
            Database  = XmlEx.Value(Node, "/bialicense/database/text()", "");
            ProductId = XmlEx.Value(Node, "/bialicense/productid/text()", "");
            XmlNodeList AreaNodes = Node.SelectNodes("/bialicense/area");
            foreach (XmlNode AreaNode in AreaNodes)
            {
                BiaLicenseArea NewArea = new BiaLicenseArea();
                NewArea.LicenseId = XmlEx.Value(AreaNode, "@licenseid");
                XmlNodeList CubeNodes = AreaNode.SelectNodes("cube");
                foreach (XmlNode CubeNode in CubeNodes)
                {
                    NewArea.Cubes.Add(XmlEx.Value(CubeNode, "text()"));
                }
                Areas.Add(NewArea);
            }

        }
        /// <summary>
        /// Appends bialicense as a child of Doc, so Doc must not already have a document element;
        /// the layout matches the paths LoadFromXml reads. Each LicenseId is written as an
        /// attribute and each cube name as the text of a cube element.
        /// </summary>
        public void SaveToXml(XmlDocument Doc)
        {
            XmlNode NodeMain = XmlEx.AddTag(Doc, "bialicense");
            XmlNode NodeConnectionString = XmlEx.AddTag(NodeMain, "connectionstring");
            XmlEx.AddText(NodeConnectionString, ConnectionString);
            NodeConnectionString = XmlEx.AddTag(NodeMain, "database");
            XmlEx.AddText(NodeConnectionString, Database);
            NodeConnectionString = XmlEx.AddTag(NodeMain, "productid");
            XmlEx.AddText(NodeConnectionString, ProductId);
            foreach(BiaLicenseArea area in Areas)
            {
                NodeConnectionString = XmlEx.AddTag(NodeMain, "area");
                XmlEx.AddAttribute(NodeConnectionString, "licenseid", area.LicenseId);
                foreach (String Cube in area.Cubes)
                {
                    XmlNode NodeCube = XmlEx.AddTag(NodeConnectionString, "cube");
                    XmlEx.AddText(NodeCube, Cube);
                }
            }
        }
        #endregion
        /// <summary>
        /// Filled by LoadFromXml and edited by the designer form; read by Execute and SaveToXml.
        /// </summary>
        public List<BiaLicenseArea> Areas = new List<BiaLicenseArea>();
        /// <summary>
        /// Passed by reference to FireInformation, which may set it.
        /// </summary>
        private bool SSISFireAgain = true;
    }
}
