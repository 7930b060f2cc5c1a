/*
 * Named view defined by statement text, with a base flag and business areas.
 */
using System.Collections.Generic;

namespace Accelerator.Core.DW
{

    public interface IDWView
    {
        string Name { get; set; }

        string Statement { get; set; }

        bool BaseView { get; set; }

        List<string> BusinessAreas { get; set; }
    }
}
