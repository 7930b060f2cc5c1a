/*
 * Reads a cabinet file through SetupIterateCabinet, which calls CabinetCallback once for each
 * notification. The action passed as the context value decides what the callback does. For Iterate
 * it skips every file and counts it, which is how Count is filled on first read. For Extract it
 * writes each file's target path back into native memory, creates its folder, and raises
 * FileExtractBefore and FileExtractComplete around the extraction.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace CabinetFile
{
    /// <summary>A file in a cabinet file</summary>
    public class TFile
    {
        public TFile(string name)
        {
            Name = name;
        }

        /// <summary>Name (with relative path) of the file in the cabinet</summary>
        public string Name { get; private set; }
    }

    /// <summary>Cabinet (.cab) file read and extracted with the setup API</summary>
    public class TCabinetFile
    {
        /// <summary>
        /// The notification codes the setup API sends to the callback; the callback handles these
        /// three and answers any other with NO_ERROR.
        /// </summary>
        private const uint SPFILENOTIFY_FILEINCABINET = 0x00000011;
        private const uint SPFILENOTIFY_NEEDNEWCABINET = 0x00000012;
        private const uint SPFILENOTIFY_FILEEXTRACTED = 0x00000013;
        private const uint NO_ERROR = 0;
        private const uint ERROR_NOT_SUPPORTED = 50;

        /// <summary>
        /// Must match the native Unicode layout. FullTargetName is a fixed 260-character buffer
        /// that the callback fills to tell the API where to write the file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct FILE_IN_CABINET_INFO
        {
            public IntPtr NameInCabinet;
            public uint FileSize;
            public uint Win32Error;
            public ushort DosDate;
            public ushort DosTime;
            public ushort DosAttribs;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FullTargetName;
        }

        /// <summary>
        /// Received with each extracted-file notification; only Win32Error is read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct FILEPATHS
        {
            public IntPtr Target;
            public IntPtr Source;
            public uint Win32Error;
            public uint Flags;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupIterateCabinet(string cabinetFile, uint reserved, PSP_FILE_CALLBACK msgHandler, uint context);

        private readonly string fileName;
        /// <summary>
        /// -1 means the files have not been counted yet.
        /// </summary>
        private int count = -1;
        /// <summary>
        /// Set on the in-cabinet notification so that the later extracted notification, which
        /// carries no name, can pass the same file to FileExtractComplete.
        /// </summary>
        private TFile currentFile;

        public TCabinetFile(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>Raised before each file is extracted; the sender is the TFile</summary>
        public event EventHandler FileExtractBefore;

        /// <summary>Raised after each file is extracted; the sender is the TFile</summary>
        public event EventHandler FileExtractComplete;

        /// <summary>Folder the files are extracted to</summary>
        public string OutputDirectory { get; set; }

        /// <summary>Number of files in the cabinet</summary>
        public int Count
        {
            get
            {
                // On first read count goes from -1 to 0, and the walk adds one for each file:
                // three files give 3. Later reads return the cached value without walking the
                // cabinet again.
                if (count < 0)
                {
                    count = 0;
                    Iterate(SetupIterateCabinetAction.Iterate);
                }
                return count;
            }
        }

        /// <summary>Extracts every file of the cabinet into OutputDirectory</summary>
        public void ExtractAll()
        {
            Iterate(SetupIterateCabinetAction.Extract);
        }

        private void Iterate(SetupIterateCabinetAction action)
        {
            // The delegate is kept in a local and held alive until the native call returns, so it
            // cannot be collected while setupapi still calls it.
            PSP_FILE_CALLBACK callback = new PSP_FILE_CALLBACK(CabinetCallback);
            // The action travels as the context value and comes back as the callback's context
            // argument.
            if (!SetupIterateCabinet(fileName, 0, callback, (uint)action))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            GC.KeepAlive(callback);
        }

        private uint CabinetCallback(uint context, uint notification, IntPtr param1, IntPtr param2)
        {
            switch (notification)
            {
                case SPFILENOTIFY_FILEINCABINET:
                    FILE_IN_CABINET_INFO info = (FILE_IN_CABINET_INFO)Marshal.PtrToStructure(param1, typeof(FILE_IN_CABINET_INFO));
                    TFile file = new TFile(Marshal.PtrToStringUni(info.NameInCabinet));
                    if ((SetupIterateCabinetAction)context == SetupIterateCabinetAction.Iterate)
                    {
                        count++;
                        // While counting, FILEOP_SKIP tells the API not to extract the file.
                        return (uint)FILEOP.FILEOP_SKIP;
                    }
                    // For example, OutputDirectory C:\Out and the name sub\a.txt give
                    // C:\Out\sub\a.txt. A null OutputDirectory resolves against the current
                    // directory.
                    info.FullTargetName = Path.GetFullPath(Path.Combine(OutputDirectory ?? "", file.Name));
                    // Names in a cabinet may contain relative folders, so the folder is created
                    // before the API writes the file.
                    Directory.CreateDirectory(Path.GetDirectoryName(info.FullTargetName));
                    // Copies the struct back over the API's own memory so that the API reads the
                    // new target name; false because the old contents are not to be freed.
                    Marshal.StructureToPtr(info, param1, false);
                    currentFile = file;
                    if (FileExtractBefore != null)
                    {
                        FileExtractBefore(file, EventArgs.Empty);
                    }
                    return (uint)FILEOP.FILEOP_DOIT;
                case SPFILENOTIFY_FILEEXTRACTED:
                    FILEPATHS paths = (FILEPATHS)Marshal.PtrToStructure(param1, typeof(FILEPATHS));
                    // The extraction error is handed back to the API, and FileExtractComplete is
                    // not raised.
                    if (paths.Win32Error != NO_ERROR)
                    {
                        return paths.Win32Error;
                    }
                    if (FileExtractComplete != null)
                    {
                        FileExtractComplete(currentFile, EventArgs.Empty);
                    }
                    return NO_ERROR;
                case SPFILENOTIFY_NEEDNEWCABINET:
                    // Cabinets spanning several files are not read
                    return ERROR_NOT_SUPPORTED;
                default:
                    return NO_ERROR;
            }
        }
    }
}
