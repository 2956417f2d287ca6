/*
 * Deletes one document by key: it builds a N1QL DELETE statement from the escaped table name and
 * id, posts it to the server's query endpoint, and writes a success flag and the id back to the
 * input. Va first has r(this) create the HTTP client l, then MbM.c configures it, and only then is
 * the request sent. Response bytes reach the parser chf through the inherited E callback while the
 * request runs. chf.F then yields the rows that WriteResult reads.
 */
using System;
using taldeza;

namespace taldeza
{
	internal class MbL:MbM, qW
	{
		private MLN input = null;
		/// <summary>
		/// {0} takes the table name inside backticks and {1} takes the key inside double quotes; Va
		/// escapes both before filling them in.
		/// </summary>
		private String deleteQueryFormat = "DELETE FROM `{0}` USE KEYS \"{1}\"";

		public void Va(MLN source)
		{
			this.input = source;
			// r creates the client l with this object as its listener, so it must run before
			// MbM.c(input, l) uses l.
			this.r(this);

			// The parser must exist before the request is sent, because the inherited E callback
			// passes response data to chf.
			this.chf = new Mbq(input);

			MbM.c(input, l);

			if (MGL.A())
			{
				MGL.sl(input, null);

				l.Ps("UsePlatformHTTPClient=true");
			}

			// required server input for connection
			String server = input.OL("server");

			// table holding the document
			String tableName = input.OL("TableName");

			// id to use as the key for the document
			String id = input.OL("id");
			// The call is rejected with MSt before any request is built when MGL.Tg(id) holds.
			if (MGL.Tg(id))
			{
				throw new MSt("CouchbaseException", "You must declare an id (primary key) when inserting a new document.");
			}

			// Build request
			String escapedId = id.Replace("\\", "\\\\").Replace("\"", "\\\"");
			// Backticks are doubled to stay inside the quoted identifier, so my`tab becomes
			// my``tab; a null name stays null.
			String escapedTableName = tableName == null ? tableName : tableName.Replace("`", "``");
			String requestTxt = MGL.sU(deleteQueryFormat, new String[] { escapedTableName, escapedId });

			// Set request body
			l.PP(requestTxt);

			// Set request URL
			l.Pv(MbM.x(server, MbM.u));

			l.M("application/xml");

			// Setup response parser
			chf.e(true);

			// set the object delimiter
			chf.ge('.');

			// Override the root node
			chf.e((MyD)null, "/", true);

			// Sends the request, logs the exchange when a log file is set, then reads the parsed
			// rows.
			try
			{
				l.Pc(l.z());

				MbM.y(input, l);

				Myo<MIt> results = chf.F();

				WriteResult(input, results);

			}
			catch (Exception error)
			{
				// Logs the request, response and error before the error is rethrown wrapped in
				// MGM.
				MbM.I(input, l, error);

				throw new MGM(error);
			}
		}

		private void WriteResult(MLN target, Myo<MIt> results)
		{
			MIt first = results.l(0);

			// Only the first row is read; the comparison is a C# bool, so the stored text is
			// "True" when status is "success" and "False" otherwise.
			target.kV("success", first.YN("status").Equals("success") + "");
			target.kV("id", target.OL("id"));
			target.OY();
		}

		public String QS()
		{
			return this.c();
		}

		protected internal virtual String c()
		{
			return "<rsb:info desc='Updates the specified document in a bucket.'>" + MbM.R + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" + "<input name=tablename             desc='The table where the document will be inserted.'/>" + "<input name=server                desc='The address of the Couchbase server.'/>" + "<input name=id                    desc='The unique id for the document.'/>" + "<input name=columnname#           desc='The name of the column to be inserted.'/>" + "<input name=columnvalue#          desc='The value of the column to be inserted.'/>" + "<output name=rows@next            desc='The next page token of current result page.' />" + "<output name=*                    desc='Entities may be returned with many values.'/>" + "</rsb:info>";
		}
	}
}
