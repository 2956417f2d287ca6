/*
 * Sends one email built from connectionProps through an SMTPSession and describes the inputs it
 * accepts. getSchemaDefinition returns rsb:info markup that lists inputs and outputs. execute
 * stores the props, configures the session in a fixed order and then calls connect. That order is
 * SSL mode, host and port, timeout and options, firewall, message flags, addresses, body and
 * attachments. After connect it stores messageid and sets a success result, and the session is
 * disconnected in a finally block if it is still connected.
 */
using System;
using System.Text;

namespace reo150R {
  /// <summary>
  /// connectionProps is inherited state assigned at the top of execute. getSMTPOverSSLOption reads
  /// it, so that method works only after the assignment.
  /// </summary>
  internal class SMTPConnection : SMTPSchemaDefinition, ISchemaDefinition, ISMTPEvents {
    public SMTPConnection() {
    }

    /// <summary>
    /// Apart from the connection definition that DefinitionUtil supplies for 'smtp', the returned
    /// text is constant, so every call gives the same string.
    /// </summary>
    public string getSchemaDefinition() {
      StringBuilder sb0 = new StringBuilder();
      sb0.Append("<rsb:info desc='Sends an email message.'>");
      sb0.Append(DefinitionUtil.getConnectionDef("smtp"));
      sb0.Append("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");
      sb0.Append("<input name=smtpserver source=pop_server desc='Host name or IP address of the POP server.' required=true/><input name=smtpport   source=pop_port desc='The port number that the server is listening on.' default='110'/><input name=user       source=pop_user desc='The username to present during authentication.' required=true/><input name=password   source=pop_password desc='The password to present during authentication.' required=true/>");
      sb0.Append("<input name=uidmode         desc='If true, will return the unique server ID for the email message.  If false, returns the id of the message over the lifetime of the connection.' default='FALSE' />");
      sb0.Append("<input name=from            desc='The email address of the sender.' />");
      sb0.Append("<input name=to              desc='A comma separated list of addresses for destinations.' required=true/>");
      sb0.Append("<input name=subject         desc='The subject of the mail message.' required=true/>");
      sb0.Append("<input name=text            desc='The text body of the message to be sent (automatically set if html input is specified).' default=''/>");
      sb0.Append("<input name=html            desc='The HTML body of the message to be sent.' default=''/>");
      sb0.Append("<input name=attachment#     desc='File(s) to attach to the message.' default=''/>");
      sb0.Append("<input name=attachmentData# desc='Base64 encoded file data to attach to the message. (Must specify filename in attachment.)' default=''/>");
      sb0.Append("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
      sb0.Append("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
      sb0.Append("<input name=importance      desc='Importance of the mail message.' values='UNSPECIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
      sb0.Append("<input name=priority        desc='Priority of the mail message.' values='UNSPECIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
      sb0.Append("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
      sb0.Append("<input name=deliverynotification    desc='Email address to send a delivery notification to.' />");
      sb0.Append("<input name=readreceipt             desc='Email address to send a read receipt to.' />");
      sb0.Append("<input name=localhost       desc='The name of the local host or user-assigned IP interface through which connections are initiated or accepted. Potentially useful on servers with multiple network interfaces.' />");
      sb0.Append("<input name=useipv6         desc='Whether or not to use IPv6.' values='FALSE,TRUE' default='FALSE' />");
      sb0.Append("<input name=charset         desc='The charset of this message to send.' default='UTF-8' />");
      sb0.Append("<output name=messageid      desc='The ID for the message as returned from the server.' />");
      sb0.Append("</rsb:info>");
      return sb0.ToString();
    }

    /// <summary>
    /// Every setting and attachment is applied before connect, and messageid is read only after
    /// connect returns. Missing html and text, or an attachment that fails to load, throws before
    /// connect is reached.
    /// </summary>
    public void execute(props connectionProps) {
      base.connectionProps = connectionProps;
      SMTPSession client = null;
      try {
        client = new SMTPSession(this); 
        // The SSL mode depends on both the port and sslmode values; getSMTPOverSSLOption explains
        // how they combine.
        client.setSMTPSSLMode(getSMTPOverSSLOption());
        client.setSMTPHost(connectionProps.getProp(""));
        client.setSMTPPort(Convert.ToInt32(connectionProps.getProp("")));
        String localhost = connectionProps.getProp("localhost");
        if (!DataFunctions.isEmpty(localhost)) {
          client.setLocalHost(localhost);
        }
        // timeout is applied only when it is given, and int.Parse throws if it is not an integer.
        String timeout = connectionProps.getProp("timeout");
        if (!DataFunctions.isEmpty(timeout)) {
          client.setTimeout(int.Parse(timeout));
        }
        client.setOptions("UseTempFile=false");
        String recordtofilevalue = connectionProps.getProp("recordtofile");
        if (!DataFunctions.isEmpty(recordtofilevalue)) {
          client.setOptions("RecordToFile=\"" + recordtofilevalue + "\"");
        }

        // Applies only when firewall_server is given. firewall_password is used only together with
        // firewall_user, and an unknown firewall_type leaves the type unset.
        if (!DataFunctions.isEmpty(connectionProps.getProp("firewall_server"))) {
          client.useFirewall();
          client.setFirewallServer(connectionProps.getProp("firewall_server"));
          String firewallport = connectionProps.getProp("firewall_port");
          if (!DataFunctions.isEmpty(firewallport)) {
            client.setFirewallPort(int.Parse(firewallport));
          }
          if (!DataFunctions.isEmpty(connectionProps.getProp("firewall_user"))) {
            client.setFirewallUsername(connectionProps.getProp("firewall_user"));
            String firewallpassword = connectionProps.getProp("firewall_password");
            if (!DataFunctions.isEmpty(firewallpassword)) {
              client.setFirewallPassword(firewallpassword);
            }
          }

          String firewalltype = connectionProps.getProp("firewall_type").ToLower();
          if (firewalltype.Equals("none")) {
            client.setFirewallType(0);
          } else if (firewalltype.Equals("tunnel")) {
            client.setFirewallType(1);
          } else if (firewalltype.Equals("socks4")) {
            client.setFirewallType(2);
          } else if (firewalltype.Equals("socks5")) {
            client.setFirewallType(3);
          }
        }

        // UseIPv6 is sent on every call, using whatever text ConvertExtension.ToString returns for
        // the value.
        client.setOptions("UseIPv6=" + ConvertExtension.ToString(connectionProps.getProp("useipv6")));

        // Compared case-insensitively: unspecified gives 0, high 1, normal 2 and low 3, and any
        // other value sends nothing. These numbers do not follow the order of the schema's value
        // list.
        if (connectionProps.getProp("importance").ToLower().Equals("unspecified")) {
          client.setMailMessageImportance(0);
        } else if (connectionProps.getProp("importance").ToLower().Equals("high")) {
          client.setMailMessageImportance(1);
        } else if (connectionProps.getProp("importance").ToLower().Equals("normal")) {
          client.setMailMessageImportance(2);
        } else if (connectionProps.getProp("importance").ToLower().Equals("low")) {
          client.setMailMessageImportance(3);
        }

        // Priority maps unspecified to 0, normal to 1, urgent to 2 and nonurgent to 3; any other
        // value sends nothing.
        if (connectionProps.getProp("priority").ToLower().Equals("unspecified")) {
          client.setMailMessagePriority(0);
        } else if (connectionProps.getProp("priority").ToLower().Equals("normal")) {
          client.setMailMessagePriority(1);
        } else if (connectionProps.getProp("priority").ToLower().Equals("urgent")) {
          client.setMailMessagePriority(2);
        } else if (connectionProps.getProp("priority").ToLower().Equals("nonurgent")) {
          client.setMailMessagePriority(3);
        }

        // Sensitivity maps unspecified to 0, personal to 1, private to 2 and companyconfidential
        // to 3; any other value sends nothing.
        if (connectionProps.getProp("sensitivity").ToLower().Equals("unspecified")) {
          client.setMailMessageSensitivity(0);
        } else if (connectionProps.getProp("sensitivity").ToLower().Equals("personal")) {
          client.setMailMessageSensitivity(1);
        } else if (connectionProps.getProp("sensitivity").ToLower().Equals("private")) {
          client.setMailMessageSensitivity(2);
        } else if (connectionProps.getProp("sensitivity").ToLower().Equals("companyconfidential")) {
          client.setMailMessageSensitivity(3);
        }

        String deliveryNotification = connectionProps.getProp("deliverynotification");
        if (!DataFunctions.isEmpty(deliveryNotification)) {
          client.setNotification(deliveryNotification);
        }
        // Unlike the neighbouring fields, readreceipt is passed on even when it is empty.
        client.setReadReceiptAddress(connectionProps.getProp("readreceipt"));

        //check for specified user info and set.
        if (!DataFunctions.isEmpty(connectionProps.getProp("user"))) {
          client.setUserid(connectionProps.getProp("user"));
          // The password is applied only inside the user branch, so a password given without a
          // user is ignored.
          String pass = connectionProps.getProp("password");
          if (!DataFunctions.isEmpty(pass)) {
            client.setPassword(pass);
          }
        }

        String cc = connectionProps.getProp("cc");
        if (!DataFunctions.isEmpty(cc)) {
          client.setCC(cc);
        }
        String bcc = connectionProps.getProp("bcc");
        if (!DataFunctions.isEmpty(bcc)) {
          client.setBCC(bcc);
        }

        // An empty from falls back to the user name as the sender address.
        if (DataFunctions.isEmpty(connectionProps.getProp("from"))) {
          client.setFrom(connectionProps.getProp("user"));
        } else {
          client.setFrom(connectionProps.getProp("from"));
        }

        // to and subject are passed on only when non-empty, and this method does not reject them
        // when they are missing.
        String to = connectionProps.getProp("to");
        if (!DataFunctions.isEmpty(to)) {
          client.setTo(to);
        }

        String subject = connectionProps.getProp("subject");
        if (!DataFunctions.isEmpty(subject)) {
          client.setSubject(subject);
        }

        String charset = connectionProps.getProp("charset");
        if (!DataFunctions.isEmpty(charset)) {
          client.setOptions("Charset=" + charset);
        }

        //check to see if we are using the data in HTML or the data in TEXT param.
        String text = connectionProps.getProp("text");
        String html = connectionProps.getProp("html");

        // html takes precedence over text. When both are empty, an exception is raised before any
        // connection is made.
        if (!DataFunctions.isEmpty(html)) {
          client.setData(html);
        } else if (!DataFunctions.isEmpty(text)) {
          client.setPlainText(text);
        } else {
          throw new RemoteSessionException("either html or text must be specified.");
        }

        // Attachments are matched to attachmentdata by index i. A non-empty attachmentdata value
        // is base64-decoded into a MemoryStream and attached under the attachment name; otherwise
        // the attachment value is resolved as a file path. Example: attachment 0 'notes.txt' with
        // data is sent from memory, while attachment 1 without data is read from disk. Any failure
        // becomes an Err titled 'Error loading attachment'.
        for (int i = 0; i < connectionProps.getPropCount("attachment"); i++) {
          System.IO.MemoryStream stream = null;
          bool isfile = true;
          String attachmentData = "";
          String attachment = connectionProps.getProp("attachment", i);

          if (!DataFunctions.isEmpty(connectionProps.getProp("attachmentdata", i))) {
            attachmentData = connectionProps.getProp("attachmentdata", i);
            isfile = false;
          }
          try {
            if (isfile) {
              client.setAttachmentDataFromFile(connectionProps.resolvePath(attachment));
            }
            else {
              var bytes = DataFunctions.decodeBase64(attachmentData);
              stream = new System.IO.MemoryStream(bytes);
              client.setAttachmentData(attachment, stream);
            }
          } catch (Exception e) {
            throw new Err("Error loading attachment", e.ToString());
          }
        }

        client.connect();
        // A null message id is stored as an empty string.
        connectionProps.setProp("messageid", client.getMessageID() ?? "");
        setResult(
          "Email to " + connectionProps.getProp("to") + " with subject '"  + connectionProps.getProp("subject") + "' sent successfully.", null
        );
      } finally {
        // Runs after both success and failure. A session that never connected is left alone, and
        // an exception from the body still propagates.
        if ( (client != null) && client.isConnected()) {
          client.disconnect();
        }
      }
    }
    
    /// <summary>
    /// Ports 587 and 465, read from the 'port' property, give 2 whatever sslmode says. Otherwise,
    /// case-insensitively, implicit gives 1, explicit 2, none 3 and any other text 0, and a null
    /// sslmode gives 3. Example: port 25 with sslmode 'AUTO' gives 0.
    /// </summary>
    private int getSMTPOverSSLOption() {
      string connectionString = connectionProps.getProp("sslmode");
      string serverPort = connectionProps.getProp("port");
      int sslmode;
      if ( serverPort != null && !serverPort.Equals("") && (serverPort.Equals("587") || serverPort.Equals("465"))) {
        // allow 587 or 465 to be a shortcut to explicit SSL
        sslmode = 2;
      } else if (null != connectionString) {
        if ((connectionString.ToLower().Equals("explicit"))) {
          sslmode = 2;
        } else if ((connectionString.ToLower().Equals("implicit"))) {
          sslmode = 1;
        } else if ((connectionString.ToLower().Equals("none"))) {
          sslmode = 3;
        } else {
          sslmode = 0;
        }
      } else {
        sslmode = 3;
      }
      return sslmode;
    }
  } // end SMTPConnection class

}
