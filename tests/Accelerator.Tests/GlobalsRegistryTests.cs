using System;
using System.Reflection;
using Xunit;

namespace Accelerator.Tests
{
    public class GlobalsRegistryTests
    {
        [Fact]
        public void EncryptedProjectPasswordDecryptsToTheOriginal()
        {
            string first = GlobalsRegistry.EncryptString("S3cret;pw");
            string second = GlobalsRegistry.EncryptString("S3cret;pw");
            Assert.DoesNotContain("S3cret", first);
            Assert.NotEqual(first, second);
            Assert.Equal("S3cret;pw", GlobalsRegistry.DecryptString(first));
            Assert.Equal("S3cret;pw", GlobalsRegistry.DecryptString(second));
        }

        [Fact]
        public void PlatformIndependentVersionNameAndDemoModeFollowVersionName()
        {
            FieldInfo versionName = typeof(GlobalsRegistry).GetField("versionName", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                versionName.SetValue(null, "biademo2019inmemory");
                Assert.Equal("biademo", GlobalsRegistry.PlatformIndependentVersionName);
                Assert.True(GlobalsRegistry.DemoMode);
                versionName.SetValue(null, "bianav2016");
                Assert.Equal("bianav", GlobalsRegistry.PlatformIndependentVersionName);
                Assert.False(GlobalsRegistry.DemoMode);
            }
            finally
            {
                versionName.SetValue(null, null);
            }
        }

        [Fact]
        public void ProductsAreTheCatalogueEntriesOfThisBuild()
        {
            Assert.Equal("bianav2019", GlobalsRegistry.VersionName);
            AccProduct product = Assert.Single(GlobalsRegistry.Products);
            Assert.Equal("dynamicsnav", product.Id);
            Assert.Equal(4, product.Generation);
        }

        [Fact]
        public void ToCamelCaseGivesTheDataWarehouseNames()
        {
            Assert.Equal("SellToCustomerNo", GlobalsRegistry.Instance.ToCamelCase("Sell-to Customer No."));
            Assert.Equal("VendorLedgerEntry", GlobalsRegistry.Instance.ToCamelCase("Vendor Ledger Entry"));
            Assert.Equal("ProjInvoiceTrans", GlobalsRegistry.Instance.ToCamelCase("ProjInvoiceTrans"));
        }
    }
}
