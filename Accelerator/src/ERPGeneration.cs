namespace Accelerator
{
    /// <summary>
    /// Values of AccProduct.Generation that the NAV code compares with.
    /// </summary>
    public static class ERPGeneration
    {
        public const int Nav5 = 2;
        public const int BC = 5;
    }
}
