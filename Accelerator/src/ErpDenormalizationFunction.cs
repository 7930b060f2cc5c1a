/*
 * Aggregate functions for denormalization, with None at zero and FirstMatch next.
 */
namespace Accelerator
{

public enum ErpDenormalizationFunction
{
    None,
    FirstMatch,
    Sum,
    Average,
    Count,
    Min,
    Max,
    DistinctCount
}

}
