using System;

namespace cia160o
{
    /// <summary>
    /// Lists entity names from the type data in the response, filtered by operation.
    /// </summary>
    internal class FbG : Fbq, GG
    {
        /// <summary>
		/// gets the event args as they were passed
		/// </summary>
		/// <param name="c">The arguments of the event.</param>
		public void Jy(Fce c)
        {
            I = c;
            FiU client;
            Fbp parser = new Fbp(I);
			FhM fieldMap = new FhM();
			Fhi<string> seenTables = new Fhi<string>();
            client = new FiU(I.cz(), L(I));
            client.L(I.oW("contenttype"));
			string recordFile, operation, response;
			Fev row;
			string tableName;
            // Request logging is turned on only when a log file is given.
            bool skip = FWs.fe(I.oW("logfile"));
			if (!skip){
				client.j("TransferredRequest=On");
			}
			recordFile = I.oW("recordtofile");
			skip = FWs.fe(recordFile);
			if (!skip){
				client.j("RecordToFile=\"" + recordFile + "\"");
			}
            skip = !FWs.D();
			if ( !skip )
			{
                FWs.Ax( I, null );
				client.j( "UsePlatformHTTPClient=true" );
			}
			operation = I.oW("operation");
			client.f(I.oW("data"));
			client.T(I.oW("url"));
			response = client.T();
			w(response, I);
			fieldMap.O(TypePath + "@typename", "tablename");
			fieldMap.O(TypePath, "desc");
			parser.L(fieldMap, TypePath, false);
			parser.GN(response);
			Fha<Fev> rows = parser.T().q();
			try {
				while (rows.MoveNext())
				{
					row = rows.Current;
					tableName = row.GetAttr("tablename");
					// Names in the excluded list, and names already listed, are skipped, so each
					// name is output once.
					skip = u(Fbq.cdn, tableName, false) >= 0 || seenTables.Contains(tableName);
					if (!skip)
					{
						// For the views operation, only names found in the Fbq.G list are kept;
						// for the tables operation, only names not in it. Any other operation
						// keeps no name.
						skip = (!operation.Equals(ViewsOperation) || u(Fbq.G, tableName, false) <= -1) && (!operation.Equals(TablesOperation) || !(u(Fbq.G, tableName, false) < 0));
						if (!skip)
						{
							seenTables.Add(tableName);
							I.bb("tablename", i(tableName));
							I.ob();
						}
					}
				}
			} finally {
				// The row enumerator is disposed even when output fails partway through.
				skip = rows == null;
				if ( !skip ) {
					rows.Dispose();
				}
			}
        }

       /// <summary>Returns the XML that describes this method.</summary>
		/// <returns>The XML that describes how to use and what to expect for this method.</returns>
		public string by() {
            string info = x();
            return info;
        }

        protected internal virtual string x()
        {
            string info = "<rsb:info desc='Lists the available entities on the Intacct server.'>" + Fbq.S + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
                "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
                "<input name=URL                   desc='The URL of the Intacct server.'/>" +
                "<input name=Data                  desc='The POST data required to list the entities.'/>" +
                "<output name=*                    desc='Entities may be returned with many values.'/>" +
                "</rsb:info>";
            return info;
        }

		private static string TypePath = "/response/operation/result/data/type";
		private static string TablesOperation = "sys_tables";
		private static string ViewsOperation = "sys_views";
    }
}
