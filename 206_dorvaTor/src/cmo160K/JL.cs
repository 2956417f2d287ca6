/*
 * Declares an empty internal class JL, which has no members.
 */
using cmo160K;

namespace cmo160K
{
	internal class JL
	{
	}
}
