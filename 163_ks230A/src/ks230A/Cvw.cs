/*
 * Nine fields: six strings marshalled as pointers to null-terminated UTF-16 text, two unsigned
 * ints and an inline Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace ks230A
{
	internal struct Cvw
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string e;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string C;

		public uint etu;

		/// <summary>
		/// The Guid is laid out inline as sixteen bytes, not as a pointer.
		/// </summary>
		public Guid X;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string G;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string y;

		public uint etv;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string O;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string h;
	}
}
