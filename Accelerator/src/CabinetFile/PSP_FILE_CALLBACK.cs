/*
 * Delegate signature for a native file callback: a context, a notification, and two pointer
 * parameters.
 */
using System;

namespace CabinetFile
{
    public delegate UInt32 PSP_FILE_CALLBACK(UInt32 context, UInt32 notification, IntPtr param1, IntPtr param2);

}
