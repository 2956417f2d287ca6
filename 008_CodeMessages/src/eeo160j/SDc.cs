/*
 * Single-method contract whose only member returns a list of Sle items.
 */
namespace eeo160j
{
	internal interface SDc
	{
		SlF<Sle> fO();
	}
}
