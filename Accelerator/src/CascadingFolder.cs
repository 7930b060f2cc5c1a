using System;
using System.Collections.Generic;
using System.IO;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;

namespace Accelerator
{
    /// <summary>
    /// Finds the files of the chosen product: the most specific folder first, Versions\folder\subfolder, then
    /// Versions\folder, Versions and the program folder. Names are matched without regard to case.
    /// </summary>
    public class CascadingFolder
    {
        private static readonly CascadingFolder instance = new CascadingFolder();

        protected CascadingFolder()
        {
        }

        public static CascadingFolder Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The first file called name in the cascade, or null.
        /// </summary>
        public FileInfo GetFile(string name)
        {
            foreach (DirectoryInfo folder in Folders())
            {
                FileInfo file = FindFile(folder, name);
                if (file != null)
                {
                    return file;
                }
            }
            return null;
        }

        /// <summary>
        /// The first directory called name in the cascade, or null.
        /// </summary>
        public DirectoryInfo GetDirectory(string name)
        {
            foreach (DirectoryInfo folder in Folders())
            {
                DirectoryInfo directory = FindDirectory(folder, name);
                if (directory != null)
                {
                    return directory;
                }
            }
            return null;
        }

        /// <summary>
        /// The first file called name in a locale folder of the cascade: in each folder the solution locale
        /// first, then w1. Null when none has it.
        /// </summary>
        public FileInfo GetLocaleFile(string name)
        {
            foreach (DirectoryInfo folder in Folders())
            {
                foreach (string locale in new string[] { AcceleratorRegistry.Instance.SolutionLocale, "w1" })
                {
                    DirectoryInfo localeFolder = FindDirectory(folder, locale);
                    FileInfo file = localeFolder == null ? null : FindFile(localeFolder, name);
                    if (file != null)
                    {
                        return file;
                    }
                }
            }
            return null;
        }

        private List<DirectoryInfo> Folders()
        {
            List<DirectoryInfo> folders = new List<DirectoryInfo>();
            DirectoryInfo root = EnvironmentSettings.Instance.AcceleratorDirectory;
            DirectoryInfo versions = new DirectoryInfo(Path.Combine(root.FullName, "Versions"));
            if (GlobalsRegistry.Product != null)
            {
                folders.Add(GlobalsRegistry.Product.VersionDirectory);
                folders.Add(GlobalsRegistry.Product.VersionDirectory.Parent);
            }
            folders.Add(versions);
            folders.Add(root);
            return folders;
        }

        private static FileInfo FindFile(DirectoryInfo folder, string name)
        {
            if (folder.Exists)
            {
                foreach (FileInfo file in folder.GetFiles())
                {
                    if (string.Compare(file.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return file;
                    }
                }
            }
            return null;
        }

        private static DirectoryInfo FindDirectory(DirectoryInfo folder, string name)
        {
            if (folder.Exists)
            {
                foreach (DirectoryInfo directory in folder.GetDirectories())
                {
                    if (string.Compare(directory.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return directory;
                    }
                }
            }
            return null;
        }
    }
}

namespace MELMETIX
{
    /// <summary>
    /// The name under which ConfigureMELMETIXSuite reaches Accelerator.CascadingFolder.
    /// </summary>
    public class CascadingFolder : Accelerator.CascadingFolder
    {
        private CascadingFolder()
        {
        }
    }
}
