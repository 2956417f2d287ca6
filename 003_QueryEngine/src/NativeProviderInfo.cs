/*
 * Provider description whose string fields marshal as pointers to null-terminated UTF-16 strings,
 * interleaved with flags, a Guid identifier and a type value; the field order defines the native
 * layout.
 */
using System;
using System.Runtime.InteropServices;

namespace QueryEngine
{
	internal struct NativeProviderInfo
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Name;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Description;

		public uint Flags;
		public Guid Id;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Path;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string DisplayName;

		public uint Type;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Location;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Details;
	}
}
