/*
 * Table type that adds nothing to the accessors it inherits from hAN.
 */
#pragma warning disable

namespace fi240Q
{
	internal class heF : hAN
	{
	}
}
