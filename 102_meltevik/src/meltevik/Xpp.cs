/*
 * Removes an association between two entities. sq stores a new XBL over the input in the inherited
 * v, runs j on the input, and calls v.j with the sourceid and destinationid values from the input.
 * ET returns an XML descriptor containing those two required inputs, then Xpn.W, then Xpn.g
 * applied to application/xml, then the timeout, proxy and firewall inputs, and finally the outputs
 * '*' and id.
 */
namespace meltevik
{
   /// <summary>
   /// Another Xpn/Qn operation, differing from its siblings in sq's final call and the descriptor
   /// text.
   /// </summary>
   class Xpp : Xpn, Qn
    {

		//
		// Create the resultset template
		//

		public void sq(XHB input)
		{
			// A fresh XBL per call ensures the two ids act on this request's state, not an earlier
			// one.
			v = new XBL(input);
			j(input);

			// This j is called on v, not on this object like the j on the line above. It receives
			// the two ids in source-then-destination order.
			v.j(input.qL("sourceid"), input.qL("destinationid"));
		}

        //
        // Return the information about the connector
        //

		public string ET()
        {
			XOa xs;
			string _ret;

			xs = new XOa();
			xs.ah("<rsb:info " +
				"desc='Removes an association between two entities.'>");

			// Unlike most siblings, Xpn.W comes after the operation's own required inputs here
			// rather than right after url.
			xs.ah(Xpn.f);

			//
            // Required inputs
            //

			xs.ah("<input name='sourceid' " +
				"desc='Url id of the entity we are removing an association from.' " +
				"required='true' />");

			// Both ids are required url ids. sourceid is listed first and is also the first
			// argument passed in sq.
			xs.ah("<input name='destinationid' " +
				"desc='Url id of the entity we are removing as an association.' " +
				"required='true' />");

			xs.ah(Xpn.W);
			// Xpn.g is used only in this descriptor and takes application/xml as its argument. It
			// sits between Xpn.W and the optional inputs.
			xs.ah(Xpn.g("application/xml"));
            //
            // Optional inputs
            //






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
			// Outputs
			//

			xs.ah("");

			// id is described as the id of a new entity, the same wording used in the batch
			// descriptor.
			xs.ah("<output name='*' " +
             " desc='Output varies depending on the type of entity.' " +
             "/><output name='id' " +
					  "desc='Id of the new entity.' />");


			//
			// Add the ending tag and return
			//
			xs.ah("</rsb:info>");
			// The returned text depends only on the constants above, never on v.
			_ret = xs.ToString();

			return _ret;
        }


    }
}
