/*
 * Forwards QOS updates for the given sockets to NSSystem only when a DSCP value or status is set,
 * and closes a nonzero QOS handle, resetting it so that a repeated close does nothing.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Net.Sockets;


namespace EvdeFen.Aqua.ODBCm.ApacheHive
{
    /// <summary>
    /// UDP or TCP QOS
    /// </summary>
    sealed class QosHelper {
        public static void UpdateQOS(Socket tcpSocket, Socket udpSocket, ref IntPtr handle, short dscp, ref int lasterror, int status) {
            // When dscp and status are both zero, handle and lasterror are left unchanged.
            if ((dscp != 0) || (status != 0)) {
                NSSystem.UpdateQOS(tcpSocket, udpSocket, null, ref handle, dscp, ref lasterror, status);
            }
        }
        public static void CloseQOS(ref IntPtr handle) {
            if (handle != IntPtr.Zero) {
                NSSystem.QOSCloseHandle(handle);
                handle = IntPtr.Zero;
            }
        }
    }
}
