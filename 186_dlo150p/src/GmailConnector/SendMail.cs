/*
 * Describes and runs the operation that sends one email through the Gmail SMTP host. Execute
 * rejects GAE, then creates an SmtpSession and configures it from request inputs in a fixed
 * sequence. The order is connection settings, an optional firewall, header codes, account
 * credentials, recipients and sender, body, and then attachments. Send is called only after all of
 * these. The session's message ID becomes the messageid output and a success line is written. The
 * finally block closes the session whenever it was opened, including when any step throws.
 */
using System;
using System.IO;

namespace GmailConnector
{
	/// <summary>
	/// The MailSend function allows clients to compose and send mail messages. A From, and "To" email address; a Subject, and a mail body must be supplied.
	/// </summary>
	internal class SendMail: GmailSettings, IOperation
	{
		#region Implementation of IOperation

    /// <summary>
    /// <para>Returns a string containing the entire description of this operation.</para>
    /// </summary>
    /// <returns> string</returns>
    public string GetDescription()
    {
      DescriptionBuilder sb = new DescriptionBuilder();

      sb.Append("<rsb:info desc='");
      sb.Append("Sends an email message.");
      sb.Append("'>");

      sb.Append(GmailSettings.GmailNamespace);
      sb.Append(GmailSettings.SslSchema);

      sb.Append(GmailSettings.UidModeSchema);

      sb.Append("<input name=from            desc='The email address of the sender.' />");
      sb.Append("<input name=to              desc='A comma separated list of addresses for destinations.' required=true/>");
      sb.Append("<input name=subject         desc='The subject of the mail message.' required=true/>");
      sb.Append("<input name=text            desc='The text body of the message to be sent (automatically set if html input is specified).' default=''/>");
      sb.Append("<input name=html            desc='The HTML body of the message to be sent.' default=''/>");
      sb.Append("<input name=attachment#     desc='File(s) to attach to the message.' default=''/>");
      // attachmentData# pairs with attachment# by index: the attachment entry at the same index
      // supplies the file name for the decoded bytes.
      sb.Append("<input name=attachmentData# desc='Base64 encoded file data to attach to the message. (Must specify filename in attachment.)' default=''/>");
      sb.Append("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
      sb.Append("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
      sb.Append("<input name=importance      desc='Importance of the mail message.' values='UNSPECIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
      sb.Append("<input name=priority        desc='Priority of the mail message.' values='UNSPECIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
      sb.Append("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
      sb.Append("<input name=deliverynotification    desc='Email address to send a delivery notification to.' />");
      sb.Append("<input name=readreceipt             desc='Email address to send a read receipt to.' />");
      // localhost and useipv6, like the timeout, recordtofile and firewall inputs read in Execute,
      // shape the SMTP connection rather than the message.
      sb.Append("<input name=localhost       desc='The name of the local host or user-assigned IP interface through which connections are initiated or accepted. Potentially useful on servers with multiple network interfaces.' />");
      sb.Append("<input name=useipv6         desc='Whether or not to use IPv6.' values='FALSE,TRUE' default='FALSE' />");
      sb.Append("<input name=charset         desc='The charset of this message to send.' default='UTF-8' />");

      sb.Append("<output name=messageid      desc='The ID for the message as returned from the server.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }
    /// <summary>
    /// <para>Send the mail message.</para>
    /// </summary>
    /// <param name="request">The request context.</param>
    public void Execute(IRequestContext request)
		{
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailSend", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.
			
			// smtp starts as null so the finally block can tell whether a session was ever created
			// before trying to close it.
			SmtpSession smtp = null;
			try 
			{
				// initialize SMTP mail client and process inputs.
				smtp = new SmtpSession();
				// Update mode, host and port come from GmailSettings, not from inputs, so every
				// send goes to the same configured SMTP server.
				smtp.SetUpdateMode(GmailSettings.UpdateMode);
				smtp.SetMailServer(GmailSettings.SmtpHost);
				smtp.SetMailPort(GmailSettings.SmtpPort);

				var localhost = request.GetRSBInput("localhost");
				if(!OperationHelper.IsNullOrWhiteSpace(localhost))
					smtp.SetLocalHost(localhost);
				var timeout = request.GetRSBInput("timeout");
				// timeout is parsed with Int32.Parse, so a non-numeric value throws
				// FormatException here, still passing through the finally block.
				if(!OperationHelper.IsNullOrWhiteSpace(timeout))
					smtp.SetTimeout(Int32.Parse(timeout));

				var recordtofile = request.GetRSBInput("recordtofile");
				if(!OperationHelper.IsNullOrWhiteSpace(recordtofile))
					smtp.SetCommand("RecordToFile=\"" + recordtofile + "\"");

				// Firewall settings apply only when firewall_server is non-blank. Port, user and
				// type are then each optional, and a password is set only when a user was also
				// given.
				if(!OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("firewall_server")))
				{
					smtp.SetFirewall();
					smtp.SetFirewallServer(request.GetRSBInput("firewall_server"));

					if(!OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("firewall_port")))
						smtp.SetFirewallPort(Int32.Parse(request.GetRSBInput("firewall_port")));
					if(!OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("firewall_user")))
					{
						smtp.SetFirewallUser(request.GetRSBInput("firewall_user"));
						if(!OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("firewall_password")))
							smtp.SetFirewallPassword(request.GetRSBInput("firewall_password"));
					}

					// firewall_type is matched case-insensitively: none is 0, tunnel 1, socks4 2
					// and socks5 3; any other word leaves the type unset.
					string firewallType = request.GetRSBInput("firewall_type").ToLower();
					if(firewallType.Equals("none"))
						smtp.SetFirewallType(0);
					else if(firewallType.Equals("tunnel"))
						smtp.SetFirewallType(1);
					else if(firewallType.Equals("socks4"))
						smtp.SetFirewallType(2);
					else if(firewallType.Equals("socks5"))
						smtp.SetFirewallType(3);
				}

				// The bool is formatted with ToString, so the command reads UseIPv6=True or
				// UseIPv6=False.
				smtp.SetCommand("UseIPv6=" + IntParser.ToBoolean(request.GetRSBInput("useipv6")));

				// Importance words are matched case-insensitively to codes: unspecified 0, high 1,
				// normal 2, low 3. The codes follow this order, not the order of the declared
				// values list, and an unlisted word skips the setter entirely.
				if(request.GetRSBInput("importance").ToLower().Equals("unspecified"))
					smtp.SetImportance(0);
				else if(request.GetRSBInput("importance").ToLower().Equals("high"))
					smtp.SetImportance(1);
				else if(request.GetRSBInput("importance").ToLower().Equals("normal"))
					smtp.SetImportance(2);
				else if(request.GetRSBInput("importance").ToLower().Equals("low"))
					smtp.SetImportance(3);

				// Priority is matched the same way: unspecified 0, normal 1, urgent 2, nonurgent
				// 3. For example, URGENT becomes 2.
				if(request.GetRSBInput("priority").ToLower().Equals("unspecified"))
					smtp.SetPriority(0);
				else if(request.GetRSBInput("priority").ToLower().Equals("normal"))
					smtp.SetPriority(1);
				else if(request.GetRSBInput("priority").ToLower().Equals("urgent"))
					smtp.SetPriority(2);
				else if(request.GetRSBInput("priority").ToLower().Equals("nonurgent"))
					smtp.SetPriority(3);

				// Sensitivity codes are unspecified 0, personal 1, private 2 and
				// companyconfidential 3; any other word leaves sensitivity unset.
				if(request.GetRSBInput("sensitivity").ToLower().Equals("unspecified"))
					smtp.SetSensitivity(0);
				else if(request.GetRSBInput("sensitivity").ToLower().Equals("personal"))
					smtp.SetSensitivity(1);
				else if(request.GetRSBInput("sensitivity").ToLower().Equals("private"))
					smtp.SetSensitivity(2);
				else if(request.GetRSBInput("sensitivity").ToLower().Equals("companyconfidential"))
					smtp.SetSensitivity(3);

				var notification = request.GetRSBInput("deliverynotification");
				if(!OperationHelper.IsNullOrWhiteSpace(notification))
					smtp.SetDeliveryNotification(notification);

				// Unlike deliverynotification, readreceipt is passed to the session without a
				// blank check.
				smtp.SetReadReceipt(request.GetRSBInput("readreceipt"));

				// set email/account info, common to all protocols.
				if(!OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("email"))) 
				{
					// The password is applied only inside this email branch, so a password given
					// without an email is ignored.
					smtp.SetMailBox(request.GetRSBInput("email"));
					String pwd = request.GetRSBInput("password");
					if(!OperationHelper.IsNullOrWhiteSpace(pwd))
						smtp.SetPassword(pwd);
				}

				var cc = request.GetRSBInput("cc");
				if(!OperationHelper.IsNullOrWhiteSpace(cc))
					smtp.SetCC(cc);
				var bcc = request.GetRSBInput("bcc");
				if(!OperationHelper.IsNullOrWhiteSpace(bcc))
					smtp.SetBCC(bcc);
				
				// use the login email as sender when no sender is specified.
				if(OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("from")))
					smtp.SetFrom(request.GetRSBInput("email"));
				else
					smtp.SetFrom(request.GetRSBInput("from"));

				// A blank to or subject leaves that session field unset here rather than failing.
				var to = request.GetRSBInput("to");
				if(!OperationHelper.IsNullOrWhiteSpace(to))
					smtp.SetTo(to);
				var subject = request.GetRSBInput("subject");
				if(!OperationHelper.IsNullOrWhiteSpace(subject))
					smtp.SetSubject(subject);

				var charset = request.GetRSBInput("charset");
				// The description defaults charset to UTF-8; a blank value means no Charset
				// command is sent at all.
				if(!OperationHelper.IsNullOrWhiteSpace(charset))
					smtp.SetCommand("Charset=" + charset);

				var text = request.GetRSBInput("text");
				var html = request.GetRSBInput("html");
				// html wins when both bodies are given, and text is used only when html is blank.
				// With both blank the call throws before any attachment is read or any mail is
				// sent.
				if(!OperationHelper.IsNullOrWhiteSpace(html))
					smtp.SetHTML(html);
				else if(!OperationHelper.IsNullOrWhiteSpace(text))
					smtp.SetText(text);
				else
					throw GmailErrorMessages.CreateException("MailSend", "Either HTML or text must be specified.", new object[0]);

				// attach each file, or the decoded data when attachment data is given.
				for(int attCnt = 0; attCnt < request.GetRSBInputCount("attachment"); attCnt++)
				{
					// The loop runs once per attachment entry, so attachmentdata entries beyond
					// the count of attachment entries are never read. strFile starts true on every
					// pass, meaning the attachment value is treated as a file path.
					Stream s = null;
					bool strFile = true;
					String attachdata = "";
					String attachments = "";

					// Example: attachment 0 is report.pdf with blank attachmentdata 0, so
					// report.pdf is resolved through GetFilePath and the file is attached. If
					// attachmentdata 0 is set, its base64 text is decoded into a ByteArrayStream
					// and attached under the name report.pdf without reading any file.
					if(!OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("attachmentdata", attCnt)))
					{
						attachdata = request.GetRSBInput("attachmentdata", attCnt);
						strFile = false;
					}
					if(!OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("attachment", attCnt)))
					{
						attachments = request.GetRSBInput("attachment", attCnt);
					}
					try
					{
						if(strFile)
							smtp.AddAttachment(request.GetFilePath(request.GetRSBInput("attachment", attCnt)));
						else
						{
							s = new ByteArrayStream(OperationHelper.Base64DecToBytes(attachdata));
							smtp.AddAttachment(attachments, s);
						}
					}
					catch(Exception e)
					{
						// Any failure in resolving, decoding or attaching is rethrown as a
						// MailSend error carrying the original exception text, and it stops the
						// whole send.
						throw GmailErrorMessages.CreateException("MailSend", "Error loading attachment", new object[] { e.ToString() });
					}
				}

				// send the message.
				smtp.Send();

        // messageid is always set, falling back to an empty string when the session reports no ID.
        request.SetRSBOutput("messageid", smtp.LastMessageID() ?? "");

        // This success line is reached only after Send returns, so a failed send never writes it.
        WriteValue("Email to " + request.GetRSBInput("to") + " with subject '" + request.GetRSBInput("subject") + "' sent successfully.", null);
			}
			finally 
			{
				// Close is called only when a session exists and reports itself open, so a failure
				// during setup, before any connection, skips it.
				if(smtp != null && smtp.Opened())
					smtp.Close();
			}
		}
		#endregion
	}
}
