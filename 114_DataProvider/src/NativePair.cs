/*
 * Holds two pointer-sized IntPtr values, First and Second.
 */
using System;

namespace DataProvider
{
	internal struct NativePair
	{
		public IntPtr First;
		public IntPtr Second;
	}
}
