/*
 * Rewrites names by swapping characters for underscores: MakeSafeName chooses the characters by
 * product version, and MakeSafeFilename covers every character the platform forbids in file names.
 */
using System.IO;

namespace Accelerator.Utilities
{
    public static class AcceleratorUtilities
    {
        public static string MakeSafeName(string oldname)
        {
            oldname = oldname.Replace("'", "_");
            // Version "2.60" only loses apostrophes; "3.01" and "3.10" also lose dots; any other
            // version also loses dots and slashes.
            if (GlobalsRegistry.Product.VersionName != "2.60")
            {
                oldname = oldname.Replace(".", "_");
                if (!(GlobalsRegistry.Product.VersionName == "3.01" || GlobalsRegistry.Product.VersionName == "3.10"))
                    oldname = oldname.Replace("/", "_");
            }
                
            return oldname;
        }
        public static string MakeSafeFilename(string oldname)
        {
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                 oldname =  oldname.Replace(c, '_');
            }
            return oldname;
        }

        public static string SSISLogFilename = "";
    }

}
