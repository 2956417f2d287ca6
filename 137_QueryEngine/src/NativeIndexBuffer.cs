/*
 * A count plus a pointer to an array of sbyte pointers.
 */
namespace QueryEngine {
	internal struct NativeIndexBuffer {

		public uint Count;
		public unsafe sbyte** Items;
	}
}
