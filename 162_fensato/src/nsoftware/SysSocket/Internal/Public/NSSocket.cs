using System;
using System.Security;
using System.Net;
using System.Net.Sockets;

using nsoft = nsoftware.Sys.Internal.Public.NSSystem;

using nsoftware.Sys.Internal.Public;

namespace nsoftware.SysSocket.Internal.Public
{
    internal sealed class NSSocket
    {
		/// <summary>
		/// Zero for both DSCP and priority leaves the sockets and qosHandle untouched; qosHandle
		/// and flowID are passed by ref so the handle and flow id come back to the caller.
		/// </summary>
		public static void UpdateQOS(Socket IPv4Soc, Socket IPv6Soc, ref IntPtr qosHandle, Int16 DSCP, ref int flowID, int priority)
        {
            // update only if user is trying to change QOS
			if (DSCP != 0 || priority != 0)
				// don't pass an endpoint, we use this function to set QOS before connecting, not after
				NSSystem.UpdateQOS(IPv4Soc, IPv6Soc, null, ref qosHandle, DSCP, ref flowID, priority);
        }

		public static void CloseQOSHandle(ref IntPtr qosHandle)
        {
            // cleanup QOS if necessary
            if (qosHandle != IntPtr.Zero)
            {
				NSSystem.QOSCloseHandle(qosHandle);

				// Resetting to IntPtr.Zero makes a repeat call a no-op, so the same handle is
				// never closed twice.
				qosHandle = IntPtr.Zero;  
			}
        }
	}


}
