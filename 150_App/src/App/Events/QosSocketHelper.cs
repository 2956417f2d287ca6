/*
 * Forwards QOS updates for a socket pair to NSSystem only when a header field type or handle size
 * is set, and closes a held QOS handle.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace App.Events {
    internal sealed class QosSocketHelper {
        public static void UpdateQos(Socket socket, Socket socket_broadcast, ref IntPtr iqos, short srqoshdrfieldtype, ref int qoshdl, int qoshdlsize) {
            // Both zero means nothing to apply, so the call is skipped.
            bool flag1 = srqoshdrfieldtype == 0 && qoshdlsize == 0;
            if (!flag1) {
                NSSystem.UpdateQOS(socket, socket_broadcast, null, ref iqos, srqoshdrfieldtype, ref qoshdl, qoshdlsize);
            }
        }

        public static void ReleaseQosHandle(ref IntPtr iqos) {
            bool flag1 = !(iqos != IntPtr.Zero);
            if (!flag1) {
                NSSystem.QOSCloseHandle(iqos);
                // Zeroing the handle makes a repeated release a no-op.
                iqos = IntPtr.Zero;
            }
        }
    }
}
