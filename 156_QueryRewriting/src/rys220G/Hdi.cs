/*
 * Declares kernel32 entry points for loading a DLL, freeing it and setting the directory it is
 * loaded from. It also declares structs that mirror native memory layouts passed across the
 * interop boundary. Structs marked Sequential with CharSet.Unicode keep their fields in declared
 * order and marshal each char as a two-byte UTF-16 unit. Their ByValArray fields are copied inline
 * as fixed-length character arrays. Pointer fields are IntPtr, so the marshaller passes the
 * address and not the data it points at.
 */
using System;
using System.Runtime.InteropServices;

namespace rys220G
{
	internal partial class Hdi
	{
		/// <summary>
		/// No CharSet is given, so default ANSI marshalling applies: fileName goes out as an ANSI
		/// string and binds the ANSI export. A zero handle means failure, and SetLastError lets
		/// Marshal.GetLastWin32Error read the reason.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
		internal static extern IntPtr S(string fileName);

		/// <summary>
		/// Releases a handle returned by S; false means failure, with the reason available through
		/// Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
		internal static extern bool e(IntPtr moduleHandle);

		/// <summary>
		/// Sets the directory the loader searches when S loads a library by name, so it must run
		/// before that S call to affect it.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "SetDllDirectory", SetLastError = true)]
		internal static extern IntPtr a(string pathName);

		/// <summary>
		/// Pairs a four-byte integer with a pointer-sized value; the MarshalAs attributes fix those
		/// widths in native memory.
		/// </summary>
		public struct ID
		{
			[MarshalAs(UnmanagedType.I4)]
			internal int U;

			[MarshalAs(UnmanagedType.SysUInt)]
			internal IntPtr O;
		}

		/// <summary>
		/// Size fixes the native block at 1752 bytes whatever D and O take up, so native code gets
		/// exactly that many bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 1752, CharSet = CharSet.Unicode)]
		public struct IE
		{
			public HRx.TD D;

			public Hdi.Iy O;
		}

		/// <summary>
		/// Two strings marshalled as pointers to null-terminated UTF-16 text.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct IK
		{
			[MarshalAs(UnmanagedType.LPWStr)]
			public string E;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string B;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct IP
		{
			/// <summary>
			/// SizeConst sets how many chars are stored inline: 31 here, which takes 62 bytes under
			/// the Unicode char set.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
			public char[] Y;

			public Hdi.Iu r;

			public Hdi.IS b;

			public uint y;

			public uint t;

			public uint J;

			public IntPtr x;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
			public char[] w;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
			public char[] i;

			public byte C;

			public IntPtr Q;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct IT
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
			public char[] g;

			public Hdi.Iu m;

			public uint D;

			public uint l;

			public uint f;

			public uint djk;

			public uint w;

			public IntPtr C;

			public IntPtr E;
		}

		public struct IV
		{
			public IntPtr H;

			public uint E;

			public uint b;

			public uint n;

			public IntPtr s;

			public IntPtr Q;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct Ia
		{
			public HRx.TD D;

			public Hdi.Iy djj;

			/// <summary>
			/// Each inline array takes twice its SizeConst in bytes under CharSet.Unicode; F, for
			/// example, takes 1024 bytes.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
			public char[] m;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
			public char[] F;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
			public char[] P;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public char[] H;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] o;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]
			public char[] N;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]
			public char[] W;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]
			public char[] A;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]
			public char[] R;
		}

		/// <summary>
		/// The pointer fields are 4 bytes in a 32-bit process and 8 in a 64-bit one, so the offsets
		/// of I, K, g and everything after E shift with the platform.
		/// </summary>
		public struct If
		{
			public IntPtr U;

			public uint I;

			public uint K;

			public uint g;

			public IntPtr E;

			public Hdi.Iq O;

			public int H;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct Ih
		{
			/// <summary>
			/// Ih is made only of inline UTF-16 arrays, totalling 559 chars, so its native size is
			/// 1118 bytes.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
			public char[] G;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 101)]
			public char[] q;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 101)]
			public char[] b;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
			public char[] u;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
			public char[] S;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] v;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
			public char[] r;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
			public char[] l;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public char[] I;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
			public char[] W;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public char[] k;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public char[] f;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public char[] O;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public char[] y;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public char[] c;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public char[] N;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public char[] E;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public char[] T;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
			public char[] d;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
			public char[] X;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 86)]
			public char[] a;
		}

		/// <summary>
		/// Il and Ix put no MarshalAs on their array fields, so nothing here fixes the lengths of
		/// those arrays.
		/// </summary>
		public struct Il
		{
			public char[] U;

			public char[] E;

			public char[] N;

			public char[] i;

			public char[] X;

			public char[] Y;

			public char[] p;

			public char[] S;

			public char H;

			public char[] v;

			public char[] w;

			public char[] b;

			public char s;

			public char Q;

			public char[] t;

			public char T;

			public char[] g;

			public char[] R;

			public char[] L;

			public char k;

			public char[] h;

			public char[] a;

			public char[] m;

			public char[] q;

			public char[] F;
		}

		public struct Ix
		{
			public Hdi.IB m;

			public char[] dji;

			public char[] F;
		}
	}
}
