/*
 * Turns named string inputs describing an email into calls on a cy object, then either calls its b
 * method or hands it a queue directory. nM returns an XML description of the accepted inputs and
 * outputs. nc first stores the inputs in field n, because GetSslStartMode, the queueDir lookup and
 * the k logger read this.n rather than the parameter. nc then creates cy with this instance and
 * sets connection, firewall, message flags, credentials, recipients, body, headers, attachments
 * and inline images on it, in that order. The finally block calls g on the cy object whenever E
 * returns true, whether nc succeeds or throws.
 */
using System;
namespace reo200d {
	internal class ggJ : ggQ, Jd, PR, Ph {
		/// <summary>
		/// Returns a the metadata for the SendMail method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public virtual String nM() {
			// The fragments passed to RP, in order, make up the description that ToString returns
			// at the end.
			PQM metadata = new PQM();
			metadata.RP("<rsb:info desc='Sends an email message.'>");
			metadata.RP(Bf.Q("smtp"));
			metadata.RP("<input name=keepalive desc='Indicates whether the underlying SMTP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");
			metadata.RP("<input name=smtpserver source=smtp_server desc='Host name or IP address of the SMTP server.'/><input name=smtpport   source=smtp_port desc='The port number that the server is listening on.' default='25'/><input name=user       source=smtp_user desc='The username to present during authentication.'/><input name=password   source=smtp_password desc='The password to present during authentication.'/>");
			metadata.RP("<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' />");
			metadata.RP("<input name=uidmode         desc='If true, will return the unique server ID for the email message.  If false, returns the id of the message over the lifetime of the connection.' default='FALSE' />");
			metadata.RP("<input name=from            desc='The email address of the sender.' />");
			metadata.RP("<input name=to              desc='A comma separated list of addresses for destinations.' required=true/>");
			metadata.RP("<input name=subject         desc='The subject of the mail message.' required=true/>");
			metadata.RP("<input name=text            desc='The text body of the message to be sent (automatically set if html input is specified).' default=''/>");
			metadata.RP("<input name=html            desc='The HTML body of the message to be sent.' default=''/>");
			metadata.RP("<input name=attachment#     desc='File(s) to attach to the message.' default=''/>");
			metadata.RP("<input name=attachmentname# desc='The attachment name(s).' default=''/>");
			metadata.RP("<input name=attachmentData# desc='Base64 encoded file data to attach to the message. (Must specify filename in attachment.)' default=''/>");
			metadata.RP("<input name=inlineimagename# desc='The inline image name(s)' default=''/>");
			metadata.RP("<input name=inlineimageData# desc='' default=''/>");
			metadata.RP("<input name=inlineimage# desc='A semicolon-separated list of the inline image identifiers (cids) to be included in the message.' default=''/>");
			metadata.RP("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
			metadata.RP("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
			metadata.RP("<input name=importance      desc='Importance of the mail message.' values='UNSPECIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
			metadata.RP("<input name=priority        desc='Priority of the mail message.' values='UNSPECIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
			metadata.RP("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
			metadata.RP("<input name=deliverynotification    desc='Email address to send a delivery notification to.' />");
			metadata.RP("<input name=readreceipt             desc='Email address to send a read receipt to.' />");
			metadata.RP("<input name=localhost       desc='The name of the local host or user-assigned IP interface through which connections are initiated or accepted. Potentially useful on servers with multiple network interfaces.' />");
			metadata.RP("<input name=useipv6         desc='Whether or not to use IPv6.' values='FALSE,TRUE' default='FALSE' />");
			metadata.RP("<input name=charset         desc='The charset of this message to send.' default='UTF-8' />");
			metadata.RP("<input name=queueDir        desc='The location on disk where the message will be written before sending.' />");
			metadata.RP("<output name=messageid      desc='The ID for the message as returned from the server.' />");
			metadata.RP("</rsb:info>");
			String retVal = metadata.ToString();
			return retVal;
		} // End of ggJ.nM()

		/// <summary>
		/// Executes the SendMail stored procedure.
		/// </summary>
		/// <param name="p_input">The set of input parameters passed into the stored procedure (name-value pairs).</param>
		public void nc(POk p_input) {
			// This must come first: GetSslStartMode, the queueDir lookup below and k all read
			// this.n.
			n = p_input;
			// Declared outside the try so the finally block can reach it; it stays null if the
			// constructor throws, and the finally block checks for that.
			cy caS2 =null;
			try {
				caS2=new cy(this);
				// The start mode depends only on smtpport and sslmode, so it can be set before the
				// server is known.
				caS2.eO(GetSslStartMode());
				
				// smtpserver wins; the plain server input is used only when smtpserver is empty.
				// If both are empty, Bx is thrown before anything else is configured.
				string server = n.gZ("smtpserver");
				if(kf.Pf(server))
					server=n.gZ("server");
				if(kf.Pf(server))
					throw new Bx("The attribute smtpserver is required by smtpSendMessage.");
				caS2.r(server);
				caS2.s(gdQ.L(p_input.gZ("")));

				String localh = p_input.gZ("localhost");
				if (!kf.Pf(localh)) {
					caS2.A(localh);
				}
				
				// int.Parse throws on a non-numeric timeout. Because this is inside the try, the
				// finally block still runs.
				String timeout_attr = p_input.gZ("timeout");
				if (!kf.Pf(timeout_attr)) {
					caS2.et(int.Parse(timeout_attr));
				}
				
				// en takes "Name=value" option strings; the same form is used below for
				// RecordToFile, UseIPv6, Charset and the other options.
				caS2.en("UseTempFile=false");

				// The path is wrapped in double quotes, so a value with spaces reaches the option
				// as one quoted string.
				String recTemp = p_input.gZ("recordtofile");
				if (!kf.Pf(recTemp)) {
					caS2.en("RecordToFile=\"" + recTemp + "\"");
				}

				// Port, user, password and type take effect only when firewall_server is
				// non-empty; otherwise they are ignored.
				if (!kf.Pf(p_input.gZ("firewall_server"))) {
					caS2.i();
					caS2.B(p_input.gZ("firewall_server"));

					String fwPort = p_input.gZ("firewall_port");
					if (!kf.Pf(fwPort)) {
						caS2.h(int.Parse(fwPort));
					}

					// The firewall password is applied only when a firewall user is also given.
					if (!kf.Pf(p_input.gZ("firewall_user"))) {
						caS2.i(p_input.gZ("firewall_user"));

						string fwPass = p_input.gZ("firewall_password");
						if (!kf.Pf(fwPass)) {
							caS2.u(fwPass);
						}
					}

					// Mapping: none 0, tunnel 1, socks4 2, socks5 3. Any other text leaves p
					// uncalled.
					string fwType = p_input.gZ("firewall_type").ToLower();
					if (fwType.Equals("none"))
						caS2.p(0);
					else if (fwType.Equals("tunnel"))
						caS2.p(1);
					else if (fwType.Equals("socks4"))
						caS2.p(2);
					else if (fwType.Equals("socks5"))
						caS2.p(3);
}

			caS2.en ("UseIPv6=" + gdQ.F (p_input.gZ ("useipv6")));

			// check importance
			if (p_input.gZ ("importance").ToLower ().Equals ("unspecified"))
				caS2.m (0);
			else if (p_input.gZ ("importance").ToLower ().Equals ("high"))
				caS2.m (1);
			else if (p_input.gZ ("importance").ToLower ().Equals ("normal"))
				caS2.m (2);
			else if (p_input.gZ ("importance").ToLower ().Equals ("low"))
				caS2.m (3);

			// check priority
			if (p_input.gZ ("priority").ToLower ().Equals ("unspecified"))
				caS2.j (0);
			else if (p_input.gZ ("priority").ToLower ().Equals ("normal"))
				caS2.j (1);
			else if (p_input.gZ ("priority").ToLower ().Equals ("urgent"))
				caS2.j (2);
			else if (p_input.gZ ("priority").ToLower ().Equals ("nonurgent"))
				caS2.j (3);

			// check sensitivity
			if (p_input.gZ ("sensitivity").ToLower ().Equals ("unspecified"))
				caS2.ee (0);
			else if (p_input.gZ ("sensitivity").ToLower ().Equals ("personal"))
				caS2.ee (1);
			else if (p_input.gZ ("sensitivity").ToLower ().Equals ("private"))
				caS2.ee (2);
			else if (p_input.gZ ("sensitivity").ToLower ().Equals ("companyconfidential"))
				caS2.ee (3);

			// check delivery notification
			string deliveryNotify = p_input.gZ ("deliverynotification");
			// Unlike readreceipt below, which is passed on even when empty, a delivery
			// notification address is set only when non-empty.
			if (kf.Pf (deliveryNotify)is false)
				caS2.k (deliveryNotify);

			// check read receipt
			caS2.Z (p_input.gZ ("readreceipt"));

			// check user credentials
			string user_attr = p_input.gZ ("email");
			// The login name is kf.Ri of the email input and the user input. The password is
			// applied only when that result is non-empty.
			if (kf.Pf (kf.Ri (user_attr, p_input.gZ ("user")))is false) {
				caS2.ep (kf.Ri (user_attr, p_input.gZ ("user")));
				string pass_attr = p_input.gZ ("password");
				if (kf.Pf (pass_attr)is false) {
					caS2.C (pass_attr);
				}
			}
			
			// check authentication mechanism
			if (kf.Pf(p_input.gZ("authmechanism")) is false){
				string authMech = p_input.gZ("authmechanism");
				// Mapping: UserPassword 0, CRAMMD5 1, NTLM 2, SASLPlain 4, Kerberos 6, XOAUTH2 7.
				// An unmatched name leaves x uncalled.
				if (kf.RB (authMech, "UserPassword")is true)
					caS2.x (0);
				else if (kf.RB (authMech, "CRAMMD5")is true)
					caS2.x (1);
				else if (kf.RB (authMech, "NTLM")is true)
					caS2.x (2);
				else if (kf.RB (authMech, "SASLPlain")is true)
					caS2.x (4);
				else if (kf.RB (authMech, "Kerberos")is true)
					caS2.x (6);
				else if (kf.RB (authMech, "XOAUTH2")is true)
					caS2.x (7);
			}
			
			// This runs after the authmechanism block, so a token forces x(7) even if
			// authmechanism chose something else. The option value is "Bearer " followed by the
			// token.
			if (kf.Pf (p_input.gZ ("OAuthAccessToken"))is false) {
				caS2.en ("AuthorizationIdentity=Bearer " + p_input.gZ ("OAuthAccessToken"));
				caS2.x (7);
			}
			
			// check cc
			string cc = p_input.gZ ("cc");
			if (kf.Pf (cc)is false)
				caS2.O (cc);

			// check bcc
			string bcc = p_input.gZ ("bcc");
			if (kf.Pf (bcc)is false)
				caS2.e (bcc);

			// check from
			if (kf.Pf (p_input.gZ ("from"))is true) {
				// An empty from falls back to the user input itself, not to the kf.Ri result used
				// for login.
				caS2.g (p_input.gZ ("user"));
			} else {
				caS2.g (p_input.gZ ("from"));
			}

			// check to
			string to_attr = p_input.gZ ("to");
			// Empty to or subject values are simply not passed on; nothing here rejects them.
			if (kf.Pf (to_attr)is false) {
				caS2.ex (to_attr);
			}

			// check subject
			string subject_attr = p_input.gZ ("subject");
			if (kf.Pf (subject_attr)is false) {
				caS2.ek(subject_attr);
			}

			// check charset
			string cs = p_input.gZ ("charset");
			// Nothing is set when charset is empty; the UTF-8 default appears only in the nM
			// description.
			if (kf.Pf (cs)is false) {
				caS2.en ("Charset=" + cs);
			}
			// Overridefilename
			if (p_input.gX ("attachmentname") > 0) {
				// Either condition sets the same option, so having both attachment names and
				// inline image names sends it twice.
				caS2.en ("OverrideFilename=True");
			}
			if (p_input.gX ("inlineimagename") > 0) {
				caS2.en ("OverrideFilename=True");
			}

			// check write headers
			caS2.Q (GetCustomHeaders (p_input));

			// check text and html
			String text = p_input.gZ("text");
			caS2.W(false);

			String html = p_input.gZ("html");
			// html takes precedence. text is used only when html is empty, and if both are empty
			// Bx is thrown.
			if(kf.Pf(html) == false){
				caS2.d(html);
			}
			else if(kf.Pf(text) == false){
				caS2.y(text);
			} else {
				throw new Bx("either html or text must be specified.");
			}
			
			// add attachments
				for (int i = 0; i < p_input.gX ("attachment"); i++) {
					PQh stream=null;

					// add the stream for the attachments
					bool isFile = true;
					String pdfByteValue = "";
					// Entry i of attachment pairs with entry i of attachmentname and
					// attachmentdata. The loop count comes from attachment alone.
					String fileName = p_input.lf ("attachment", i);
					// Non-empty data at index i switches this entry from reading a file to using
					// the supplied data, with fileName used only as the name.
					if (kf.Pf (p_input.lf ("attachmentdata", i)) == false) {
						pdfByteValue = p_input.lf ("attachmentdata", i);
						isFile = false;
					}
					try {
						if (isFile == true) {
							// The attachment name is kf.Ri of the attachmentname entry and kf.u of
							// the file path; the content comes from p_input.Ht.
							caS2.P (kf.Ri (p_input.lf ("attachmentname", i), kf.u (fileName)), p_input.Ht (fileName));
						} else {
						// The result of kf.uK on the data string is wrapped in a PQh and attached
						// under fileName.
						stream=new PQh(kf.uK (pdfByteValue));
							caS2.C (fileName, stream);
						}
					} catch (Exception e) {
						// Any failure is rethrown as vx with the full exception text. This ends
						// the loop, leaving earlier attachments already added.
						throw new vx ("Error loading attachment", e.ToString ());
					}
				}
				
				// add inline images
				for (int i = 0; i < p_input.gX ("inlineimage"); i++) {
					bool isFile = true;
					String pdfByteValue = "";
					// Pairing works as for attachments: index i of inlineimage, inlineimagename
					// and inlineimagedata.
					String fileName = p_input.lf ("inlineimage", i);
					if (kf.Pf (p_input.lf ("inlineimagedata", i)) == false) {
						pdfByteValue = p_input.lf ("inlineimagedata", i);
						isFile = false;
					}
					try {
						if (isFile == true) {
							// A file-based inline image goes through the same P call used for file
							// attachments.
							caS2.P (kf.Ri (p_input.lf ("inlineimagename", i), kf.u (fileName)), p_input.Ht (fileName));
						} else {
							// In the data branch, S and r are keyed by the loop index i, so the
							// positions follow the order of the inlineimage entries.
							caS2.k();
							caS2.S(i, fileName);
							caS2.r(i,kf.uK (pdfByteValue));
						}
					} catch (Exception e) {
						throw new vx ("Error loading inline image", e.ToString ());
					}
				}
			
			// this.n holds the same object as p_input, assigned at the top of nc.
			String queue_attr = this.n.gZ("queueDir");
			if(kf.Pf(queue_attr))
			{
				caS2.b();
			}
			else
			{
				// A queue directory sets KeepQueue=True and then passes the same path to both eu
				// and eB.
				caS2.en("KeepQueue=True");
				caS2.eu(queue_attr);
				caS2.eB(queue_attr);
			}
			
			// A null result from C() is stored as an empty string, so the messageid output is
			// always written.
			p_input.lU("messageid", caS2.C() ?? "");

			x ("Email to " + p_input.gZ ("to") + " with subject '" + p_input.gZ ("subject") + "' sent successfully.", null);
			}
			finally {
				// This runs after success and after any exception above, including the Bx and vx
				// errors.
				if(caS2 != null && caS2.E())
					caS2.g();
			}
		} // End of ggJ.nc()

		/// <summary>
		/// Reads this.n, so it depends on nc having assigned it. Port 465 or 587, matched as exact
		/// strings, gives 0 regardless of sslmode. Otherwise explicit gives 2, implicit 1, none 3,
		/// and any other text (including AUTO or an empty string) gives 0, while a null sslmode
		/// gives 3. Example: smtpport "25" with sslmode "EXPLICIT" gives 2, and smtpport "587" with
		/// sslmode "NONE" gives 0.
		/// </summary>
		private int GetSslStartMode() {
			string scurityMode = this.n.gZ("sslmode");
			String port_attr = this.n.gZ("smtpport");
			
			//Port 465 and 587 can support SSL
			int retVal = (!kf.Pf(port_attr) && (port_attr.Equals("465") || port_attr.Equals("587"))) ? 0:-1;
			if (retVal == -1){
				if (scurityMode != null) {
					if (scurityMode.ToLower().Equals("explicit")) {
						retVal = 2;
					}
					else if(scurityMode.ToLower().Equals("implicit"))
						retVal = 1;
					else if(scurityMode.ToLower().Equals("none"))
						retVal = 3;
					else
						retVal = 0;
				}
				else
					retVal = 3;
			}
	
			return retVal;
		}

		/// <summary>
		/// Instance state shared across k calls: the number of further client lines still to be
		/// masked after a LOGIN line.
		/// </summary>
		private int loginLinesToMask = 0;

		/// <summary>
		/// Logs the communication between client and the server.
		/// </summary>
		/// <param name="p_eventType">One of the EventType constants in RSBCommand.</param>
		/// <param name="p_message">The log message.</param>
		public void k(int p_eventType, String p_message) {
			// Event types 0, 1 and 2 get a prefix; any other type is logged with no prefix.
			String caller = "";
			if(p_eventType == 0) 
				caller = "SMTP Client: ";
			else if(p_eventType == 1) 
				caller = "SMTP Server: ";
			else if(p_eventType == 2) 
				caller = "SMTP Status: ";
			
			try {
				// Calls made before nc assigns n log nothing.
				if (this.n != null) {
					String logFilePath = this.n.gZ("logfile");
					// kf.RR reads verbosity with a fallback of 0; at 0 or 1 nothing is ever
					// written.
					int v = kf.RR(this.n.gZ("verbosity"), 0);
					String connectionId = this.n.gZ("connectionid");

					// With a connection id, the prefix becomes "[Connection: id]" plus a tab,
					// followed by the original prefix.
					if (!kf.Pf(connectionId))
						caller = kf.SE("[Connection: {0}]\t{1}", connectionId, caller);

					vJ w = vJ.e(logFilePath);
					// Only client lines (type 0) are masked. A line containing LOGIN becomes
					// "LOGIN *****" and arms the counter at 2, so the next two client lines become
					// "*****"; server lines do not count down. The counter changes even when
					// nothing ends up being written.
					if (p_eventType == 0 && p_message.Contains("LOGIN")) {
						p_message = "LOGIN *****";
						loginLinesToMask = 2;
					}
					else if (p_eventType == 0 && loginLinesToMask > 0) {
						p_message = "*****";
						loginLinesToMask--;
					}

					// Verbosity 2 writes only status events; verbosity above 2 writes every event.
					// Status events are passed level 2, all others level 3. A null writer skips
					// output.
					if ((w != null) && ((v == 2 && p_eventType == 2) ||	v > 2))
						w.M(p_eventType == 2 ? 2: 3, "{0}{1}", caller, p_message);  
				}

			} catch (Exception) {
			}
		}
		
		private static string GetCustomHeaders(POk p_input) {
			string retVal = BuildHeaders(p_input, "header:name", "header:value");
			return retVal;
		}
		
		/// <summary>
		/// The name and value counts must match, or Bx is thrown. Each pair becomes "name: value"
		/// plus CRLF. For example, X-A/1 and X-B/2 give "X-A: 1\r\nX-B: 2\r\n"; with no headers the
		/// result is an empty string.
		/// </summary>
		private static string BuildHeaders(POk p_input, string name_attr, string value_attr) {
			// build list of header name/value pairs
			String headers = "";

			int nameLength = p_input.gX(name_attr);
			int valueLength = p_input.gX(value_attr);
			if (nameLength != valueLength)
				throw new Bx("You must provide the same number of parameters for " + name_attr + " and " + value_attr);

			for (int i = 0; i < nameLength; i++) {
				headers += p_input.lf(name_attr, i) + ": " + p_input.lf(value_attr, i) + "\r\n";
			}
			return headers;
		}

	} // End of class ggJ
} // End of namespace reo200d
