/*
 * Pushes a three-field entry onto a stack capped at 100 slots; once full, the value goes to IE
 * instead.
 */
using System.Security.Cryptography;

namespace lanteren
{
  internal partial class LRW
  {
		private static void fI ( ji stack, int first, int second, jg value )
		{
			zj entry = new zj ();
            // The index is advanced before the check, so when s goes from 98 to 99 the entry is
            // stored at slot 99, but a move to 100 calls IE.
            stack.s ++;
			if (!( stack.s < 100 )) {
				IE (stack, value);
			} else {
				stack.B[stack.s] = entry;
				entry.J = first;
				entry.N = second;
				entry.F = value;
			}
		}
  }
}
