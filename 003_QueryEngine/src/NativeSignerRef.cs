/*
 * Pairs a type code with a counted list of name pointers.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativeSignerRef
	{
		public uint Type;

		public NativePointerPair Names;
	}
}
