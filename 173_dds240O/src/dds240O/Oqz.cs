/*
 * Produces a URL for one object. It reads Bucket, Object and Expires, sets up an `OqI`, adds
 * headers and optional Response* query overrides, and asks the signer for the URL with `v(object,
 * expires)`. The URL is written to the `url` column and emitted as a row.
 */
using System;
using System.Data.Common;
namespace dds240O
{
	internal class Oqz:Oqs, AU
	{
		public string MO()
		{
			string sql = "";
			return sql;
		}

		public void Mp(OOg pStatement)
		{
			// ~NT~ Variables
			string lQBucket = pStatement.qc("Bucket");
			string lQObject = pStatement.qc("Object");
			string lQExpires = pStatement.qc("Expires");

			// ~NT~ Signer
			OqI lQSigner = new OqI();

			if (jd.E()) {
				jd.Um(pStatement, null);
				lQSigner.dh("UsePlatformHTTPClient=true");
			}

			// ~NT~ Signer
			try {
				base.P(pStatement, lQSigner);
			} catch (Exception ex) {
				throw new kR("S3GetObjectUrl", jd.wi(ex));
			}

			lQSigner.v(this);

			
			// ~NT~ Method call
			lQSigner.F(lQBucket);
			
			// ~NT~ Add headers
			Oqn.J(pStatement, lQSigner);
			
			// ~NT~ Additional response query parameters
			string[] respParams = new string[] { "ResponseContentType", "ResponseContentLanguage", "ResponseExpires", 
													"ResponseCacheControl", "ResponseContentDisposition", "ResponseContentEncoding"
											   };
			foreach (string respParamName in respParams) {
				// Properties are looked up by lowercased name, such as `responsecontenttype`, and
				// sent as `ResponseContentType=value`.
				string respParamVal = pStatement.qc(respParamName.ToLower());
				if (!jd.tP(respParamVal)) {
					lQSigner.dh(respParamName + "=" + respParamVal);
				}
			}
			
			string lQResponseContentDisposition = pStatement.qc("responsecontentdisposition");
			if (!jd.tP(lQResponseContentDisposition)) {
				lQSigner.dh("ResponseContentDisposition=" + lQResponseContentDisposition);
			}
			
			// ~NT~ Call request
			string uri = lQSigner.v(lQObject, Oyk.Y(lQExpires));

			// ~NT~ Send variables back to dataset as abstract column
			pStatement.Kz("url", uri);
			pStatement.rH(uri);
		}
	}
}
