/*
 * Passes socket QoS settings to NSSystem, skipping updates when traffic type and priority are both
 * zero, and closes only nonzero handles.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Net.Sockets;
namespace tordetor
{
internal sealed class QosHelper
{
public static void UpdateQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority)
{
bool flag = trafficType == 0 && priority == 0;
if (!flag)
{
NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, priority);
}
}
public static void CloseQosHandle(ref IntPtr qosHandle)
{
bool flag = !(qosHandle != IntPtr.Zero);
if (!flag)
{
NSSystem.QOSCloseHandle(qosHandle);
// Zeroing the caller's handle makes a repeated close do nothing.
qosHandle = IntPtr.Zero;
}
}
}
}
