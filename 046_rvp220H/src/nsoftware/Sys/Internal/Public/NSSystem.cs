/*
 * Declares P/Invoke bindings into the native wpdnet library for applying QoS settings to a socket
 * pair and for releasing the handle those settings produce.
 */
using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	unsafe internal class NSSystem  
    {
        [DllImport("wpdnet", CallingConvention = CallingConvention.StdCall, EntryPoint = "on1")]
		public static extern int UpdateQOS( System.Net.Sockets.Socket SourceSocket, System.Net.Sockets.Socket DestinationSocket, System.Net.EndPoint RemoteAddress, ref System.IntPtr QOSHandle, short DSCP, ref int DSCPFlowId, int peakbps );
		
		/// <summary>
		/// Releases a handle that UpdateQOS filled in through its ref argument.
		/// </summary>
		[DllImport("wpdnet", CallingConvention = CallingConvention.StdCall, EntryPoint = "on2")]
		public static extern int QOSCloseHandle( System.IntPtr QOSHandle );


	}

}
