/*
 * Wizard page kinds, from interactive through automatic hidden, numbered 0 to 3.
 */
namespace MELMETIX.Corelib
{
	public enum WizardPageType
	{
		Interactive   = 0,
		Automatic = 1,
		AutomaticValidate = 2,
		AutomaticHidden = 3
	}
}
