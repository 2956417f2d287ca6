/*
 * Sends an STS AssumeRole GET. The query is built on dfc.QH() and signed by JCu.g with the item's
 * AccessKey and SecretKey. The signature header, URL and any security token are then set on dfc
 * before the inherited U sends it.
 */
using System;
using System.Security.Cryptography;
using MelmeTro;
namespace dwo240f {
	internal class JTs : JCB {
		public override void EC(fk connection, RSBItem item) {
			l("AssumeRole");
			this.U(connection, item);
			string awsExternalId = item.GetAttr("AwsExternalId");
			String roleSessionName = x(item);
			string duration = LA.LU(item.GetAttr("Duration"), 3600 + "");
			string mfaSerialNumber = item.GetAttr("MfaSerial");
			string mfaToken = item.GetAttr("MfaToken");

			// ExternalId, SerialNumber and TokenCode are left out when LA.Gh flags them. The
			// remaining names stay in alphabetical order, for example DurationSeconds, ExternalId,
			// RoleArn, RoleSessionName.
			string arguments = dfc.QH() + "?Action=AssumeRole"
					+ "&DurationSeconds=" + LA.Ng(duration, true)
					+ (LA.Gh(awsExternalId) ? "" : ("&ExternalId=" + LA.Ng(awsExternalId, true)))
					+ "&RoleArn=" + LA.Ng(item.GetAttr("RoleARN"), true)
					+ "&RoleSessionName=" + LA.Ng(roleSessionName, true)
					+ (LA.Gh(mfaSerialNumber) ? "" : ("&SerialNumber=" + LA.Ng(mfaSerialNumber, true)))
					+ (LA.Gh(mfaToken) ? "" : ("&TokenCode=" + LA.Ng(mfaToken, true)))
					+ "&Version=2011-06-15";

			String sigHeader = JCu.g("sts", item.GetAttr("AccessKey"), item.GetAttr("SecretKey"),
				I, Y, "GET", arguments, "", dfc.RM());

			dfc.Q(sigHeader);
			dfc.jQ(arguments);

			// The x-amz-security-token header is added after JCu.g has produced the signature, and
			// it is not among the values passed to JCu.g.
			if (!LA.Gh(item.GetAttr("SecurityToken"))) {
				dfc.G("x-amz-security-token", item.GetAttr("SecurityToken"));
			}

			this.U(dfc, "GET", null, null, true);
		}
	}
}
