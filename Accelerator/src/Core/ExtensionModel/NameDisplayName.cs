/*
 * Pairs an internal name with the text shown to users.
 */
namespace Accelerator.Core.ExtensionModel
{
    public class NameDisplayName
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
