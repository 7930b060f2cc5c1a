/*
 * Writer contract that prepares a package and builds one transfer model's task host in an SSIS
 * package.
 */
using Accelerator.Core.TransferModels;
using Microsoft.SqlServer.Dts.Runtime;

namespace Accelerator.Core.SSIS.SsisWriter
{


    public interface ISsisTypeWriter
    {
        TaskHost GenerateSsisTransferContainer(TransferModel models, out Executable outerExecutable, Package package);

        void PreparePackage();
    }
}
