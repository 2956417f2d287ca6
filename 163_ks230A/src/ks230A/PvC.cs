/*
 * An object accessor paired with a void call that takes an object.
 */
namespace ks230A
{
	internal interface PvC
	{
		object IA();

		void VD(object A);
	}
}
