/*
 * Named index contract with a settable column list plus read-only index and included column lists.
 */
using System.Collections.Generic;
using Accelerator.Core.Datawarehouse;

namespace Accelerator.Core.DW
{


public interface IDWIndex
{
    List<IDWIndexColumn> Columns { get; set; }

    string Name { get; set; }

	List<IDWIndexColumn> IndexColumns { get; }

	List<IDWIndexColumn> IncludedColumns { get; }
}


}
