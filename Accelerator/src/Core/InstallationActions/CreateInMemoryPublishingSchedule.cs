/*
 * Builds an XML job file for a daily publishing schedule and saves it as the job name plus ".impd"
 * in the in-memory scheduler folder. Execute hands off to a private method that builds the
 * document with XmlDocument. Under an ImpdFile root it adds the import script, the project id, one
 * schedule, publish settings, an execute-on-schedule-only flag and build settings. The values come
 * from GlobalsRegistry: Instance supplies the script, project id, job name and folder, and Data
 * supplies the time of day. Any exception is logged and returned as an Error status along with its
 * message.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;

namespace Accelerator.Core.InstallationActions
{
    public class CreateInMemoryPublishingSchedule : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return InstCreateInMemoryPublishingSchedule(out message);
        }

        private ActionStatus InstCreateInMemoryPublishingSchedule(out string Message)
        {
            ActionStatus sRet = ActionStatus.Success;
            // The message starts as an empty string, so a caller that succeeds gets an empty
            // message rather than null.
            Message = "";

            try
            {
                XmlDocument jobDoc = new XmlDocument();
                XmlDeclaration xmldecl = jobDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                // The new document is empty, so root is null here. InsertBefore with a null
                // reference appends the declaration, which leaves it as the first child.
                XmlElement root = jobDoc.DocumentElement;
                jobDoc.InsertBefore(xmldecl, root);

                XmlNode ImpdFile = jobDoc.CreateElement("ImpdFile");
                jobDoc.AppendChild(ImpdFile);

                // Both namespace prefixes are declared on the root so that every element below can
                // use them.
                XmlAttribute attribute = jobDoc.CreateAttribute("xmlns:xsi");
                attribute.Value = "http://www.w3.org/2001/XMLSchema-instance";
                ImpdFile.Attributes.Append(attribute);

                attribute = jobDoc.CreateAttribute("xmlns:xsd");
                attribute.Value = "http://www.w3.org/2001/XMLSchema";
                ImpdFile.Attributes.Append(attribute);

                XmlNode node = jobDoc.CreateElement("ImportScript");
               
                node.InnerText = GlobalsRegistry.Instance.InMemoryDeployScript.ToString();
                ImpdFile.AppendChild(node);

                node = jobDoc.CreateElement("ProjectId");
                node.InnerText = GlobalsRegistry.Instance.InMemoryProjectId;
                ImpdFile.AppendChild(node);

                XmlNode schedules = jobDoc.CreateElement("Schedules");
                ImpdFile.AppendChild(schedules);

                node = jobDoc.CreateElement("Schedule");
                schedules.AppendChild(node);
               
                XmlNode schedule = jobDoc.CreateElement("Name");
                schedule.InnerText = "Daily update";
                node.AppendChild(schedule);

                schedule = jobDoc.CreateElement("Pattern");
                // The pattern has seven space-separated fields: seconds, minutes and hours, then a
                // fixed daily tail. For example, Seconds 0, Minutes 30 and Hours 2 give "0 30 2
                // 1/1 * ? *".
                schedule.InnerText = GlobalsRegistry.Data.Schedule.Seconds.ToString() + " " +
                    GlobalsRegistry.Data.Schedule.Minutes.ToString() + " " +
                    GlobalsRegistry.Data.Schedule.Hours.ToString() + " 1/1 * ? *";

                node.AppendChild(schedule);


                node = jobDoc.CreateElement("PublishSettings");
                ImpdFile.AppendChild(node);

                schedule = jobDoc.CreateElement("Enabled");
                // bool.ToString() gives "True", so it is lowercased to the "true" form that XML
                // booleans use.
                schedule.InnerText = true.ToString().ToLower();
                node.AppendChild(schedule);

                schedule = jobDoc.CreateElement("Name");
                schedule.InnerText = GlobalsRegistry.Instance.SssaJobName;
                node.AppendChild(schedule);

                XmlNode publishtoserver = jobDoc.CreateElement("PublishToServer");
                publishtoserver.InnerText = true.ToString().ToLower();
                node.AppendChild(publishtoserver);

                XmlNode buildsettings = jobDoc.CreateElement("BuildSettings");
                ImpdFile.AppendChild(buildsettings);

                // This flag is appended to ImpdFile itself, after BuildSettings, and is not placed
                // inside BuildSettings.
                XmlNode executeOnScheduleOnly = jobDoc.CreateElement("ExecuteOnScheduleOnly");
                executeOnScheduleOnly.InnerText = "true";
                ImpdFile.AppendChild(executeOnScheduleOnly);

                node = jobDoc.CreateElement("BuildNumber");
                // A fresh GUID on each run gives every generated file its own build number.
                node.InnerText = Guid.NewGuid().ToString();
                buildsettings.AppendChild(node);

                XmlNode buildstatus = jobDoc.CreateElement("BuildStatus");
                buildsettings.AppendChild(buildstatus);

                node = jobDoc.CreateElement("Status");
                node.InnerText = "Success";
                buildstatus.AppendChild(node);

                node = jobDoc.CreateElement("BuildDate");
                // The invariant culture keeps the digits and separators fixed whatever the machine
                // locale. The literal Z marks the UtcNow value as UTC.
                node.InnerText = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ",
                    CultureInfo.InvariantCulture);
                buildstatus.AppendChild(node);


                // CreateDirectory also creates any missing parent folders. Save then writes over
                // any earlier file that has the same job name.
                if (!Directory.Exists(GlobalsRegistry.Instance.InMemorySchedulerFolder.FullName))
                {
                    Directory.CreateDirectory(GlobalsRegistry.Instance.InMemorySchedulerFolder.FullName);
                }

                jobDoc.Save(Path.Combine(GlobalsRegistry.Instance.InMemorySchedulerFolder.FullName,
                    GlobalsRegistry.Instance.SssaJobName + ".impd"));
               
            }
            catch (Exception ex)
            {
                // The error is logged and turned into a status rather than rethrown, so the caller
                // must check the returned ActionStatus.
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                sRet = ActionStatus.Error;
            }

            return sRet;
        }
    }
}
