/*
 * Pairs a company with a dimension count and three table names, each of which starts as an empty
 * string until a caller assigns it.
 */
namespace Accelerator.Core.GenericDimensions
{
    public class LSBIItemVariantCompanyDimensionsCount
    {
        public AcceleratorCompany Company;
        public int DimensionCount;
        public string ItemVariantTable = string.Empty;
        public string ItemVariantRegistrationTable = string.Empty;
        public string ExtendedVariantDimensionsTable = string.Empty;


        public LSBIItemVariantCompanyDimensionsCount(AcceleratorCompany company, int count)
        {
            this.Company = company;
            this.DimensionCount = count;
        }
    }
}
