namespace QueryEngine {
	using System;

	/// <summary>
	/// Type, length, maximum length and a char pointer buffer.
	/// </summary>
	internal struct NativeTextRef {

		public int Type;
		public uint Length;
		public uint MaximumLength;

		public unsafe char* Buffer;
	}
}
