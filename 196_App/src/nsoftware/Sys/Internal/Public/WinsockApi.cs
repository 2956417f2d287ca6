/*
 * Static facade over WinsockNativeMethods that looks up service entries by name or by port and
 * reads their aliases. Each member forwards its arguments unchanged.
 */
using System;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;
using App.Networking;

namespace nsoftware.Sys.Internal.Public{
	internal sealed class WinsockApi
	{
		#region "Public methods"
        public static String GetAliases(servent sv){
            return WinsockNativeMethods.GetAliases(sv);
        }

		public static servent GetServiceByName(String name, String protocol){
            return WinsockNativeMethods.GetServiceByName(name,protocol);
		}

		public static servent GetServiceByPort(int port, String protocol){
            return WinsockNativeMethods.GetServiceByPort(port,protocol);
        }
		#endregion

	}
}
