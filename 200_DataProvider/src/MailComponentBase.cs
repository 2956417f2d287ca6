/*
 * Drives an SMTP conversation and holds the message to send: sender, recipient list, header
 * options, body text and an optional file or stream. Entry points such as fc, ff and StartSend go
 * through PerformAction, which admits one action at a time through the state field and then runs
 * Connect, SendMessage, ForceDisconnect or the EXPN and VRFY helpers. Every command passes through
 * SendCommandLine, which either writes to an output stream or sends to the server and checks the
 * reply codes. BuildHeaders assembles the header block from the fields, and GetPaddingMode exposes
 * many of the same fields as named configuration keys.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Data;

namespace DataProvider 
{
  internal class MailComponentBase : TransferSession3 
  {
      /// <summary>
      /// Zero means idle. Otherwise it holds the number of the action PerformAction is running, and
      /// the value 5 makes SendCommandLine pass each 2xx reply line to OnExpandLine.
      /// </summary>
      private int state = 0;
      /// <summary>
      /// Fold width that FoldHeader uses when foldHeaders is true, and the width used for the EXPN
      /// and VRFY command lines.
      /// </summary>
      private int maxHeaderLength = 72;
      private bool useEhlo = true;
      private bool stopOnToErrors = true;
      private bool stopOnCcErrors = true;
      private bool stopOnBccErrors = false;
      private string from = "";
      private string replyTo = "";
      private string subject = "";
      private string otherHeaders = "";
      private string messageText = "";
      private string hello = "";
      private string customCommand = "";
      private string user = "";
      private string password = "";
      private string returnPath = "";
      /// <summary>
      /// When not null, SendMail writes its commands and data here instead of to the server,
      /// PerformAction skips Connect for send actions, and no RSET is sent.
      /// </summary>
      private Cpr outputStream = null;
      private bool keepQueue = false;
      private bool discardOutput = false;
      private byte[] messageBytes = ByteConstants.DefaultKey;
      private string returnReceiptTo = "";
      private string dispositionNotificationTo = "";
      private int priority = 0;
      private int importance = 0;
      private int sensitivity = 0;
      private ILogWriter2 logWriter = null;
      /// <summary>
      /// The value "*" makes BuildHeaders fill the Date header from generatedDate, any other value
      /// is written as given, and a zero-length value drops the header; messageIdValue follows the
      /// same rule for Message-Id.
      /// </summary>
      private string dateValue = "*";
      private string generatedDate = "";
      private string messageIdValue = "*";
      private string generatedMessageId = "";
      private bool allowEmptyTo = false;
      /// <summary>
      /// To, Cc and Bcc entries share this one list; SetTo, SetCc and SetBcc pass kinds 0, 1 and 2
      /// to LinkHeaderParser.
      /// </summary>
      private ItemList recipients = new ItemList();
      private ItemList headerList = new ItemList();
      private string messageHeaders = "";
      private bool foldHeaders = true;
      private bool sendRset = true;
      private string authorizationIdentity = "";
      private string messageIdAlgorithm = "SHA1";
      private bool addBccHeader = false;
      /// <summary>
      /// True only while SendSecret runs, so the status log shows a placeholder instead of the
      /// credentials.
      /// </summary>
      private bool hideCommandText = false;
      /// <summary>
      /// Holds the last block handed to OnBlockData, which can be read back through the
      /// TransferText key.
      /// </summary>
      protected internal byte[] transferText = ByteConstants.DefaultKey;
      /// <summary>
      /// An owner that implements ILogWriter2 receives the status and transfer log calls below;
      /// with any other owner, those overrides do nothing.
      /// </summary>
      public MailComponentBase(object owner, object context) : base(owner, context) {
          if (owner is ILogWriter2) {
              logWriter = (ILogWriter2)owner;
          }
          Initialize();
      }
      /// <summary>
      /// Reset and construction share Initialize, so both return every option to its default and
      /// clear the message.
      /// </summary>
      public override void Reset() {
          Initialize();
      }
      private void Initialize() {
          state = 0;
          maxHeaderLength = 72;
          useEhlo = true;
          stopOnToErrors = true;
          stopOnCcErrors = true;
          stopOnBccErrors = false;
          from = "";
          replyTo = "";
          subject = "";
          otherHeaders = "";
          messageText = "";
          hello = "";
          customCommand = "";
          user = "";
          password = "";
          returnPath = "";
          outputStream = null;
          keepQueue = false;
          messageBytes = ByteConstants.DefaultKey;
          returnReceiptTo = "";
          dispositionNotificationTo = "";
          priority = 0;
          importance = 0;
          sensitivity = 0;
          dateValue = "*";
          generatedDate = "";
          messageIdValue = "*";
          generatedMessageId = "";
          allowEmptyTo = false;
          recipients = new ItemList();
          headerList = new ItemList();
          messageHeaders = "";
          foldHeaders = true;
          sendRset = true;
          addBccHeader = false;
          authorizationIdentity = "";
          messageIdAlgorithm = "SHA1";
          vt(ByteConstants.p);
          // An ArchiveException from fa or vf is swallowed, so construction and Reset still
          // finish.
          try {
              fa(4096);
              vf(25);
          } catch (ArchiveException) {
          }
          // ClearAttachments is virtual, so an override in a subclass also runs here, including
          // during construction.
          ClearAttachments();
          ExpectedResult = 25;
      }
      /// <summary>
      /// A code of 6, which Connect handles with AUTH GSSAPI, also sets elp before the base class
      /// receives the code.
      /// </summary>
      public override void SetResultCode(int code) {
          if (code == 6) {
              elp = true;
          }
          base.SetResultCode(code);
      }
      /// <summary>
      /// Reads or writes an option by key. A bare key returns the current value as text, while a
      /// key with a value assigns it and returns an empty string. Keys not matched here go to the
      /// base implementation.
      /// </summary>
      protected internal override string GetPaddingMode(ConfigEntry entry) {
          if (entry.KeyIs("KeepQueue")) {
              if (entry.IsBareKey()) {
                  return keepQueue.ToString();
              }
              keepQueue = entry.GetBoolean();
          } else if (entry.KeyIs("MaxHeaderLength")) {
              if (entry.IsBareKey()) {
                  return GetMaxHeaderLength().ToString();
              }
              SetMaxHeaderLength(entry.GetInt());
          } else if (entry.KeyIs("AllowEmptyTo")) {
              if (entry.IsBareKey()) {
                  return GetAllowEmptyTo().ToString();
              }
              SetAllowEmptyTo(entry.GetBoolean());
          } else if (entry.KeyIs("Hello")) {
              if (entry.IsBareKey()) {
                  return GetHello() ?? "";
              }
              SetHello(entry.GetValue());
          } else if (entry.KeyIs("StopOnBccErrors")) {
              if (entry.IsBareKey()) {
                  return stopOnBccErrors.ToString();
              }
              stopOnBccErrors = entry.GetBoolean();
          } else if (entry.KeyIs("StopOnToErrors")) {
              if (entry.IsBareKey()) {
                  return stopOnToErrors.ToString();
              }
              stopOnToErrors = entry.GetBoolean();
          } else if (entry.KeyIs("StopOnCcErrors")) {
              if (entry.IsBareKey()) {
                  return stopOnCcErrors.ToString();
              }
              stopOnCcErrors = entry.GetBoolean();
          } else if (entry.KeyIs("OtherHeaders")) {
              if (entry.IsBareKey()) {
                  return GetEncodedMessage();
              }
              SetOtherHeaders(entry.GetRawValue());
          } else if (entry.KeyIs("ReturnPath")) {
              // ReturnPath reads back through GetAttachmentCount, which returns returnPath.
              if (entry.IsBareKey()) {
                  return GetAttachmentCount();
              }
              SetReturnPath(entry.GetRawValue());
          } else if (entry.KeyIs("FoldHeaders")) {
              if (entry.IsBareKey()) {
                  return foldHeaders.ToString();
              }
              foldHeaders = entry.GetBoolean();
          } else if (entry.KeyIs("AuthorizationIdentity")) {
              if (entry.IsBareKey()) {
                  return authorizationIdentity ?? "";
              }
              authorizationIdentity = entry.GetValue();
          } else if (entry.KeyIs("MessageIdAlgorithm")) {
              if (entry.IsBareKey()) {
                  return messageIdAlgorithm;
              }
              messageIdAlgorithm = entry.GetValue();
          } else if (entry.KeyIs("SendRSET")) {
              if (entry.IsBareKey()) {
                  return sendRset.ToString();
              }
              sendRset = entry.GetBoolean();
          } else if (entry.KeyIs("MessageHeadersString") && entry.IsBareKey()) {
              return GetMessageHeaders();
          } else if (entry.KeyIs("TransferText") && entry.IsBareKey()) {
              return StringHelper.rG(transferText);
          } else if (entry.KeyIs("AddBCcHeader")) {
              if (entry.IsBareKey()) {
                  return addBccHeader.ToString();
              }
              addBccHeader = entry.GetBoolean();
          } else {
              return base.GetPaddingMode(entry);
          }
          return "";
      }
      /// <summary>
      /// fc and ff start actions 1 (Connect) and 2 (ForceDisconnect), and StartSend starts action
      /// 3, which sends with the MAIL verb.
      /// </summary>
      public override void fc() {
          PerformAction(1);
      }
      public override void ff() {
          PerformAction(2);
      }
      public virtual void StartSend() {
          PerformAction(3);
      }
      /// <summary>
      /// Sends a line and logs ResponseText without checking its reply code. After the empty
      /// XOAUTH2 answer, whatever reply follows therefore raises no protocol error before Connect
      /// throws its own detailed one.
      /// </summary>
      private void SendRawLine(string line) {
          OnStatus(0, line);
          SendCommand(line, "\r\n");
          OnStatus(1, ResponseText);
      }
      internal void SetTextValue(string command) {
          SendCommandLine(command, null);
      }
      /// <summary>
      /// The finally block clears hideCommandText even when the command fails, so later commands
      /// are logged normally.
      /// </summary>
      private void SendSecret(string command) {
          hideCommandText = true;
          try {
              SetTextValue(command);
          } finally {
              hideCommandText = false;
          }
      }
      internal void SendCommandLine(string command, Cpr output) {
          // A null command is not logged. Connect passes null before its first hello. With output
          // set, the command is only written there and no reply is read; otherwise replies are
          // read in a loop until a final line arrives.
          if (command != null) {
              OnStatus(0, hideCommandText ? "[credentials hidden]" : command);
          }
          if (output != null) {
              if (discardOutput) {
                  return;
              }
              try {
                  output.Write(StringHelper.rZ(command + "\r\n"));
              } catch (System.IO.IOException ex) {
                  // Write failures surface as ArchiveException 304, carrying the I/O message.
                  throw new ArchiveException(304, ex.Message);
              }
          } else {
              SendCommand(command, "\r\n");
              while (true) {
                  OnStatus(1, ResponseText);
                  int length = ResponseText.Length;
                  bool failed = false;
                  if (length > 0) {
                      switch (ResponseText[0]) {
                      case '1':
                          break;
                      case '2':
                          // A bare code with nothing after it, such as "250", counts as the final
                          // line.
                          if (length <= 3) {
                              return;
                          }
                          // During action 5 (EXPN), each 2xx line is also passed on to
                          // OnExpandLine.
                          if (state == 5) {
                              this.OnExpandLine(StringHelper.ss(ResponseText, 4));
                          }
                          // A hyphen in the fourth position marks a continuation line, so
                          // "250-SIZE" keeps the loop reading while "250 OK" ends it. A 1xx reply
                          // also keeps reading, a 3xx reply returns at once, and any other reply,
                          // or an empty one, throws error 161.
                          if (ResponseText[3] != '-') {
                              return;
                          }
                          break;
                      case '3':
                          return;
                      default:
                          failed = true;
                          break;
                      }
                  } else {
                      failed = true;
                  }
                  if (failed) {
                      throw new ArchiveException(161, "SMTP protocol error. " + ResponseText + ".");
                  }
                  // ReceiveAll runs before the loop reads the next line of a 1xx or continued 2xx
                  // reply.
                  this.ReceiveAll();
              }
          }
      }
      /// <summary>
      /// Any exception from EHLO, including a rejected reply, falls back to HELO with the same
      /// name. With useEhlo false, only HELO is sent.
      /// </summary>
      private void SendHello(string name) {
          if (useEhlo) {
              try {
                  this.SetTextValue("EHLO " + name);
              } catch (System.Exception) {
                  this.SetTextValue("HELO " + name);
              }
          } else {
              this.SetTextValue("HELO " + name);
          }
      }
      private string ExtractAddress(string value) {
          int start = value.IndexOf('<') + 1;
          int end = value.IndexOf('>');
          if (end == -1) {
              end = value.Length;
          }
          if (end - start > 256) {
              end = start + 256;
          }
          return StringHelper.yN(value, start, end);
      }
      private ItemList ParseHeaderList(string text) {
          ItemList list = new ItemList();
          HeaderBlock.ParseHeaders(list, text);
          return list;
      }
      /// <summary>
      /// Builds with regenerate false. A "*" Date or Message-Id therefore shows the values made by
      /// the last send, and is omitted before any send.
      /// </summary>
      public string GetMessageHeaders() {
          BuildHeaders(false);
          string result = messageHeaders;
          return result;
      }
      /// <summary>
      /// With foldHeaders off, the width is int.MaxValue. When encode is true, name and value go
      /// separately to EncodeHeaderWith. When it is false, they are joined and go to
      /// EncodeHeaderLine, as for Content-Type, Date and Message-Id.
      /// </summary>
      private string FoldHeader(string name, string value, bool encode) {
          int width = foldHeaders ? maxHeaderLength : int.MaxValue;
          string result;
          if (encode) {
              result = base.J.EncodeHeaderWith(name, value, width);
          } else {
              result = base.J.EncodeHeaderLine(name + value, width);
          }
          return result;
      }
      /// <summary>
      /// messageIdAlgorithm chooses the code passed to GenerateId: 6 when StringHelper.sj reports
      /// true for md5, 15 for sha256, and otherwise 7, which covers the default SHA1. The result is
      /// combined with from by NormalizeAddress and wrapped in angle brackets.
      /// </summary>
      private string CreateMessageId() {
          int algorithm = 7;
          if (StringHelper.sj("md5", messageIdAlgorithm)) {
              algorithm = 6;
          } else if (StringHelper.sj("sha256", messageIdAlgorithm)) {
              algorithm = 15;
          }
          return "<" + IdentityHelper.NormalizeAddress(IdentityHelper.GenerateId(this, algorithm), from) + ">";
      }
      /// <summary>
      /// If otherHeaders starts with CRLF, everything after those two characters becomes the whole
      /// header block and nothing is generated. Otherwise headers are emitted in a fixed order: To,
      /// From, Content-Type, Subject, Reply-To, Date, Message-Id, Cc, optional Bcc, then the
      /// receipt and priority headers, with otherHeaders last. Both paths refresh headerList from
      /// the result.
      /// </summary>
      public void BuildHeaders(bool regenerate) {
          if (this.GetEncodedMessage().StartsWith("\r\n", System.StringComparison.Ordinal)) {
              messageHeaders = StringHelper.ss(this.GetEncodedMessage(), 2);
              headerList = ParseHeaderList(messageHeaders);
          } else {
              TextBuilder2 builder = new TextBuilder2();
              string to = GetTo();
              if (to.Length > 0) {
                  builder.byu(FoldHeader("To: ", to, true) + "\r\n");
              }
              if (from.Length > 0) {
                  builder.byu(FoldHeader("From: ", from, true) + "\r\n");
              }
              if (base.J.GetEncodingName().Length > 0) {
                  // Content-Type is added only when an encoding name exists and otherHeaders has
                  // no case-insensitive "content-type:" at the start of a line. For "X-A:
                  // 1\r\nContent-Type: x", the match at 8 follows the CRLF at 6, so none is added.
                  // For "X-Content-Type: x", the match at 2 has no CRLF before it, so one is
                  // added.
                  int index = this.GetEncodedMessage().ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", System.StringComparison.Ordinal);
                  bool hasContentType = index != -1 && (index <= 0 || this.GetEncodedMessage().LastIndexOf("\r\n", index, System.StringComparison.Ordinal) + 2 == index);
                  if (!hasContentType) {
                      builder.byu(FoldHeader("Content-Type: ", "text/plain; charset=" + base.J.GetEncodingName(), false) + "\r\n");
                  }
              }
              if (subject.Length > 0) {
                  builder.byu(FoldHeader("Subject: ", subject, true) + "\r\n");
              }
              if (replyTo.Length > 0) {
                  builder.byu(FoldHeader("Reply-To: ", replyTo, true) + "\r\n");
              }
              string date = "";
              // When regenerate is true, generatedDate is replaced. When it is false, the value
              // from the last regenerate is reused, and a zero-length one yields no Date header.
              if (dateValue.Equals("*")) {
                  if (regenerate) {
                      generatedDate = FlexibleDate.FormatDefault();
                  }
                  if (generatedDate.Length > 0) {
                      date = generatedDate;
                  }
              } else {
                  date = dateValue;
              }
              if (date.Length > 0) {
                  builder.byu(FoldHeader("Date: ", date, false) + "\r\n");
              }
              string messageId = "";
              // Follows the same "*" rule as Date, so each send gets a new Message-Id while header
              // previews reuse the last one.
              if (messageIdValue.Equals("*")) {
                  if (regenerate) {
                      generatedMessageId = this.CreateMessageId();
                  }
                  if (generatedMessageId.Length > 0) {
                      messageId = generatedMessageId;
                  }
              } else {
                  messageId = messageIdValue;
              }
              if (messageId.Length > 0) {
                  builder.byu(FoldHeader("Message-Id: ", messageId, false) + "\r\n");
              }
              string cc = CloseOutputs();
              if (cc.Length > 0) {
                  builder.byu(FoldHeader("Cc: ", cc, true) + "\r\n");
              }
              // Bcc recipients appear in the headers only when addBccHeader is set. SendMail still
              // sends them RCPT TO either way.
              if (addBccHeader) {
                  string bcc = this.GetOuterContentType();
                  if (bcc.Length > 0) {
                      builder.byu(FoldHeader("Bcc: ", bcc, true) + "\r\n");
                  }
              }
              // The receipt headers are written unfolded, unlike the address headers above.
              if (returnReceiptTo.Length > 0) {
                  builder.byu("Return-Receipt-To: " + returnReceiptTo + "\r\n");
              }
              if (dispositionNotificationTo.Length > 0) {
                  builder.byu("Disposition-Notification-To: " + dispositionNotificationTo + "\r\n");
              }
              // Values 1 to 3 pick a header text, and 0 or any other value writes no header.
              // Importance and Sensitivity follow the same rule.
              switch (priority) {
              case 1:
                  builder.byu("Priority: Normal\r\n");
                  break;
              case 2:
                  builder.byu("Priority: Urgent\r\n");
                  break;
              case 3:
                  builder.byu("Priority: Non-Urgent\r\n");
                  break;
              }
              switch (importance) {
              case 1:
                  builder.byu("Importance: High\r\n");
                  break;
              case 2:
                  builder.byu("Importance: Normal\r\n");
                  break;
              case 3:
                  builder.byu("Importance: Low\r\n");
                  break;
              }
              switch (sensitivity) {
              case 1:
                  builder.byu("Sensitivity: Personal\r\n");
                  break;
              case 2:
                  builder.byu("Sensitivity: Private\r\n");
                  break;
              case 3:
                  builder.byu("Sensitivity: Company-Confidential\r\n");
                  break;
              }
              // otherHeaders is appended last, as stored, with no line break added by this method.
              if (this.GetEncodedMessage().Length > 0) {
                  builder.byu(this.GetEncodedMessage());
              }
              messageHeaders = builder.d();
              headerList = ParseHeaderList(messageHeaders);
          }
      }
      /// <summary>
      /// Runs one SMTP transaction with the given verb. It checks the sender and the To entries,
      /// optionally sends RSET, then sends the FROM line and one RCPT TO per recipient with an
      /// address. DATA, the headers plus a blank line and the body follow, then a lone "." line.
      /// </summary>
      private void SendMail(string verb) {
          if (from.Length == 0) {
              throw new ArchiveException(164, "Please specify a sender (From).");
          }
          // At least one recipient of kind 0 (To) is needed unless allowEmptyTo is set. Cc or Bcc
          // entries alone fail with error 165.
          bool hasTo = false;
          for (int i = 0; i < this.recipients.Count; i++) {
              if (this.GetRecipient(i).IsEnabled() == 0) {
                  hasTo = true;
                  break;
              }
          }
          if (!hasTo && !allowEmptyTo) {
              throw new ArchiveException(165, "Please specify a recepient (To).");
          }
          if (outputStream == null) {
              if (sendRset) {
                  this.SetTextValue("RSET");
              }
          }
          // When returnPath is set, it replaces from as the envelope sender. Either way, only the
          // span chosen by ExtractAddress is sent inside the brackets.
          SendCommandLine(verb + " FROM:<" + ExtractAddress(returnPath.Length > 0 ? returnPath : from) + ">", outputStream);
          for (int i = 0; i < recipients.Count; i++) {
              RecipientAddress recipient = this.GetRecipient(i);
              // Recipients with an empty address get no RCPT TO. A non-empty comment is appended
              // after the closing bracket.
              if (recipient.GetAddress().Length == 0) {
                  continue;
              }
              try {
                  string comment = recipient.GetComment().Length > 0 ? " " + recipient.GetComment() : "";
                  SendCommandLine("RCPT TO:<" + recipient.GetAddress() + ">" + comment, outputStream);
              } catch (ArchiveException ex) {
                  // Whether a rejected RCPT stops the send depends on the kind from IsEnabled: 0
                  // uses stopOnToErrors, 1 stopOnCcErrors and 2 stopOnBccErrors, and any other
                  // value always stops. An error that does not stop goes to cM, and the loop moves
                  // on to the next recipient.
                  bool stop;
                  switch (recipient.IsEnabled()) {
                  case 0:
                      stop = stopOnToErrors;
                      break;
                  case 1:
                      stop = stopOnCcErrors;
                      break;
                  case 2:
                      stop = stopOnBccErrors;
                      break;
                  default:
                      stop = true;
                      break;
                  }
                  if (!stop) {
                      cM(ex);
                  } else {
                      throw ex;
                  }
              }
          }
          SendCommandLine("DATA", outputStream);
          // GetMessageHeaders rebuilds with regenerate false, so it reuses the Date and Message-Id
          // that SendMessage has just generated.
          SendTextTo(GetMessageHeaders() + "\r\n", outputStream);
          byte[] body = this.GetMessageBytes();
          long fileLength = this.GetRemainingLength();
          long total = fileLength + body.Length;
          // The in-memory body goes first, then the file at LocalFilePath when GetRemainingLength
          // is non-zero. A readable ContentStream is used only when there is no file.
          bool hasStream = fileLength == 0L && base.ContentStream != null && base.ContentStream.stream != null && base.ContentStream.stream.CanRead;
          if (total != 0L || hasStream) {
              // The progress total is the body length plus the file length, so a stream-only send
              // counts just the body.
              ChunkBuffers[0].V = total;
              base.BytesReceived = 0L;
              this.OnCode(0);
              ByteBuffer buffer = new ByteBuffer().AssignBytes(body);
              // Only the in-memory body passes through DotStuff here.
              WriteBytesTo(MimeHeaderEncoder.DotStuff(buffer).ToArray(), 2, outputStream);
              if (fileLength != 0L) {
                  this.TransferFile(LocalFilePath, 2, 1, false, outputStream);
              }
              if (hasStream) {
                  // Any exception while copying the stream is caught, so OnEnd and the terminating
                  // lines still follow.
                  try {
                      this.TransferFromStream(base.ContentStream, 2, 1, false, outputStream);
                  } catch (System.Exception) {
                  }
              }
              OnEnd(0);
          }
          // This CRLF ends the last body line, so the "." terminator stands on a line of its own.
          SendTextTo("\r\n", outputStream);
          SendCommandLine(".", outputStream);
      }
      /// <summary>
      /// Headers are rebuilt with regenerate true, so a "*" Date and Message-Id get fresh values
      /// for each send. Action numbers other than 3, 7, 8 and 9 send nothing here.
      /// </summary>
      private void SendMessage(int action) {
          BuildHeaders(true);
          switch (action) {
          case 8:
              this.SendMail("SOML");
              break;
          case 7:
              this.SendMail("SAML");
              break;
          case 9:
              this.SendMail("SEND");
              break;
          case 3:
              this.SendMail("MAIL");
              break;
          }
      }
      /// <summary>
      /// Runs while state is 5, so SendCommandLine forwards each 2xx reply line to OnExpandLine.
      /// </summary>
      private void SendExpand() {
          this.SetTextValue(base.J.EncodeHeaderWith("EXPN ", GetTo(), maxHeaderLength));
      }
      /// <summary>
      /// After VRFY, the recipient list is replaced by a single kind-0 entry built from
      /// ResponseText, so the earlier To, Cc and Bcc entries are gone.
      /// </summary>
      private void SendVerify() {
          this.SetTextValue(base.J.EncodeHeaderWith("VRFY ", GetTo(), maxHeaderLength));
          this.recipients.Clear();
          this.recipients.Add(new RecipientAddress("", ResponseText, "", 0));
      }
      /// <summary>
      /// Clears the message fields, LocalFilePath and all recipients, and returns Date and
      /// Message-Id to "*". Connection options such as user, password and hello are kept.
      /// </summary>
      protected internal virtual void ClearAttachments() {
          from = replyTo = subject = otherHeaders = messageText = LocalFilePath = dispositionNotificationTo = returnReceiptTo = returnPath = generatedDate = generatedMessageId = "";
          dateValue = messageIdValue = "*";
          sensitivity = importance = priority = 0;
          this.recipients.Clear();
      }
      internal override void ResolveState() {
          ((ChannelInfo)this).N = 3;
      }
      /// <summary>
      /// Does nothing when Sb() returns true. Otherwise it sends the hello name, using the host
      /// name when hello is empty, and possibly STARTTLS, then authenticates as ResultCode selects.
      /// Any ArchiveException triggers ForceDisconnect before it is rethrown.
      /// </summary>
      private void Connect() {
          if (!this.Sb()) {
              string helloName = hello;
              if (hello.Length == 0) {
                  helloName = SystemUtils.GetHostName();
              }
              OnStatus(2, "Connecting to mail server.");
              this.DisconnectLocked();
              bool greeted = false;
              try {
                  int security = mO();
                  // When mO() is 2, or 0 with Nz() at 25 or 587, the first reply is read and a
                  // hello is sent before STARTTLS and mV(). For other cases where mO() is 0 or 1,
                  // mV() runs before the first reply is read.
                  if (security == 2 || (security == 0 && (Nz() == 25 || Nz() == 587))) {
                      this.SetTextValue(null);
                      greeted = true;
                      this.SendHello(helloName);
                      this.SetTextValue("STARTTLS");
                      this.mV();
                  } else if (security == 0 || security == 1) {
                      this.mV();
                  }
                  // greeted stops the first reply from being read twice on the STARTTLS path. The
                  // hello is sent again after that path in either case.
                  if (!greeted) {
                      this.SetTextValue(null);
                  }
                  this.SendHello(helloName);
                  BerBuffer encoder = new BerBuffer(null, ((ByteConstants)this).P);
                  encoder.m(1);
                  encoder.KN(false);
                  // ResultCode picks the mechanism: 0 is LOGIN, used only when both user and
                  // password are non-empty, 1 CRAM-MD5, 2 NTLM, 4 PLAIN, 6 GSSAPI and 7 XOAUTH2.
                  // Any other value skips authentication.
                  switch (ResultCode) {
                  case 0:
                      if (this.user.Length > 0 && this.password.Length > 0) {
                          this.SetTextValue("AUTH LOGIN");
                          encoder.C(StringHelper.rZ(this.user));
                          encoder.Ky(2);
                          this.SendSecret(StringHelper.rG(encoder.beM()));
                          encoder.C(StringHelper.rZ(this.password));
                          encoder.Ky(2);
                          this.SendSecret(StringHelper.rG(encoder.beM()));
                      }
                      break;
                  case 1:
                      this.SetTextValue("AUTH CRAM-MD5");
                      // StringHelper.ss receives the position just after the reply's first space;
                      // for "334 abc", that position is 4.
                      string challenge = StringHelper.ss(ResponseText, ResponseText.IndexOf(" ", System.StringComparison.Ordinal) + 1);
                      string answer = StringHelper.rG(ComputeHmac(StringHelper.rZ(challenge), this.user, this.password));
                      this.SendSecret(answer);
                      break;
                  case 2:
                      this.SetTextValue("AUTH NTLM " + r("NTLM", this.user, this.password, Su(), ""));
                      this.SendSecret(r("NTLM", this.user, this.password, Su(), StringHelper.ss(ResponseText, ResponseText.IndexOf(" ", System.StringComparison.Ordinal))));
                      break;
                  case 6:
                      // fN() supplies the service principal. When it returns null or an empty
                      // string, "SMTP/" plus Su() is used instead.
                      string servicePrincipal = fN();
                      if (servicePrincipal == null || servicePrincipal.Length == 0) {
                          servicePrincipal = "SMTP/" + Su();
                      }
                      this.SetTextValue("AUTH GSSAPI " + r("Kerberos", this.user, this.password, servicePrincipal, ""));
                      this.SetTextValue(this.Gb(StringHelper.ss(ResponseText, ResponseText.IndexOf(" ", System.StringComparison.Ordinal) + 1), this.user));
                      break;
                  case 7:
                      OAuth2Auth oauth = new OAuth2Auth();
                      oauth.I(1);
                      this.SendSecret("AUTH XOAUTH2 " + oauth.Qb(this.user, this.password, authorizationIdentity));
                      // A 334 reply at this point is treated as failure. Its text after the code
                      // is turned into the error detail, and an empty line is sent first to close
                      // the exchange.
                      if (ResponseText.StartsWith("334 ", System.StringComparison.Ordinal)) {
                          string detail = StringHelper.ss(ResponseText, 4);
                          detail = detail.Trim();
                          detail = StringHelper.rG(StringHelper.A(detail));
                          SendRawLine("\r\n");
                          throw new ArchiveException(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + detail + ".");
                      }
                      break;
                  case 4:
                      SaslPlainEncoder plain = new SaslPlainEncoder();
                      plain.I(1);
                      this.SendSecret("AUTH PLAIN " + plain.Qb(this.user, this.password, authorizationIdentity));
                      break;
                  }
              } catch (ArchiveException ex) {
                  // ForceDisconnect runs before the rethrow, so a failed connect or login is
                  // followed by QUIT and fR(false) whenever Sb() reports true.
                  this.ForceDisconnect();
                  throw ex;
              }
          }
      }
      /// <summary>
      /// Acts only when Sb() returns true. Errors from QUIT and from fR(false) are each swallowed,
      /// so both steps are attempted.
      /// </summary>
      private void ForceDisconnect() {
          if (this.Sb()) {
              try {
                  OnStatus(2, "Forcing disconnection from SMTP server.");
                  this.SetTextValue("QUIT");
              } catch (System.Exception) {
              }
              try {
                  fR(false);
              } catch (System.Exception) {
              }
          }
      }
      internal override void ResetState() {
          base.ResetState();
      }
      /// <summary>
      /// Returns true only while no action is running.
      /// </summary>
      public virtual bool GetSourceFilePath() {
          bool result = state == 0;
          return result;
      }
      /// <summary>
      /// Action 0 calls fX() without the lock or the busy check. Any other action starts only when
      /// state is 0, and a finally block sets state back to 0 once it ends.
      /// </summary>
      protected internal void PerformAction(int action) {
          if (action == 0) {
              fX();
          } else {
              // Checking and setting state under the lock on P lets only one action start at a
              // time; a second caller gets error 166.
              lock (((ByteConstants)this).P) {
                  if (state != 0) {
                      throw new ArchiveException(166, "Busy performing current action.");
                  }
                  ResetState();
                  state = action;
              }
              // A session opened by this action is closed at the end, unless the action was 1
              // (Connect). A session that was already open stays open.
              bool wasConnected = this.Sb() || action == 1;
              try {
                  switch (action) {
                  case 3:
                  case 7:
                  case 8:
                  case 9:
                      // With outputStream set, the transaction goes to the stream and no server
                      // connection is made.
                      if (outputStream == null) {
                          this.Connect();
                      }
                      this.SendMessage(action);
                      break;
                  case 1:
                      this.Connect();
                      break;
                  case 2:
                      this.ForceDisconnect();
                      break;
                  case 4:
                      this.ClearAttachments();
                      break;
                  case 5:
                      this.Connect();
                      this.SendExpand();
                      break;
                  case 6:
                      this.Connect();
                      this.SendVerify();
                      break;
                  case 10:
                      this.Connect();
                      if (customCommand.Length > 0) {
                          this.SetTextValue(customCommand);
                      }
                      break;
                  }
              } finally {
                  // An error stored in ekk is rethrown below. Code 201 additionally calls
                  // fR(false) first.
                  ArchiveException error = ekk;
                  if (!wasConnected) {
                      this.ForceDisconnect();
                  }
                  lock (((ByteConstants)this).P) {
                      try {
                          if (error != null) {
                              if (error.U() == 201) {
                                  fR(false);
                              }
                              throw error;
                          }
                      } finally {
                          state = 0;
                      }
                  }
                  // H() is reached only when no stored error was rethrown.
                  H();
              }
          }
      }
      public virtual int GetState() {
          int result = state;
          return result;
      }
      public RecipientAddress GetRecipient(int index) {
          EnsureRecipient(index);
          RecipientAddress result = (RecipientAddress)this.recipients[index];
          return result;
      }
      /// <summary>
      /// The index must lie between 0 and Count-1, or error 202 is thrown. An empty slot is filled
      /// with a new RecipientAddress, so GetRecipient always returns a non-null entry.
      /// </summary>
      internal void EnsureRecipient(int index) {
          if (!(index >= 0 && index < this.recipients.Count)) {
              throw new ArchiveException(202, "Invalid MessageRecipientIndex");
          }
          if (this.recipients[index] == null) {
              this.recipients.SetAt(new RecipientAddress(), index);
          }
      }
      public void SetServer(string value) {
          this.fD(value);
      }
      public void SetFrom(string value) {
          from = value != null ? value : "";
      }
      /// <summary>
      /// null is treated as an empty string. Kind 0 marks To entries, just as SetCc uses 1 and
      /// SetBcc uses 2.
      /// </summary>
      public void SetTo(string value) {
          LinkHeaderParser.UpdateLinks(this.recipients, value != null ? value : "", 0);
      }
      public string GetTo() {
          string result = LinkHeaderParser.FormatLinks(this.recipients, 0);
          return result;
      }
      public void SetCc(string value) {
          LinkHeaderParser.UpdateLinks(this.recipients, value != null ? value : "", 1);
      }
      /// <summary>
      /// Formats the Cc recipients (kind 1), which BuildHeaders writes as the Cc header.
      /// </summary>
      public string CloseOutputs() {
          string result = LinkHeaderParser.FormatLinks(this.recipients, 1);
          return result;
      }
      public void SetBcc(string value) {
          LinkHeaderParser.UpdateLinks(this.recipients, value != null ? value : "", 2);
      }
      /// <summary>
      /// Formats the Bcc recipients (kind 2), which become the Bcc header when addBccHeader is set.
      /// </summary>
      public string GetOuterContentType() {
          string result = LinkHeaderParser.FormatLinks(this.recipients, 2);
          return result;
      }
      /// <summary>
      /// Returns returnPath, which SendMail uses in place of from for the envelope sender when it
      /// is set.
      /// </summary>
      public string GetAttachmentCount() {
          string result = returnPath;
          return result;
      }
      public void SetReturnPath(string value) {
          returnPath = StringHelper.C(value);
      }
      public void SetReplyTo(string value) {
          replyTo = value != null ? value : "";
      }
      public void SetSubject(string value) {
          subject = value != null ? value : "";
      }
      /// <summary>
      /// Returns otherHeaders. BuildHeaders and the OtherHeaders key read it through this virtual
      /// method.
      /// </summary>
      public virtual string GetEncodedMessage() {
          string result = otherHeaders;
          return result;
      }
      public void SetOtherHeaders(string value) {
          this.StoreOtherHeaders(value);
      }
      protected internal string GetOtherHeadersText() {
          string result = otherHeaders;
          return result;
      }
      protected internal void StoreOtherHeaders(string value) {
          otherHeaders = TransferSession3.ExtractHeader(value);
      }
      /// <summary>
      /// messageBytes is rebuilt from messageText through base.J only when it is null, which
      /// AppendPlainText arranges. An encoding error falls back to ByteConstants.DefaultKey.
      /// </summary>
      public byte[] GetMessageBytes() {
          if (messageBytes == null) {
              try {
                  messageBytes = base.J.GetBytes(messageText);
              } catch (ArchiveException) {
                  messageBytes = ByteConstants.DefaultKey;
              }
          }
          return messageBytes;
      }
      /// <summary>
      /// When bytes exist, they are decoded with the current encoding name, falling back to
      /// StringHelper.rG on error; otherwise the stored text is returned.
      /// </summary>
      public virtual string GetPlainText() {
          string result;
          if (messageBytes != null) {
              try {
                  result = StringHelper.sT(messageBytes, base.J.GetEncodingName());
              } catch (ArchiveException) {
                  result = StringHelper.rG(messageBytes);
              }
          } else {
              result = messageText;
          }
          return result;
      }
      /// <summary>
      /// Replaces the text rather than adding to it, and sets messageBytes to null so the next
      /// GetMessageBytes call encodes the new text.
      /// </summary>
      public virtual void AppendPlainText(string value) {
          messageText = value != null ? value : "";
          messageBytes = null;
      }
      public string GetHello() {
          string result = hello;
          return result;
      }
      public void SetHello(string value) {
          hello = value != null ? value : "";
      }
      public bool GetAllowEmptyTo() {
          bool result = allowEmptyTo;
          return result;
      }
      public void SetAllowEmptyTo(bool value) {
          allowEmptyTo = value;
      }
      public int GetMaxHeaderLength() {
          int result = maxHeaderLength;
          return result;
      }
      /// <summary>
      /// Zero and negative values are stored as 0; for example, -5 becomes 0.
      /// </summary>
      public void SetMaxHeaderLength(int value) {
          maxHeaderLength = value > 0 ? value : 0;
      }
      public void SetPriority(int value) {
          priority = value;
      }
      public void SetSensitivity(int value) {
          sensitivity = value;
      }
      public void SetReturnReceiptTo(string value) {
          returnReceiptTo = StringHelper.C(value);
      }
      public void SetImportance(int value) {
          importance = value;
      }
      public void SetDispositionNotificationTo(string value) {
          dispositionNotificationTo = StringHelper.C(value);
      }
      /// <summary>
      /// This method and the On* overrides below forward to logWriter when the owner supplied one,
      /// and do nothing otherwise.
      /// </summary>
      public override void NotifyTagStart(string name, int level, string value, string extra) {
          if (logWriter != null) {
              logWriter.WriteRow(name, level, value);
          }
      }
      /// <summary>
      /// Code 0 logs "Connected.", and any other code hands a new error 162 to cM; yL does the same
      /// for disconnection.
      /// </summary>
      public override void yJ(int code, string description) {
          if (code == 0) {
              OnStatus(2, "Connected.");
          } else {
              cM(new ArchiveException(162, "Error communicating with server."));
          }
      }
      public override void yL(int code, string description) {
          if (code == 0) {
              OnStatus(2, "Disconnected.");
          } else {
              cM(new ArchiveException(162, "Error communicating with server."));
          }
      }
      public override void OnCode(int direction) {
          if (logWriter != null) {
              logWriter.WriteIndent(direction);
          }
      }
      /// <summary>
      /// transferText is updated before the null check, so the TransferText key shows the latest
      /// block even without a log writer.
      /// </summary>
      public override void OnBlockData(int index, long offset, byte[] data) {
          transferText = data;
          if (logWriter != null) {
              logWriter.WriteChunk(index, offset, ChunkBuffers[index].x(offset), data);
          }
      }
      public override void OnEnd(int direction) {
          if (logWriter != null) {
              logWriter.WriteCount(direction);
          }
      }
      public override void OnMessage(int code, string text) {
          if (logWriter != null) {
              logWriter.WritePair(code, text);
          }
      }
      public override void OnStatus(int level, string text) {
          if (logWriter != null) {
              logWriter.i(level, text);
          }
      }
      public virtual void OnExpandLine(string line) {
          if (logWriter != null) {
              logWriter.WriteLine(line);
          }
      }
      protected internal static byte[] Reply220Bytes = StringHelper.wr("220");
      protected internal static byte[] Reply250Bytes = StringHelper.wr("250");
      protected internal static byte[] EmptyReplyBytes = StringHelper.wr("");
  }
}
