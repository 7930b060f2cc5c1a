/*
 * Wizard state flag: Idle is 0 and Busy is 1.
 */
namespace MELMETIX.Corelib
{


	public enum WizardMode
	{
		Idle = 0,
		Busy = 1
	}
}
