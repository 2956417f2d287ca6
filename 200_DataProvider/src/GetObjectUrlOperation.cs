/*
 * Produces a URL for one object. It configures the client as the other S3 operations do, forwards
 * any of six response header overrides found on the request, and writes the string returned by
 * GetValue as the url output. GetValue receives the object name and the Expires input parsed by
 * IntParser.T.
 */
using System;

using EvdeFen.ODBCm;

#pragma warning disable

namespace DataProvider {
	class GetObjectUrlOperation : S3ConnectionBase, IIdentified {
		public string GetIdentifier() {
			var identifier = "";
			return identifier;
		}

		public void Accept(RequestContext connection) {

			var bucket = (string)connection.La("Bucket");
			var objectName = (string)connection.La("Object");
			var expires = (string)connection.La("Expires");

			LegacyStorageClient client = new LegacyStorageClient();

			if (StringUtil.g()) {
				StringUtil.rA(connection, null);
				client.SendCommand("UsePlatformHTTPClient=true");
			}

			try {
				this.ConfigureConnection(connection, client);
			}
			catch (Exception ex) {
				throw new DetailedException("S3GetObjectUrl", StringUtil.xB(ex));
			}

			client.SetCallbacks(this);

			client.SetSecretKey(bucket);
			ClientOptionsBuilder.ApplyConnectionOptions(connection, client);

			var s = new string[6] { "ResponseContentType", "ResponseContentLanguage", "ResponseExpires", "ResponseCacheControl", "ResponseContentDisposition", "ResponseContentEncoding" };
			foreach	(var name in s) {
				// Inputs are looked up by the lower-cased name, so ResponseContentType is read
				// from responsecontenttype, while the command keeps the original casing.
				var value = (string)connection.La(name.ToLower());
				if (!StringUtil.vO(value)) {
					client.SendCommand(name + "=" + value);
				}
			}

			// The loop above already covers this name, so a set disposition is sent a second time
			// here.
			var disposition = (string)connection.La("responsecontentdisposition");
			if (!StringUtil.vO(disposition)) {
				client.SendCommand("ResponseContentDisposition=" + disposition);
			}

			var url = client.GetValue(objectName, IntParser.T(expires));

			connection.hS("url", url);
			connection.hZ(url, null);
		}
	}
}
