/*
 * Describes and runs a POP operation that lists the messages in an account. Lh passes a fixed
 * series of tag strings to qD on one Pro and returns strReturn's ToString result. The series is
 * the rsb:info opening tag, the PlP.t("pop") text, the server and credential inputs, a shared
 * block of connection, firewall, SSL and log options, the listing inputs, the per-message outputs
 * and the closing tag. nx wraps the incoming PFr in a Pao and calls p on it, adding nothing to
 * resultSet itself.
 */
using System;




using System.Text;

using MelmeTro;





namespace reo150g {
	/// <summary>
	/// Derives from the empty Pas and implements Jz. Par, Pat, Pav and Pax have the same shape: an
	/// Lh that returns description text and an nx that hands a PFr to a new Pao.
	/// </summary>
	internal class PaD : Pas, Jz  {

		internal static byte[] L;

		/// <summary>
		/// The order of the qD calls below is the order of the tags in the returned text. It opens
		/// with rsb:info and ends with its closing tag, so any new input or output has to be added
		/// before the closing call to stay inside the block.
		/// </summary>
		public String Lh() {

			Pro strReturn = new Pro();



			// The desc attribute here is the operation's summary, and every later tag up to the
			// closing one is nested inside this element.
			strReturn.qD("<rsb:info desc='Lists all messages in a particular POP account.'>");

			// PlP.t is called with the fixed key "pop". Par, Pat, Pav and Pax pass the same key at
			// the same point.
			strReturn.qD(PlP.t("pop"));



			// These are the server, port, user and password inputs, each bound to a pop_ source
			// name. Server, user and password are marked required, and port falls back to 110 when
			// not given. Pat and Pax leave this block out.
			strReturn.qD(new StringBuilder("").Append("<input name=server source=pop_server desc='Host name or IP address of the POP server.' required=true/>").Append("<input name=port source=pop_port desc='The port number that the server is listening on.' default='110'/>").Append("<input name=user source=pop_user desc='The username to present during authentication.' required=true/>").Append("<input name=password source=pop_password desc='The password to present during authentication.' required=true/>").ToString());



			// This block holds the timeout, firewall, SSL and log inputs with their matching log
			// and ssl: outputs. The same literal text is repeated in Par, Pat, Pav and Pax, so a
			// change to one of these options has to be copied into each of those files or the
			// descriptions will differ.
			strReturn.qD(new StringBuilder("").Append("").Append("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>").Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />").Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />").Append("<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />").Append("<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />").Append("<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />").Append("<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>").Append("<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />").Append("<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>").Append("<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>").Append("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>").Append("<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>").Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />").Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />").Append("<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>").Append("<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>").Append("<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />").Append("<output name=ssl:publickey        desc='The public key of the certificate.'/>").Append("<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>").Append("<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>").Append("<output name=ssl:subject          desc='The subject of the SSL certificate.' />").ToString());



			// Per its description, a startid of 0 means starting from the most recent message
			// rather than from a message numbered 0.
			strReturn.qD("<input name=startid             desc='The message id number to start with. The defailt (0) starts with the most recent message.' default='0' />");

			// A maxitems of 0 means no limit on the count listed, not an empty listing.
			strReturn.qD("<input name=maxitems            desc='The maximum number of messages to list. The default (0) lists all messages.' default='0' />");

            // maxlines counts body lines beyond the headers, and 0 asks for the whole message.
            strReturn.qD("<input name=maxlines            desc='The maximum number of message lines besides headers to retrieve. The default (0) retrieves the entire message .' default='0' />");

            // itemsperpage and startpageindex carry no default. The page index counts from zero,
            // so with itemsperpage 10 a startpageindex of 1 names the second group of ten.
            strReturn.qD("<input name=itemsperpage        desc='The maximum number of items to be returned per page.' />");

            strReturn.qD("<input name=startpageindex      desc='The page index to begin listing items at. (Zero-based index)' />");

            // IncludeMessage defaults to FALSE, and its description warns that turning it on slows
            // the listing.
            strReturn.qD("<input name=IncludeMessage      desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");

            // downloadattachments works together with attachmentfolder below. When a folder is
            // set, the description says the data goes to files and attachmentdata stays empty.
            strReturn.qD("<input name=downloadattachments desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");

            strReturn.qD("<input name=attachmentfolder    desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");

            // uidmode picks which id the id output carries: the server's unique id when true, or
            // the per-connection message number when false.
            strReturn.qD("<input name=uidmode             desc='If true, will return the unique server ID for the email message.  If false, returns the id of the message over the lifetime of the connection.' default='FALSE' />");



			// The outputs from here on each describe a single message, starting with its id and
			// its size in bytes.
			strReturn.qD("<output name=id                desc='The id of the current message.'/>");

			strReturn.qD("<output name=size              desc='The size, in bytes, of the current message.'/>");

			strReturn.qD("<output name=subject           desc='The subject of the current message.'/>");

			strReturn.qD("<output name=date              desc='The date the current message was sent.'/>");

			strReturn.qD("<output name=from              desc='The name and email address of the sender.' />");

			strReturn.qD("<output name=to                desc='The main recipients of the email.' />");

			strReturn.qD("<output name=cc                desc='The CC recipients of the email.' />");

			strReturn.qD("<output name=bcc               desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");

			strReturn.qD("<output name=messagetext       desc='The body of the email.'/>");

			strReturn.qD("<output name=headers           desc='The headers of the email.'/>");

			strReturn.qD("<output name=attachments       desc='The attachment file names included in the message.'/>");

			strReturn.qD("<output name=attachmentdata    desc='The base64 encoded attachment data included with the message.' />");

			// The part: outputs describe the individual parts inside a message rather than the
			// message as a whole.
			strReturn.qD("<output name=part:contenttype# desc='The content type of the message part.' />");

			strReturn.qD("<output name=part:filename#    desc='The filename of the message part.' />");

			strReturn.qD("<output name=part:id#          desc='The ID of the message part.' />");

			strReturn.qD("<output name=part:size#        desc='The size of the message part.' />");

            // nextpageindex is meant to be fed back as startpageindex to fetch the following page.
            strReturn.qD("<output name=nextpageindex     desc='The next page index to be listed.' />");


			// Closes the rsb:info element opened at the start. Without this call, the returned
			// text would leave that element open.
			strReturn.qD("</rsb:info>");



			// The text is read from strReturn once, after the closing tag, and returned unchanged.
			String returns = strReturn.ToString();



			return returns;

		}



		/// <summary>
		/// Unlike Pat, Pav and Pax, nx makes no hk or Ir call of its own after the Pao's work, so
		/// whatever reaches resultSet comes from the Pao built here.
		/// </summary>
		public void nx(PFr resultSet) {

			// The Pao is built from resultSet on each call and held only in this local.
			Pao s = new Pao(resultSet);

            // p is the only call made on the Pao, and nothing runs after it.
            s.p();

		}



	}
}
