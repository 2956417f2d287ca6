/*
 * An unsigned integer followed by a native-sized IntPtr.
 */
using System;

namespace ks230A
{
	internal struct Cvr
	{
		public uint X;

		public IntPtr etw;
	}
}
