using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QualityOfService {
	// This is an internal class used to help achieve Quality of Service.

	internal sealed class QosHelper {

		static public void UpdateQos(Socket lSock, Socket rSock, ref nint Handle, short LocalTOS, ref int LocalAllocatedBandwidth, int LocalBitsPerSecond) {
			// When both TOS and bandwidth are zero, no QoS is requested and Handle is left
			// untouched.
			if (LocalTOS != 0 || LocalBitsPerSecond != 0) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(lSock, rSock, null, ref Handle, LocalTOS, ref LocalAllocatedBandwidth, LocalBitsPerSecond);
			}
		}

		/// <summary>
		/// Resets Handle to zero after closing so a repeated call skips the close; a zero handle
		/// means nothing to release.
		/// </summary>
		static public void CloseQosHandle(ref nint Handle) {
			if (Handle != IntPtr.Zero) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(Handle);
				Handle = IntPtr.Zero;
			}
		}
	} // End QosHelper Class
} // end namespace
