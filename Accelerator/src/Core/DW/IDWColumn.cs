/*
 * Cloneable column contract: a type name plus a .NET Type, a default value, and nullable length,
 * precision, scale, identity flag and seed.
 */
using System;
using Accelerator.Core.ExtensionModel;

namespace Accelerator.Core.DW
{


public interface IDWColumn : ICloneable
{
    string DataType { get; set; }

        Type SystemDataType { get; set; }

        string DefaultValue { get; set; }

    int? Length { get; set; }

    string Name { get; set; }

    int? Precision { get; set; }

    int? Scale { get; set; }

    bool? Identity { get; set; }

        int? Seed { get; set; }
}


}
