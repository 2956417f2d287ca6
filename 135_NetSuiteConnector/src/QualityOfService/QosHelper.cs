/*
 * Passes quality-of-service updates and handle closes for a socket pair to NSSystem, skipping
 * no-op cases.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;
using NSSystem = nsoftware.Sys.Internal.Public.NSSystem;
namespace QualityOfService{
internal sealed class QosHelper{
/// <summary>
/// When trafficType and flags are both zero, nothing is called, so qosHandle and flowId keep their
/// values.
/// </summary>
public static void UpdateQos(Socket socket,Socket peerSocket, ref IntPtr  qosHandle, short trafficType, ref int  flowId, int flags){if((trafficType != 0 || flags != 0)){NSSystem.UpdateQOS(socket,peerSocket,null,ref  qosHandle,trafficType,ref  flowId,flags);}}
/// <summary>
/// Resetting the handle to zero after closing makes a repeated close do nothing.
/// </summary>
public static void CloseQosHandle(ref IntPtr  qosHandle){if(!((IntPtr)(qosHandle) == IntPtr.Zero)){NSSystem.QOSCloseHandle(qosHandle);qosHandle= IntPtr.Zero;}}
}}
