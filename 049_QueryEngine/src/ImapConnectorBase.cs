/*
 * Holds what the IMAP commands share: a static validator for the connection inputs and schema text
 * that describes those inputs and outputs. Each command calls ValidateParameters before it creates
 * an ImapRequestHandler, so a bad request fails with a TimeParseException naming the input before
 * any connection work starts. The schema strings are static text, and nothing in this class parses
 * them.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// Used through its static members: commands that derive from it still call
	/// ImapConnectorBase.ValidateParameters explicitly, and the schema fields are protected
	/// internal.
	/// </summary>
	internal class ImapConnectorBase
	{
		/// <summary>
		/// Required inputs are checked in the order server, port, email, password, so only the
		/// first missing one is reported. The enumerated inputs that follow may be left empty; a
		/// value that is set must match one of the listed values, or a TimeParseException names the
		/// allowed set. For example, sslmode=IMPLICIT passes and sslmode=TLS throws.
		/// </summary>
		public static void ValidateParameters(RequestContext2 p_Get)
		{
			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("server")))
			{
				throw new TimeParseException("server is required");
			}

			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("port")))
			{
				throw new TimeParseException("port is required");
			}
			
			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("email")))
			{
				throw new TimeParseException("Email is required");
			}
			
			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("password")))
			{
				throw new TimeParseException("password is required");
			}
			
			// keepalive, showlog and showsslstatus accept only TRUE or FALSE; an empty value skips
			// the check entirely.
			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("keepalive"))== false && StringUtil.IsEqual(p_Get.GetInput("keepalive"), "TRUE") == false && StringUtil.IsEqual(p_Get.GetInput("keepalive"), "FALSE")== false)
			{
				throw new TimeParseException("Keepalive should be set to one of these values: TRUE,FALSE");
			}
			 
			// firewall_type is checked even when no firewall_server is given, because only the
			// spelling of the value is validated here.
			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("firewall_type")) == false && StringUtil.IsEqual(p_Get.GetInput("firewall_type"), "NONE") == false && StringUtil.IsEqual(p_Get.GetInput("firewall_type"), "TUNNEL") == false && StringUtil.IsEqual(p_Get.GetInput("firewall_type"), "SOCKS4") == false && StringUtil.IsEqual(p_Get.GetInput("firewall_type"), "SOCKS5") == false)
			{
				throw new TimeParseException("FirewallType should be set to one of these values: NONE, TUNNEL, SOCKS4, SOCKS5");
			}

			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("showlog"))== false && StringUtil.IsEqual(p_Get.GetInput("showlog"), "TRUE") == false && StringUtil.IsEqual(p_Get.GetInput("showlog"), "FALSE") == false)
			{
				throw new TimeParseException("Showlog should be set to one of these values: TRUE,FALSE");
			}

			// sslmode has four accepted values, the same set listed for it in ImapSchemaXml.
			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("sslmode")) == false && StringUtil.IsEqual(p_Get.GetInput("sslmode"), "NONE") == false && StringUtil.IsEqual(p_Get.GetInput("sslmode"), "IMPLICIT") == false && StringUtil.IsEqual(p_Get.GetInput("sslmode"), "EXPLICIT") == false && StringUtil.IsEqual(p_Get.GetInput("sslmode"), "AUTO") == false)
			{
				throw new TimeParseException("sslmode should be set to one of these values: NONE,IMPLICIT,EXPLICIT,AUTO");
			}

			if (StringUtil.IsNullOrEmpty(p_Get.GetInput("showsslstatus")) == false && StringUtil.IsEqual(p_Get.GetInput("showsslstatus"), "TRUE") == false && StringUtil.IsEqual(p_Get.GetInput("showsslstatus"), "FALSE") == false)
			{
				throw new TimeParseException("showsslstatus should be set to one of these values: TRUE,FALSE");
			}
		}

		/// <summary>
		/// Describes the IMAP inputs and outputs as attribute-style markup. Each input element
		/// carries a name and a description, and optionally a source, a default and allowed values.
		/// The output elements cover the log and the ssl: certificate details.
		/// </summary>
		protected internal static String ImapSchemaXml = "<input name=server source=imap_server desc='The host name or IP address of the IMAP server to connect to.' required=true/><input name=port source=imap_port desc='The port number that the server is listening on.' default='143'/><input name=email source=imap_user desc='The user&apos;s email account.' required='true'/><input name=password source=imap_password desc='The user&apos;s email password.' required='true'/><input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
		/// <summary>
		/// Kept apart from ImapSchemaXml; it describes only the uidmode input, whose default is
		/// FALSE.
		/// </summary>
		protected internal static String UidModeSchemaXml = "<input name=uidmode             desc='If true, permanent message id-s are used instead of the default temporary ids.' default='FALSE' />";
		protected internal static String ProtocolName = "imap";
	}
}
