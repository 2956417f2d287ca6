/*
 * Static constructor sets the static fields x, Q and d, which the class inherits from nh, to 0, 1
 * and 2; it runs only when DefaultOptions itself is first touched.
 */
namespace eo160w
{
	internal sealed class DefaultOptions : nh
	{
		static DefaultOptions()
		{
			x = 0;
			Q = 1;
			d = 2;
		}
	}
}
