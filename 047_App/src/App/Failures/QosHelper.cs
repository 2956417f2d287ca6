using System;
using System.Net.Sockets;

using nsoftware.Sys.Internal.Public;

namespace App.Failures
{
    /// <summary>
    /// Handles may be shared by ref across calls.
    /// </summary>
    internal sealed class QosHelper
    {
        /// <summary>
        /// Call this function to initialize the QOS functionality.  
        /// Both sockets must be initialized at this point.
        /// </summary>
        public static void UpdateQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, short qosPriority, ref int qosFlowId, int qosValue)
        {
            // Skip the native call when both priority and value are zero, so no handle or flow is
            // created unless a setting is requested.
            if ((qosPriority != 0) || (qosValue != 0))
                NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, qosPriority, ref qosFlowId, qosValue);
        }


        /// <summary>
        /// A final clean-up function to close the QOS handle associated with QOS flows.
        /// </summary>
        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            if (qosHandle != IntPtr.Zero)
            {
                // Close the handle
                NSSystem.QOSCloseHandle(qosHandle);

                // Reset to zero so a repeated call skips the close and later code sees no open
                // handle.
                qosHandle = IntPtr.Zero;
            }
        } 
    }
}
