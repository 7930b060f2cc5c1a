// Stand-in: replaces the CRM SDK sample helper Microsoft.Crm.Services.Utility.DeviceIdManager (in no
// package). It loads the device credentials saved for this user, or makes and saves new ones. The
// Live ID device registration service of the original is not reached: the credentials are only kept.
using System;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel.Description;
using System.Xml.Linq;

namespace Microsoft.Crm.Services.Utility
{
    public static class DeviceIdManager
    {
        private const string DevicePrefix = "11";
        private const string ValidChars = "abcdefghijklmnopqrstuvwxyz0123456789";

        public static ClientCredentials LoadOrRegisterDevice()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "LiveDeviceID", "LiveDevice.xml");
            string userName;
            string password;
            if (File.Exists(file))
            {
                XElement device = XElement.Load(file);
                userName = (string)device.Element("username");
                password = (string)device.Element("password");
            }
            else
            {
                userName = DevicePrefix + RandomText(22);
                password = RandomText(24);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                new XElement("device", new XElement("username", userName), new XElement("password", password)).Save(file);
            }

            ClientCredentials credentials = new ClientCredentials();
            credentials.UserName.UserName = userName;
            credentials.UserName.Password = password;
            return credentials;
        }

        private static string RandomText(int length)
        {
            byte[] bytes = new byte[length];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                chars[i] = ValidChars[bytes[i] % ValidChars.Length];
            }
            return new string(chars);
        }
    }
}
