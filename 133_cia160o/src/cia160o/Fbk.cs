namespace cia160o
{
    /// <summary>
    /// This class gets the columns of a table from the Intacct API.
    /// </summary>
    internal class Fbk : Fbq, GG
    {
        /// <summary>
		/// Gets the event args as they were passed
		/// </summary>
		/// <param name="c">The arguments of the event.</param>
		public void Jy(Fce c)
        {
            I = c;
            // Vector items are turned off here, so each record is pushed with plain attributes.
            base.s = false;
			cdq = new Fbp(I);
            K();
			C(this);
            bool notPlatformClient = !FWs.D();
			if ( !notPlatformClient )
			{
                FWs.Ax( I, null );
				k.j("UsePlatformHTTPClient=true");
			}
			// The table name is read and passed through the shared name helper before the request
			// is sent.
			string tableName = i(c.oW("TableName"));

			// The shared static column result is cleared first so a failed request does not leave
			// columns from an earlier table.
			Fbq.cdo = null;
			cdq.GX('.');

			FhM fieldMap = null;			
			fieldMap = new FhM();
			// Each field of the response is mapped to one output attribute: name, data type,
			// read-only flag and description.
			fieldMap.O(Fbq.o+"/Name", "ColumnName");
			fieldMap.O(Fbq.o+"/externalDataName", "DataType");
			fieldMap.O(Fbq.o+"/isReadOnly", "isReadOnly");
			fieldMap.O(Fbq.o+"/Description", "Description");
			cdq.L(fieldMap, Fbq.o, false);			
			// The POST body must be set before the call with the URL, which sends the request.
			k.f(I.oW("data"));
			k.T(I.oW("url"));
			w(k.T(), I);

			// The column result is rebuilt from the parsed rows and stored in a shared static
			// field, so it is visible beyond this instance.
			Fbq.cdo = this.Y(I, tableName, cdq.L());
		}

		/// <summary>
		/// Returns the XML that describes this method.
		/// </summary>
		/// <returns>The XML that describes how to use and what to expect for this method.</returns>
		public string by() {
            string info = s();
            return info;
        }

        protected internal virtual string s()
        {
            string info = "<rsb:info desc='Gets fields from the specified entity on the Intacct server.'>" + Fbq.S + 
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
                "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
                								"<input name=URL                   desc='The URL of the Intacct server.'/>" +
				"<input name=Data                  desc='The XML request to inspect the Intacct entity.'/>" +
				"<input name=TableName             desc='The table (entity) to get the columns (fields) for.' />"+
                "<output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return info;
        }
    }
}
