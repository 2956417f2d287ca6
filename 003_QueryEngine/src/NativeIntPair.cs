/*
 * Struct of two 32-bit integers kept in declaration order.
 */
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativeIntPair
	{
		internal int First;
		internal int Second;
	}
}
