/*
 * Forwards QoS updates for a socket pair to NSSystem, skipping them when traffic type and priority
 * are both zero, and closes non-zero handles.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;
namespace QosSupport{
internal sealed class QosHelper{
public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority){
bool skip=(trafficType==0&&priority==0);
if(!skip){
NSSystem.UpdateQOS(socket,peerSocket,null,ref qosHandle,trafficType,ref flowId,priority);
}
}
public static void CloseQosHandle(ref IntPtr handle){
bool isEmpty=!(handle!=IntPtr.Zero);
if(!isEmpty){
NSSystem.QOSCloseHandle(handle);
// Zeroing the handle makes a repeat close a no-op.
handle=IntPtr.Zero;
}
}
}
}
