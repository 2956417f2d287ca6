/*
 * Passes QOS settings for a socket to NSSystem through a caller-held handle, and closes that
 * handle, resetting it to zero so a repeat release does nothing.
 */
using System;

namespace JiraConnector {
internal sealed class QosHelper {
public static void ApplyQosSettings(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket connectedSocket, ref nint qosHandle, short trafficType, ref int flowId, int priority) {
// With traffic type and priority both zero, NSSystem is not called and the handle and flow id stay
// unchanged.
bool skip = trafficType == 0 && priority == 0;
if (!skip) {
nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, connectedSocket, null, ref qosHandle, trafficType, ref flowId, priority);
}
}
public static void ReleaseQosHandle(ref nint qosHandle) {
bool isEmpty = !(qosHandle != System.IntPtr.Zero);
if (!isEmpty) {
nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
qosHandle = System.IntPtr.Zero;
}
}
}
}
