/*
 * Declares an internal class with no members, state or behaviour.
 */
using pelnefen;

namespace pelnefen
{
	internal class QIG
	{
	}
}
