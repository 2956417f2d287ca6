using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace dxo220r
{
    /// <summary>
    /// Both methods pass the QoS handle by ref so the caller's stored handle is the one created,
    /// updated or cleared here.
    /// </summary>
    internal sealed class QosHelper
    {
        /// <summary>
        /// Updates the socket quality of service.
        /// </summary>
        /// <param name="ls">The local socket.</param>
        /// <param name="rs">The remote socket.</param>
        /// <param name="qosHandle">The qos handle.</param>
        /// <param name="dt">Service Type.</param>
        /// <param name="bw">Bandwidth.</param>
        /// <param name="fs">Flow State.</param>
        public static void UpdateQos(Socket ls, Socket rs, ref IntPtr qosHandle, short dt, ref int bw, int fs)
        {
            // With both service type and flow state zero, no QoS call is made and the handle and
            // bandwidth stay unchanged.
            if (dt != 0 || fs != 0)
                NSSystem.UpdateQOS(ls, rs, null, ref qosHandle, dt, ref bw, fs);
        }
        /// <summary>
        /// Destroys the qos handle.
        /// </summary>
        /// <param name="qosHandle">The qos handle.</param>
        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            if (qosHandle != IntPtr.Zero)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle after closing makes a second call skip the close.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
