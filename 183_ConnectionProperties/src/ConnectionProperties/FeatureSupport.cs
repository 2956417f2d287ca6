/*
 * Reports whether a numbered feature is enabled: 1 is off and 9 is on only for the desktop server
 * host, 2, 3, 4, 5, 7, 8, 10 and 12 are always on, and any other number is off.
 */
using System;

namespace ConnectionProperties {
internal sealed class FeatureSupport {
	internal static bool IsDesktopServer() {
		OlO server=Ogs.i();
		bool result;
		// Without a server object the host does not count as the desktop server.
		if (server != null && server.X().D("SERVER_SOFTWARE").StartsWith("MelmeTro Desktop Server")) {
			result=true;
		} else {
			result=false;
		}
		return result;
	}
	internal static bool IsSupported(int feature) {
		bool result=false;
		switch (feature) {
		case 1:
			if (IsDesktopServer()) {
				result=false;
			} else {
				result=true;
			}
			break;
		case 2:
			result=true;
			break;
		case 8:
			result=true;
			break;
		case 3:
			result=true;
			break;
		case 4:
			result=true;
			break;
		case 5:
			result=true;
			break;
		case 7:
			result=true;
			break;
		case 10:
			result=true;
			break;
		case 12:
			result=true;
			break;
		case 9:
			if (IsDesktopServer()) {
				result=true;
			} else {
				result=false;
			}
			break;
		default:
			result=false;
			break;
		}
		return result;
	}
}

}
