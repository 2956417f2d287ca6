/*
 * Struct that holds a byte-string pointer, a UTF-16 text pointer, flags, a type and a CRYPT_BLOB
 * payload.
 */
using System;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal struct NativeBufferDescriptor
	{
		public int Size;
		public unsafe sbyte* Name;
		public unsafe char* Text;
		public int Flags;
		public int Type;
		public CRYPT_BLOB Data;
	}
}
