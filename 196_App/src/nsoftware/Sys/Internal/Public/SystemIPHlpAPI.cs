/*
 * Static facade over IpHelperNativeMethods for DHCP release or renewal, adapter listing, the DNS
 * server, MAC lookup and network parameters. Each member forwards its arguments and returns the
 * result unchanged.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;
using App.Networking;

namespace nsoftware.Sys.Internal.Public{
    internal sealed class SystemIPHlpAPI{
        #region "Public methods"
        public static void DHCPReleaseRenew(String adapterName, bool release){
            IpHelperNativeMethods.DHCPReleaseRenew(adapterName, release);
        }
        
		/// <summary>
		/// Returns nothing, so results reach the caller only through the adapters list it passes
		/// in; useOldApi is forwarded unchanged.
		/// </summary>
		public static void GetAdapterInfo(IList adapters, bool useOldApi){
            IpHelperNativeMethods.GetAdapterInfo(adapters, useOldApi);
		}

        public static String GetDnsServer() {
            return IpHelperNativeMethods.GetDnsServer();
        }

        public static String GetMacAddress(String ipAddress, String sourceAddress){
            return IpHelperNativeMethods.GetMacAddress(ipAddress, sourceAddress);
        }

        public static NetworkParameters GetNetworkParams() {
            return IpHelperNativeMethods.GetNetworkParams();
        }
		#endregion
    }
}
