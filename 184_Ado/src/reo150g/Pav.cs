/*
 * Describes and runs a POP operation that deletes one message by id. Lh gives the server and
 * credential inputs, the shared connection and SSL block, a required id input and a success
 * output. nx wraps resultSet in a Pao and calls R on it. Only after R returns does nx hand
 * "success" with "true" to hk and call Ir, so the text "true" is written only for calls where R
 * did not throw.
 */
using System;






using System.Text;



using MelmeTro;





namespace reo150g {
	/// <summary>
	/// Derives from the empty Pas and implements Jz, with the same Lh and nx pair as the other
	/// operation classes.
	/// </summary>
	internal class Pav : Pas, Jz  {

		public String Lh() {

			Pro strReturn = new Pro();



			// The summary names the id input as the way the message to delete is chosen.
			strReturn.qD("<rsb:info desc='Delete the message specified by id from a POP account.'>");

			strReturn.qD(PlP.t("pop"));



			// These are the server, port, user and password inputs shared with PaD and Par. Port
			// defaults to 110, and the rest are required.
			strReturn.qD(new StringBuilder("").Append("<input name=server source=pop_server desc='Host name or IP address of the POP server.' required=true/>").Append("<input name=port source=pop_port desc='The port number that the server is listening on.' default='110'/>").Append("<input name=user source=pop_user desc='The username to present during authentication.' required=true/>").Append("<input name=password source=pop_password desc='The password to present during authentication.' required=true/>").ToString());



			// This is the connection, firewall, SSL and log block repeated verbatim in every
			// sibling class, so a change here has to be mirrored in each one.
			strReturn.qD(new StringBuilder("").Append("").Append("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>").Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />").Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />").Append("<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />").Append("<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />").Append("<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />").Append("<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>").Append("<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />").Append("<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>").Append("<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>").Append("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>").Append("<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>").Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />").Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />").Append("<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>").Append("<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>").Append("<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />").Append("<output name=ssl:publickey        desc='The public key of the certificate.'/>").Append("<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>").Append("<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>").Append("<output name=ssl:subject          desc='The subject of the SSL certificate.' />").ToString());



			// id is marked required and also has an empty default.
			strReturn.qD("<input name=id          desc='The ID of the message to delete from the POP server.' default='' required=true/>");



			// The output name here is "success", the same key nx passes to hk.
			strReturn.qD("<output name=success     desc='Returns a boolean of whether or not the operation was successful.'/>");



			// Closes the rsb:info element; any new tag must precede this call.
			strReturn.qD("</rsb:info>");



			String returns = strReturn.ToString();



			return returns;

		}



		/// <summary>
		/// The order matters: R runs first, and the success value and Ir follow it. An exception
		/// from R leaves nx before either line runs, so no "true" is written for a failed delete.
		/// </summary>
		public void nx(PFr resultSet) {

			Pao s = new Pao(resultSet);

			// R is the only Pao call, and its return value, if any, is not used.
			s.R();

			// The value is the fixed string "true", not a result read from R. It is reached only
			// when R completes without throwing.
			resultSet.hk("success","true");



			

			// Ir runs last, after the success value has been handed to hk.
			resultSet.Ir();

		}



	}
}
