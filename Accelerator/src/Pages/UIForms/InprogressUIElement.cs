/*
 * The constructor stores both strings unchanged, and the public setters allow them to be replaced
 * later.
 */
namespace Accelerator.Pages.UIForms;

public class InProgressUIElement
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public InProgressUIElement(string name, string displayName)
    {
        Name = name;
        DisplayName = displayName;
    }
}
