/*
 * Forwards QOS updates for a socket pair to NSSystem, passing the handle and state by reference so
 * the library can set them; CloseQosHandle later releases that handle.
 */
namespace App.Connector.Metadata {
    using System;
    using System.Data.Common;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Authentication;
    using System.Security.Principal;
    using System.Runtime.InteropServices.ComTypes;
    using nsoftware.Sys.Internal.Public;
    internal sealed class QosControl {
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short flags, ref int qosState, int passiveSocketHash) {
            // When both flags and passiveSocketHash are zero, the library is not called and
            // qosHandle and qosState stay unchanged.
            bool nothingToUpdate = flags == 0 && passiveSocketHash == 0;
            if(!nothingToUpdate) {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, flags, ref qosState, passiveSocketHash);
            }
        }
        public static void CloseQosHandle(ref nint qosHandle) {
            if(qosHandle != System.IntPtr.Zero) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero makes a repeated call skip the close.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }

}
