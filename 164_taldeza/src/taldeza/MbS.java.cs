/*
 * Sends one request on a fresh client set up by MbM.c, with the body "dummy", and reads the
 * response through MGL.wh without keeping it. The client has no listener, so no response data
 * reaches the parser built here. Any failure is logged with the request and response, then
 * rethrown wrapped in MGM.
 */
using System;

namespace taldeza
{
	internal class MbS:qW
	{
		private MLN input = null;

		public void Va(MLN source)
		{
			this.input = source;

			pD http = new pD();

			Mbq parser = new Mbq(this.input);

			MbM.c(this.input, http);

			if (MGL.A())
			{
				MGL.sl(input, null);
				// This flag is set after MbM.c and so adds to the settings it copied.
				http.Ps("UsePlatformHTTPClient=true");
			}

			http.PP("dummy");

			try
			{
				http.Pc(http.z());

				MGL.wh(http.q());
			}
			catch (Exception error)
			{
				MbM.I(input, http, error);
				throw new MGM(error);
			}
		}

		public String QS()
		{
			return this.h();
		}

		protected internal virtual String h()
		{
			// Description used by QS; it embeds the shared MbM.R inputs ahead of the operation's
			// own inputs.
			return "<rsb:info desc='Gets fields from the specified bucket on the Couchbase server.'>" + MbM.R + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" + "<input name=data                  desc='The data to be passed in the request. Typically a N1QL query.'/>" + "<input name=server                desc='The address of the Couchbase server.'/>" + "<input name=operation             desc='The type of operation to perform.' values='ListTables,ListColumns,N1QLSelect' />" + "<input name=fieldmapname#         desc='The names of the columns to be returned.'/>" + "<input name=fieldmappath#         desc='The XPath of the column for the request/response.'/>" + "<output name=rows@next            desc='The next page token of current result page.' />" + "<output name=*                    desc='Entities may be returned with many values.'/>" + "</rsb:info>";
		}
	}
}
