/*
 * Interop struct whose string fields marshal as pointers to null-terminated UTF-16 strings. As a
 * C# struct its layout defaults to sequential, so the field order fixes the native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace DataProvider
{
	internal struct NativeFileInfo
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Name;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string DisplayName;
		public uint Flags;
		/// <summary>
		/// A Guid takes 16 bytes in that layout.
		/// </summary>
		public Guid Id;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Path;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Description;
		public uint Version;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Vendor;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Location;
	}
}
