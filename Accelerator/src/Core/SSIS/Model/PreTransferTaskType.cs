/*
 * Pre-transfer task kinds; SQL is the only member, value zero.
 */
namespace Accelerator.Core.SSIS.Model
{
    public enum PreTransferTaskType
    {
        SQL
    };
}
