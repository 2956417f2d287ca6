/*
 * Offset, length and an untyped pointer; using it requires unsafe code.
 */
namespace QueryEngine {
	internal struct NativeSpanRef {

		public int Offset;
		public int Length;
		public unsafe void* Pointer;
	}
}
