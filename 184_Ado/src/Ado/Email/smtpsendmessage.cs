/*
 * Sends one email message. Execute reads each setting from the ScriptRunner context by key and
 * applies it to a new SmtpClientSession in a fixed order: connection and firewall, message flags,
 * authentication, addresses, headers, body, attachments and inline images. It then either calls S
 * or sets KeepQueue with the queue directory, and passes the message id to Vl. Describe returns
 * the rsb:info markup for these inputs and outputs. Execute sets afg and logger first, because
 * GetSslStartMode reads afg and WriteLog does nothing until both are set.
 */
using System;
using System.IO;
namespace Ado.Email {
	internal partial class SmtpSendMessage : MailCommandProvider ,  IMailCommand , ISmtpLogSink , ISmtpProgressSink {
		/// <summary>
		/// Assigned in Execute from the "logger" entry; WriteLog checks it for null, so calls made
		/// before Execute sets it are dropped.
		/// </summary>
		private ILogger logger;
		/// <summary>
		/// Passes each markup fragment to SqlBuilder.Ra in order and returns the builder's
		/// ToString(). Execute reads several of the # keys, such as attachment and header:name, by
		/// index.
		/// </summary>
		public virtual string Describe() {
			SqlBuilder info = new SqlBuilder();
			info.Ra("<rsb:info desc='Sends an email message.'>");
			//smtp
			info.Ra(ProtocolText.q("smtp"));
			info.Ra("<input name=keepalive desc='Indicates whether the underlying SMTP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>" +
			     "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
			     "<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />" +
			     "<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />" +
			     "<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />" +
			     "<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />" +
			     "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
			     "<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />" +
			     "<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>" +
			     "<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>" +
			     "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
			     "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
			     "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />" +
			     "<output name=ssl:subject         desc='The subject of the SSL certificate.' />" +
			     "<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>" +
			     "<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>" +
			     "<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />" +
			     "<output name=ssl:publickey        desc='The public key of the certificate.'/>" +
			     "<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>" +
			     "<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>" +
			     "<output name=ssl:subject          desc='The subject of the SSL certificate.' />");
			info.Ra("<input name=smtpserver source=smtp_server desc='Host name or IP address of the SMTP server.'/>" +
			     "<input name=smtpport   source=smtp_port desc='The port number that the server is listening on.' default='25'/>" +
			     "<input name=user       source=smtp_user desc='The username to present during authentication.'/>" +
			     "<input name=password   source=smtp_password desc='The password to present during authentication.'/>");
			info.Ra("<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
			     "<input name=header:value#           desc='The value for each custom header to pass with the request.' />");
			info.Ra("<input name=uidmode         desc='If true, will return the unique server ID for the email message.  If false, returns the id of the message over the lifetime of the connection.' default='FALSE' />");
			info.Ra("<input name=from            desc='The email address of the sender.' />");
			info.Ra("<input name=to              desc='A comma separated list of addresses for destinations.' required=true/>");
			info.Ra("<input name=subject         desc='The subject of the mail message.' required=true/>");
			info.Ra("<input name=text            desc='The text body of the message to be sent (automatically set if html input is specified).' default=''/>");
			info.Ra("<input name=html            desc='The HTML body of the message to be sent.' default=''/>");
			info.Ra("<input name=attachment#     desc='File(s) to attach to the message.' default=''/>");
			info.Ra("<input name=attachmentname# desc='The attachment name(s).' default=''/>");
			info.Ra("<input name=attachmentData# desc='Base64 encoded file data to attach to the message. (Must specify filename in attachment.)' default=''/>");
			info.Ra("<input name=inlineimagename# desc='The inline image name(s)' default=''/>");
			info.Ra("<input name=inlineimageData# desc='' default=''/>");
			info.Ra("<input name=inlineimage# desc='A semicolon-separated list of the inline image identifiers (cids) to be included in the message.' default=''/>");
			info.Ra("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
			info.Ra("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
			info.Ra("<input name=importance      desc='Importance of the mail message.' values='UNSPECIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
			info.Ra("<input name=priority        desc='Priority of the mail message.' values='UNSPECIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
			info.Ra("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
			info.Ra("<input name=deliverynotification    desc='Email address to send a delivery notification to.' />");
			info.Ra("<input name=readreceipt             desc='Email address to send a read receipt to.' />");
			info.Ra("<input name=localhost       desc='The name of the local host or user-assigned IP interface through which connections are initiated or accepted. Potentially useful on servers with multiple network interfaces.' />");
			info.Ra("<input name=useipv6         desc='Whether or not to use IPv6.' values='FALSE,TRUE' default='FALSE' />");
			info.Ra("<input name=charset         desc='The charset of this message to send.' default='UTF-8' />");
			info.Ra("<input name=queueDir        desc='The location on disk where the message will be written before sending.' />");
			info.Ra("<output name=messageid      desc='The ID for the message as returned from the server.' />");
			// Execute also reads keys that this markup does not list, such as server,
			// recordtofile, authmechanism, OAuthAccessToken and email.
			info.Ra("</rsb:info>");
			string description = info.ToString();
			return description;
		}
		/// <summary>
		/// Settings applied later can supersede earlier ones on the same session. For example, an
		/// OAuth access token sets the mechanism to 7 after authmechanism has been handled, and
		/// html is chosen over text for the body.
		/// </summary>
		public void Execute(ScriptRunner context) {
			// afg must be set here because GetSslStartMode, called a few lines down, reads it.
			afg = context;
			SmtpClientSession session = null;
			logger = (ILogger)afg.aR("logger");
			try {
				// Created inside the try, so if the constructor throws, session stays null and the
				// finally block skips its cleanup.
				session = new SmtpClientSession((ISmtpLogSink)this);
				session.ql(GetSslStartMode());
				string server = afg.aW("");
				if (StringUtil2.DZ(server)) {
					server = afg.aW("server");
				}
				// If the DZ check still holds for server after the second lookup, an
				// ImapCommandException is thrown before any further session setup.
				if (StringUtil2.DZ(server)) {
					throw new ImapCommandException("The attribute smtpserver is required by smtpSendMessage.");
				}
				session.a(server);
				session.E((int)ParseHelper.b(context.aW("")));
				string localHost = context.aW("localhost");
				if (!StringUtil2.DZ(localHost)) {
					session.m(localHost);
				}
				string timeout = context.aW("timeout");
				if (!StringUtil2.DZ(timeout)) {
					// int.Parse throws FormatException for a non-numeric timeout, and that
					// exception leaves Execute through the finally block.
					session.qO(int.Parse(timeout));
				}
				session.qy("UseTempFile=false");
				string recFile = context.aW("recordtofile");
				if (!StringUtil2.DZ(recFile)) {
					session.qy("RecordToFile=\"" + recFile + "\"");
				}
				// The whole firewall block runs only when the DZ check on firewall_server is
				// false. Inside it the port and user are optional, and the password is applied
				// only together with a user.
				if (!StringUtil2.DZ(context.aW("firewall_server"))) {
					session.Q();
					session.O(context.aW("firewall_server"));
					string firewallPort = context.aW("firewall_port");
					if (!StringUtil2.DZ(firewallPort)) {
						session.y(int.Parse(firewallPort));
					}
					if (!StringUtil2.DZ(context.aW("firewall_user"))) {
						session.U(context.aW("firewall_user"));
						string firewallPassword = context.aW("firewall_password");
						if (!StringUtil2.DZ(firewallPassword)) {
							session.C(firewallPassword);
						}
					}
					// After lower-casing, "SOCKS5" passes 3 to H; text matching none of the four
					// names leaves H uncalled.
					string firewallType = context.aW("firewall_type").ToLower();
					if (firewallType.Equals("none")) {
						session.H(0);
					} else if (firewallType.Equals("tunnel")) {
						session.H(1);
					} else if (firewallType.Equals("socks4")) {
						session.H(2);
					} else if (firewallType.Equals("socks5")) {
						session.H(3);
					}
				}
				session.qy("UseIPv6=" + ParseHelper.q(context.aW("useipv6")));
				// Importance maps unspecified to 0, high to 1, normal to 2 and low to 3, which is
				// the reverse of the LOW,NORMAL,HIGH order in Describe; an unmatched value leaves
				// B uncalled.
				if (context.aW("importance").ToLower().Equals("unspecified")) {
					session.B(0);
				} else if (context.aW("importance").ToLower().Equals("high")) {
					session.B(1);
				} else if (context.aW("importance").ToLower().Equals("normal")) {
					session.B(2);
				} else if (context.aW("importance").ToLower().Equals("low")) {
					session.B(3);
				}
				// Priority has its own order: normal is 1, urgent 2 and nonurgent 3, unlike the
				// NONURGENT,NORMAL,URGENT order listed in Describe.
				if (context.aW("priority").ToLower().Equals("unspecified")) {
					session.qq(0);
				} else if (context.aW("priority").ToLower().Equals("normal")) {
					session.qq(1);
				} else if (context.aW("priority").ToLower().Equals("urgent")) {
					session.qq(2);
				} else if (context.aW("priority").ToLower().Equals("nonurgent")) {
					session.qq(3);
				}
				// Sensitivity numbers follow the Describe order: unspecified 0, personal 1,
				// private 2, companyconfidential 3.
				if (context.aW("sensitivity").ToLower().Equals("unspecified")) {
					session.qr(0);
				} else if (context.aW("sensitivity").ToLower().Equals("personal")) {
					session.qr(1);
				} else if (context.aW("sensitivity").ToLower().Equals("private")) {
					session.qr(2);
				} else if (context.aW("sensitivity").ToLower().Equals("companyconfidential")) {
					session.qr(3);
				}
				string deliveryNotification = context.aW("deliverynotification");
				if (!StringUtil2.DZ(deliveryNotification)) {
					session.x(deliveryNotification);
				}
				// Unlike deliverynotification above, readreceipt is passed to qs without a DZ
				// check.
				session.qs(context.aW("readreceipt"));
				// The password is applied only inside this block, so a password given with neither
				// email nor user never reaches qp.
				if (!StringUtil2.DZ(StringUtil2.Dn(context.aW("email"), context.aW("user")))) {
					session.qC(StringUtil2.Dn(context.aW("email"), context.aW("user")));
					string password = context.aW("password");
					if (!StringUtil2.DZ(password)) {
						session.qp(password);
					}
				}
				// The Dk checks run in this order, so the first match wins. The numbers passed
				// skip 3 and 5, and a name matching none of them leaves q uncalled.
				if (!StringUtil2.DZ(context.aW("authmechanism"))) {
					string authMech = context.aW("authmechanism");
					if (StringUtil2.Dk(authMech, "UserPassword")) {
						session.q(0);
					} else if (StringUtil2.Dk(authMech, "CRAMMD5")) {
						session.q(1);
					} else if (StringUtil2.Dk(authMech, "NTLM")) {
						session.q(2);
					} else if (StringUtil2.Dk(authMech, "SASLPlain")) {
						session.q(4);
					} else if (StringUtil2.Dk(authMech, "Kerberos")) {
						session.q(6);
					} else if (StringUtil2.Dk(authMech, "XOAUTH2")) {
						session.q(7);
					}
				}
				// Because this comes after the authmechanism block, a token both sets the Bearer
				// AuthorizationIdentity string and passes 7 to q, superseding any mechanism chosen
				// above.
				string accessToken = context.aW("OAuthAccessToken");
				if (!StringUtil2.DZ(accessToken)) {
					session.qy("AuthorizationIdentity=Bearer " + context.aW("OAuthAccessToken"));
					session.q(7);
				}
				string cc = context.aW("cc");
				if (!StringUtil2.DZ(cc)) {
					session.r(cc);
				}
				string bcc = context.aW("bcc");
				if (!StringUtil2.DZ(bcc)) {
					session.s(bcc);
				}
				// The sender falls back to the user value when the DZ check on from holds; that
				// same user value also feeds the Dn combination used for authentication.
				if (StringUtil2.DZ(context.aW("from"))) {
					session.n(context.aW("user"));
				} else {
					session.n(context.aW("from"));
				}
				string to = context.aW("to");
				if (!StringUtil2.DZ(to)) {
					session.qV(to);
				}
				string subject = context.aW("subject");
				if (!StringUtil2.DZ(subject)) {
					session.qH(subject);
				}
				string charset = context.aW("charset");
				if (!StringUtil2.DZ(charset)) {
					session.qy("Charset=" + charset);
				}
				// Entries in either attachmentname or inlineimagename set the same
				// OverrideFilename=True string; when both lists have entries it is set twice.
				if (context.ax("attachmentname") > 0) {
					session.qy("OverrideFilename=True");
				}
				if (context.ax("inlineimagename") > 0) {
					session.qy("OverrideFilename=True");
				}
				// JoinPairs runs here, before the body and attachments, so mismatched header name
				// and value counts stop Execute before any file is loaded.
				session.W(BuildHeaders(context));
				string text = context.aW("text");
				// Z(false) is called before the body is chosen. html takes precedence, text is
				// used only when the DZ check on html holds, and with neither an
				// ImapCommandException ends Execute.
				session.Z(false);
				string html = context.aW("html");
				if (!StringUtil2.DZ(html)) {
					session.j(html);
				} else if (!StringUtil2.DZ(text)) {
					session.T(text);
				} else {
					throw new ImapCommandException("either html or text must be specified.");
				}
				// Each index chooses its source in this order. A non-DZ attachmentdata entry at
				// that index selects Base64String. Otherwise a stream under
				// stream:attachmentcontent selects Stream. Otherwise the entry is treated as a
				// file name. The stream is fetched from the same key on every pass, so several
				// attachments without data entries all pass that one stream, each under its own
				// file name.
				for (int k = 0; k < context.ax("attachment"); k++) {
					StreamValue fullBytes = (StreamValue)context.aR("stream:attachmentcontent");
					SmtpSendMessage.AttachmentSource dataType = AttachmentSource.FileNameString;
					string attachmentDataString = "";
					string fileName = context.Vk("attachment", k);

					if (!StringUtil2.DZ(context.Vk("attachmentdata", k))) {
						attachmentDataString = context.Vk("attachmentdata", k);
						dataType = AttachmentSource.Base64String;
					} else if (fullBytes != null) {
						dataType = AttachmentSource.Stream;
					}
					try {
						if (dataType == AttachmentSource.FileNameString) {
							// A true Dl result for the file name throws CompilerException with
							// code "500", which the first catch below rethrows unchanged.
							if (StringUtil2.Dl(fileName)) {
								throw new CompilerException("500", "Folders can not be attached, try to attach files.");
							}
							// The name given to S is the Dn of the attachmentname entry at the
							// same index and P(fileName); the content is context.aB(fileName).
							session.S(StringUtil2.Dn(context.Vk("attachmentname", k), StringUtil2.P(fileName)), context.aB(fileName));
						} else if (dataType == AttachmentSource.Base64String) {
							// The Base64 text goes through StringUtil2.tI and is wrapped in a
							// BinaryValue before R receives it with the file name.
							StreamValue attachmentData = new BinaryValue(StringUtil2.tI(attachmentDataString));
							session.R(fileName, attachmentData);
						} else {
							session.R(fileName, fullBytes);
						}
					}  catch(CompilerException) {
						throw;
					} catch(Exception ex) {
						throw new CompilerException("Error loading attachment", ex.ToString());
					}
				}
				// Source selection matches the attachment loop but uses inlineimage,
				// inlineimagedata and stream:inlineimagecontent. The file-name branch has no Dl
				// check, and the Base64 branch calls g and then U and W with the loop index k
				// instead of R.
				for (int k = 0; k < context.ax("inlineimage"); k++) {
					StreamValue fullBytes = (StreamValue)context.aR("stream:inlineimagecontent");
					AttachmentSource dataType = AttachmentSource.FileNameString;
					string attachmentDataString = "";
					string fileName = context.Vk("inlineimage", k);

					if (!StringUtil2.DZ(context.Vk("inlineimagedata", k))) {
						attachmentDataString = context.Vk("inlineimagedata", k);
						dataType = AttachmentSource.Base64String;
					} else if (fullBytes != null) {
						dataType = AttachmentSource.Stream;
					}
					try {
						if (dataType == AttachmentSource.FileNameString) {
							session.S(StringUtil2.Dn(context.Vk("inlineimagename", k), StringUtil2.P(fileName)), context.aB(fileName));
						} else if (dataType == AttachmentSource.Base64String) {
							session.g();
							session.U(k, fileName);
							session.W(k, StringUtil2.tI(attachmentDataString));
						} else {
							session.R(fileName, fullBytes);
						}
					} catch (Exception ex) {
						throw new CompilerException("Error loading inline image", ex.ToString());
					}
				}
				// When the DZ check on queueDir holds, S is called. Otherwise KeepQueue=True is
				// set, the directory is passed to both qD and qG, and S is not called.
				string outputDir = afg.aW("queueDir");
				if(StringUtil2.DZ(outputDir)){
					session.S();
				}else{
					session.qy("KeepQueue=True");
					session.qD(outputDir);
					session.qG(outputDir);
				}
				// A null from o() becomes an empty messageid, and QG is then called once for the
				// single result.
				context.Vl("messageid", session.o() ?? "");
				context.QG();
			} finally {
				// Runs after success and after any exception above; the null check covers a
				// constructor failure.
				if (session != null && session.H()) {
					session.R();
				}
			}
		}
		/// <summary>
		/// A port of 465 or 587 gives 0 whatever sslmode says. Otherwise explicit gives 2, implicit
		/// 1 and none 3, any other text such as AUTO gives 0, and a null sslmode gives 3. For
		/// example, port 25 with sslmode "Explicit" gives 2, while port 587 with the same setting
		/// gives 0.
		/// </summary>
		private int GetSslStartMode() {
			string sslMode = afg.aW("sslmode");
			string port = afg.aW("");
			int mode;
			if (!StringUtil2.DZ(port) && (port.Equals("465") || port.Equals("587"))) {
				mode = 0;
			} else if (sslMode != null) {
				if (sslMode.ToLower().Equals("explicit")) {
					mode = 2;
				} else if (sslMode.ToLower().Equals("implicit")) {
					mode = 1;
				} else if (sslMode.ToLower().Equals("none")) {
					mode = 3;
				} else {
					mode = 0;
				}
			} else {
				mode = 3;
			}
			return mode;
		}
		/// <summary>
		/// Number of upcoming level-0 log lines still to be replaced with "*****" after a LOGIN
		/// line; it persists across WriteLog calls on this instance.
		/// </summary>
		private int loginLinesToMask = 0;
		/// <summary>
		/// Masking applies only to level 0. A line containing LOGIN becomes "LOGIN *****" and the
		/// next two level-0 lines become "*****"; a further LOGIN line during masking resets the
		/// count to 2. Level 2 goes to logger.x with LogLevel.tD, and other levels use
		/// GetLogCategory. Any exception from logging is caught and discarded, so it never ends
		/// Execute.
		/// </summary>
		public void WriteLog(int level, string message) {
			try {
				if (afg != null && logger != null) {
					if (level == 0) {
						if (message.Contains("LOGIN")) {
							message = "LOGIN *****";
							loginLinesToMask = 2;
						} else if (loginLinesToMask > 0) {
							message = "*****";
							loginLinesToMask--;
						}
					}
					if (level == 2) logger.x(2, LogLevel.tD, message);
					else logger.x(3, GetLogCategory(level), message);
				}
			} catch (Exception) {
			}
		}
		/// <summary>
		/// Progress reports are accepted and ignored.
		/// </summary>
		public void ReportProgress(int kind, long count, int percent, byte[] data) {
			return;
		}



		private static string BuildHeaders(ScriptRunner context) {
			string headers = JoinPairs(context, "header:name", "header:value");
			return headers;
		}
		/// <summary>
		/// Pairs names and values by index. For names {"X-A","X-B"} and values {"1","2"} the result
		/// is "X-A: 1\r\nX-B: 2\r\n". Zero pairs give an empty string, and unequal counts throw an
		/// ImapCommandException before any pair is built.
		/// </summary>
		private static string JoinPairs(ScriptRunner context, string nameKey, string valueKey) {
			string result = "";
			var count = context.ax(nameKey);
			if (count != context.ax(valueKey)) {
				throw new ImapCommandException("You must provide the same number of parameters for " + nameKey + " and " + valueKey);
			}
			for (int index = 0; index < count; index++) {
				result += context.Vk(nameKey, index) + ": " + context.Vk(valueKey, index) + "\r\n";
			}
			return result;
		}
		/// <summary>
		/// Level 0 maps to LogLevel.DZ and every other level to tP; WriteLog handles level 2
		/// itself, so level 2 never reaches this method.
		/// </summary>
		private LogCategory GetLogCategory(int level) {
			LogCategory category;
			if (level == 0) {
				category = LogLevel.DZ;
			} else {
				category = LogLevel.tP;
			}
			return category;
		}
	}
}
