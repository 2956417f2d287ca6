/*
 * Record that starts with a size field and carries flags, a type and a UTF-16 text pointer.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativeStringRecord
	{
		public int Size;
		public uint Flags;
		public uint Type;
		public unsafe char* Text;
	}
}
