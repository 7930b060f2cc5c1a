/*
 * Integer constants equal to the release year, which AcceleratorRegistry.PlatformVersion holds and
 * GlobalsRegistry.SqlServerFolderNumber switches on.
 */
namespace Accelerator.Registry
{
    /// <summary>
    /// Values of AcceleratorRegistry.PlatformVersion.
    /// </summary>
    public static class SqlServerVersion
    {
        public const int SqlServer2005 = 2005;
        public const int SqlServer2008 = 2008;
        public const int SqlServer2012 = 2012;
        public const int SqlServer2014 = 2014;
        public const int SqlServer2016 = 2016;
        public const int SqlServer2017 = 2017;
        public const int SqlServer2019 = 2019;
    }
}
