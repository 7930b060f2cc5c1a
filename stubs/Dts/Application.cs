// Stand-in: replaces the SSIS Application class (Microsoft.SqlServer.Dts.Runtime). Packages are
// loaded from .dtsx files and the "File System" package store of the local SSIS service is a
// folder: "File System\<name>" is the file <ComponentStorePath>\Packages\<name>.dtsx.
// Setting: ComponentStorePath is the folder named by the environment variable
// SSIS_COMPONENT_STORE_PATH; when it is not set, the folder SsisStore under the application's
// base directory. Only the local server ("localhost", ".", "(local)" or this machine's name) is
// reachable; the msdb store is not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.SqlServer.Dts.Runtime
{
    /// <summary>
    /// None of the IDTSEvents arguments reaches code that reads it, while SSIS raises load and save
    /// errors and warnings through them.
    /// </summary>
    public class Application
    {
        public const string StorePathVariable = "SSIS_COMPONENT_STORE_PATH";
        private const string FileSystemFolder = "File System";

        public string ComponentStorePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(StorePathVariable);
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SsisStore");
                return path;
            }
        }

        public ForEachEnumeratorInfos ForEachEnumeratorInfos
        {
            get { return new ForEachEnumeratorInfos(); }
        }

        public Package LoadPackage(string fileName, IDTSEvents events)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            Package package = new Package();
            package.LoadFromXML(doc.DocumentElement, events);
            return package;
        }

        public void SaveToDtsServer(Package package, IDTSEvents events, string sPackagePath, string sServerName)
        {
            string file = StoreFile(sPackagePath, sServerName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            package.ToXml().Save(file);
        }

        public Package LoadFromDtsServer(string sPackagePath, string sServerName, IDTSEvents events)
        {
            string file = StoreFile(sPackagePath, sServerName);
            if (!File.Exists(file))
                throw new FileNotFoundException("The package " + sPackagePath + " does not exist on the server.", file);
            return LoadPackage(file, events);
        }

        /// <summary>
        /// Lists only the .dtsx files directly in that folder, each as a package; subfolders are
        /// left out, while SSIS returns the folders of the store in the same collection.
        /// </summary>
        public PackageInfos GetDtsServerPackageInfos(string sPackageFolder, string sServerName)
        {
            string folder = StoreFolder(sPackageFolder, sServerName);
            PackageInfos infos = new PackageInfos();
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*.dtsx"))
                    infos.Add(new PackageInfo(Path.GetFileNameWithoutExtension(file), sPackageFolder));
            return infos;
        }

        /// <summary>
        /// Creates the Packages folder as a side effect and reports the version of this assembly
        /// rather than that of an Integration Services service.
        /// </summary>
        public void GetServerInfo(string sServerName, out string serverVersion)
        {
            CheckServer(sServerName);
            Directory.CreateDirectory(Path.Combine(ComponentStorePath, "Packages"));
            serverVersion = typeof(Application).Assembly.GetName().Version.ToString();
        }

        private string StoreFile(string packagePath, string serverName)
        {
            string relative = StoreRelativePath(packagePath);
            if (relative == "")
                throw new ArgumentException("The package path '" + packagePath + "' names no package.", "packagePath");
            return Path.Combine(StoreFolder(FileSystemFolder, serverName), relative + ".dtsx");
        }

        private string StoreFolder(string folderPath, string serverName)
        {
            CheckServer(serverName);
            string relative = StoreRelativePath(folderPath);
            string folder = Path.Combine(ComponentStorePath, "Packages");
            return relative == "" ? folder : Path.Combine(folder, relative);
        }

        private static string StoreRelativePath(string packagePath)
        {
            string path = (packagePath ?? "").Replace('/', '\\').TrimStart('\\');
            if (!path.StartsWith(FileSystemFolder, StringComparison.OrdinalIgnoreCase)
                || (path.Length > FileSystemFolder.Length && path[FileSystemFolder.Length] != '\\'))
                throw new NotSupportedException("Only the File System package store is available here: " + packagePath);
            string relative = path.Substring(FileSystemFolder.Length).Trim('\\');
            return relative.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static void CheckServer(string serverName)
        {
            string name = (serverName ?? "").Trim();
            if (string.Equals(name, "localhost", StringComparison.OrdinalIgnoreCase) || name == "." || name == ""
                || string.Equals(name, "(local)", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return;
            throw new InvalidOperationException("The Integration Services service on server '" + serverName + "' cannot be reached.");
        }
    }

    public class PackageInfo
    {
        internal PackageInfo(string name, string folder)
        {
            Name = name;
            Folder = folder;
        }

        public string Name { get; private set; }
        public string Folder { get; private set; }
    }

    public class PackageInfos : IEnumerable
    {
        private readonly List<PackageInfo> items = new List<PackageInfo>();

        internal PackageInfos()
        {
        }

        internal void Add(PackageInfo info)
        {
            items.Add(info);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
