using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Qos
{
    internal sealed class QosFlowHelper
    {
        /// <summary>
        /// Creates a traffic control flow or updates an existing one. (static)
        /// </summary>
        /// <param name="socket">The socket the flow is being created to handle.</param>
        /// <param name="reserved">Reserved.</param>
        /// <param name="flow">References the previous flow, if any.</param>
        /// <param name="serviceType">Service type values used when updating/creating flow.</param>
        /// <param name="qosValue">Value passed by reference to the QOS update.</param>
        /// <param name="flags">Flags determining which QOS fields are active.</param>
        public static void UpdateFlow(Socket socket, Socket reserved, ref IntPtr flow, short serviceType, ref int qosValue, int flags)
        {
            // A zero service type with zero flags requests nothing, so the call is skipped and
            // flow and qosValue stay unchanged.
            bool skip = serviceType == 0 && flags == 0;
            if (!skip)
            {
                // flow is passed by reference so a newly created flow handle is written back to
                // the caller.
                NSSystem.UpdateQOS(socket, reserved, null, ref flow, serviceType, ref qosValue, flags);
            }
        }

        /// <summary>
        /// Closes an open traffic control handle. (static)
        /// </summary>
        /// <param name="flow">A reference to the traffic control flow to close.</param>
        public static void CloseFlow(ref IntPtr flow)
        {
            // flow is treated as open when nonzero; IntPtr.Zero means no flow, so closing twice or
            // closing a never-created flow does nothing.
            bool isClosed = !(flow != IntPtr.Zero);
            if (!isClosed)
            {
                NSSystem.QOSCloseHandle(flow);
                // Reset after closing so a later CloseFlow call skips the handle instead of
                // closing it again.
                flow = IntPtr.Zero;
            }
        }
    }
}
