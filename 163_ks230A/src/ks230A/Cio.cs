/*
 * Two ints followed by a single untyped pointer.
 */
using System.Runtime.CompilerServices;

namespace ks230A
{
	internal struct Cio
	{
		public int b;

		public int l;

		public unsafe void* n;
	}
}
