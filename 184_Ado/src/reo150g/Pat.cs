/*
 * Describes and runs a POP operation that closes idle connections. Lh lists no server, port, user
 * or password inputs, only the shared connection, firewall, SSL and log block and one status
 * output. nx gets a string from the Pao's K, passes it to hk under the key "Status" and then calls
 * Ir, in that order.
 */
using System;






using System.Text;



using MelmeTro;





namespace reo150g {
	/// <summary>
	/// Derives from the empty Pas and implements Jz, like the other operation classes, but its
	/// description asks for no account details.
	/// </summary>
	internal class Pat : Pas, Jz  {

		/// <summary>
		/// Builds the description text through qD calls on one Pro and returns its ToString result,
		/// with the tags in call order.
		/// </summary>
		public String Lh() {

			Pro strReturn = new Pro();



			// The summary says the operation acts on all idle connections, which is why no server
			// or account inputs follow.
			strReturn.qD("<rsb:info desc='Disconnects all idle POP connections.'>");

			strReturn.qD(PlP.t("pop"));



			// Only the shared option block follows, the same text the sibling classes carry. The
			// server and credential block used by PaD, Par and Pav is absent here.
			strReturn.qD(new StringBuilder("").Append("").Append("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>").Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />").Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />").Append("<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />").Append("<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />").Append("<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />").Append("<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>").Append("<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />").Append("<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>").Append("<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>").Append("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>").Append("<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>").Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />").Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />").Append("<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>").Append("<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>").Append("<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />").Append("<output name=ssl:publickey        desc='The public key of the certificate.'/>").Append("<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>").Append("<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>").Append("<output name=ssl:subject          desc='The subject of the SSL certificate.' />").ToString());

			// status is the one output specific to this operation, described as a list of the
			// connections that were disconnected.
			strReturn.qD("<output name=status     desc='String list of each connection that was disconnected.'/>");



			// Closes the rsb:info element opened above.
			strReturn.qD("</rsb:info>");



			String returns = strReturn.ToString();



			return returns;

		}



		/// <summary>
		/// The steps run in a fixed order: Pao built from resultSet, K called, its string handed to
		/// hk, then Ir. If K throws, neither hk nor Ir is reached.
		/// </summary>
		public void nx(PFr resultSet) {

			Pao s = new Pao(resultSet);

			// statStr is exactly what K returns; nx does not check or change it before use.
			String statStr = s.K();

			// The key passed here is "Status", and the value is the K string unchanged.
			resultSet.hk("Status",statStr);



			

			// Ir is the last call, made only after the hk call has returned.
			resultSet.Ir();

		}



	}
}
