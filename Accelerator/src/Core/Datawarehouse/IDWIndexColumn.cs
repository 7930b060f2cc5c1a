using Accelerator.Core.DW;

namespace Accelerator.Core.Datawarehouse
{

    /// <summary>
    /// IsIncluded differentiates between index and included columns.
    /// </summary>
    public interface IDWIndexColumn : IDWColumn
    {
        bool? IsIncluded { get; set; }
    }
}
