/*
 * Struct laid out in declaration order that pairs an algorithm identifier with a provider handle,
 * an encoding type, flags, a content type and an untyped auxiliary pointer.
 */
using System;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal struct NativeAlgorithmInfo
	{
		internal int Size;
		internal int EncodingType;
		internal IntPtr Provider;
		internal CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		internal unsafe void* AuxInfo;
		internal int Flags;
		internal int ContentType;
	}
}
