/*
 * Wraps the Windows VerifyVersionInfo call: Y passes an OsVersionInfoEx structure, a type mask and
 * a condition mask, and K reads the last Win32 error, which SetLastError = true keeps available
 * after Y returns false.
 */
namespace rxo220u {
	using System.Runtime.InteropServices;

	internal sealed class VersionNativeMethods {
		[StructLayout(LayoutKind.Sequential)]
		internal struct OsVersionInfoEx {
			public int Q;

			public int L;

			public int v;

			public int G;

			public int u;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string N;

			public short f;

			public short V;

			public short aac;

			public byte O;

			public byte aad;
		}

		internal static byte L = 1;

		internal static uint m = 128u;

		internal static uint aab = 1150u;

		[DllImport("kernel32.dll", EntryPoint = "VerifyVersionInfo", SetLastError = true)]
		internal static extern bool Y([In] ref OsVersionInfoEx p0, uint p1, ulong p2);

		internal static uint K() {
			return (uint)Marshal.GetLastWin32Error();
		}
	}
}
