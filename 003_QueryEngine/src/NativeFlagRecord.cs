/*
 * Record that starts with a size field and carries flags and an untyped data pointer.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativeFlagRecord
	{
		public int Size;
		public int Flags;
		public unsafe void* Data;
	}
}
