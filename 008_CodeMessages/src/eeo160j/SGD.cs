/*
 * Single-method contract whose only member returns an untyped object value.
 */
namespace eeo160j
{
	internal interface SGD
	{
		object yU();
	}
}
