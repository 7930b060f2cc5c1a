/*
 * Callback types for the custom calculation, measure, hierarchy and attribute forms. Four carry an
 * item name, and six hand over a control instance to delete or edit. DeleteAttributeControl takes
 * a CustomAttributeControl, and each of the others takes the control type its name mentions.
 */
namespace Accelerator.Pages.UIForms
{

    public delegate void onCustomCalculationEditedDelegate(string name);
    public delegate void onCustomCalculationOrMeasureDeletedDelegate(string name);
    public delegate void onCustomHierarchyEditedDelegate(string name);
    public delegate void onCustomHierarchyOrAttributeDeletedDelegate(string name);
    public delegate void DeleteHierarchyControl(CustomHierarchyControl cac);
    public delegate void DeleteAttributeControl(CustomAttributeControl cac);
    public delegate void DeleteCalculationControl(CustomCalculationControl cac);
    public delegate void EditCalculationControl(CustomCalculationControl cac);
    public delegate void DeleteMeasureControl(CustomMeasureControl cac);
    public delegate void EditHierarchyControl(CustomHierarchyControl cac);
}
