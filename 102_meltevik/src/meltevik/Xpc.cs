/*
 * Describes and runs an entity update. sq stores a new XBL over the input in the inherited v, runs
 * j on the input, and then calls v.R with one value read from the input. ET returns an XML
 * descriptor in which entityname, schemanamespace and id are required and etag and useetags are
 * optional. Indexed propertyname#, propertyvalue# and propertytype# inputs carry the fields to
 * change. The timeout, proxy, firewall and logfile inputs follow, and the outputs are '*' and id.
 */
using System;

namespace meltevik
{



   /// <summary>
   /// Follows the same pattern as the other Qn operations; only sq's final call and the descriptor
   /// text are specific to updates.
   /// </summary>
   class Xpc : Xpn, Qn
    {

		//
		// Create the resultset template
		//

		public void sq(XHB input)
		{
			// v is assigned before j runs and before R is called on it, so R always works on this
			// request's XBL.
			v = new XBL(input);
			j(input);
			// R gets a single value from input. id, etag and the indexed property inputs are not
			// read in this method.
			v.R(input.qL(""));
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
				"desc='Updates a given entity.'>");

			// Here Xpn.W follows Xpn.f immediately, before any required input, whereas most other
			// descriptors place it after url.
			xs.ah(Xpn.f);
            xs.ah(Xpn.W);
			//
            // Required inputs
            //
			xs.ah("<input name='entityname' "
				 + "desc='The name of the entity being used.' "
				 + "required='true' />");
			// Both the entity name and its schema namespace are required to name the target.
			xs.ah("<input name='schemanamespace' "
				 + "desc='The namespace of the schema being used.' "
				 + "required='true' />");
			// The item is identified by this id, which may be a plain id or a guid.
			xs.ah("<input name='id' "
				 + "desc='Id or guid of the item that is being updated.' "
				 + "required='true' />");


            //
            // Optional inputs
            //
            xs.ah("<input name='etag' "
				 + "desc='Etag for the update, if needed by the server.' />");
            // useetags accepts true, t or 1 to enable etags and false, f or 0 to disable them.
            xs.ah("<input name='useetags' "
				 + "desc='Whether or not to use etags. Use true, t, 1, or false, f, 0.' />");
			//
            // Properties to add
            //
            xs.ah("<input name='propertyname#' "
                 + " desc='The name of a property to insert.' />");
            // The # stands for an index shared by a name, value and type triple. For example,
            // propertyname1, propertyvalue1 and propertytype1 describe one property, and
            // propertyname2 begins the next.
            xs.ah("<input name='propertyvalue#'"
                 + " desc='The value of the property to insert. Use the index# to match the name and data.' />");
            // The type uses OData primitive names, for example Edm.String or Edm.Int32.
            xs.ah("<input name='propertytype#' "
                 + "desc='The type of property you are inserting. For example, Edm.String.' />");

			// Same 60-second default as the other operations; 0 disables the timeout.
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

			// The wildcard output covers fields that depend on the entity type, and id is listed
			// separately.
			xs.ah("<output name='*' " +
             " desc='Output varies depending on the type of entity.' " +
             "/><output name='id' " +
					  "desc='Id of the entity.' />");


			//
			// Add the ending tag and return
			//
			xs.ah("</rsb:info>");
			// Building the descriptor does not involve v, so ET works whether or not sq has run.
			_ret = xs.ToString();

			return _ret;
        }


    }
}
