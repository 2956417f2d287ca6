using System;
using System.Drawing.Text;
#if (LINUX)
				using Mono.Unix.Native;
				using System.Security.Authentication;
#elif (ANDROID)
				using Android.OS;
#elif (IOS)
				using Foundation;
#endif
								using nsoftware;
				using nsoftware.Sys.Internal.Public;
				



namespace NetSuiteConnector {
          internal sealed class QosController {
    public static void UpdateQos(System.Net.Sockets.Socket primarySocket, System.Net.Sockets.Socket secondarySocket, ref System.IntPtr qosHandle, System.Int16 trafficType, ref System.Int32 flowId, System.Int32 rate) {
      bool nothingToApply = trafficType == 0 && rate == 0;
      if (!(nothingToApply)) {
        
        NSSystem.UpdateQOS(primarySocket, secondarySocket, null, ref qosHandle, trafficType, ref flowId, rate);
        
      }
    }
    public static void ReleaseHandle(ref System.IntPtr handle) {
      bool isClosed = !(handle != System.IntPtr.Zero);
      if (!(isClosed)) {
        
        NSSystem.QOSCloseHandle(handle); handle = System.IntPtr.Zero;
        
      }
    }
  }
}
