/*
 * Empty abstract base for decoded set results and marker values.
 */
using System.Runtime.CompilerServices;

namespace fensato
{
	abstract internal class DecodedValue
	{
		protected DecodedValue()
		{
		}
	}
}
