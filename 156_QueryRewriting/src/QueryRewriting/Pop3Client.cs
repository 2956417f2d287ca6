using QueryRewriting;
using System;
using System.Threading;

namespace QueryRewriting
{
  /// <summary>
  ///  A POP session object to retrieve messages from a mail server.
  /// </summary>
	internal class Pop3Client : BoxUploadBase
	{

    #region Constructors and Destructors

    /// <summary> 
    /// POP class constructor. 
    /// </summary>
    /// <param name="runtime">The event listener, if any.</param>
    /// <param name="key">Passed on to the base class.</param>
    public Pop3Client(object runtime, object key)
      : base(runtime, key)
    {
      if (runtime is Pop3Listener)
        listener = (Pop3Listener)runtime;

      // The send buffer is the line terminator whose length is subtracted from the expected octets
      // for each header line.
      SetSendBuffer(CryptoSettings.evr);

			try
			{
        SetRemotePort(110);
      }
      catch (PgpException)
      {
      }
      // The default port is 110 even if setting the remote port failed.
      ezw = 110;

    }

    #endregion Constructors and Destructors

    #region Methods

    /// <summary>
    ///  Assigns the event target of the session.
    /// </summary>
    /// <param name="runtime">The event listener, if any.</param>
    public override void AssignEventTarget(object runtime)
    {
      if (runtime is Pop3Listener)
        listener = (Pop3Listener)runtime;

      base.AssignEventTarget(runtime);
    }

    /// <summary>
    ///  Handles a state change; state 6 turns on the system SSPI.
    /// </summary>
    /// <param name="id">The new state.</param>
    public override void OnStateChanged(int id)
    {
      // State 6 is the Kerberos login mechanism, which needs the system SSPI.
      if (id == 6)
        UseSystemSspi = true;

      base.OnStateChanged(id);
    }

    /// <summary>
    /// Gets or sets a configuration setting.
    /// </summary>
    /// <param name="config">The property tag.</param>
    /// <returns>The property value.</returns>
    protected internal override string ApplyConfigSetting(ConfigReader config)
    {
      if (config.U("MaxHeaders"))
      {
        if (config.k())
          return this.maxHeaders.ToString();
        this.maxHeaders = config.l();
        return "";
      }

      if (config.U("IncludeHeaders"))
      {
        if (config.k())
          return this.includeHeaders.ToString();
        this.includeHeaders = config.X();
        return "";
      }

      if (config.U("GetMessageSize"))
      {
        if (config.k())
          return this.getMessageSize.ToString();
        this.getMessageSize = config.X();
        return "";
      }

      if (config.U("AuthorizationIdentity"))
      {
        if (config.k())
          return this.authorizationIdentity ?? "";
        this.authorizationIdentity = config.J();
        return "";
      }

      if (config.U("AutoDecodeHeaders"))
      {
        if (config.k())
          return this.GetAutoDecode().ToString();
        this.SetAutoDecode(config.X());
        return "";
      }
      
      if (config.U("PopulateMessageText"))
      {
        if (config.k())
          return this.populateMessageText.ToString();
        this.populateMessageText = config.X();
        return "";
      }

      if (config.U("charset") || config.U("encoding"))
      {
        // The charset is stored before the base class also handles the setting, so
        // ResetNegotiation can reapply it to the decoder.
        if (!config.k())
          this.charset = config.m();
        return base.ApplyConfigSetting(config);
      }

      if (config.U("AllowTerminationOctetInBody"))
      {
        if (config.k())
          return this.allowTerminationOctetInBody.ToString();
        this.allowTerminationOctetInBody = config.X();
        return "";
      }

      return base.ApplyConfigSetting(config);

    }

    /// <summary>
    ///  Gets the size, in bytes, of the retrieved message.
    /// </summary>
    /// <returns>The size, in bytes, of the retrieved message.</returns>
    public long GetMessageOctets()
    {

      long returnValue = FetchMessageOctets();
      return returnValue;

    }

    /// <summary>
    ///  Gets the size, in bytes, of the maildrop.
    /// </summary>
    /// <returns>The size, in bytes, of the maildrop.</returns>
    public long GetTotalOctets()
    {

      long returnValue = GetTotalSize();
      return returnValue;

    }

    /// <summary>
    ///  Gets the unique identifier of the current message.
    /// </summary> 
    /// <returns>The unique identifier of the current message.</returns>
    public string GetMessageUid()
    {

      string returnValue = GetUniqueId();
      return returnValue;

    }

    /// <summary>
    ///  Connects and logs in to the mail server.
    /// </summary>
    public override void Connect()
    {

      StartAction(1);

    }

    /// <summary>
    ///  Deletes the current message.
    /// </summary>
    public void DeleteMessage()
    {

      StartAction(4);

    }

    /// <summary>
    ///  Disconnects from the mail server.
    /// </summary>
    public override void Disconnect()
    {

      StartAction(2);

    }

    /// <summary>
    ///  Resets the maildrop session and the charset.
    /// </summary>
    public override void Reset()
    {

      StartAction(5);
      // The charset is cleared after RSET, so the next action's ResetNegotiation uses the default
      // decoder charset.
      this.charset = "";

    }

    /// <summary>
    ///  Closes the connection and clears the read state.
    /// </summary>
    public override void Close()
    {

      bool lockTaken = false;
      try 
      {
        Monitor.Enter(((CryptoSettings)this).x, ref lockTaken);
        base.Close();
        // readState 0 releases any WaitForCompletion loop once the connection is closed.
        this.readState = 0;
      }
      finally
      {
        if (lockTaken) Monitor.Exit(((CryptoSettings)this).x); 
      }

    }

    /// <summary>
    ///  Reads the entire contents of a message.
    /// </summary>
    public void RetrieveMessage()
    {

      // When getMessageSize is false, the expected size is 0, so the decrements in the header
      // handler are skipped.
      base.f[1].f = getMessageSize ? FetchMessageOctets() : 0;
      StartAction(3);

    }

    /// <summary>
    ///  Reads the headers of a message.
    /// </summary>
    public void RetrieveHeaders()
    {

      // RetrieveHeaders forces TOP n 0 and restores the caller's line count even if the action
      // throws.
      int savedValue = topLineCount;
      topLineCount = -1;

      try
      {
        StartAction(3);
      }
      finally
      {
        topLineCount = savedValue;
      }

    }

    /// <summary>
    ///  Retrieves the size of each message in the maildrop.
    /// </summary>
    public void ListMessages()
    {

      StartAction(7);

    }

    /// <summary>
    ///  Retrieves a unique identifier for each message in the maildrop.
    /// </summary>
    public void ListUniqueIds()
    {

      StartAction(8);

    }
    
    public string DecodeText(string line) 
    {
      return DateTimeValue.NormalizeDateString(line);
    }   

    /// <summary> 
    /// Applies a settings object. 
    /// </summary> 
    public void SetSettings(CmsContent UserLandParameter)
    {
      
      R(UserLandParameter);
      if (base.B != null)
        this.ezr = "";

    } 

    /// <summary>
    ///  Sends any string to the server.  This method is useful for testing.
    /// </summary>
    /// <param name="commandLine">The string to send to the server</param>
    public void SendRawCommand(string commandLine)
    {

      // A null command becomes empty, and an empty raw command sends nothing.
      rawCommand = commandLine == null ? "" : commandLine;
      ExecuteAction(6);

		}

    /// <summary>
    ///  Sends a single text line to the server using a crlf terminator.
    /// </summary>
    /// <param name="commLine">The text line to send to the server terminated with a crlf</param>
    private void SendCommand(string commLine)
    {

      if (commLine != null)
      {
        bool lockTaken = false;
        try
        {
          Monitor.Enter(((CryptoSettings)this).x, ref lockTaken);
          // Passwords and SASL tokens are masked in the log when masking is on. The prefix is cut
          // at the space after the mechanism name, e.g. "AUTH PLAIN ******".
          if (maskNextCommand && GetMaskSensitiveData())
            LogMessage(0, "******");
          else if (commLine.StartsWith("PASS ", System.StringComparison.Ordinal) && GetMaskSensitiveData())
            LogMessage(0, "PASS ******");
          else if ((commLine.StartsWith("AUTH PLAIN ", System.StringComparison.Ordinal) || commLine.StartsWith("AUTH XOAUTH2 ", System.StringComparison.Ordinal)) && GetMaskSensitiveData())
            LogMessage(0, commLine.Substring(0, commLine.IndexOf(' ', 5)) + " ******");
          else
            LogMessage(0, commLine);
          maskNextCommand = false;
        }
        finally { if (lockTaken) Monitor.Exit(((CryptoSettings)this).x); }
      }

      this.F(commLine, "\r\n");

      bool lockTaken1 = false;
      try
      {
        Monitor.Enter(((CryptoSettings)this).x, ref lockTaken1);
        LogMessage(1, ezq);
      }
      finally { if (lockTaken1) Monitor.Exit(((CryptoSettings)this).x); }

      // Every reply that does not start with "+" becomes error 171, including replies to raw
      // commands.
      if (!ezq.StartsWith("+", System.StringComparison.Ordinal))
        throw new PgpException(171, "POP protocol error. " + ezq + ".");

    }

    /// <summary>
    ///  Sets certain message headers for the message, such as Subject and From.
    /// </summary>
    private void ApplyHeaderFields()
    {

      int i = 0;
      while (i < this.headers.Count)
      {
        HeaderEntry hVar = (HeaderEntry)this.headers[i];
        if (hVar.F("subject"))
          this.subject = hVar.p();
        else if (hVar.F("from"))
          this.from = hVar.p();
        else if (hVar.F("date"))
          this.date = hVar.p();
        else if (hVar.F("cc"))
          this.cc = hVar.p();
        else if (hVar.F("reply-to"))
          this.replyTo = hVar.p();
        else if (hVar.F("to"))
          this.to = hVar.p();
        i++;
      }

    }

    /// <summary>
    ///  Sets the initial values for each header of a message.
    /// </summary>
    private void ResetHeaders()
    {

      this.lastHeaderName = this.subject = this.from = this.date = this.cc = this.replyTo = this.to = "";
      this.headers.Clear();
      this.messageBody = new ByteBuffer2();

    }

    /// <summary>
    ///  Waits until the read state returns to idle.
    /// </summary>
    private void WaitForCompletion()
    {

      object lockObject = ((CryptoSettings)this).x;
      bool lockTaken = false;
      try
      {
        Monitor.Enter(lockObject, ref lockTaken);
        // Reading is enabled only while waiting. The wait loop pumps events until the body or list
        // handler returns readState to 0.
        this.SetReadingEnabled(true);
        while (readState != 0)
        {
          this.@as();
        }
      }
      finally
      {
        if (lockTaken) Monitor.Exit(lockObject);
      }
      this.SetReadingEnabled(false);

    }

    /// <summary>
    ///  Sets the count and size values after a STAT command.
    /// </summary>
    private void ReadStatus()
    {

      SendCommand("STAT");
      // The STAT reply is "+OK <count> <size>": the count runs from index 4 to the next space
      // after index 5, and the size is the rest of the line.
      int pos = this.ezq.IndexOf(' ', 5);
      string temp = StringHelper2.Cg(this.ezq, 4, pos);

      this.messageCount = Int32.Parse(temp);

      temp = StringHelper2.Gb(this.ezq, pos + 1);
      this.totalSize = Int64.Parse(temp);

    }

    /// <summary>
    /// Resets the base state and the decoder charset.
    /// </summary>
    internal override void ResetNegotiation()
    {

        base.ResetNegotiation();
        this.evz.p();
        this.evz.J(this.charset);

    }

    /// <summary>
    ///  The state property of the control. The zero value denotes the idle state of the control.
    /// </summary>
    /// <returns>True when the state property is zero</returns>
    public bool IsIdle()
    {

      bool returnValue = currentAction == 0;
      return returnValue;

    }

    /// <summary>
    ///  Invokes control methods synchronously.
    /// </summary>
    /// <param name="action">The type of action to perform</param>
    public void StartAction(int action)
    {

      ExecuteAction(action);

    }

    private void ExecuteAction(int action)
    {
      if (action == 0)
        aQ();
      else
      {
        bool lockTaken = false;
        try
        {
          Monitor.Enter(((CryptoSettings)this).x, ref lockTaken);
          // Only one action runs at a time. A second call while one is running throws instead of
          // waiting.
          if (currentAction != 0)
            throw new PgpException(174, "Busy performing current action.");
          // The negotiation state is reset under the lock before currentAction is set, so every
          // action starts from a clean decoder and charset.
          ResetNegotiation();
          currentAction = action;
        }
        finally { if (lockTaken) Monitor.Exit(((CryptoSettings)this).x); }

        try
        {
          switch (action)
          {
            case 1: // connect
              if (!IsConnected())
                ConnectToServer();
              switch (ezu)
              {
                case 0: // USER/PASS
                  SendCommand("USER " + userName);
                  SendCommand("PASS " + password);
                  break;
                case 1: // CRAM-MD5
                  SendCommand("AUTH CRAM-MD5");
                  {
                    // The challenge is the text after the first space of the "+ " reply.
                    string challenge = StringHelper2.Gb(ezq, ezq.IndexOf(" ", System.StringComparison.Ordinal) + 1);
                    byte[] digest = A(StringHelper2.aG(challenge), userName, password);
                    SendCommand(StringHelper2.Uz(digest));
                  }
                  break;
                case 2: // NTLM
                  SendCommand("AUTH NTLM");
                  SendCommand(BuildNtlmResponse("NTLM", userName, password, GetRemoteHost(), ""));
                  // The second NTLM step uses the server challenge taken from the reply to the
                  // first step.
                  SendCommand(BuildNtlmResponse("NTLM", userName, password, GetRemoteHost(), StringHelper2.Gb(ezq, ezq.IndexOf(" ", System.StringComparison.Ordinal) + 1)));
                  break;
                case 3: // APOP
                  SendCommand("APOP " + userName + " " + ComputeApopDigest());
                  break;
                case 4: // PLAIN
                  NullDelimitedFormatter ld00e1 = new NullDelimitedFormatter();
                  ld00e1.SetMode(1);
                  SendCommand("AUTH PLAIN " + ld00e1.Format(userName, password, authorizationIdentity));
                  break;
                case 5: // DIGEST-MD5
                  DigestAuthenticator ld00e2 = new DigestAuthenticator();
                  ld00e2.SetMode(1);
                  ld00e2.SetDigestUri("pop/" + GetServerName());
                  SendCommand("AUTH DIGEST-MD5");
                  ld00e2.ParseChallenge(StringHelper2.Gb(ezq, ezq.IndexOf(" ", System.StringComparison.Ordinal) + 1));
                  string authRequest = ld00e2.Format(userName, password, authorizationIdentity);
                  SendCommand(authRequest.Replace("\r\n", ""));
                  if (ezq.StartsWith("+ ", System.StringComparison.Ordinal))
                    SendCommand("");
                  break;
                case 6: // Kerberos
					          // Without a configured SPN, the service name defaults to "POP3/"
					          // plus the remote host.
					          string servicePrefix = GetKerberosSpn();
                    if (servicePrefix == null || servicePrefix.Length == 0)
					              servicePrefix = "POP3/" + GetRemoteHost();
                    SendCommand("AUTH GSSAPI");
                    SendCommand(BuildNtlmResponse("Kerberos", userName, password, servicePrefix, ""));
                    SendCommand(BuildAuthHeader(StringHelper2.Gb(ezq, ezq.IndexOf(" ", System.StringComparison.Ordinal) + 1), userName));
                    break;
                case 7: // XOAUTH2
                  BearerFormatter ld00e4 = new BearerFormatter();
                  ld00e4.SetMode(1);
                  string authCmd = "AUTH XOAUTH2";
                  string authStr = ld00e4.Format(userName, password, authorizationIdentity);
                  // When "AUTH XOAUTH2 " plus the token and CRLF would exceed 255 characters, the
                  // token is sent in a separate line after the server's "+ " continuation.
                  if (authCmd.Length + authStr.Length + 2 > 255)
                  {
                    SendCommand(authCmd);
                    if (ezq.StartsWith("+ ", System.StringComparison.Ordinal))
                    {
                      maskNextCommand = true;
                      SendCommand(authStr);
                    }
                  }
                  else
                    SendCommand(authCmd + " " + authStr);
                  // A "+ " reply after the token carries base64 JSON error details. One empty line
                  // completes the exchange before the failure is raised.
                  if (ezq.StartsWith("+ ", System.StringComparison.Ordinal))
                  {
                    /* The SASL XOAUTH2 mechanism returns error details JSON wrapped in 
                     * base64 encoding. Authentication requires just one more call to the
                     * server using a single CRLF, and then we need to fail. The server
                     * will respond with a negative response, but that will be ignored.
                     */
                    string json = StringHelper2.Gb(ezq, 2);
                    // For example, "+ eyJ..." is trimmed, base64-decoded and included in the
                    // exception message.
                    json = json.Trim();
                    json = StringHelper2.aU(StringHelper2.p(json));
                    SendCommand("");
                    throw new PgpException(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + json + ".");
                  }
                  break;
              }
              // A successful login always runs STAT, so the message count and total size are
              // current.
              ReadStatus();
              break;
            case 2: // disconnect
              if (IsConnected())
              {
                try
                {
                  bool lockTaken2 = false;
                  try
                  {
                    Monitor.Enter(((CryptoSettings)this).x, ref lockTaken2);
                    LogMessage(2, "Forcing disconnection from POP server.");
                  }
                  finally { if (lockTaken2) Monitor.Exit(((CryptoSettings)this).x); }
                  SendCommand("QUIT");
                }
                finally
                {
                  SetConnectionState(false);
                }
              }
              break;
            case 5: // reset
              SendCommand("RSET");
              break;
            case 4: // delete
              // DELE is followed by STAT, so the count and size reflect the deletion.
              SendCommand("DELE " + messageNumber.ToString());
              ReadStatus();
              break;
            case 3: // retrieve
              recipients.Clear();

              bool lockTaken3 = false;
              string cmd;
              try
              {
                Monitor.Enter(((CryptoSettings)this).x, ref lockTaken3);
                ResetHeaders();

                // topLineCount -1 requests headers only with "TOP n 0", 0 requests the whole
                // message with RETR, and a positive value requests that many body lines.
                switch (topLineCount)
                {
                  case -1: // headers only
                    cmd = "TOP " + messageNumber + " 0";
                    break;
                  case 0:
                    cmd = "RETR " + messageNumber;
                    break;
                  default:
                    cmd = "TOP " + messageNumber + " " + topLineCount;
                    break;
                }
              }
              finally { if (lockTaken3) Monitor.Exit(((CryptoSettings)this).x); }

              SendCommand(cmd);
              // readState must be set after the command reply and before waiting. Incoming lines
              // are routed by it: 1 headers, 2 body, 3 LIST, 4 UIDL.
              readState = 1;
              bytesReceived = 0;
              // With includeHeaders set, output starts before the header lines. Otherwise
              // FinishHeaders starts it at the body.
              if (includeHeaders)
              {
                if (ezr.Length != 0)
                {
                  try
                  {
                    this.c(0L);
                  }
                  catch (PgpException e)
                  {
                    djC(e);
                    this.djv(e);
                  }
                }
                this.NotifyProgress(1);
              }
              WaitForCompletion();
              // Subject, From and the other fields are filled only after the whole message has
              // been read.
              ApplyHeaderFields();
              break;
            case 7: // list
              SendCommand("LIST");
              readState = 3;
              WaitForCompletion();
              break;
            case 8: // unique ids
              SendCommand("UIDL");
              readState = 4;
              WaitForCompletion();
              break;
            case 9: // status
              ReadStatus();
              break;
            case 10: // size of one message
              SendCommand("LIST " + messageNumber);
              break;
            case 11: // unique id of one message
              SendCommand("UIDL " + messageNumber);
              break;
            case 6: // raw command
              if (rawCommand.Length > 0)
                SendCommand(rawCommand);
              break;
          }
        }
        finally
        {
          bool lockTaken4 = false;
          try
          {
            Monitor.Enter(((CryptoSettings)this).x, ref lockTaken4);
            try
            {
              // After any action, including one that failed, a pending state 201 triggers a
              // reconnect attempt whose errors are ignored. currentAction is then always reset to
              // 0 so the session never stays busy.
              if (base.Q != null)
              {
                if (base.Q.D() == 201)
                {
                  try
                  {
                    ConnectCore(false, true);
                  }
                  catch (PgpException)
                  {
                  }
                }
                D();
              }
            }
            finally
            {
              currentAction = 0;
              ProcessPendingEvents();
            }
          }
          finally { if (lockTaken4) Monitor.Exit(((CryptoSettings)this).x); }
        }

      }

    }

    internal override void UpdateEffectiveReconnectMode()
    {

      EffectiveReconnectMode = 3;

    }

    /// <summary>
    ///  Connects to the mail server.
    /// </summary>
    private void ConnectToServer()
    {

      messageCount = 0;
      totalSize = 0;
      apopTimestamp = null;

      LogMessage(2, "Connecting to mail server.");
      Bs();
      ResetToMessage(1);
      bool startedTls = false;
      int sslMode = GetReconnectMode();
      // Mode 0 on port 110 is treated as explicit STLS, since port 110 is the plain POP3 port.
      if (sslMode == 0 && this.GetRemotePort() == 110)
        sslMode = 2;
      switch (sslMode)
      {
        case 0: // automatic, not on the plain port
          StartSslDefault();
          break;
        case 2: // explicit
          // With STLS the greeting is read in plain text before TLS starts. In the other modes it
          // is read after the TLS handshake.
          ReadGreeting();
          startedTls = true;
          SendCommand("STLS");
          StartSslDefault();
          break;
        case 1: // implicit
          StartSslDefault();
          break;
      }
      if (!startedTls)
        ReadGreeting();
    }

    /// <summary>
    /// Reads the greeting and sets the apop timestamp.
    /// </summary>
    private void ReadGreeting()
    {

      // A null command sends only a CRLF-less read. This uses the SendCommand path to read the
      // server greeting and check it for "+".
      SendCommand(null);
      // The APOP timestamp runs from the first "<" to the following ">", or to the end of the
      // greeting line if there is none.
      int pos = ezq.IndexOf("<", System.StringComparison.Ordinal);
      int end = pos > -1 ? ezq.IndexOf(">", pos, System.StringComparison.Ordinal) : -1;
      if (end > -1)
        apopTimestamp = ezq.Substring(pos, end + 1 - pos);
      else if (pos > -1)
        apopTimestamp = StringHelper2.Gb(ezq, pos);

    }

    /// <summary>
    ///  Computes the digest for apop authentication requests.
    /// </summary>
    private string ComputeApopDigest()
    {

      string returnValue;

      // APOP cannot proceed without a timestamp in the greeting.
      if (apopTimestamp == null)
        throw new PgpException(10000, "APOP timestamp not found.");

      returnValue = StringHelper2.W(8, StringHelper2.W(6, apopTimestamp + password));
      return returnValue;

    }

    /// <summary>
    ///  Sets the option for decoding the email header fields of each message
    /// </summary>
    /// <param name="decodeHeaders"></param>
    public void SetAutoDecode(bool decodeHeaders)
    {

      this.autoDecodeHeaders = decodeHeaders;

    }

    /// <summary>
    ///  Gets an option for decoding the email header fields of each message
    /// </summary>
    /// <returns></returns>
    public bool GetAutoDecode()
    {

      bool returnValue = autoDecodeHeaders;
      return returnValue;

    }

    /// <summary>
    ///  Gets the To and Cc recipients of a retrieved message.
    /// </summary>
    /// <returns>The To and Cc recipients.</returns>
    public ObjectList2 GetRecipients()
    {

      ObjectList2 returnValue = this.recipients;
      return returnValue;

    }

    /// <summary>
    ///  Gets the name of the mail server.
    /// </summary>
    /// <returns>The name of the mail server.</returns>
    public string GetServerName()
    {

      string returnValue = this.GetRemoteHost();
      return returnValue;

    }

    /// <summary> 
    /// Sets the name of the mail server. 
    /// </summary> 
    /// <param name="value"></param>
    public void SetHostName(string value)
    {

      this.SetRemoteHost(value);

    }

    public int GetTimeout()
    {

      int returnValue = GetRemotePort();
      return returnValue;

    }

    public void SetTimeout(int value)
    {

      this.SetRemotePort(value);

    }

    /// <summary>
    ///  Gets the user name used when creating a remote mailbox object.
    /// </summary>
    /// <returns>The user name used when creating a remote mailbox object.</returns>
    public string GetUserName()
    {

      string returnValue = userName;
      return returnValue;

    }

    /// <summary>
    ///  Sets the user name to retrieve mail from the specified mailbox.
    /// </summary>
    /// <param name="userID">The user name used when creating the remote mailbox object.</param>
    public void SetUserName(string userID)
    {

      // CR and LF are removed so the value cannot inject an extra protocol line.
      userName = userID == null ? "" : userID.Replace("\r", "").Replace("\n", "");

    }

    /// <summary> 
    /// Gets the password used when creating a remote mailbox object
    /// </summary> 
    /// <returns>The password used when creating a remote mailbox object.</returns>
    public string GetPassword()
    {

      string returnValue = password;
      return returnValue;

    }

    /// <summary>
    ///  Assigns the password used to retrieve mail from the specified mailbox.
    /// </summary>
    public void SetPassword(string password)
    {

      // CR and LF are removed so the password cannot inject an extra protocol line.
      this.password = password == null ? "" : password.Replace("\r", "").Replace("\n", "");

    }

    /// <summary>
    ///  Gets the unique identifier of the current message.
    /// </summary>
    /// <returns>The unique identifier of the current message.</returns>
    public string GetUniqueId()
    {

      string returnValue;

      if (!IsConnected())
        returnValue = "";
      else
      {
        // The UID is cached per message number. Errors are reported through djv and return an
        // empty string instead of being thrown.
        if (uniqueId == null)
        {
          try
          {
            ExecuteAction(11);
            uniqueId = StringHelper2.Gb(ezq, ezq.IndexOf(' ', 4) + 1);
          }
          catch (System.Exception e)
          {
            this.djv(new PgpException(e));
            return "";
          }
        }
        returnValue = uniqueId;
      }
      return returnValue;

    }

    /// <summary>
    ///  Gets the count of messages in the maildrop.
    /// </summary>
    /// <returns>The count of messages.</returns>
    public int GetMessageCount()
    {

      int returnValue = this.messageCount;
      return returnValue;

    }

    /// <summary>
    ///  Gets the size, in bytes, of the maildrop.
    /// </summary>
    /// <returns>The size, in bytes, of the maildrop.</returns>
    public long GetTotalSize()
    {

      try
      {
        ExecuteAction(9);
      }
      catch (System.Exception e)
      {
        this.djv(new PgpException(e));
      }
      long returnValue = this.totalSize;
      return returnValue;

    }

    public int GetMessageNumber()
    {

      int returnValue = messageNumber;
      return returnValue;

    }

    /// <summary>
    ///  Sets the message number of the message to read or delete.
    /// </summary>
    public void ResetToMessage(int value)
    {

      bool lockTaken = false;
      try 
      {
        Monitor.Enter(((CryptoSettings)this).x, ref lockTaken);
        // Message numbers below 1 are clamped to 1. Changing the number clears the cached size,
        // UID and body, so they are fetched again.
        messageNumber = value < 1 ? 1 : value;
        headers.Clear();
        messageBody = null;
        this.messageSize = 0;
        this.uniqueId = null;
      }
      finally 
      {
        if (lockTaken) Monitor.Exit(((CryptoSettings)this).x); 
      }

    }

    /// <summary>
    ///  Gets the size, in bytes, of a retrieved message.
    /// </summary>
    /// <returns>The size, in bytes, of a retrieved message.</returns>
    public int FetchMessageOctets()
    {

      int returnValue;

      if (!IsConnected())
        returnValue = 0;
      else
      {
        // A size of 0 means not yet fetched. The size comes from a "LIST n" reply "+OK n size".
        if (this.messageSize == 0)
        {
          try
          {
            ExecuteAction(10);
            this.messageSize = Int32.Parse(StringHelper2.Gb(ezq, ezq.IndexOf(' ', 4) + 1));
          }
          catch (System.Exception e)
          {
            this.djv(new PgpException(e));
          }
        }
        returnValue = this.messageSize;
      }
      return returnValue;
      
    }

    public int GetTopLineCount()
    {

      int returnValue = topLineCount;
      return returnValue;

    }

    public void SetTopLineCount(int value)
    {

      // Negative values become 0, which means RETR. The value -1 is only set internally by
      // RetrieveHeaders.
      topLineCount = value > 0 ? value : 0;

    }

    public bool GetIncludeHeaders()
    {

      bool returnValue = this.includeHeaders;
      return returnValue;

    }

    public void SetIncludeHeaders(bool value)
    {

      this.includeHeaders = value;

    }

    public ObjectList2 GetHeaders()
    {

      bool lockTaken = false;
      ObjectList2 returnValue;
      try
      {
        Monitor.Enter(((CryptoSettings)this).x, ref lockTaken);
        returnValue = this.headers;
      }
      finally { if (lockTaken) Monitor.Exit(((CryptoSettings)this).x); }
      return returnValue;

    }

    public string GetBody()
    {

      string returnValue;

      bool lockTaken = false;
      try
      {
        Monitor.Enter(((CryptoSettings)this).x, ref lockTaken);
        if (this.messageBody == null)
          returnValue = "";
        else
        {
          try
          {
            // If the body cannot be decoded as text, it falls back to a second conversion instead
            // of failing.
            returnValue = this.messageBody.X();
          }
          catch (PgpException)
          {
            returnValue = this.messageBody.J();
          }
        }
      }
      finally { if (lockTaken) Monitor.Exit(((CryptoSettings)this).x); }
      return returnValue;

    }

    public string GetHeadersText()
    {

      string msg = "";
      int i = 0;
      while (i < this.headers.Count)
      {
        // Continuation entries with an empty name are printed without "name:", only as an indented
        // line.
        if (((HeaderEntry)this.headers[i]).R().Length > 0)
          msg += ((HeaderEntry)this.headers[i]).R() + ":";
        msg += " " + ((HeaderEntry)this.headers[i]).p() + "\r\n";
        i++;
      }
      string returnValue = msg;
      return returnValue;

    }

    public void ExtractHeaders(string headerCollection)
    {

      HeaderParser.p(this.headers, headerCollection);

    }

    internal void AppendBody(byte[] msgBytes)
    {

      if (this.messageBody == null)
        this.messageBody = new ByteBuffer2();
      this.messageBody.Y(msgBytes);

    }

    public byte[] GetBodyBytes()
    {

      // Before any body has been received, an empty byte array is returned instead of null.
      byte[] returnValue = this.messageBody == null ? CryptoSettings.a : this.messageBody.b();
      return returnValue;

    }

    /// <summary>
    ///  Gets the  Subject: header of the message.
    /// </summary>
    /// <returns>The  Subject: header of the message.</returns>
    public string GetSubject()
    {

      string returnValue = this.subject;
      return returnValue;

    }

    /// <summary>
    ///  Gets the  From: header of the message.
    /// </summary>
    /// <returns>The  From: header of the message.</returns>
    public string GetFrom()
    {

      string returnValue = this.from;
      return returnValue;

    }

    public string GetDate()
    {

      string returnValue = this.date;
      return returnValue;

    }

    /// <summary>
    ///  Gets the  Cc: header of the message.
    /// </summary>
    /// <returns>The  Cc: header of the message.</returns>
    public string GetCc()
    {

      string returnValue = this.cc;
      return returnValue;

    }

    /// <summary>
    ///  Gets the  Reply-To: header of the message.
    /// </summary>
    /// <returns>The  Reply-To: header of the message.</returns>
    public string GetReplyTo()
    {

      string returnValue = this.replyTo;
      return returnValue;

    }

    /// <summary>
    ///  Gets the  To: header of the message.
    /// </summary>
    /// <returns>The  To: header of the message.</returns>
    public string GetTo()
    {

      string returnValue = this.to;
      return returnValue;

    }

    /// <summary>
    /// Forwards the status message to the listener.
    /// </summary>
    public override void NotifyResponse(string message, int severity, string srv, string category)
    {

      if (this.listener != null)
        this.listener.WriteAuditValue(message, severity, srv);

    }

    /// <summary>
    /// Called when the connect request has finished.
    /// </summary>
    public override void NotifyConnectionClosed(int p1, string p2)
    {

      if (p1 == 0)
        this.LogMessage(2, "Connected.");
      else
        this.djv(new PgpException(172, "Error communicating with server."));

    }

    public override void NotifyDisconnect(int p1, string p2)
    {

      if (p1 == 0)
        this.LogMessage(2, "Disconnected.");
      else
        this.djv(new PgpException(172, "Error communicating with server."));

    }

    /// <summary> 
    /// Finishes the headers and switches to reading the body.  
    /// </summary> 
    private void FinishHeaders()
    {

      if (!this.includeHeaders)
      {
        if (this.ezr.Length != 0)
        {
          try
          {
            this.c(0L);
          }
          catch (PgpException e)
          {
            djC(e);
            this.djv(e);
          }
        }
      }

      atLineStart = true;
      // The header-to-body switch also clears the continuation tracking, so body lines cannot
      // extend a header.
      readState = 2;
      this.NotifyProgress(1);
      lastHeaderIndex = -1;
      lastHeaderValue = "";

    }

    /// <summary>
    ///  Called when inbound data transfers have completed.
    /// </summary>
    /// <param name="buff">Data buffer.  The data may be zero length.</param>
    /// <param name="end">True for the last block of data.</param>
    public override void NotifyDataReceived(byte[] buff, bool end)
    {

      // A lone "." line while headers are still being read means the server sent no blank
      // separator line; headers are finished here so the switch below treats the terminator as
      // body data and ends the transfer.
      if (readState == 1 && end && buff.Length == 1 && buff[0] == '.')
        this.FinishHeaders();

      switch (this.readState)
      {
        case 0: // idle
          base.NotifyDataReceived(buff, end);
          break;
        case 1: // headers
          if (this.includeHeaders)
          {
            try
            {
              this.m(buff, end ? CryptoSettings.evr : CryptoSettings.a);
            }
            catch (PgpException e)
            {
              djC(e);
              this.djv(e);
            }
            if (this.messageBody != null && this.populateMessageText)
            {
              this.messageBody.t(buff).q(end ? CryptoSettings.evr : CryptoSettings.a);
            }
          }

          if (end)
          {
            // An empty final line is the blank line that separates the headers from the body.
            if (buff.Length == 0)
            {
              // base.f[1].f holds the expected remaining octets set in RetrieveMessage. It is only
              // decremented while it can absorb the amount, so it never goes below zero.
              if (base.f[1].f >= this.GetSendBuffer().Length)
                base.f[1].f -= this.GetSendBuffer().Length;
              this.FinishHeaders();
              return;
            }
            if (base.f[1].f >= buff.Length + this.GetSendBuffer().Length)
              base.f[1].f -= (buff.Length + this.GetSendBuffer().Length);
            string line = StringHelper2.aU(buff);
            string hdr = HeaderParser.N(line);
            string val = HeaderParser.A(line);
            string aggVal = val;

            // aggVal keeps the undecoded value, so AddHeader can tell whether consecutive
            // encoded-words should be joined without whitespace.
            if (this.autoDecodeHeaders)
              val = evz.X(val);
            
            AddHeader(hdr, val, aggVal);
            if (hdr.Length > 0)
            {
              if (StringHelper2.GM(hdr, "TO"))
                RecipientParser.b(recipients, val, 0);
              else if (StringHelper2.GM(hdr, "CC"))
                RecipientParser.b(recipients, val, 1);
            }
            else if (val.Length > 0 && lastHeaderIndex > -1)
            {
              try
              {
                HeaderEntry temp = (HeaderEntry)headers[lastHeaderIndex];
                if (StringHelper2.GM("TO", temp.R()))
                  RecipientParser.b(recipients, temp.p(), 0);
                else if (StringHelper2.GM("CC", temp.R()))
                  RecipientParser.b(recipients, temp.p(), 1);
              }
              catch (PgpException e)
              {
                djC(e);
                this.djv(e);
              }
            }

            if (hdr.Length > 0)
              lastHeaderName = hdr;
            // lastHeaderName carries over through continuation lines, so a folded Content-Type
            // still updates the decoder charset.
            if (StringHelper2.GM(lastHeaderName, "Content-Type"))
            {
              evz.l(val);
              if (messageBody != null)
              {
                messageBody.W((evz.q()));
              }
            }
          }
          break;
        case 2: // body
          // Dot-stuffing: a body line that begins with "." arrives with one extra leading dot,
          // which is removed before the data is passed on. A line that is exactly "." ends the
          // multi-line response.
          int buffLen = buff.Length;
          if (atLineStart && buffLen > 0 && buff[0] == '.')
          {
            buffLen--;
            // With allowTerminationOctetInBody set, a bare "." line ends the message only when
            // Transport.ck() returns false. Otherwise it passes through as an empty body line.
            if (buffLen == 0 && (!allowTerminationOctetInBody || !Transport.ck()))
            {
              base.m();

              this.NotifyComplete(1);        
              readState = 0;
              DictionaryHelper.Y(((CryptoSettings)this).x);
              return;
            }
            // Strips the leading stuffed dot. For example, the received line "..abc" becomes
            // ".abc" and buffLen goes from 5 to 4.
            if (!allowTerminationOctetInBody || buffLen > 0)
            {
              byte[] temp = buff;
              buff = new byte[buffLen];
              ArrayUtil.U(temp, 1, buff, 0, buffLen);
            }
          }
          // The next block starts a new line only if this block ended one, so a dot check never
          // runs in the middle of a line that spans several blocks.
          atLineStart = end;

          // The byte count adds two for the CRLF the transport removed from each completed line,
          // so it can be compared with the LIST octet count.
          bytesReceived += buffLen;
          if (end)
            bytesReceived += "\r\n".Length;
          try
          {
            m(buff, end ? CryptoSettings.evr : CryptoSettings.a);
          }
          catch (PgpException e)
          {
            djC(e);
            this.djv(e);
          }
          if (this.messageBody != null && this.populateMessageText)
          {
            this.messageBody.t(buff).q(end ? CryptoSettings.evr : CryptoSettings.a);
          }
          // When the decoder has a charset, the body bytes are re-encoded through it before they
          // reach the listener.
          if (evz.q().Length > 0)
            buff = StringHelper2.aG(evz.V(buff));
          NotifyData(1, bytesReceived, buff, end);
          break;

        case 3: // message sizes
          {
            string temp = evz.V(buff);
            int k_ = temp.IndexOf(' ');
            try
            {
              // LIST and UIDL lines are "<number> <value>". A line that does not parse, including
              // the terminating ".", sets readState to 0, which ends WaitForCompletion.
              int id = Int32.Parse(StringHelper2.Cg(temp, 0, k_));
              int size = Int32.Parse(StringHelper2.Gb(temp, k_ + 1));
              this.NotifySize(id, size);
            }
            catch (System.Exception)
            {
              readState = 0;
            }
          }
          break;

        case 4: // unique ids
          {
            string temp = evz.V(buff);
            int k_ = temp.IndexOf(' ');
            try
            {
              int id = Int32.Parse(StringHelper2.Cg(temp, 0, k_));
              string uid = StringHelper2.Gb(temp, k_ + 1);
              this.NotifyUid(id, uid);
            }
            catch (System.Exception)
            {
              readState = 0;
            }
          }
          break;
      }

    }

    public override void NotifyProgress(int what)
    {

      if (listener != null)
        listener.WriteAuditCount(what);

    }

    public void NotifyData(int what, long where, byte[] buff, bool done)
    {

      if (listener != null)
        listener.WriteAuditBlob(what, where, base.f[what].p(where), buff, done);

    }

    public override void NotifyBodyData(int what, long where, byte[] buff)
    {

      if (listener != null)
        listener.WriteAuditBlob(what, where, base.f[what].p(where), buff, false);

    }

    public override void NotifyComplete(int what)
    {

      if (listener != null)
        listener.WriteAuditEnd(what);

    }

    /// <summary>
    /// Forwards an error to the listener.
    /// </summary>
    public override void NotifyError(int type, string descriptor)
    {

      if (listener != null)
        listener.WriteAuditTag(type, descriptor);

    }

    /// <summary> 
    /// Reports the size of a message. 
    /// </summary> 
    public virtual void NotifySize(int messageID, int messageSize)
    {

      if (listener != null)
        listener.WriteAuditIndexed(messageID, "", messageSize);

    }

    /// <summary> 
    /// Reports the unique identifier of a message. 
    /// </summary> 
    public virtual void NotifyUid(int messageID, string messageUID)
    {

      if (listener != null)
        listener.WriteAuditIndexed(messageID, messageUID, 0);

    }

    /// <summary>
    /// Sends the message to the user event message handler.
    /// </summary>
    /// <param name="level">The output severity</param>
    /// <param name="context">The message string</param>
    public override void LogMessage(int level, string context)
    {

      if (listener != null)
        listener.WriteAuditCode(level, context);

    }

    /// <summary>
    ///  Adds a header or continues the previous one.
    /// </summary>
    /// <param name="header">The header name</param>
    /// <param name="value">The header value</param>
    /// <param name="old">The undecoded header value</param>
    public virtual void AddHeader(string header, string value, string old)
    {

      HeaderEntry item;

      // An empty header name means a folded continuation line. It is appended to the last header
      // only while the header count is within maxHeaders, and -1 means unlimited.
      if (header.Length == 0 && (this.maxHeaders == -1
          || (this.headers.Count <= this.maxHeaders && this.lastHeaderIndex == this.headers.Count - 1)))
      {
        item = (HeaderEntry)ListHelper.J(this.headers);
        old = old.Trim();
        // Adjacent encoded-words are concatenated directly; any other continuation goes through
        // item.W.
        if (autoDecodeHeaders && lastHeaderValue.EndsWith("?=", System.StringComparison.Ordinal) && old.StartsWith("=?", System.StringComparison.Ordinal))
          item.p(item.p() + value);
        else
          item.W(value);
      }
      else if (this.maxHeaders == -1 || this.headers.Count < this.maxHeaders)
      {
        headers.Add(new HeaderEntry(header, value));
        this.lastHeaderIndex = headers.Count - 1;
      }
      else
        this.lastHeaderIndex = -1;

      this.lastHeaderValue = old;

      if (listener != null)
        listener.WriteAuditPair(header, value);

    }

	  #endregion Methods

    #region Fields

		private long bytesReceived;
    private string apopTimestamp = "";
    private int currentAction = 0;
    private int readState = 0;
    private int messageCount = 0;
    private long totalSize = 0L;
    private int messageNumber = 1;
    private int topLineCount = 0;
    private bool includeHeaders = false;
    private bool maskNextCommand = false;
    private string rawCommand = "";
    private string userName = "";
    private string password = "";
    private string authorizationIdentity = "";
    private bool autoDecodeHeaders = true;
    private string lastHeaderName = "";
    private ObjectList2 headers = new ObjectList2();
    private ByteBuffer2 messageBody = null;
    private int messageSize = 0;
    private string uniqueId = null;
    private bool atLineStart = false;
    private bool getMessageSize = false;
    private int maxHeaders = -1;
    private ObjectList2 recipients = new ObjectList2();
    private int lastHeaderIndex = -1;
    private string lastHeaderValue = "";
    protected internal static byte[] OkPrefixBytes = StringHelper2.al("+");
    protected internal static byte[] StlsCommandBytes = StringHelper2.al("STLS\r\n");
    private string subject = "";
    private string from = "";
    private string date = "";
    private string cc = "";
    private string replyTo = "";
    private string to = "";
    private string charset = "";
    private bool allowTerminationOctetInBody = false;
    private Pop3Listener listener = null;
    private bool populateMessageText = true;

    #endregion Fields
	}
}
