/*
 * A count followed by a pointer to an array of byte-string pointers.
 */
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativePointerPair
	{
		public uint Count;

		public unsafe sbyte** Items;
	}
}
