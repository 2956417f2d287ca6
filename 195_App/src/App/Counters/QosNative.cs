/*
 * Wraps native QOS calls: flow updates run only when an interface or bandwidth is nonzero, and
 * closing clears the shared handle.
 */
namespace App.Counters {
	internal sealed class QosNative {
		public static void UpdateQos(System.Net.Sockets.Socket rmtSkt, System.Net.Sockets.Socket lslnSkt, ref nint QOSHand, short netiF, ref int QOSFlowid, int bandW) {
			bool needQos = netiF != 0 || bandW != 0;
			if (needQos) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(rmtSkt, lslnSkt, null, ref QOSHand, netiF, ref QOSFlowid, bandW);
			}
		}

		public static void CloseQosHandle(ref nint QOSHand) {
			bool needCl = QOSHand != System.IntPtr.Zero;
			if (needCl) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(QOSHand);
				// Resetting to zero makes a second close call skip the native release.
				QOSHand = System.IntPtr.Zero;
			}
		}
	}
}
