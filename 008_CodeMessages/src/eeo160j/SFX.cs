/*
 * Single-method contract that accepts one SuF item and returns nothing.
 */
namespace eeo160j
{
	internal interface SFX
	{
		void x(SuF item);
	}
}
