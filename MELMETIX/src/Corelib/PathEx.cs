/*
 * Adds or removes one trailing backslash on folder paths and gives the entry program's folder.
 */
using System;
using System.IO;
using System.Reflection;

namespace MELMETIX.Corelib
{
    public class PathEx
    {
        public static string IncludeBackslash(string Folder)
        {
            if (Folder.EndsWith(@"\"))
            {
                return Folder;
            }
            else
            {
                return Folder + @"\";
            }
        }
        public static string ExcludeBackslash(string Folder)
        {
            if (Folder.EndsWith(@"\"))
            {
                // Only one backslash is removed, so C:\a\\ becomes C:\a\.
                return Folder.Substring(0, Folder.Length - 1);
            }
            else
            {
                return Folder;
            }
        }
        public static string ExePath
        {
            get
            {
                // The result always ends in a backslash, ready for a file name to be appended.
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\";
            }
        }
    }
}
