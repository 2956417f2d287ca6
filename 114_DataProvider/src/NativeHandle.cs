/*
 * Wraps a single pointer-sized IntPtr handle in a struct.
 */
using System;

namespace DataProvider
{
	internal struct NativeHandle
	{
		public IntPtr Handle;
	}
}
