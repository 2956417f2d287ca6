/*
 * Mixes unsigned integers, a pointer to Cij and a native-sized IntPtr field.
 */
using System;
using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct Cia
	{
		public uint A;

		public unsafe Cij* H;

		public uint Y;

		public uint n;

		public IntPtr W;

		public uint X;
	}
}
