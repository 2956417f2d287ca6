/*
 * Sends an STS GetSessionToken GET. The query is appended to dfc.QH() and signed by JCu.g with the
 * item's AccessKey and SecretKey. The resulting header and URL are set on dfc before the inherited
 * U sends the request.
 */
using MelmeTro;
namespace dwo240f {
	internal class JTJ : JCB {
		public override void EC(fk connection, RSBItem item) {
			l("GetSessionToken");
			this.U(connection, item);
			string duration = LA.LU(item.GetAttr("Duration"), 3600 + "");
			string mfaSerialNumber = item.GetAttr("MfaSerial");
			string mfaToken = item.GetAttr("MfaToken");

			// SerialNumber and TokenCode are left out when LA.Gh flags them. The remaining names
			// stay in alphabetical order: DurationSeconds, SerialNumber, TokenCode, Version.
			string arguments = dfc.QH() + "?Action=GetSessionToken"
					+ "&DurationSeconds=" + LA.Ng(duration, true)
					+ (LA.Gh(mfaSerialNumber) ? "" : ("&SerialNumber=" + LA.Ng(mfaSerialNumber, true)))
					+ (LA.Gh(mfaToken) ? "" : ("&TokenCode=" + LA.Ng(mfaToken, true)))
					+ "&Version=2011-06-15";

			string authHeader = JCu.g("sts", item.GetAttr("AccessKey"), item.GetAttr("SecretKey"),
					I, Y, "GET", arguments, "", dfc.RM());

			dfc.Q(authHeader);
			dfc.jQ(arguments);

			this.U(dfc, "GET", null, null, true);
		}
	}
}
