/*
 * Applies and later releases QoS settings on sockets through library calls, with the caller
 * keeping the QoS handle, passed by ref, between them.
 */
namespace calleVik {
    using System;
	using System.Net.Sockets;
	using System.Security.Cryptography.X509Certificates;

    sealed class QosHelper {
     public static  void UpdateQos(Socket socket, Socket acceptedSocket, ref IntPtr qosHandle, short ipTos, ref int flowId, int ipSio)
        {
            // Update QOS if IpTOS or IpSio has been set
            bool notSet = (ipTos == 0 && ipSio == 0);
            // With both at zero the call is skipped, leaving qosHandle and flowId unchanged.
            if (!notSet)
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, acceptedSocket, null, ref qosHandle, ipTos, ref flowId, ipSio);
        }

        public static void CloseQos(ref IntPtr qosHandle)
        {
            // Remove QOS Flow from local socket
            bool hasHandle = (qosHandle != IntPtr.Zero);
            if (hasHandle)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing makes a repeated CloseQos call a no-op.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
