/*
 * Single-method contract that receives an eO item and returns nothing.
 */
namespace eeo160j
{
	internal interface SGB
	{
		void yN(eO item);
	}
}
