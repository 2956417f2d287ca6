/*
 * Pairs a request handler with its self-description for an entity search. sq wraps the incoming
 * XHB in a new XBL, stores it in the inherited v, runs the inherited j on the same input, and then
 * calls v.v with the url and urltype inputs plus one more value read from the input. ET is
 * independent of that state. It passes XML fragments in a fixed order to an XOa and returns the
 * resulting text: an rsb:info element listing the inputs (url, entityset, urltype, keys, the query
 * options, timeout, proxy, firewall and logfile) and the outputs '*' and id.
 */
namespace meltevik
{
   /// <summary>
   /// Derives from Xpn and Qn. sq and ET are the only members declared here, so the v and j that sq
   /// uses come from those bases.
   /// </summary>
   class XpB : Xpn, Qn
    {

		//
		// Create the resultset template
		//

		public void sq(XHB input)
		{
			// A new XBL is built on every call, so any v left from an earlier call is replaced. It
			// must be assigned before the last line of this method, which calls a method on it.
			v = new XBL(input);
			j(input);

			// All three arguments come from the same input object: the url and urltype entries and
			// one further lookup. The descriptor below gives urltype the values search, id, direct
			// and entityhref, with search as the default.
			v.v(input.qL("url"),input.qL("urltype"), input.qL(""));
		}

        //
        // Return the information about the connector
        //

		public string ET()
        {
			XOa xs;
			string _ret;

			// Every fragment below goes to this one XOa in the order written, and ToString at the
			// end yields the whole descriptor. Moving a call therefore moves that part of the XML.
			xs = new XOa();
			// The opening rsb:info tag goes in first and its closing tag last, so every input and
			// output element ends up between them.
			xs.ah("<rsb:info " +
				"desc='Searches for information about the entity.'>");

			// Xpn.f is placed directly after the opening tag. It holds the same spot in every
			// descriptor built in these operation classes.
			xs.ah(Xpn.f);

			//
            // Required inputs
            //

            xs.ah("<input name='url' " +
                "desc='Url to the Odata services file.' " +
                "source='odata_url' />");
			// Here Xpn.W follows the url input. The update descriptor in Xpc places it before its
			// required inputs instead.
			xs.ah(Xpn.W);

            // None of the inputs in this descriptor carries required='true', url included. The
            // either/or rule in entityset's text is stated only as description.
            xs.ah("<input name='entityset' " +
                "desc='The entity set to search. Either the url and entityset, or the directurl must be specified.' />");

			xs.ah("<input name='urltype' desc='The type of url.' default='search' value='search, id, direct, entityhref' />");

            // keys takes a comma separated list of key field names, for example
            // 'AccountId,Version', which is split into two names.
            xs.ah("<input name='keys' desc='The key fields in " +
                "a comma separated list. This is required to return a valid id for JSON responses.' />");

            //
            // Optional inputs
            //

			xs.ah("<input name='select' " +
				"desc='Specifies a sub set of properties to return.' " +
				"default='*' />");

            // These input names match the OData system query options expand, filter, orderby,
            // skip, top and count.
            xs.ah("<input name='expand' " +
                "desc='Comma separated list of related records that should be retrieved in the record " +
				"or collection. For example: opportunity_customer_accounts,user_accounts.' />");
            // Apostrophes inside desc are written as &apos; because the attribute is delimited by
            // single quotes, and a bare ' would end the attribute text early.
            xs.ah("<input name='filter' " +
                "desc='Specifies an expression or function that must evaluate to true for a record to be " +
				"returned in the collection. For example: " +
				"Address1_City eq &apos;Richmond&apos;' />");
            xs.ah("<input name='orderby' " +
                "desc='Determines what values are used to order a collection of records.' />");
			xs.ah("<input name='skip' " +
					  "desc='Sets the number of records to skip before it retrieves records in " +
					  "a collection.' />");
			xs.ah("<input name='top' " +
					  "desc='Determines the maximum number of records to return.' />");
			xs.ah("<input name='count' " +
					  "desc='Whether to return a count or not.' values='None,CountOnly,InlineCount'," +
					  " default='None'/>");
			// Query options not covered by the named inputs above can be given together in this
			// one string.
			xs.ah("<input name='customqueryoptions'" +
					  " desc='A string defining any custom query options allowed in the url. Enter them in the form a=b&c=d&e=...' />");

			// timeout defaults to 60 seconds, and 0 disables it. The proxy group that follows is a
			// single call built from several concatenated input elements.
			xs.ah("<input name='timeout' " +
					  "desc='Timeout, in seconds, for the operation to complete. " +
					  "Zero (0) means no timeout.' default='60' />");

			//
			// Optional proxy info
			//

			xs.ah("<input name='proxy_server' desc='IP Address or host name of the proxy server " +
				 "used for the request.' " +
				 "source='proxy_server'" +
				 " />" +

				 "<input name='proxy_auto' desc='Whether or not Proxy should be detected from " +
				 "Windows system settings. This takes precedence over " +
				 "other proxy settings and is not available in Java.' " +
				 "source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +

				 "<input name='proxy_port' desc='Port number of the proxy server.' source='proxy_port'" +
				 " />" +
				 "<input name='proxy_user' desc='User ID used to " +
				 "authenticate with the proxy server.' source='proxy_user'" +
				 " />" +
				 "<input name='proxy_password' desc='Password used to " +
				 "authenticate with the proxy server.' " +
				 "source='proxy_password'" +
				 " />" +

				 "<input name='proxy_authscheme' desc='The proxy server&apos;s authentication scheme.' " +
				  "values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +

				 "<input name='proxy_authtoken' desc='The proxy authentication token.' " +
				 " />" +

				 "<input name='proxy_ssltype' desc='The proxy server&apos;s SSL type.' " +
				 " values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'" +
				 "/>"
				);

			// Unlike the other firewall inputs, firewall_server takes its value from a source with
			// a different name, firewall_host.
			xs.ah("<input name='firewall_server' desc='IP Address or host name of the firewall.' " +
				 "source='firewall_host'" +
				 " />" +

				 "<input name='firewall_port' desc='Port number of the firewall.' " +
				 "source='firewall_port'" +
				 " />" +

				 "<input name='firewall_user' desc='User ID used to authenticate with the firewall.' " +
				 "source='firewall_user'" +
				 " />" +

				 "<input name='firewall_password' desc='Password used to " +
				 "authenticate with the firewall.' " +
				 "source='firewall_password'" +
				 " />" +

				 "<input name='firewall_type' desc='The type of the firewall.' " +
				 "values='NONE,TUNNEL,SOCKS4,SOCKS5'" +
				 " source='firewall_type' default='NONE'" +
				 "/>"
				);

			//
			// Add the logfile
			//
			xs.ah("<input name='logfile' " +
				"desc='The connector will log the exchange/transferred data to " +
				"this file.'" +
				"/>");



			//
			// Outputs
			//

			xs.ah("");

			// The wildcard output stands for fields that vary with the entity type, and id is
			// listed as its own output.
			xs.ah("<output name='*' " +
             " desc='Output varies depending on the type of entity.' " +
             "/><output name='id' " +
					  "desc='Id of the entity.' />");


			//
			// Add the ending tag and return
			//
			xs.ah("</rsb:info>");
			// The text is returned without touching any field of the instance, so ET can be called
			// before sq or without it.
			_ret = xs.ToString();

			return _ret;
        }


    }
}
