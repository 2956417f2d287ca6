/*
 * Declares delegate signatures and a small record struct nested in TOg. Every string parameter is
 * marshaled as an ANSI null-terminated C string, which only matters when these delegates cross
 * into native code. The class carries SuppressUnmanagedCodeSecurity, so the runtime skips its
 * per-call permission stack walk on such native calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace dgp220H
{
	[SuppressUnmanagedCodeSecurity]
	internal partial class TOg
	{
		public delegate int StringIntHandler(TOg.zo p0, [MarshalAs(UnmanagedType.LPStr)] string p1, int p2);

		public delegate int IntHandler(TOg.XV p0, int p1);

		public delegate int ObjectHandler(object p0);

		/// <summary>
		/// Because p4 is passed by ref, the callee can replace the caller's object.
		/// </summary>
		public delegate int ValueHandler(TOg.XV p0, int p1, int p2, int p3, ref object p4);

		public delegate int StringLongHandler(TOg.zo p0, [MarshalAs(UnmanagedType.LPStr)] string p1, long p2);

		public delegate int SecondIntHandler(TOg.XV p0, int p1);

		public delegate int IntStringHandler(TOg.zo p0, int p1, [MarshalAs(UnmanagedType.LPStr)] string p2);

		public delegate IntPtr PointerStringHandler(TOg.zo p0, IntPtr p1, [MarshalAs(UnmanagedType.LPStr)] string p2);

		public delegate int ThirdIntHandler(TOg.XV p0, int p1);

		public delegate int LongHandler(TOg.XV p0, long p1);

		public delegate void ReleaseHandler(TOg.XI p0);

		public struct Entry
		{
			public TOg.zU Value;

			public int Number;

			public string Text;
		}
	}
}
