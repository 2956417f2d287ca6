/*
 * Single-field struct that wraps one native handle as an IntPtr.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativeHandleHolder
	{
		public IntPtr Handle;
	}
}
