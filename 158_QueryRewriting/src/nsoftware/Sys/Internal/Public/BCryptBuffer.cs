/*
 * Mirrors the Windows CNG BCryptBuffer layout: a byte count, a buffer type and a native pointer.
 */
using System;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct BCryptBuffer
	{
		public uint cbBuffer;

		public uint BufferType;

		public IntPtr pvBuffer;
	}
}
