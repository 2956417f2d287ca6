namespace QueryEngine {
	using System;

	/// <summary>
	/// Size, flags, a count and a pointer to an array of untyped pointers.
	/// </summary>
	internal struct NativeHandleBuffer {

        internal int Size;
        internal int Flags;
        internal int Count;
		internal unsafe void** Handles;
	}

}
