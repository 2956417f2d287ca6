/*
 * Updates fields of an existing Graph API object. dC requires equal counts of FieldName,
 * Fieldvalue and FieldType with at least one field, and sets the /json path through r. It builds
 * the address from Version, an optional Target and ID, and turns the indexed fields into
 * name=value pairs passed to h. It then clears inherited s and calls p with the address. RV
 * describes the inputs and the facebook:id output.
 */
using System;
using obrelio;

#pragma warning disable 169,219
#pragma warning disable 1591

namespace obrelio {
	/// <summary> Updates the fields of an existing object. </summary>
	internal class qNZ : qNr, oH {
		#region Public Methods

		public void dC(qWW arg) {
			A = arg;

			string retVal;
			string tempStr;

			// No relation is exempt here, so every update needs at least one field and matching
			// counts. Zero FieldName entries, or two names with one value, throw
			// UpdateEntityException.
			if (arg.jq("FieldName") != arg.jq("Fieldvalue") ||
					arg.jq("Fieldvalue") != arg.jq("FieldType") ||
					arg.jq("FieldName") < 1) {
				throw qNs.k("UpdateEntityException", "An invalid insert was attempted. Make sure that at least one writable field is specified in the insert.");
			}

			r(@"/json");

			retVal = "";
			string target = arg.jg("Target");
			// The address places ID after Target, when Target is given, to make up the object path.
			retVal = "https://graph.facebook.com/v" + arg.jg("Version") + "/" +
				(string.IsNullOrEmpty(target) ? "" : target + "/") + arg.jg("ID") + "/" + "?";
			


			string tempField, tempType, tempValue;
			tempStr = "";
			qrF temporal = new qrF();
			try {
				// Counts were checked above, so each index has a name, a type and a value.
				for (int j = 0; j < arg.jq("FieldName"); j++) {
					tempField = arg.HR("FieldName", j);
					tempType = arg.HR("FieldType", j);
					tempValue = arg.HR("Fieldvalue", j);

					// Only the exact lowercase "date" and "datetime" types pass through X with the
					// shared qrF; every other value is encoded as given.
					if (tempType.Equals(@"date") || tempType.Equals(@"datetime")){
						tempValue = X(temporal, tempValue);
					}

					// An ampersand goes before each pair after the first, so two fields give
					// name1=v1&name2=v2.
					if (j > 0) {
						tempStr += "&";
					}
					tempStr = tempStr + qrM.lw(tempField.ToLower()) + "=" + qrM.lw(tempValue);
				}
			} catch (Exception ex) {
				throw new qrW(ex);
			}
			// h is called outside the try, so an exception it throws reaches the caller as is, not
			// wrapped in qrW.
			h(tempStr);
			// s is set to false after the body is handed over and before p runs, so p sees it
			// cleared.
			s = false;
			p(arg, retVal);
		}
		/// <summary>
		/// ID is the only input this description marks as required; qNt.H sits just before it.
		/// </summary>
		public override string RV() {
			qcA info = new qcA();
			info.fl(@"<rsb:info                    desc='Posts a message to the wall of an object.'>");

			info.fl(qNt.H);

			info.fl(@"<input name='ID'                    desc='The id of the object being updated.' required='true'/>");

			info.fl(@"<input name='FieldName#'            desc='The name of the field used when inserting.'/>");
			info.fl(@"<input name='Fieldvalue#'           desc='The value to specify for the field when inserting.'/>");
			info.fl(@"<input name='FieldType#'            desc='The type of field being inserted.' values='string,double,integer,boolean,date,datetime'/>");

			info.fl(@"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.fl(@"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.fl(@"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.fl(@"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			info.fl(@"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			info.fl(@"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");

			info.fl(@"");
			//Now list the output columns
			info.fl(@"<output name='facebook:id'     desc='The id of the status update.' />");
			info.fl(@"</rsb:info>");
			return info.ToString();
		}
	    #endregion
    }
}
