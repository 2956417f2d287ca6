using System;
using obrelio;

#pragma warning disable 169,219
#pragma warning disable 1591

namespace obrelio {
	/// <summary> Inserts an object through a relationship of a target object. </summary>
	internal class qNE : qNr, oH {
		#region Public Methods

		public void dC(qWW arg) {
			// Stores the arguments in inherited A before any other step, so base members that read
			// A see this call's inputs.
			A = arg;

			string retVal;
			string tempStr;

			// The whole count check is skipped when RelationType is exactly "likes", so a likes
			// insert may carry no fields. For every other relation the three lists must have equal
			// counts and at least one FieldName. For example, two names, two values and one type
			// throws InsertEntityException.
			if (!arg.jg("RelationType").Equals(@"likes") && (arg.jq("FieldName") != arg.jq("Fieldvalue") ||
					arg.jq("Fieldvalue") != arg.jq("FieldType") ||
					arg.jq("FieldName") < 1)) {
				throw qNs.k("InsertEntityException", "An invalid insert was attempted. Make sure that at least one writable field is specified in the insert.");
			}

			r(@"/json");

			retVal = "";
			string target = arg.jg("Target");
			retVal = "https://graph.facebook.com/v" + arg.jg("Version") + "/" + target + "/" + arg.jg("RelationType") + "/" + "?";


			string tempField, tempType, tempValue;
			qrF temporal = new qrF();
			try {
				tempStr = "";
				// The loop bound is the FieldName count. For likes the counts were never compared,
				// so any failure from HR on a shorter list lands in the catch below.
				for (int j = 0; j < arg.jq("FieldName"); j++) {
					tempField = arg.HR("FieldName", j);
					tempType = arg.HR("FieldType", j);
					tempValue = arg.HR("Fieldvalue", j);

					// Only the exact lowercase types "date" and "datetime" are converted through X
					// with the one qrF instance; every other type, including "Date", is sent as
					// given.
					if (tempType.Equals(@"date") || tempType.Equals(@"datetime")){
						tempValue = X(temporal, tempValue);
					}

					// An ampersand goes before every pair except the first, giving a=1&b=2 with
					// nothing leading or trailing.
					if (j > 0) {
						tempStr += "&";
					}
					// The field name is lowercased before qrM.lw, while the value keeps its case;
					// FieldName "Message" becomes "message".
					tempStr = tempStr + qrM.lw(tempField.ToLower()) + "=" + qrM.lw(tempValue);
				}
				h(tempStr);
			} catch (Exception ex) {
				// Any exception from reading, converting or handing over the fields is rethrown as
				// a qrW built from the original exception.
				throw new qrW(ex);
			}
			// p runs only after h has received the complete pair string.
			p(arg, retVal);
		}
		/// <summary>
		/// The description is assembled one fl call at a time: the qNt.H block follows the opening
		/// tag, and an empty line separates the inputs from the output list.
		/// </summary>
		public override string RV() {
			qcA info = new qcA();
			info.fl(@"<rsb:info                    desc='Posts a message to the wall of an object.'>");

			info.fl(qNt.H);

			info.fl(@"<input name='Target'             desc='The id or username of the object the status update is being posted to. Possible id&apos;s include an event, group, or user.' required='true'/>");
			info.fl(@"<input name='RelationType'       desc='The relationship being used for the insert.'/>");
			info.fl(@"<input name='FieldName#'         desc='The name of the field used when inserting.'/>");
			info.fl(@"<input name='Fieldvalue#'        desc='The value to specify for the field when inserting.'/>");
			info.fl(@"<input name='FieldType#'         desc='The type of field being inserted.' values='string,double,integer,boolean,date,datetime'/>");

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
