/*
 * Applies socket quality-of-service settings and later releases the handle they produce; both
 * methods share that handle by reference.
 */
using System;
#pragma warning disable 0841
#pragma warning disable 0414
#pragma warning disable 0053

namespace App.Networking
{
internal sealed class SocketQos
{
public static void UpdateQos( System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peer, ref IntPtr handle, short trafficType, ref int flowId, int flags )
{    bool noSettings = (trafficType==0&&flags==0);
// With traffic type and flags both zero, the update is skipped and handle and flowId stay
// unchanged.
if ( !(noSettings) )
{
nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS( socket, peer, null, ref handle, trafficType, ref flowId, flags );
}    // if block close
}    // method close

public static void CloseQosHandle( ref IntPtr handle )
{    bool isClosed = ( handle==IntPtr.Zero );
if ( !(isClosed) )
{
nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle( handle );
// Zeroing makes a repeated close do nothing.
handle = IntPtr.Zero;
}    // if block close
}    // method close

}
}
