/*
 * Static facade over SystemNativeMethods for local memory, last-error handling, high-resolution
 * timing and per-socket QOS. Every member forwards its arguments unchanged, and the class holds no
 * fields. The QOS overloads take the handle and the last flow ID by ref. Values the native call
 * writes therefore stay in the caller's variables and go back in on the next call.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using App.Networking;

namespace nsoftware.Sys.Internal.Public{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class NSSystem{
        public static IntPtr AllocHLocal(int size){
            return SystemNativeMethods.AllocHLocal(size);
        }
        
        public static void ClearLastError(){
            SystemNativeMethods.ClearLastError();
        }
        
        public static String FormatLastError(){
            return SystemNativeMethods.FormatLastError();
        }
        
        public static String FormatMessage(int messageId)
        {
            return SystemNativeMethods.FormatMessage(messageId);
        }
        
        /// <summary>
        /// hMem is by ref, so the native call can update the caller's pointer variable.
        /// </summary>
        public static void FreeHLocal(ref IntPtr hMem){
            SystemNativeMethods.FreeHLocal(ref hMem);
        }
        
        public static int GetLastError(){
            return SystemNativeMethods.GetLastError();
        }
        
        public static Byte[] PtrToByteArray(IntPtr ptr, int size){
            return SystemNativeMethods.PtrToByteArray(ptr, size);
        }
        
        /// <summary>
        /// The counter comes back through the ref parameter. Divide the difference between two
        /// counts by QueryPerformanceFrequency to get seconds: for example, 30000 ticks at 10000000
        /// per second is 3 ms.
        /// </summary>
        public static bool QueryPerformanceCounter(ref long lpPerformanceCount){
            return SystemNativeMethods.QueryPerformanceCounter(ref lpPerformanceCount);
        }
        
        public static bool QueryPerformanceFrequency(ref long lpFrequency){
            return SystemNativeMethods.QueryPerformanceFrequency(ref lpFrequency);
        }
        
        public static bool QOSCloseHandle(IntPtr hQOSHandle)
        {            
            return SystemNativeMethods.QOSCloseHandle(hQOSHandle);
        }
        
        /// <summary>
        /// The three overloads differ only by an optional endpoint and DSCP value; both the old and
        /// the new socket are passed through.
        /// </summary>
        public static void UpdateQOS(Socket oldSocket, Socket newSocket, ref IntPtr hQOSHandle, short QOSTrafficType, ref int QOSLastFlowId){
            SystemNativeMethods.UpdateQOS(oldSocket, newSocket, ref hQOSHandle, QOSTrafficType, ref QOSLastFlowId);
        }
        
        public static void UpdateQOS(Socket oldSocket, Socket newSocket, EndPoint ep, ref IntPtr hQOSHandle, short QOSTrafficType, ref int QOSLastFlowId){
            SystemNativeMethods.UpdateQOS(oldSocket, newSocket, ep, ref hQOSHandle, QOSTrafficType, ref QOSLastFlowId);
        }
        public static void UpdateQOS(Socket oldSocket, Socket newSocket, EndPoint ep, ref IntPtr hQOSHandle, short QOSTrafficType, ref int QOSLastFlowId, int QOSDSCPValue){
            SystemNativeMethods.UpdateQOS(oldSocket, newSocket, ep, ref hQOSHandle, QOSTrafficType, ref QOSLastFlowId, QOSDSCPValue);
        }
    }
}
