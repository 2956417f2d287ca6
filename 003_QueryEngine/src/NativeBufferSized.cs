/*
 * StructLayout fixes the size at 512 bytes, far more than the seven fields need, so both sizeof
 * and marshalling see 512.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace QueryEngine
{
	[StructLayout(LayoutKind.Sequential, Size = 512)]
	internal struct NativeBufferSized
	{
		public unsafe char* Name;
		public unsafe char* Value;
		public uint Flags;
		public uint Type;
		public uint Size;
		public unsafe void* Data;
		public uint Reserved;
	}
}
