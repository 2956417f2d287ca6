/*
 * Describes and runs a POP operation that fetches one part of a message. Lh passes, through qD on
 * one Pro, the rsb:info opening tag, the PlP.t("pop") text, the server and credential inputs and
 * the shared connection and SSL block. It then passes the part-selection inputs, the content, size
 * and filename outputs and the closing tag, and returns strReturn's ToString result. nx wraps
 * resultSet in a Pao and calls H on it, with no further work on resultSet.
 */
using System;






using System.Text;



using MelmeTro;





namespace reo150g {
	/// <summary>
	/// Derives from the empty Pas and implements Jz, with the same Lh and nx shape as PaD, Pat, Pav
	/// and Pax.
	/// </summary>
	internal class Par : Pas, Jz  {

		public String Lh() {

			Pro strReturn = new Pro();



			// The summary in this opening tag says the part is picked by both the message id and a
			// part id.
			strReturn.qD("<rsb:info desc='Gets the message part specified by messageID and PartID from the POP server.'>");

			// Passes the same fixed "pop" key to PlP.t that the sibling operation classes use.
			strReturn.qD(PlP.t("pop"));



			// These are the server, port, user and password inputs, the same text PaD and Pav
			// carry. Port defaults to 110, and the other three are required.
			strReturn.qD(new StringBuilder("").Append("<input name=server source=pop_server desc='Host name or IP address of the POP server.' required=true/>").Append("<input name=port source=pop_port desc='The port number that the server is listening on.' default='110'/>").Append("<input name=user source=pop_user desc='The username to present during authentication.' required=true/>").Append("<input name=password source=pop_password desc='The password to present during authentication.' required=true/>").ToString());



			// This is the connection, firewall, SSL and log block shared word for word with the
			// sibling classes, so an edit here belongs in each of them too.
			strReturn.qD(new StringBuilder("").Append("").Append("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>").Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />").Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />").Append("<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />").Append("<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />").Append("<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />").Append("<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>").Append("<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />").Append("<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>").Append("<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>").Append("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>").Append("<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>").Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />").Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />").Append("<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>").Append("<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>").Append("<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />").Append("<output name=ssl:publickey        desc='The public key of the certificate.'/>").Append("<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>").Append("<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>").Append("<output name=ssl:subject          desc='The subject of the SSL certificate.' />").ToString());



			// id is the only required input specific to this operation. Which part to fetch comes
			// from partid or partfilename below.
			strReturn.qD("<input name=id              desc='The ID of the message to containing the attachment.' required=true/>");

			// No tag marks partid or partfilename as required. The rule that one of the two must
			// be given lives only in their descriptions.
			strReturn.qD("<input name=partid          desc='The part ID of the part to retrieve. Either the partid or the partfilename input must be specified.' />");

			strReturn.qD("<input name=partfilename    desc='The part filename of the part to retrieve. Either the partid or the partfilename input must be specified.' />");

			// localfile has no default, and its description names it as the place where the part
			// data is stored.
			strReturn.qD("<input name=localfile       desc='The localfile where the part data is to be stored.' />");



			// content, size and filename describe the single part fetched, not the whole message.
			strReturn.qD("<output name=content        desc='The binary content of the message part.' />");

			strReturn.qD("<output name=size           desc='The size of the message part.' />");

			strReturn.qD("<output name=filename       desc='The filename of the message part.' />");



			// Closes the rsb:info element. Every tag added for this operation has to come before
			// this call.
			strReturn.qD("</rsb:info>");



			// The description is read once, after all tags, and returned as is.
			String returns = strReturn.ToString();



			return returns;

		}



		/// <summary>
		/// nx makes no hk or Ir call of its own, so the only work done on resultSet is what the Pao
		/// built from it does during H.
		/// </summary>
		public void nx(PFr resultSet) {

			// A new Pao is built from resultSet on each call and kept only in this local.
			Pao s = new Pao(resultSet);

			// H is the single call on the Pao, and nx ends right after it.
			s.H();

		}



	}
}
