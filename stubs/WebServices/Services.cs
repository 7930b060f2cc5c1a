// Stand-in: the work of the maker's web services, done from the stand-in's own data folder:
//   support/        LogLicense, LogCompletion and UploadData write each call here (one XML file per call);
//                   UploadData answers with a new support id (support/lastsupportid.txt counts them)
//   links.txt       lines "key=url" for GetInteractiveValue / CanOpenInteractiveValue
//   newversion.xml  <update major minor build folder cabfile/>: GetUpdateInfo answers with it only
//                   when it is newer than the version sent
//   releaselog.xml  <releaselog><release><build><item/></build></release></releaselog>: GetDownloadInfo answers with it
// The licence service never issues a licence: every call to it is refused with a SOAP fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WebServicesStandIn
{
    public class ServiceRefusalException : Exception
    {
        public ServiceRefusalException(string message) : base(message)
        {
        }
    }

    public class Services
    {
        private readonly DirectoryInfo dataFolder;
        private readonly object supportLock = new object();

        public Services(DirectoryInfo dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        /// <summary>Runs one web method; returns the ...Result element, or null for no result. A result of
        /// type XmlNode is the one element inside ...Result, in no namespace.</summary>
        public XElement Call(string service, XElement call)
        {
            string method = call.Name.LocalName;
            switch (service.ToLowerInvariant() + "/" + method)
            {
                case "biasupport.asmx/LogLicense":
                case "biasupport.asmx/LogCompletion":
                    WriteSupportCall(method, call);
                    return null;
                case "biasupport.asmx/UploadData":
                    string supportId = WriteSupportCall(method, call);
                    return Result(method, new XElement("support", new XElement("supportid", supportId), new XElement("solutions")));
                case "biainteractiveservice.asmx/GetInteractiveValue":
                    string link;
                    Links().TryGetValue(Parameter(call, "key"), out link);
                    return Result(method, link ?? "");
                case "biainteractiveservice.asmx/CanOpenInteractiveValue":
                    return Result(method, Links().ContainsKey(Parameter(call, "key")) ? "true" : "false");
                case "update.asmx/GetUpdateInfo":
                    return UpdateInfo(method, Parameter(call, "versionText"));
                case "update.asmx/GetDownloadInfo":
                    string releaseLog = Path.Combine(dataFolder.FullName, "releaselog.xml");
                    return File.Exists(releaseLog) ? Result(method, XElement.Load(releaseLog)) : null;
                default:
                    if (service.ToLowerInvariant() == "license.asmx")
                    {
                        throw new ServiceRefusalException("No licence is issued by this service.");
                    }
                    throw new InvalidOperationException("Unknown web method " + service + "/" + method + ".");
            }
        }

        private static XElement Result(string method, params object[] content)
        {
            return new XElement(SoapServer.ServiceNamespace + (method + "Result"), content);
        }

        private static string Parameter(XElement call, string name)
        {
            XElement parameter = call.Element(SoapServer.ServiceNamespace + name);
            return parameter == null ? null : parameter.Value;
        }

        /// <summary>Writes the call to the support folder; returns the support id given to it</summary>
        private string WriteSupportCall(string method, XElement call)
        {
            lock (supportLock)
            {
                DirectoryInfo folder = dataFolder.CreateSubdirectory("support");
                string counterFile = Path.Combine(folder.FullName, "lastsupportid.txt");
                int id = File.Exists(counterFile) ? int.Parse(File.ReadAllText(counterFile).Trim()) + 1 : 1;
                File.WriteAllText(counterFile, id.ToString());
                string supportId = id.ToString("D6");
                XElement record = new XElement("call", new XAttribute("method", method), new XAttribute("supportid", supportId),
                    new XAttribute("received", DateTime.UtcNow.ToString("o")), call);
                record.Save(Path.Combine(folder.FullName, supportId + "-" + method + ".xml"));
                return supportId;
            }
        }

        private Dictionary<string, string> Links()
        {
            Dictionary<string, string> links = new Dictionary<string, string>();
            string file = Path.Combine(dataFolder.FullName, "links.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        links[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }
            }
            return links;
        }

        private XElement UpdateInfo(string method, string versionText)
        {
            string file = Path.Combine(dataFolder.FullName, "newversion.xml");
            if (!File.Exists(file))
            {
                return null;
            }
            XElement newest = XElement.Load(file);
            Version newestVersion = new Version((int)newest.Attribute("major"), (int)newest.Attribute("minor"), 0, (int)newest.Attribute("build"));
            if (newestVersion <= new Version(versionText))
            {
                return null;
            }
            return Result(method, newest);
        }
    }
}
