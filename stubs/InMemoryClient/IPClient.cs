// Stand-in: replaces the in-memory database server's client (IPClient), whose server does not run
// here. It connects to the server's host and port over TCP and keeps the server's databases as
// files in the folder that the appSettings key "InMemoryServerDataFolder" names (README.md).
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace targitdb
{
    public class IPClient
    {
        private const string DataFolderSetting = "InMemoryServerDataFolder";
        private const string UnloadedFolderName = "unloaded";

        private TcpClient connection;

        /// <summary>Connects to server:port; ok is false when nothing answers there.</summary>
        public IPClient(string server, int port, string user, string password, out bool ok, bool b)
        {
            connection = new TcpClient();
            try
            {
                connection.Connect(server, port);
                ok = true;
            }
            catch (SocketException)
            {
                connection.Close();
                connection = null;
                ok = false;
            }
        }

        public void close()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        /// <summary>Names of the databases the server holds: one file per database in its data folder.</summary>
        public object listDatabases()
        {
            CheckConnected();
            DirectoryInfo folder = DataFolder();
            if (!folder.Exists)
            {
                return new object[0];
            }
            return folder.GetFiles("*" + DatabaseFileExtension)
                .Select(file => (object)Path.GetFileNameWithoutExtension(file.Name))
                .OrderBy(name => (string)name, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>Takes a database out of the server: its file moves to the data folder's "unloaded" folder.</summary>
        public void unload(string dbName, ref string output)
        {
            CheckConnected();
            DirectoryInfo folder = DataFolder();
            string file = Path.Combine(folder.FullName, dbName + DatabaseFileExtension);
            if (!File.Exists(file))
            {
                throw new InvalidOperationException("Database '" + dbName + "' is not loaded.");
            }
            string unloadedFolder = Path.Combine(folder.FullName, UnloadedFolderName);
            Directory.CreateDirectory(unloadedFolder);
            string target = Path.Combine(unloadedFolder, dbName + DatabaseFileExtension);
            if (File.Exists(target))
            {
                File.Delete(target);
            }
            File.Move(file, target);
            output += "Database '" + dbName + "' unloaded." + Environment.NewLine;
        }

        // The database files carry the client's namespace as their extension, as the callers expect.
        private static string DatabaseFileExtension
        {
            get
            {
                return "." + typeof(IPClient).Namespace;
            }
        }

        private static DirectoryInfo DataFolder()
        {
            string folder = ConfigurationManager.AppSettings[DataFolderSetting];
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InMemoryServerData");
            }
            return new DirectoryInfo(folder);
        }

        private void CheckConnected()
        {
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected to the in-memory server.");
            }
        }
    }
}
