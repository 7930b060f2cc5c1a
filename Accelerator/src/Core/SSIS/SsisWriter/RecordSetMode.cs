/*
 * Recordset modes: one for DynamicsGP and two for D365FOCloud data areas.
 */
namespace Accelerator.Core.SSIS.SsisWriter
{


    public enum RecordSetMode
    {
        DynamicsGP, D365FOCloudDataAreaList, D365FOCloudDataAreaPartitionList
    }
}
