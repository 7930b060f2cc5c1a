/*
 * Identifiers for the supported ERP products, written in lowercase.
 */
namespace Accelerator
{

    public enum AccProductId
    {
        dynamicsnav,
        dynamicsax,
        axapta,
        financials,        
        businessone,
    }
}
