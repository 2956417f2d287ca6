using System;
using nsoftware.Sys.Internal.Public;

namespace fpp220m {
  /// <summary>
  /// Wrapper class for Quality of Service (QOS) system calls.
  /// </summary>
  internal sealed class QosHelper {
    #region Public methods

    /// <summary>
    /// Updates Quality of Services (QOS) for a UDP channel.
    /// </summary>
    /// <param name="localSocket">The local socket to be updated.</param>
    /// <param name="remoteSocket">The remote socket to be updated (if desired).</param>
    /// <param name="qosPolicy">An existing handle previously passed back from a NSSystem.QOSCreateHandle call</param>
    /// <param name="templateDSCP">The traffic type to update the UDP channel for.</param>
    /// <param name="flowID">The new Flow ID value to be used.</param>
    /// <param name="bandwidth">The new bandwidth value to be used.</param>
    public static void UpdateQos(System.Net.Sockets.Socket localSocket, System.Net.Sockets.Socket remoteSocket, ref IntPtr qosPolicy, Int16 templateDSCP, ref Int32 flowID, Int32 bandwidth) {
      // When both the traffic type and the bandwidth are zero, no QOS is requested and the handle
      // and flowID are left unchanged.
      if(templateDSCP != 0 || bandwidth != 0)
        NSSystem.UpdateQOS(localSocket, remoteSocket, null, ref qosPolicy, templateDSCP, ref flowID, bandwidth);
    }

    /// <summary>
    /// Releases the QOS handle and resets it to zero.
    /// </summary>
    /// <param name="qosPolicy">An existing handle previously passed back from a NSSystem.QOSCreateHandle call</param>
    public static void CloseQosHandle(ref IntPtr qosPolicy) {
      // A zero handle counts as already closed, so calling this again after a close, or on a
      // handle that was never created, does nothing and never passes zero to QOSCloseHandle.
      if(qosPolicy != IntPtr.Zero) {
        NSSystem.QOSCloseHandle(qosPolicy);
        // Reset through the ref so the caller's copy can never be closed a second time.
        qosPolicy = IntPtr.Zero;
      }
    }

    #endregion
  }
}
