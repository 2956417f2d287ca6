/*
 * Struct that holds two pointer-sized native handles side by side.
 */
using System;

namespace QueryEngine
{
	internal struct NativeHandlePair
	{
		public IntPtr First;
		public IntPtr Second;
	}
}
