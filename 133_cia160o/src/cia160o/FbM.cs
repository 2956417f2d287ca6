using System;

namespace cia160o
{
    /// <summary>
    /// This class gets all the items from the specified Intacct table.
    /// </summary>
    internal class FbM : Fbq, GG, ii
    {
        private int pushed;
        private int limit;
        private bool hasMore;

        /// <summary>
		/// Gets the event args as they were passed
		/// </summary>
		/// <param name="c">The arguments of the event.</param>
		public void Jy(Fce c)
        {
            I = c;
            // Vector items are turned on for this handler, unlike the column and write handlers.
            this.s = true;
			cdr = new FbL(I);
			FhM fieldMap = new FhM();
			K();
			C(this);
            bool notPlatformClient = !FWs.D();
			if ( !notPlatformClient )
			{
                FWs.Ax( I, null );
				k.j("UsePlatformHTTPClient=true");
			}
			string tableName = I.oW("TableName");
			try
			{
				cdr.r(true);
				// PushedRows is the count already returned on earlier pages and is the starting
				// point for the next page marker.
				pushed = FWs.fX(I.oW("PushedRows"));
				this.limit = FWs.fX(I.oW("Limit"));
				// Output fields come from the Columns input, so only the selected columns are
				// mapped.
				w(fieldMap, Fbq.cdk);
				// This instance is registered so that each parsed row goes through cJ, which
				// applies the row limit.
				cdr.O(this);
				cdr.q(fieldMap, Fbq.cdk, false);
				k.f(I.oW("data"));
				k.T(I.oW("url"));
				// A full page is taken to hold exactly 100 records; any other count means no
				// further page. This flag is set before parsing, so cJ reads it while rows are
				// pushed.
				this.hasMore = (cdr.M().O()==100);
				cdr.w();
			}
			catch (Exception ex)
			{
				// Only this exact parser message falls back to the shared response handler; any
				// other failure is wrapped and rethrown.
				bool invalidJson = ex.Message.Equals("Invalid JSON markup.");
				if ( invalidJson ) {
					new Fbq().w(k.T(), I);
				} else {
					throw new FWv(ex);
				}
				// After the fallback no next page is offered.
				this.hasMore = false;
			}
        }

		/// <summary>
		/// Adds one mapping per selected column. Slashes become dots in the path, so "a/b" maps the
		/// path f+"[a.b]".
		/// </summary>
		private void w(FhM c, string f) {
			string column;
			string[] columns = FWs.L(I.oW("columns"), true, ',');
			int index = 0;
			while (index < columns.Length)
			{
				column = columns[index];
				c.Add(f+"["+column.Replace("/", ".")+"]", i(column));
				index++;
			}
		}

        /// <summary>
        /// Pushes a row while the row limit has not been reached and sets the next page marker when more rows are available.
        /// </summary>
        public void cJ(Fce c){
            // A negative limit means no limit. For example, with limit 5 and pushed 5, further
            // rows are dropped.
            bool limitReached = this.limit >= 0 && !(pushed < this.limit);
            if (!limitReached)
            {
			    pushed++;
			    bool noMore = !this.hasMore;
			    if ( !noMore ) {
				    // The marker is the running row count, so a page that ends at row 200 gives
				    // "200" as the next PushedRows.
				    c.om().SetAttr("rows@next", pushed.ToString());
			    }
                c.ob();
            }
        }

        /// <summary>
		/// Returns the XML that describes this method.
		/// </summary>
		/// <returns>The XML that describes how to use and what to expect for this method.</returns>
		public string by() {
            string info = j();
            return info;
        }
        /// <summary>
        /// Returns the XML that describes this method.
        /// </summary>
        /// <returns>The XML that describes how to use and what to expect for this method.</returns>
        protected internal virtual string j()
        {
            string info = "<rsb:info desc='Gets items from the specified entity on the Intacct server.'>" + Fbq.S + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
                "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
                "<input name=URL                   desc='The URL of the Intacct server.'/>" +
                "<input name=Data                  desc='The POST data required to get the items from the entity.'/>" +
                "<input name=Limit                 desc='The maximum number of items to return from the entity.'/>" +
                "<input name=PushedRows            desc='The total number of items retrieved from the entity so far.'/>" +
				"<input name=TableName             desc='The table (entity) to get the items for.' />"+
                "<input name=Columns               desc='The columns being selected.' />" +
                "<output name=rows@next            desc='The next page token of current result page.' />" +
                "<output name=*                    desc='Entities may be returned with many values.'/>" +
                "</rsb:info>";
            return info;
        }

		private static string readByQuery = "ReadByQuery";
		private static string readMore = "ReadMore";
    }
}
