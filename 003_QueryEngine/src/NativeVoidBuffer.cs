/*
 * Counted array of untyped pointers, preceded by size and flags fields.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativeVoidBuffer
	{
		internal int Size;
		internal int Flags;
		internal int Count;
		internal unsafe void** Items;
	}
}
