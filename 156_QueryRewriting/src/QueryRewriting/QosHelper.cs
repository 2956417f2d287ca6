/*
 * Applies QoS priority and flow settings to a socket pair through NSSystem, and later closes the
 * QoS handle that those calls use.
 */
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QueryRewriting
{
internal sealed class QosHelper { 
    /// <summary>
    /// Does nothing when priority and flowValue are both zero; otherwise it passes a null endpoint,
    /// and qosHandle and flowId by reference, to NSSystem.UpdateQOS.
    /// </summary>
    public static void UpdateSocketQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short priority, ref int flowId, int flowValue) { bool unchanged = (priority == 0) && (flowValue == 0); if (!unchanged) { nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, (System.Net.EndPoint)null, ref qosHandle, priority, ref flowId, flowValue); } } 
    /// <summary>
    /// Setting the handle back to zero after closing makes any repeated call a no-op.
    /// </summary>
    public static void CloseQosHandle(ref nint qosHandle) { bool isEmpty = qosHandle == System.IntPtr.Zero; if (!isEmpty) { nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle); qosHandle = System.IntPtr.Zero; } }
}
}
