/*
 * Seven internal fields, including an embedded algorithm identifier, a native IntPtr and an
 * untyped pointer.
 */
using System;
using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct Cie
	{
		internal int N;

		internal int E;

		internal IntPtr S;

		internal CRYPT_ALGORITHM_IDENTIFIER a;

		internal unsafe void* v;

		internal int H;

		internal int eun;
	}
}
