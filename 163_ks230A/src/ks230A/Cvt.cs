/*
 * Wraps a single IntPtr field.
 */
using System;

namespace ks230A
{
	internal struct Cvt
	{
		public IntPtr X;
	}
}
