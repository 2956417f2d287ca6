/*
 * Declares an internal class with no members, fields or behavior of its own.
 */
using rxo220u;

namespace rxo220u
{
	internal class SVG
	{
	}
}
