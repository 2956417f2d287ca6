/*
 * Forwards QoS updates and handle closing to NSSystem, skipping work when there is nothing to
 * apply or close.
 */
using System;

namespace QosInterop
{
internal sealed class QosHelper
{
    public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref IntPtr qosHandle, short priority, ref int flowId, int rate)
    {
        // With priority and rate both zero, the call is skipped and qosHandle and flowId stay
        // unchanged.
        bool nothingToApply = priority==0&&rate==0;
        if(!nothingToApply)
        {
            nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, priority, ref flowId, rate);
        }
    }
    public static void CloseQos(ref IntPtr qosHandle)
    {
        bool noHandle = !(qosHandle!=IntPtr.Zero);
        if(!noHandle)
        {
            nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
            // Zeroing the handle makes a repeated CloseQos call do nothing.
            qosHandle = IntPtr.Zero;
        }
    }
}
}
