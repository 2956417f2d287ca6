/*
 * Requests a listing from the address sMZ.E builds from the server input and sMZ.cdc, and parses
 * the response so that its /name path is reported as tablename. Unlike sQt and sQH, it creates its
 * own IH and sQF locally and calls the sMZ helpers statically instead of inheriting them. The
 * response text is read from httpClient.O and passed through sOB.rv. It is parsed only after the
 * key mapping is registered. Failures go to sMZ.A and are rethrown as sOt.
 */
using System;
using System.Web;

namespace ck150m
{
	internal class sQj : IM
	{
		private stK input;
		
		public void YG(stK stK)
		{
			input = stK;
			IH httpClient = new IH();
			sQF queryObject = new sQF(input);

			// Holds a single mapping, from /name to tablename.
			sBL columnKeyIndex = new sBL();             // Maps unqualified keys to qualified ones.

			sMZ.K(input, httpClient);

			if (sOB.A())
			{
				sOB.IC(input, null);
				httpClient.hr("UsePlatformHTTPClient=true");
			}

			// Issue the N1QL:
			try
			{
				httpClient.hO(sMZ.E(input.Fk("server"), sMZ.cdc));
				httpClient.hN(httpClient.kH());
				sMZ.T(input, httpClient);

				// The response body is read once here and handed to the parser as text instead of
				// being parsed from the client directly.
				string str = sOB.rv(httpClient.O());

				// Tell the parser which path in the JSON response holds the table names.
				columnKeyIndex.vv("/name", "tablename");

				// Pass information to the Query object
				queryObject.W(columnKeyIndex, "/", false);
				// W is called before h and y so that the /name mapping is in place when the text
				// is parsed.
				queryObject.h(str);
				queryObject.y();
			}
			catch (System.Exception e)
			{
				sMZ.A(input, httpClient, e);

				throw new sOt(e);
			}
		}
		
		public string vt()
		{
			string str = g();
			return str;
		}

		protected internal virtual string g()
		{
			string msgInfo = "<rsb:info desc='Gets fields from the specified bucket on the Couchbase server.'>" + sMZ.G + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=server                desc='The address of the Couchbase server.'/><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
			return msgInfo;
		}

	}
}
