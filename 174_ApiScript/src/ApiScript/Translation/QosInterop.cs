/*
 * Forwards QoS settings for a socket pair to NSSystem through a by-reference handle, and later
 * releases that handle.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Net.Sockets;
namespace ApiScript.Translation
{
	internal sealed class QosInterop
	{
		public static void UpdateQos(System.Net.Sockets.Socket c, System.Net.Sockets.Socket d, ref IntPtr handle, short type, ref int error, int sendingRate)
		{
			// With both type and rate zero, the native call is skipped and the handle is left as
			// it was.
			if (type != 0 || sendingRate != 0)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(c, d, null, ref handle, type, ref error, sendingRate);
			}
		}

		public static void CloseQosHandle(ref IntPtr handle)
		{
			if (handle != IntPtr.Zero)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(handle);
				// Zeroing the caller's handle turns a repeated close into a no-op.
				handle = IntPtr.Zero;
			}
		}
	}
}
