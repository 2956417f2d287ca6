using System;
namespace DataProviderSettings {
    /* This class encapsulates native calls to the NSSystem library that are used by the qos service/provider classes. */
    internal sealed class SocketQosHelper {
        /* Assigning QoS flow parameters for WSA service quality. All calls do nothing if
        fRate and fDelay parameters both specified as 0. */
        public static void UpdateQos(System.Net.Sockets.Socket iSocket, System.Net.Sockets.Socket sSocket, ref IntPtr hQOS, Int16 fRate, ref Int32 fRateThreshold, Int32 fDelay) {
            // The native call is skipped only when both rate and delay are zero; a nonzero value
            // in either one still applies the flow, and hQOS and fRateThreshold are left unchanged
            // on a skip.
            if (!(fRate == 0 && fDelay == 0)) nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(iSocket, sSocket, null, ref hQOS, fRate, ref fRateThreshold, fDelay);
        }

        public static void CloseQosHandle(ref IntPtr hQOS) {
            if (hQOS != IntPtr.Zero) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(hQOS);
                // Zeroing the caller's handle lets repeated close calls do nothing instead of
                // closing the same handle twice.
                hQOS = IntPtr.Zero;
            }
        }
    }
}
