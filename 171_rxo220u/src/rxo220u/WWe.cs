/*
 * Declares an empty internal class with no members or behaviour.
 */
using  rxo220u;



namespace rxo220u
{
	internal class WWe {
	}
}
