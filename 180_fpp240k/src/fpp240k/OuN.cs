using System;
using System.Net.Sockets;
using System.Runtime;
namespace fpp240k{internal sealed class QosHelper{public static void UpdateQos(Socket socket,Socket boundSocket,ref IntPtr qosHandle,short trafficType,ref int flowId,int flags){bool noQos=trafficType==0&&flags==0;if(!noQos){nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket,boundSocket,null,ref qosHandle,trafficType,ref flowId,flags);}}public static void CloseQosHandle(ref IntPtr qosHandle){bool noHandle=!(qosHandle!=IntPtr.Zero);if(!noHandle){nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);qosHandle=IntPtr.Zero;}}}}
