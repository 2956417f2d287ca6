/*
 * Forwards QoS settings for a parent/child socket pair to an external call, which can fill a
 * shared handle. The closing method frees that handle and then zeroes it.
 */
using System;
using System.Data.Common;
using System.Net;
using System.Net.Sockets;

namespace SalesforceConnector {
  internal sealed class QosInterop {

    public static void ApplyQos(Socket parentSocket, Socket childSocket, ref IntPtr nsfhandle, short tosbyte, ref int i, int nsflowspeed) {
      // When both the type-of-service byte and the flow speed are zero, no call is made.
      if (tosbyte != 0 || nsflowspeed != 0) {
        nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(parentSocket, childSocket, null, ref nsfhandle, tosbyte, ref i, nsflowspeed);
      }
    }

    public static void CloseQosHandle(ref IntPtr nsfhandle) {
      if (nsfhandle != IntPtr.Zero) {
        nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(nsfhandle);
        // Zeroing the handle makes a second close call do nothing.
        nsfhandle = IntPtr.Zero;
      }
    }
  }
}
