/*
 * Three database platforms numbered from zero, unlike Accelerator.ErpDatabasePlatform, where None
 * comes first.
 */
#region Using Directives


#endregion

namespace Accelerator.Drivers
{
public enum ErpDatabasePlatform
{
    SqlServer,
    Oracle,
    Cside
}


}
