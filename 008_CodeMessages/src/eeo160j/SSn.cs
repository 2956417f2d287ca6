/*
 * Single-method contract whose only member returns an integer value.
 */
namespace eeo160j
{
	internal interface SSn
	{
		int p();
	}
}
