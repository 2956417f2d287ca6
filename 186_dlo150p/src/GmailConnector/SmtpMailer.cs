/*
 * Sends mail over SMTP and holds the message being built, with a small holder for firewall
 * settings. Every public operation goes through PerformAction, which admits one action at a time
 * under the acs lock. It then runs Connect (greeting, HELO or EHLO, optional authentication) and
 * the action itself, and disconnects afterwards unless a connection was already open or the action
 * was Connect. Sending builds the header block from the stored fields, issues the MAIL FROM, RCPT
 * TO and DATA commands through SendRequest, and streams the headers and body. SendRequest reads
 * and checks the SMTP reply after each direct command, and logs both directions to the event
 * listener.
 */
using System;
using System.IO;
using System.Threading;

namespace GmailConnector
{
  #region SmtpMailer
  internal class SmtpMailer : ClientBase
  {
    protected internal static byte[] Reply220Bytes = TextUtil.yi("220");
    protected internal static byte[] Reply250Bytes = TextUtil.yi("250");
    protected internal static byte[] EmptyBytes = TextUtil.yi("");

    /// <summary>
    /// The owner doubles as the event listener when it is a va; the limits set here may throw
    /// ImapException, which is ignored so construction still resets all message fields.
    /// </summary>
    public SmtpMailer(Object owner, Object context) : base(owner, context)
    {
      if(owner is va) eventListener = (va)owner;

      lf(CertificateStoreBase.M);
      try
      {
        Tn(2048 * 2);
        Tp(1024*256);
        // lD is the same call SetTimeout makes, so this sets the initial value to 25.
        lD(25);
      }
      catch(ImapException)
      {}
      ResetSettings();

      aga = 25;
    }

    public override void fQ(int state)
    {
      // State 6 also sets adq before the base class handles the state.
      if(state == 6) adq = true;
      base.fQ(state);
    }

    /// <summary>
    /// Each branch follows one pattern: when option.h() is true it returns the current value as a
    /// string, otherwise it stores the value read from option and falls through to return "". Names
    /// no branch matches go to the base class.
    /// </summary>
    protected internal override string GetOption(OptionSet option)
    {
      if(option.W("KeepQueue"))
      {
        if(option.h()) return keepQueue + "";
        keepQueue = option.W();
      }
      else if(option.W("MaxHeaderLength"))
      {
        if(option.h()) return GetMaxHeaderLength() + "";
        SetMaxHeaderLength(option.a());
      }
      else if(option.W("AllowEmptyTo"))
      {
        if(option.h()) return GetAllowEmptyTo() + "";
        SetAllowEmptyTo(option.W());
      }
      else if(option.W("Hello"))
      {
        if(option.h()) return GetHelloName() == null ? "" : GetHelloName();
        SetHelloName(option.S());
      }
      else if(option.W("StopOnBccErrors"))
      {
        if(option.h()) return stopOnBccErrors + "";
        stopOnBccErrors = option.W();
      }
      else if(option.W("StopOnToErrors"))
      {
        if(option.h()) return stopOnToErrors + "";
        stopOnToErrors = option.W();
      }
      else if(option.W("StopOnCcErrors"))
      {
        if(option.h()) return stopOnCcErrors + "";
        stopOnCcErrors = option.W();
      }
      else if(option.W("OtherHeaders"))
      {
        if(option.h()) return GetOtherHeaders();
        SetOtherHeaders(option.b());
      }
      else if(option.W("ReturnPath"))
      {
        if(option.h()) return GetReturnPath();
        SetReturnPath(option.b());
      }
      else if(option.W("FoldHeaders"))
      {
        if(option.h()) return foldHeaders + "";
        foldHeaders = option.W();
      }
      else if(option.W("AuthorizationIdentity"))
      {
        if(option.h()) return (authorizationIdentity == null) ? "" : authorizationIdentity;
        authorizationIdentity = option.S();
      }
      else if(option.W("MessageIdAlgorithm"))
      {
        if(option.h()) return messageIdAlgorithm;
        messageIdAlgorithm = option.S();
      }
      else if(option.W("SendRSET"))
      {
        if(option.h()) return sendReset + "";
        sendReset = option.W();
      }
      else return base.GetOption(option);
      return "";
    }

    public void Disconnect()
    {
      PerformAction(2);
    }

    public virtual void SendMessage()
    {
      PerformAction(3);
    }

    /// <summary>
    /// Writes text plus CRLF without the reply loop of SendRequest, logging what is sent and then
    /// base.t as received.
    /// </summary>
    private void SendRaw(String text)
    {
      OnLog(0, text);
      u(text, "\r\n");
      OnLog(1, base.t);
    }

    internal void SendCommand(String command)
    {
      SendRequest(command, null);
    }

    /// <summary>
    /// The flag is cleared in finally so a failing command cannot leave later commands hidden from
    /// the log.
    /// </summary>
    private void SendSecretCommand(String command)
    {
      hideCommandInLog = true;
      try
      {
        SendCommand(command);
      }
      finally
      {
        hideCommandInLog = false;
      }
    }

    /// <summary>
    /// With a writer, the command and CRLF go to the writer as bytes and no reply is read; an
    /// IOException there becomes ImapException 304. Without one, the command is sent and base.t is
    /// treated as the reply line, checked by its first digit. A null command skips the log entry,
    /// and Connect passes null where it sends nothing of its own but still runs the reply loop.
    /// </summary>
    internal void SendRequest(String command, MessageWriter writer)
    {
      if(command != null) OnLog(0, hideCommandInLog ? "[credentials hidden]" : command);

      if(writer != null)
      {
        try
        {
          writer.Gp(TextUtil.ya(command + "\r\n"));
        }
        catch(System.IO.IOException ex)
        {
          throw new ImapException(304, ex.Message);
        }
      }
      else
      {
        u(command, "\r\n");

        bool failed = false;

        // Loops over reply lines until one ends the reply: "250-SIZE" continues because its fourth
        // character is '-', while "250 OK" or a bare "250" ends it. Replies starting with 1 keep
        // reading, 3 (for example "354") ends the loop so the caller can continue the exchange,
        // and 4, 5 or an empty line throw error 161.
        while(true)
        {
          OnLog(1, base.t);

          int length = base.t.Length;
          bool finished = false;

          if(length > 0)
          {
            switch (base.t[0])
            {
              case '1':
                break;
              case '2':
                if(length <= 3)
                {
                  finished = true;
                  break;
                }

                // During EXPN (action 5) every positive reply line is passed to OnReceiveLine
                // without its four-character code prefix.
                if(currentAction == 5) OnReceiveLine(TextUtil.XP(base.t, 4));
                if(base.t[3] != '-') finished = true;
                break;
              case '3':
                finished = true;
                break;
              default:
                failed = true;
                break;
            }
          }
          else failed = true;

          if(finished) break;

          if(failed) throw new ImapException(161, "SMTP protocol error. " + base.t + ".");
          fJ();
        }
      }
    }

    String ExtractAddress(String address)
    {
      int start = address.IndexOf('<') + 1;
      int end = address.IndexOf('>');
      if(end == -1) end = address.Length;

      if(end - start > 256) end = start + 256;

      return TextUtil.I(address, start, end);
    }

    CertificateList ParseHeaders(String headers)
    {
      CertificateList result = new CertificateList();
      MimeHeaderParser.a(result, headers);
      return result;
    }

    public String GetMessageHeaders()
    {
      BuildHeaders(false);
      String headers = messageHeaders;
      return headers;
    }

    /// <summary>
    /// Folding uses maxHeaderLength only while foldHeaders is on; Int32.MaxValue otherwise gives no
    /// practical limit. With encode set, name and value go to the call that takes them apart;
    /// otherwise they are joined first.
    /// </summary>
    private String FormatHeader(String name, String value, bool encode)
    {
      int lineLength = foldHeaders ? maxHeaderLength : Int32.MaxValue;
      String header;

      if(encode) header = ((CertificateStoreBase)this).t.a(name, value, lineLength);
      else header = ((CertificateStoreBase)this).t.S(name + value, lineLength);

      return header;
    }

    /// <summary>
    /// OtherHeaders starting with CRLF is taken, after those two characters, as the complete header
    /// block, and nothing is generated. Otherwise headers are built in a fixed order, with each one
    /// skipped when its field is empty, and OtherHeaders appended last. Both paths refresh
    /// messageHeaders and parsedHeaders. generate is true only from SendMail, so GetMessageHeaders
    /// shows the Date and Message-Id from the last send.
    /// </summary>
    public void BuildHeaders(bool generate)
    {
      if(GetOtherHeaders().StartsWith("\r\n"))
      {
        messageHeaders = GetOtherHeaders().Substring(2);
        parsedHeaders = ParseHeaders(messageHeaders);
      }
      else
      {
        TextBuilder headers = new TextBuilder();

        String to = GetToAddresses();
        if(to.Length > 0) headers.YH(FormatHeader("To: ", to, true) + "\r\n");

        if(from.Length > 0) headers.YH(FormatHeader("From: ", from, true) + "\r\n");

        if(((CertificateStoreBase)this).t.K().Length > 0)
        {
          // Content-Type is added only when OtherHeaders has none at the start of a line; the
          // match ignores case. For "X-A: 1\r\nContent-Type: x", index is 8 and the CRLF before it
          // ends at 8, so nothing is added; for "X-Content-Type: x" the match at 2 is not at a
          // line start, so the charset header is added.
          int index = GetOtherHeaders().ToLower().IndexOf("content-type:");
          if(index == -1 || (index > 0 && GetOtherHeaders().LastIndexOf("\r\n", index) + 2 != index))
            headers.YH(FormatHeader("Content-Type: ", "text/plain; charset=" + ((CertificateStoreBase)this).t.K(), false) + "\r\n");
        }

        if(subject.Length > 0) headers.YH(FormatHeader("Subject: ", subject, true) + "\r\n");

        if(replyTo.Length > 0) headers.YH(FormatHeader("Reply-To: ", replyTo, true) + "\r\n");

        /* Date: */
        String date = "";

        // "*" means a generated Date; without generate the previous one is reused, and the header
        // is omitted if none exists yet. Any other value is used literally, and an empty one omits
        // the header.
        if(dateHeader.Equals("*"))
        {
          if(generate) generatedDate = ib.N();
          if(generatedDate.Length > 0) date = generatedDate;
        }
        else date = dateHeader;

        if(date.Length > 0) headers.YH(FormatHeader("Date: ", date, false) + "\r\n");

        String messageId = "";
        if(messageIdHeader.Equals("*"))
        {
          // messageIdAlgorithm decides, through TextUtil.Xq against "md5", whether 6 or 7 is
          // passed; the result is combined with the sender and wrapped in angle brackets.
          if(generate) generatedMessageId = "<" + im.b(im.c(this, TextUtil.Xq("md5", messageIdAlgorithm) ? 6 : 7), from) + ">";
          if(generatedMessageId.Length > 0) messageId = generatedMessageId;
        }
        else messageId = messageIdHeader;

        if(messageId.Length > 0) headers.YH(FormatHeader("Message-Id: ", messageId, false) + "\r\n");

        String cc = GetCcAddresses();
        if(cc.Length > 0) headers.YH(FormatHeader("Cc: ", cc, true) + "\r\n");

        // These two headers are written as stored, without FormatHeader folding or encoding.
        if(returnReceiptTo.Length > 0) headers.YH("Return-Receipt-To: " + returnReceiptTo + "\r\n");

        if(dispositionNotificationTo.Length > 0) headers.YH("Disposition-Notification-To: " + dispositionNotificationTo + "\r\n");

        // Priority, importance and sensitivity add a header only for values 1 to 3; 0, the reset
        // value, and any other value add none.
        switch (priority)
        {
          case 1:
            headers.YH("Priority: Normal\r\n");
            break;
          case 2:
            headers.YH("Priority: Urgent\r\n");
            break;
          case 3:
            headers.YH("Priority: Non-Urgent\r\n");
            break;
        }

        switch (importance)
        {
          case 1:
            headers.YH("Importance: High\r\n");
            break;
          case 2:
            headers.YH("Importance: Normal\r\n");
            break;
          case 3:
            headers.YH("Importance: Low\r\n");
            break;
        }

        switch (sensitivity)
        {
          case 1:
            headers.YH("Sensitivity: Personal\r\n");
            break;
          case 2:
            headers.YH("Sensitivity: Private\r\n");
            break;
          case 3:
            headers.YH("Sensitivity: Company-Confidential\r\n");
            break;
        }

        if(GetOtherHeaders().Length > 0) headers.YH(GetOtherHeaders());

        messageHeaders = headers.c();
        parsedHeaders = ParseHeaders(messageHeaders);
      }
    }

    /// <summary>
    /// Requires a sender, and at least one recipient whose T() is 0 (the kind SetToAddresses
    /// passes) unless allowEmptyTo is set. Recipients with an empty address are skipped. A failed
    /// RCPT is either recorded through X and skipped, or rethrown, by the stop flag for its kind;
    /// with the defaults, To and Cc failures abort and Bcc failures do not. After DATA come the
    /// headers, a blank line, the body when its total length is non-zero, then CRLF and the "."
    /// terminator.
    /// </summary>
    private void Send(String mailCommand)
    {
      if(from.Length == 0) throw new ImapException(164, "Please specify a sender (From).");

      bool hasTo = false;
      for(int i = 0; i < recipients.d(); i++)
      {
        if(GetRecipient(i).T() == 0)
        {
          hasTo = true;
          break;
        }
      }

      if(!hasTo && !allowEmptyTo) throw new ImapException(165, "Please specify a recepient (To).");

      if(messageWriter == null)
      {
        // RSET clears any transaction left on a reused connection; it is sent only in direct mode,
        // before MAIL FROM.
        if(sendReset) SendCommand("RSET");
      }

      // Return-Path, when set, replaces From as the envelope sender, and either is reduced to the
      // bare address.
      SendRequest(mailCommand + " FROM: <" + ExtractAddress(returnPath.Length > 0 ? returnPath : from) + ">", messageWriter);

      for(int i = 0; i < recipients.d(); i++)
      {
        EmailAddress recipient = GetRecipient(i);

        if(recipient.h().Length == 0) continue;

        try
        {
          String parameters = (recipient.y().Length > 0) ? " " + recipient.y() : "";
          SendRequest("RCPT TO: <" + recipient.h() + ">" + parameters, messageWriter);
        }
        catch(ImapException ex)
        {
          if((recipient.T() == 0 && !stopOnToErrors) || (recipient.T() == 1 && !stopOnCcErrors) || (recipient.T() == 2 && !stopOnBccErrors))
            X(ex);
          else throw;
        }
      }

      SendRequest("DATA", messageWriter);

      h(GetMessageHeaders() + "\r\n", messageWriter);

      byte[] body = GetBodyBytes();
      // The total adds the length from base.h() to the body bytes; when both are 0 the body stage
      // and its begin and end events are skipped entirely.
      long extraLength = base.h();
      long totalLength = extraLength + body.Length;

      if(totalLength != 0)
      {
        base.afz[0].H = totalLength;
        base.afy = 0;
        OnBeginSend(0);

        ByteBuffer buffer = new ByteBuffer().K(body);

        r(ph.V(buffer).m(), 2, messageWriter);

        if(extraLength != 0) u(base.C, 2, 1, false, messageWriter);

        OnEndSend(0);
      }

      h("\r\n", messageWriter);
      SendRequest(".", messageWriter);
    }

    /// <summary>
    /// Headers are rebuilt with generate on, so each send gets a new generated Date and Message-Id.
    /// Action 3 maps to MAIL, 7 to SAML, 8 to SOML and 9 to SEND; any other action sends nothing.
    /// </summary>
    private void SendMail(int action)
    {
      BuildHeaders(true);

      switch (action)
      {
        case 8:
          Send("SOML");
          break;
        case 7:
          Send("SAML");
          break;
        case 9:
          Send("SEND");
          break;
        case 3:
          Send("MAIL");
          break;
      }
    }

    private void Expand()
    {
      SendCommand(((CertificateStoreBase)this).t.a("EXPN ", GetToAddresses(), maxHeaderLength));
    }

    /// <summary>
    /// After VRFY the recipient list is replaced by one entry built from the last reply text, so
    /// the reply can be read back through GetRecipient(0).
    /// </summary>
    private void Verify()
    {
      SendCommand(((CertificateStoreBase)this).t.a("VRFY ", GetToAddresses(), maxHeaderLength));
      recipients.Clear();
      recipients.Add(new EmailAddress("", base.t, "", 0));
    }

    /// <summary>
    /// Resets only message content: Date and Message-Id return to "*" (generated), and bodyBytes is
    /// cleared so the body is re-encoded from bodyText. Credentials, hello name, stop flags and
    /// other options are kept.
    /// </summary>
    protected internal virtual void ResetSettings()
    {
      from = replyTo = subject = otherHeaders = bodyText = C = dispositionNotificationTo = returnReceiptTo = returnPath = generatedDate = generatedMessageId = "";
      bodyBytes = null;
      dateHeader = messageIdHeader = "*";
      sensitivity = importance = priority = 0;
      recipients.Clear();
    }

    internal override void SetIdleState()
    {
      aff = 3;
    }

    /// <summary>
    /// Does nothing when Tu() is true. The hello name falls back to pm.L() when none is set. Any
    /// ImapException during greeting, HELO or EHLO, or authentication forces a disconnect before it
    /// is rethrown, so a failed connect leaves no half-open session.
    /// </summary>
    private void Connect()
    {
      if(!Tu())
      {
        String hello = helloName;
        if(helloName.Length == 0) hello = pm.L();

        OnLog(2, "Connecting to mail server.");

        F();

        bool greeted = false;

        try
        {
          // In mode 2, or mode 0 on port 25, the greeting and HELO exchange happens before Tf(),
          // and the empty command after it; greeted then stops a second greeting read. Modes 0 and
          // 1 on other ports call Tf() first and read the greeting afterwards.
          int sslStartMode = TW();
          if(sslStartMode == 2 || (sslStartMode == 0 && TC() == 25))
          {
            SendCommand(null);
            greeted = true;
            SendCommand("HELO " + hello);
            SendCommand("");
            Tf();
          }
          else if(sslStartMode == 0 || sslStartMode == 1)
          {
            Tf();
          }

          if(!greeted) SendCommand(null);

          bool useHelo = true;

          // EHLO is tried first; if the server rejects it, the ImapException is swallowed and
          // plain HELO is sent.
          if(useEhlo)
          {
            try
            {
              SendCommand("EHLO " + hello);
              useHelo = false;
            }
            catch(ImapException) {}
          }

          if(useHelo) SendCommand("HELO " + hello);

          CramMd5Authenticator encoder = new CramMd5Authenticator(null, acs);
          encoder.M = 1;

          // base.Y picks the authentication exchange; values not listed here send no AUTH at all.
          // Secret steps go through SendSecretCommand so the log shows "[credentials hidden]" in
          // their place.
          switch (base.Y)
          {
            case 0:
              // LOGIN runs only when both user and password are non-empty; each value goes through
              // the same encoder steps before being sent as its own line.
              if((user.Length > 0) && (password.Length > 0))
              {
                SendCommand("AUTH LOGIN");
                encoder.P(TextUtil.ya(user));
                encoder.tI(2);
                SendSecretCommand(TextUtil.yM(encoder.i()));
                encoder.P(TextUtil.ya(password));
                encoder.tI(2);
                SendSecretCommand(TextUtil.yM(encoder.i()));
              }
              break;
            case 1:
              SendCommand("AUTH CRAM-MD5");
              // The CRAM-MD5 challenge is the reply text after its first space, and the response
              // is computed from it with the user and password.
              String challenge = TextUtil.XP(base.t, base.t.IndexOf(" ") + 1);
              String response = TextUtil.yM(v(TextUtil.ya(challenge), user, password));
              SendSecretCommand(response);
              break;
            case 2:
              SendCommand("AUTH NTLM " + y("NTLM", user, password, Tk(), ""));
              SendSecretCommand(y("NTLM", user, password, Tk(), TextUtil.XP(base.t, base.t.IndexOf(" "))));
              break;
            case 6:
              String servicePrincipal = ((CredentialProvider)this).S();
              if(servicePrincipal == null || servicePrincipal.Length == 0) servicePrincipal = "SMTP/" + Tk();
              SendCommand("AUTH GSSAPI " + y("Kerberos", user, password, servicePrincipal, ""));
              SendCommand(H(TextUtil.XP(base.t, base.t.IndexOf(" ") + 1), user));
              break;
            case 7:
              XOAuth2Auth oauth = new XOAuth2Auth();
              oauth.U(1);
              SendSecretCommand("AUTH XOAUTH2 " + oauth.u(user, password, authorizationIdentity));
              // A "334 " reply after the XOAUTH2 credentials means the server rejected them. Its
              // payload is converted for the message, and an empty line is sent to close the
              // exchange before throwing error 161.
              if(base.t.StartsWith("334 "))
              {
                String error = TextUtil.XP(base.t, 4);
                error = error.Trim();
                error = TextUtil.yM(TextUtil.o(error));
                SendRaw("\r\n");
                throw new ImapException(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
              }
              break;
            case 4:
              PlainAuthenticator plain = new PlainAuthenticator();
              plain.U(1);
              SendSecretCommand("AUTH PLAIN " + plain.u(user, password, authorizationIdentity));
              break;
          }
        }
        catch(ImapException)
        {
          ForceDisconnect();
          throw;
        }
      }
    }

    /// <summary>
    /// Only acts while Tu() is true. Errors from QUIT and from lR(false) are swallowed separately,
    /// so closing still runs when QUIT fails.
    /// </summary>
    private void ForceDisconnect()
    {
      if(Tu())
      {
        try
        {
          OnLog(2, "Forcing disconnection from SMTP server.");
          SendCommand("QUIT");
        }
        catch(Exception)
        {}

        try
        {
          lR(false);
        }
        catch(Exception)
        {}
      }
    }

    internal void ResetBaseState()
    {
      base.K();
    }

    /// <summary>
    /// Action 0 bypasses the busy check and lock entirely. Any other action claims currentAction
    /// under the acs lock, and a second caller gets error 166 until the first one finishes. The
    /// action itself runs outside the lock. Actions: 1 connect, 2 disconnect, 3/7/8/9 send, 4
    /// reset, 5 EXPN, 6 VRFY, 10 custom command.
    /// </summary>
    protected internal void PerformAction(int action)
    {
      if(action == 0)
      {
        ((NetworkClient)this).i();
        return;
      }

      bool lockTaken = false;

      try
      {
        Monitor.Enter(acs, ref lockTaken);

        if(currentAction != 0) throw new ImapException(166, "Busy performing current action.");

        ResetBaseState();

        currentAction = action;
      }
      finally
      {
        if(lockTaken) Monitor.Exit(acs);
      }

      // A connection opened only for this action is closed again afterwards. Connect (action 1)
      // and an already open session stay connected.
      bool wasConnected = Tu() || action == 1;

      try
      {
        switch (action)
        {
          case 3:
          case 7:
          case 8:
          case 9:
            // With a messageWriter set, commands go to the writer, so no server connection is
            // opened.
            if(messageWriter == null) Connect();
            SendMail(action);
            break;
          case 1:
            Connect();
            break;
          case 2:
            ForceDisconnect();
            break;
          case 4:
            ResetSettings();
            break;
          case 5:
            Connect();
            Expand();
            break;
          case 6:
            Connect();
            Verify();
            break;
          case 10:
            Connect();
            if(customCommand.Length > 0) SendCommand(customCommand);
            break;
        }
      }
      finally
      {
        // The error stored in CertificateStoreBase.o is read before the forced disconnect. An
        // error with code 201 also gets lR(false), and the error is rethrown. currentAction is
        // reset in an inner finally so a throw still leaves the client idle; c() runs only when no
        // error is thrown.
        ImapException error = ((CertificateStoreBase)this).o;

        if(!wasConnected) ForceDisconnect();

        lockTaken = false;

        try
        {
          Monitor.Enter(acs, ref lockTaken);

          try
          {
            if(error != null)
            {
              if(error.i() == 201) lR(false);
              throw error;
            }
          }
          finally
          {
            currentAction = 0;
          }
        }
        finally
        {
          if(lockTaken) Monitor.Exit(acs);
        }
        ((CertificateStoreBase)this).c();
      }
    }

    public EmailAddress GetRecipient(int index)
    {
      EnsureRecipient(index);
      EmailAddress recipient = (EmailAddress)recipients.e(index);
      return recipient;
    }

    /// <summary>
    /// Valid indexes run from 0 to one less than the list count; others throw 202. An empty slot is
    /// filled with a new EmailAddress, so GetRecipient never returns null for a valid index.
    /// </summary>
    internal void EnsureRecipient(int index)
    {
      if(!(index >= 0 && index < recipients.d())) throw new ImapException(202, "Invalid MessageRecipientIndex");
      if(recipients.e(index) == null) recipients.h(new EmailAddress(), index);
    }

    public void SetUserName(String value)
    {
      user = value != null ? value : "";
    }

    public void SetPassword(String value)
    {
      password = value != null ? value : "";
    }

    public void SetHostName(String value)
    {
      try
      {
        lQ(value);
      }
      catch(ImapException ex)
      {
        throw ex;
      }
    }

    public void SetTimeout(int value)
    {
      lD(value);
    }

    public void SetSenderAddress(String value)
    {
      from = value != null ? value : "";
    }

    /// <summary>
    /// To, Cc and Bcc share one recipients list, told apart by the kind passed as 0, 1 or 2; null
    /// counts as an empty string.
    /// </summary>
    public void SetToAddresses(String value)
    {
      aL.N(recipients, (value != null ? value : ""), 0);
    }

    public String GetToAddresses()
    {
      String addresses = aL.h(recipients, 0);
      return addresses;
    }

    public void SetCcAddresses(String value)
    {
      aL.N(recipients, (value != null ? value : ""), 1);
    }

    public String GetCcAddresses()
    {
      String addresses = aL.h(recipients, 1);
      return addresses;
    }

    public void SetBccAddresses(String value)
    {
      aL.N(recipients, (value != null ? value : ""), 2);
    }

    public String GetReturnPath()
    {
      String value = returnPath;
      return value;
    }

    public void SetReturnPath(String value)
    {
      returnPath = TextUtil.g(value);
    }

    public void SetReplyToAddress(String value)
    {
      replyTo = value != null ? value : "";
    }

    public void SetSubject(String value)
    {
      subject = value != null ? value : "";
    }

    public virtual String GetOtherHeaders()
    {
      String value = otherHeaders;
      return value;
    }

    public void SetOtherHeaders(String value)
    {
      SetHeaderText(value);
    }

    protected internal void SetHeaderText(String value)
    {
      otherHeaders = ClientBase.b(value);
    }

    /// <summary>
    /// The body is encoded from bodyText once and cached until SetBodyText or ResetSettings clears
    /// it. If encoding throws, CertificateStoreBase.acl is cached instead.
    /// </summary>
    public byte[] GetBodyBytes()
    {
      if(bodyBytes == null)
      {
        try
        {
          bodyBytes = ((CertificateStoreBase)this).t.r(bodyText);
        }
        catch(ImapException)
        {
          bodyBytes = CertificateStoreBase.acl;
        }
      }
      byte[] bytes = bodyBytes;
      return bytes;
    }

    /// <summary>
    /// Cached bytes are decoded with the same t.K() value BuildHeaders puts in the Content-Type
    /// charset, and fall back to TextUtil.yM when that fails. Without cached bytes the stored text
    /// is returned.
    /// </summary>
    public String GetBodyText()
    {
      if(bodyBytes != null)
      {
        try
        {
          return TextUtil.Xj(bodyBytes, ((CertificateStoreBase)this).t.K());
        }
        catch(ImapException)
        {
          return TextUtil.yM(bodyBytes);
        }
      }
      return bodyText;
    }

    public void SetBodyText(String value)
    {
      bodyText = value != null ? value : "";
      bodyBytes = null;
    }

    public String GetHelloName()
    {
      String value = helloName;
      return value;
    }

    public void SetHelloName(String value)
    {
      helloName = value != null ? value : "";
    }

    public bool GetAllowEmptyTo()
    {
      bool value = allowEmptyTo;
      return value;
    }

    public void SetAllowEmptyTo(bool value)
    {
      allowEmptyTo = value;
    }

    public int GetMaxHeaderLength()
    {
      int value = maxHeaderLength;
      return value;
    }

    public void SetMaxHeaderLength(int value)
    {
      // Negative values are stored as 0.
      maxHeaderLength = value > 0 ? value : 0;
    }

    public void SetPriority(int value)
    {
      priority = value;
    }

    public void SetSensitivity(int value)
    {
      sensitivity = value;
    }

    public void SetReturnReceiptTo(String value)
    {
      returnReceiptTo = TextUtil.g(value);
    }

    public void SetImportance(int value)
    {
      importance = value;
    }

    /// <summary>
    /// With "*", this returns the id from the last send, or "*" itself before any send.
    /// </summary>
    public String GetMessageId()
    {
      if(messageIdHeader.Equals("*") && generatedMessageId.Length > 0) return generatedMessageId;
      return messageIdHeader;
    }

    public void SetDispositionNotificationTo(String value)
    {
      dispositionNotificationTo = TextUtil.g(value);
    }

    public override void ReportProgress(String name, int code, String value, String data)
    {
      if(eventListener != null) eventListener.fG(name, code, value);
    }

    /// <summary>
    /// A non-zero code is recorded through X as error 162.
    /// </summary>
    public override void OnConnected(int code, String description)
    {
      if(code == 0)
      {
        OnLog(2, "Connected.");
      }
      else X(new ImapException(162, "Error communicating with server."));
    }

    public override void OnDisconnected(int code, String description)
    {
      if(code == 0)
      {
        OnLog(2, "Disconnected.");
      }
      else X(new ImapException(162, "Error communicating with server."));
    }

    public override void OnBeginSend(int index)
    {
      if(eventListener != null) eventListener.YO(index);
    }

    public override void OnDataProgress(int index, long position, byte[] data)
    {
      // The listener receives the value from afz[index].L(position) rather than the data array
      // passed in.
      if(eventListener != null) eventListener.fp(index, position, afz[index].L(position));
    }

    public override void OnEndSend(int index)
    {
      if(eventListener != null) eventListener.Yk(index);
    }

    public override void OnStatus(int code, String message)
    {
      if(eventListener != null) eventListener.fk(code, message);
    }

    public override void OnLog(int level, String message)
    {
      if(eventListener != null) eventListener.fO(level, message);
    }

    public virtual void OnReceiveLine(String line)
    {
      if(eventListener != null) eventListener.YE(line);
    }

    /// <summary>
    /// 0 means idle; PerformAction sets it to the running action number and clears it when done.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Used both as the folding width for headers and as the width for EXPN and VRFY arguments.
    /// </summary>
    private int maxHeaderLength = 72;
    private bool useEhlo = true;
    /// <summary>
    /// When false, a failed RCPT for recipients of that kind is recorded and skipped instead of
    /// aborting the send.
    /// </summary>
    private bool stopOnToErrors = true;
    private bool stopOnCcErrors = true;
    private bool stopOnBccErrors = false;
    private String from = "";
    private String replyTo = "";
    private String subject = "";
    private String otherHeaders = "";
    private String bodyText = "";
    private String helloName = "";
    private String customCommand = "";
    private String user = "";
    private String password = "";
    private String returnPath = "";
    /// <summary>
    /// When non-null, SendRequest writes commands to it without reading replies, and send actions
    /// skip Connect.
    /// </summary>
    private MessageWriter messageWriter = null;
    private bool keepQueue = false;
    private byte[] bodyBytes = CertificateStoreBase.acl;
    private String returnReceiptTo = "";
    private String dispositionNotificationTo = "";
    private int priority = 0;
    private int importance = 0;
    private int sensitivity = 0;
    private va eventListener = null;
    /// <summary>
    /// "*" asks BuildHeaders to generate the value; any other text is used literally, and "" omits
    /// the header.
    /// </summary>
    private String dateHeader = "*";
    private String generatedDate = "";
    private String messageIdHeader = "*";
    private String generatedMessageId = "";
    private bool allowEmptyTo = false;
    private CertificateList recipients = new CertificateList();
    private CertificateList parsedHeaders = new CertificateList();
    private String messageHeaders = "";
    private bool foldHeaders = true;
    private bool sendReset = true;
    private String authorizationIdentity = "";
    private String messageIdAlgorithm = "MD5";
    private bool hideCommandInLog = false;
  }
  #endregion

  #region FirewallSettings
  /// <summary>
  /// Holds firewall settings that cannot change while connected; Tag and ExtraData stay settable at
  /// any time.
  /// </summary>
  internal sealed class FirewallSettings : iN
  {
    public FirewallSettings()
    {}

    private String authorization = "";

    public String GetAuthorization()
    {
      String value = authorization;
      return value;
    }

    private String host = "";

    public String GetHost()
    {
      String value = host;
      return value;
    }

    private String password = "";

    public String GetPassword()
    {
      String value = password;
      return value;
    }

    private int port = 0;

    public int GetPort()
    {
      int value = port;
      return value;
    }

    private int firewallType = 0;

    public int GetFirewallType()
    {
      int value = firewallType;
      return value;
    }

    private String user = "";

    public String GetUser()
    {
      String value = user;
      return value;
    }

    private bool connected = false;

    public bool IsConnected()
    {
      bool value = connected;
      return value;
    }

    private bool autoDetect = false;

    public bool GetAutoDetect()
    {
      bool value = autoDetect;
      return value;
    }

    private String tag = "";

    public String GetTag()
    {
      String value = tag;
      return value;
    }

    private String extraData = "";

    public String GetExtraData()
    {
      String value = extraData;
      return value;
    }

    /// <summary>
    /// A later SetUser or SetPassword overwrites a value set here, since both recompute it.
    /// </summary>
    public void SetAuthorization(String value)
    {
      if(connected) throw new ImapException(211, "Cannot change Firewall Authorization while connected.");

      authorization = value != null ? value : "";
    }

    public void SetHost(String value)
    {
      if(connected) throw new ImapException(211, "Cannot change Firewall Host while connected.");

      host = value != null ? value : "";
    }

    public void SetPassword(String value)
    {
      if(connected) throw new ImapException(211, "Cannot change Firewall Password while connected.");

      password = value != null ? value : "";
      UpdateAuthorization();
    }

    public void SetPort(int value)
    {
      if(connected) throw new ImapException(211, "Cannot change Firewall Port while connected.");

      port = value;
    }

    public void SetFirewallType(int value)
    {
      if(connected) throw new ImapException(211, "Cannot change Firewall Type while connected.");

      firewallType = value;

      // A port of 0 gets a default chosen by type: 80 for type 1, 1080 for any other.
      if(port == 0) port = value == 1 ? 80 : 1080;
    }

    public void SetUser(String value)
    {
      if(connected) throw new ImapException(211, "Cannot change Firewall User while connected.");

      user = value != null ? value : "";
      UpdateAuthorization();
    }

    public void SetAutoDetect(bool value)
    {
      if(connected) throw new ImapException(211, "Cannot change Firewall AutoDetect while connected.");

      autoDetect = value;
    }

    public void SetTag(String value)
    {
      tag = value;
    }

    public void SetExtraData(String value)
    {
      extraData = value;
    }

    /// <summary>
    /// Rebuilt from "user:password" using the same encoder steps as AUTH LOGIN, with a private lock
    /// object, and cleared when both are empty. Errors from tI(2) are ignored, so the encoder
    /// output is used either way.
    /// </summary>
    private void UpdateAuthorization()
    {
      if(user.Length == 0 && password.Length == 0)
      {
        authorization = "";
      }
      else
      {
        String credentials = user + ":" + password;
        CramMd5Authenticator encoder = new CramMd5Authenticator(null, new object());
        encoder.M = 1;
        encoder.P(TextUtil.ya(credentials));

        try
        {
          encoder.tI(2);
        }
        catch(ImapException)
        {}

        authorization = TextUtil.yM(encoder.i());
      }
    }

    /// <summary>
    /// Unlike the other setters this is not guarded; it controls whether they accept changes.
    /// </summary>
    public void SetConnected(bool value)
    {
      connected = value;
    }
  }
  #endregion
}
