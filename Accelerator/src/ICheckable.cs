/*
 * Contract for objects that can be checked or unchecked by a boolean value.
 */
namespace Accelerator
{

	public interface ICheckable
	{
        void Check(bool checkValue);
	}

}
