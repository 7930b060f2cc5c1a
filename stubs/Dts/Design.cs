// Stand-in: replaces Microsoft.SqlServer.Dts.Runtime.Design (the task editor contracts of the
// SSIS designer). Nothing here hosts a designer; custom task UIs implement these interfaces.
using System;
using System.Windows.Forms;

namespace Microsoft.SqlServer.Dts.Runtime.Design
{
    public interface IDtsTaskUI
    {
        void Initialize(TaskHost taskHost, IServiceProvider serviceProvider);
        ContainerControl GetView();
        void New(IWin32Window parentWindow);
        void Delete(IWin32Window parentWindow);
    }

    public interface IDtsConnectionService
    {
    }
}
