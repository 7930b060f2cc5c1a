namespace Accelerator.melmetix.com.license
{
    /// <summary>A country offered for a trial licence request</summary>
    public class CountryInfo
    {
        public string Name { get; set; }

        public string ISOCode { get; set; }
    }
}
