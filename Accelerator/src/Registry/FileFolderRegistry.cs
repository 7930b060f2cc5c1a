/*
 * A single shared instance with one helper that turns a string into a file name by replacing
 * punctuation and path characters with underscores.
 */
using System;
using MELMETIX.Corelib;

namespace Accelerator.Registry
{
	/// <summary>
	/// Summary description for FileFolderRegistry.
	/// </summary>
	public class FileFolderRegistry
	{
        private static FileFolderRegistry instance;

        static FileFolderRegistry()
		{
			FileFolderRegistry.instance = new FileFolderRegistry();
		}

		private FileFolderRegistry()
		{
		}

		public static FileFolderRegistry Instance 
        { 
            get 
            { 
                return FileFolderRegistry.instance; 
            } 
        }

        /// <summary>
        /// Replaces each of 26 characters with '_', one Replace call per character. These include
        /// '.', path separators, wildcards, quotes, brackets, '&lt;' and '&gt;'. Letters, digits,
        /// spaces and all other characters stay. For example, "a.b(c)" becomes "a_b_c_", and
        /// "report.txt" becomes "report_txt". The length never changes, and a null argument throws
        /// on the first Replace.
        /// </summary>
        public string MakeSafeFilename(string oldname)
        {
            oldname = oldname.Replace('.','_');
            oldname = oldname.Replace(',','_');
            oldname = oldname.Replace(';','_');
            oldname = oldname.Replace('\'','_');
            oldname = oldname.Replace('`','_');
            oldname = oldname.Replace(':','_');
            oldname = oldname.Replace('/','_');
            oldname = oldname.Replace('\\','_');
            oldname = oldname.Replace('*','_');
            oldname = oldname.Replace('|','_');
            oldname = oldname.Replace('?','_');
            oldname = oldname.Replace('"','_');
            oldname = oldname.Replace('&','_');
            oldname = oldname.Replace('%','_');
            oldname = oldname.Replace('$','_');
            oldname = oldname.Replace('!','_');
            oldname = oldname.Replace('+','_');
            oldname = oldname.Replace('=','_');
            oldname = oldname.Replace('(','_');
            oldname = oldname.Replace(')','_');
            oldname = oldname.Replace('[','_');
            oldname = oldname.Replace(']','_');
            oldname = oldname.Replace('{','_');
            oldname = oldname.Replace('}','_');
            oldname = oldname.Replace('>','_');
            oldname = oldname.Replace('<','_');
            return oldname;
        }

	}
}
