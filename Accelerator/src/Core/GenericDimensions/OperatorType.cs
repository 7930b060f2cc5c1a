/*
 * Six comparison operators, including greater, less, equal and different.
 */
namespace Accelerator.Core.GenericDimensions
{
    public enum OperatorType
    {
        GreaterThan, LessThan, EqualTo, GreaterThanOrEqualTo, LessThanOrEqualTo, DifferentFrom
    }
}
