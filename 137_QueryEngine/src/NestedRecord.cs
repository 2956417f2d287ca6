/*
 * Wraps a count together with a NativeIndexBuffer, which carries its own count field.
 */
namespace QueryEngine {
	using System;

	internal struct NestedRecord {
		public uint Count;
		public QueryEngine.NativeIndexBuffer Buffer;
	}

}
