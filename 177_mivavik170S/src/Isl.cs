/*
 * Declares an empty internal class with only a constructor that does nothing.
 */
using mivavik170S;

namespace mivavik170S
{
	internal class Isl
	{
		public Isl()
		{
		}
	}
}
