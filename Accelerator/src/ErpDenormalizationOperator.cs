/*
 * Five comparison operators used in denormalization conditions, Equals first.
 */
namespace Accelerator
{

public enum ErpDenormalizationOperator
{
    Equals,
    GreaterThan,
    GreaterThanOrEqual,
    SmallerThan,
    SmallerThanOrEqual
}

}
