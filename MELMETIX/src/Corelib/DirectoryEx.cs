/*
 * Deletes a folder tree depth-first: files first, then subfolders, then the folder itself once it
 * is empty.
 */
using System.IO;
namespace MELMETIX.Corelib
{
    public class DirectoryEx
    {
        public static void Delete(string Path)
        {
            foreach (string File in Directory.GetFiles(Path))
            {
                // Clearing the attributes lets read-only files be deleted.
                System.IO.File.SetAttributes(File, System.IO.FileAttributes.Normal);
                System.IO.File.Delete(File);
            }

            foreach (string Dir in Directory.GetDirectories(Path))
            {
                Delete(Dir);
            }

            Directory.Delete(Path);
        }
    }
}
