/*
 * Registers quality-of-service state for a socket pair and later releases it through the same
 * caller-held handle.
 */
namespace caldeRa {
	using System;
	
	
	using System.Net;
	using System.Net.Sockets;
	
	// Provides methods to allow the registering of bandwidth reservations for sockets
	internal sealed class SocketQos {
		
		public static void Register(Socket s, Socket d, ref System.IntPtr h, short q, ref int i, int dq) {
			// With both values zero nothing is requested, so h and i stay untouched.
			if (q != 0 || dq != 0) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(s, d, null, ref h, q, ref i, dq);
			}
		}
		
		public static void Release(ref System.IntPtr h) {
			if (h != IntPtr.Zero) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(h);
				// Zeroing the handle makes a repeated Release do nothing.
				h = IntPtr.Zero;
			}
		}
	}
}
