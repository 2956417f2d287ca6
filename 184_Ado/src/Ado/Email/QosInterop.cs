/*
 * Applies socket quality-of-service settings through an external helper and closes the handle it
 * produces.
 */
namespace Ado.Email {
    internal sealed class QosInterop {
  public static void UpdateSocketQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref nint qosHandle, short priority, ref int flowId, int trafficClass) {
   // Both values zero means no request, leaving qosHandle and flowId untouched.
   bool noQosRequested = priority == 0 && trafficClass == 0;

   if (!noQosRequested) {
    nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, priority, ref flowId, trafficClass);
   }
  }

  public static void ReleaseQosHandle(ref nint qosHandle)
  {
   bool isEmpty = !(qosHandle != System.IntPtr.Zero);

   if (!isEmpty)
   {
    nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
    // Zeroing makes a repeated release do nothing.
    qosHandle = System.IntPtr.Zero;
   }
  }
 }
}
