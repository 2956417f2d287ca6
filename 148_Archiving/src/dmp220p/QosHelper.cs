/*
 * Requests QoS for a socket pair through NSSystem and later closes it, with the caller owning the
 * handle passed by ref.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace dmp220p {
internal sealed class QosHelper {
		
	
	public static void ApplyQos(Socket tmpLocal, Socket tmpRemote, ref IntPtr tmpQOSHandle, short DSCPValue, ref int flowId, int bSize) {
			
		// If DSCPValue and bSize are both zero, nothing is requested and the handle and flowId
		// stay unchanged.
		bool shouldReturn = DSCPValue == 0 && bSize == 0;
		if (!shouldReturn) {
			NSSystem.UpdateQOS(tmpLocal, tmpRemote, null, ref tmpQOSHandle, DSCPValue, ref flowId, bSize);
		}
	}
		
	
	public static void ReleaseQosHandle(ref IntPtr tmpQOSHandle) {
			
		bool shouldReturn = tmpQOSHandle == IntPtr.Zero;
		if (!shouldReturn) {
			NSSystem.QOSCloseHandle(tmpQOSHandle);
			// Zeroing the handle makes a repeated release do nothing.
			tmpQOSHandle = IntPtr.Zero;
		}
	}
}
}
