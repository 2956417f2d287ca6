/*
 * Provides the static connection constants and metadata markup fragments shared by every Gmail
 * operation. Each operation class derives from GmailSettings, so its Execute reads ImapHost and
 * ImapPort, and its GetDescription joins GmailNamespace, SslSchema and UidModeSchema with its own
 * inputs and outputs. The class adds no behavior of its own. Through its GmailConnectorBase parent
 * it passes on the connection field and the result helpers that Execute relies on.
 */
namespace GmailConnector
{
	using System;
	using System.Runtime;
	using System.Security;
	using System.Threading;

	using System.Resources;

	internal class GmailSettings : GmailConnectorBase
	{

		public static int SelectMode = 1;
		public static int UpdateMode = 2;
		public static string SmtpHost = "smtp.gmail.com";
		public static int SmtpPort = 587; // STARTTLS
		/// <summary>
		/// Port 993 is the standard port for IMAP over implicit TLS. Every operation pairs it with
		/// ImapHost when setting up its ImapConnector.
		/// </summary>
		public static string ImapHost = "imap.gmail.com";
		public static int ImapPort = 993;
		public static string GmailNamespace = "<ns prefix='ggl' name='http://www.schemas.example/ns?GmailOps/v1/' />";
		/// <summary>
		/// The base class reads several of these inputs back: ValidateCertificate takes sslcert and
		/// logfile from the context, and AddLog reads showlog to decide whether to emit log#
		/// entries. A sslcert of TRUSTED in any case, or an empty one, keeps the acceptance result
		/// passed in, while '*' accepts any certificate. Other values are compared against the
		/// server certificate, including as an RSA public key or a PEM certificate. AddErrors
		/// writes the error# outputs, and AddSslInfo writes the ssl:* outputs.
		/// </summary>
		public static string SslSchema = "<ns prefix='ssl' name='http://www.schemas.example/ns?ssl/' />" +
				"<input name=email            source=google_email desc='The user&apos;s Gmail account.' required='true' />" +
			  	"<input name=password         source=google_password desc='The user&apos;s Gmail password.' />" +
            	"<input name=keepalive        desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>" +
            	"<input name=OAuthAccessToken desc='The OAuth access token obtained from Google.' />" +
            	
            	"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
            	"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
            	"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
            	"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
            	"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
            	"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
            	"<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>" +
            	"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
				
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
				
				"<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>" +
				"<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />" +
				"<output name=ssl:subject         desc='The subject of the SSL certificate.' />" +
				"<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>" +
				"<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>" +
				"<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />" +
				"<output name=ssl:publickey        desc='The public key of the certificate.'/>" +
				"<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>" +
				"<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>" +
				"<output name=ssl:subject          desc='The subject of the SSL certificate.' />" +
				"<output name=error#              desc='List of any non-fatal errors encountered during the operation.'/>";
		/// <summary>
		/// This is appended only by the operations that address a single message by id: adding
		/// labels, deleting labels, deleting a message and getting a message. The mailbox-level
		/// operations leave it out.
		/// </summary>
		public static string UidModeSchema = "<input name=uidmode             desc='If true, permanent message id-s are used instead of the default temporary ids.' default='FALSE' values='FALSE,TRUE' />";
		
	}
}
