/*
 * Two IntPtr fields, each sized to the native pointer width.
 */
using System;
using System.Runtime.CompilerServices;

namespace ks230A
{
	internal struct Cve
	{
		public IntPtr X;

		public IntPtr A;
	}
}
