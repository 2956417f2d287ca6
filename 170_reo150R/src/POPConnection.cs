/*
 * Reads a POP mailbox into table rows, fetches one part of one message, and deletes messages, all
 * driven by values in connectionProps. Each public operation calls openConnection, works through
 * the POPClient2 held in client, and calls shutDown in a finally block. With keepAlive, clients
 * are pooled in the static connectionList under a key plus an optional numeric suffix. select
 * turns the paging inputs into a descending index range, doSelect fills one row per message, and
 * decodeAttachment walks the MIME parts recursively to fill the body, attachment and part columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace reo150R {

internal class POPConnection : BaseConnection, IConnection {
  // List of connections - there can be multiple unique connections (determined by vendor/host/port/username/password/etc)
  // The idea of the hash table is to persist connections between calls - though each call creates a new IConnection (POPConnection) instance.
  private static Hashtable connectionList = new Hashtable();
  /// <summary>
  /// Guards connectionList, which every instance shares; pool lookup, creation and disconnect all
  /// run while holding it.
  /// </summary>
  private static object connectionLock = new object();
  private bool keepAlive;
  private POPClient2 client = null;
  /// <summary>
  /// Set by select and written to rows by appendNextPageToken. A value of -1 marks the last page,
  /// and any value of zero or less writes no token.
  /// </summary>
  private int nextPageIndex = 0;
  private bool includeMessage = false;
  private bool downloadAttachments = false;
  /// <summary>
  /// These three are filled only by getAttachment and steer decodeAttachment, which writes only the
  /// matching part and sends its data to content or to localfile.
  /// </summary>
  private string localfile = "";
  private string partfilename = "";
  private string partid = "";

  public POPConnection(props connectionProps) {
    base.connectionProps = connectionProps;
  }

  /// <summary>
  /// With keepAlive the client comes from the pool under connectionLock; otherwise a fresh client
  /// is built for each call. Properties are applied and connect is called only when the client is
  /// not yet connected, so a live pooled client is reused as it is. A connect failure becomes an
  /// Err that carries the exception text.
  /// </summary>
  private void openConnection() {
    string connectionKey = getConnectionKey();
    if (keepAlive) {
      lock (connectionLock) {
        getExistingConnection(connectionKey);
      }
    } else {
      client = new POPClient2(this);
    }

    if (!client.isConnected()) {
      applyConnectionProperties();
      try {
        client.connect();
      } catch (Exception e) {
        throw Errors.error("POP Core", 
            "Error while connecting to the POP server {0}", ExceptionUtils.getExceptionString(e));
      }
    }
  }

  public void connect() {
    openConnection();
  }

  /// <summary>
  /// Tries the base key, then the key with 1, 2 and so on appended, and stops at the first key that
  /// is absent. Idle clients are disconnected and removed, and each adds a host-and-user line to
  /// the result; busy clients stay in place. An empty result means nothing was disconnected.
  /// </summary>
  public string disconnect() {
    String connectionKey = getConnectionKey();
    String result = "";

    lock (connectionLock) {
      int i = 1; 
      while (connectionList.ContainsKey(connectionKey)) {
        POPClient2 client = (POPClient2)connectionList[connectionKey];

        if (client.isIdle()) {
          client.setConnection(this);
          client.disconnect();
          connectionList.Remove(connectionKey);
          result = result + "Disconnected: " + client.getPOPHost() + " for user: " + client.getUser() + " ";
        }

        connectionKey = getConnectionKey() + i;
        i++;
      }
    }

    return result;
  }

  /// <summary>
  /// Walks the same key sequence as disconnect and removes the idle entries it finds. When the loop
  /// ends, testKey is the first absent key, and a new client is stored there if this.client is
  /// still unset. Example: with K and K1 present and both busy, the loop tests K, K1 and K2, and
  /// the new client goes under K2. The caller holds connectionLock.
  /// </summary>
  private void getExistingConnection(String connectionKey) {
    String testKey = connectionKey;
    int i = 1;
    while (connectionList.ContainsKey(testKey)) {
      POPClient2 client = (POPClient2)connectionList[testKey];

      if (client.isIdle()) {
        if (client == null) {
          this.client = client;
          this.client.setConnection(this);
        } else {
          if (client.isConnected()) {
            client.disconnect();
          }
          connectionList.Remove(testKey);
        }
      }

      testKey = connectionKey + i;
      i++;
    }

    if (this.client == null) {
      createNewConnection(testKey);
    }
  }

  private void createNewConnection(String connectionKey) {          // make a new connection
    client = new POPClient2(this);
    connectionList.Add(connectionKey, client);
  }

  /// <summary>
  /// client is cleared even under keepAlive, so a later openConnection on this instance goes back
  /// through the pool.
  /// </summary>
  private void shutDown() {
    if (client != null && !keepAlive && client.isConnected()) {
      try {
        client.disconnect();
      } catch (Exception e) {
        throw Errors.error("POP Core", 
            "Error while disconnecting from the POP server {0}", ExceptionUtils.getExceptionString(e));
      }
    }
    client = null;
  }

  /// <summary>
  /// Joins server, port, email and password with '&amp;', writes '*' for each empty value, and ends
  /// with '|'. The '|' keeps a pool suffix apart from the password, so password 'a' with suffix 1
  /// and password 'a1' give different keys. Example: server 'host', port '110' and nothing else
  /// gives 'host&amp;110&amp;*&amp;*|', and a second client uses 'host&amp;110&amp;*&amp;*|1'.
  /// </summary>
  private String getConnectionKey() {
    StringBuilder buf = new StringBuilder();

    if (!DataFunctions.isEmpty(connectionProps.getProp("server"))) {
      buf.Append(connectionProps.getProp("server"));
    } else {
      buf.Append("*");
    }

    buf.Append("&");

    if (!DataFunctions.isEmpty(connectionProps.getProp("port"))) {
      buf.Append(connectionProps.getProp("port"));
    } else {
      buf.Append("*");
    }

    buf.Append("&");

    if (!DataFunctions.isEmpty(connectionProps.getProp("email"))) {
      buf.Append(connectionProps.getProp("email"));
    } else {
      buf.Append("*");
    }

    buf.Append("&");

    if (!DataFunctions.isEmpty(connectionProps.getProp("password"))) {
      buf.Append(connectionProps.getProp("password"));
    } else {
      buf.Append("*");
    }

    buf.Append("|");
    return buf.ToString();
  }

  /// <summary>
  /// Must run before client.connect, as openConnection does. Convert.ToInt32 yields 0 for a null
  /// port. int.Parse throws when timeout is missing or not a number. Email and password are set
  /// only when they are non-empty.
  /// </summary>
  private void applyConnectionProperties() {
    client.setPOPSSLMode(getPOPOverSSLOption());
    client.setServer(this.connectionProps.getProp("server"));
    client.setPort(Convert.ToInt32(connectionProps.getProp("port")));

    if (!DataFunctions.isEmpty(connectionProps.getProp("email"))) {
      client.setUserid(this.connectionProps.getProp("email"));
    }
    if (!DataFunctions.isEmpty(connectionProps.getProp("password"))) {
      client.setPassword(this.connectionProps.getProp("password"));
    }
    int timeout = int.Parse(connectionProps.getProp("timeout"));
    client.setTimeout(timeout);

    // An unrecognised firewall_type leaves the type unset, and the firewall port, user and
    // password are each optional.
    if (!DataFunctions.isEmpty(connectionProps.getProp("firewall_server"))) {
      client.useFirewall();
      client.setFirewallServer(connectionProps.getProp("firewall_server"));

      if (connectionProps.getProp("firewall_type").ToLower().Equals("none")) {
        client.setFirewallType(0);
      } else if (connectionProps.getProp("firewall_type").ToLower().Equals("tunnel")) {
        client.setFirewallType(1);
      } else if (connectionProps.getProp("firewall_type").ToLower().Equals("socks4")) {
        client.setFirewallType(2);
      } else if (connectionProps.getProp("firewall_type").ToLower().Equals("socks5")) {
        client.setFirewallType(3);
      }

      if (!DataFunctions.isEmpty(connectionProps.getProp("firewall_port"))) {
        client.setFirewallPort(Convert.ToInt32(connectionProps.getProp("firewall_port")));
      }
      if (!DataFunctions.isEmpty(connectionProps.getProp("firewall_user"))) {
        client.setFirewallUsername(connectionProps.getProp("firewall_user"));
      }
      if (!DataFunctions.isEmpty(connectionProps.getProp("firewall_password"))) {
        client.setFirewallPassword(connectionProps.getProp("firewall_password"));
      }
    }

    client.setOptions("SynchronizeEvents=false");
    client.setOptions("SSLIncludeCertChain=true");

    if (ConvertExtension.ToBoolean(connectionProps.getProp("UseManagedSecurityAPI"), false)) {
      client.setOptions("UseManagedSecurityAPI=true");
    } else {
      client.setOptions("UseManagedSecurityAPI=false");
    }

    String recordtofilevalue = connectionProps.getProp("recordtofile");
    if (!DataFunctions.isEmpty(recordtofilevalue)) {
      client.setOptions("RecordToFile=\"" + recordtofilevalue + "\"");
    }
  }

  /// <summary>
  /// Compared case-insensitively, implicit gives 1, explicit 2, none 3 and any other text 0; a null
  /// sslmode gives 3. Example: port 110 with 'AUTO' gives 0, while port 995 with 'none' gives 1.
  /// </summary>
  private int getPOPOverSSLOption() {
    string connectionString = connectionProps.getProp("sslmode");
    string serverPort = connectionProps.getProp("port");
    int sslmode;
    if (serverPort != null && !serverPort.Equals("") && serverPort.Equals("995")) {
      // allow 995 to be a shortcut to implicit SSL
      sslmode = 1;
    } else if (connectionString != null) {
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

  /// <summary>
  /// Turns startid, maxitems, itemsperpage and startpageindex into a descending range of message
  /// indexes, which doSelect reads from pageStartIndex down to endIndex + 1. Example with 25
  /// messages, itemsperpage 10 and startpageindex 1: pageEndIndex is 25, startPageIndex 10,
  /// pageStartIndex 15, pageSize 10 and endIndex 5, so messages 15 to 6 are read and nextPageIndex
  /// is 2. Page 2 then reads messages 5 to 1 and sets nextPageIndex to -1. Any failure is wrapped
  /// in RemoteSessionException.
  /// </summary>
  public void select() {
    try {
      openConnection(); 

      int pageStartIndex = ConvertExtension.ToInt32(connectionProps.getProp("startid"), 0);
      int pageEndIndex = ConvertExtension.ToInt32(connectionProps.getProp("maxitems"), 0);
      int pageSize;
      int startPageIndex = 0;
      int endIndex;

      // startId (1-based) and maxitems, return the specified range
      if ((pageStartIndex > 0) && (pageEndIndex > pageStartIndex)) {
        pageEndIndex = pageStartIndex;	  // flip it so that the endpoint becomes the start point for paging
      }
      // A maxitems of zero or less means all messages, and a value above the count is cut down to
      // the count. Example: startid 10 with maxitems 4 and no paging reads messages 10 to 7.
      if (pageEndIndex <= 0) {
        pageEndIndex = client.getMessageCount();
      } else if (pageEndIndex > client.getMessageCount()) {
        pageEndIndex = client.getMessageCount();
      }

      // handle paging
      if (!DataFunctions.isEmpty(connectionProps.getProp("itemsperpage")) && ConvertExtension.ToInt32(connectionProps.getProp("itemsperpage")) > 0) {
        if (!DataFunctions.isEmpty(connectionProps.getProp("startpageindex"))) {
          // use the page within the range
          startPageIndex = ConvertExtension.ToInt32(connectionProps.getProp("startpageindex")) * ConvertExtension.ToInt32(connectionProps.getProp("itemsperpage"));
          if (pageStartIndex == 0) {
            pageStartIndex = pageEndIndex;
          }
          pageStartIndex = pageStartIndex - startPageIndex;
          nextPageIndex = ConvertExtension.ToInt32(connectionProps.getProp("startpageindex")) + 1;
        } else {
          if (pageStartIndex == 0) {
            pageStartIndex = pageEndIndex;
          }
          nextPageIndex = 1;
        }

        // The last page is reached when this page would end at or beyond pageEndIndex. Its size is
        // whatever remains, and no next-page token is written.
        if (startPageIndex + ConvertExtension.ToInt32(connectionProps.getProp("itemsperpage")) >= pageEndIndex) {
          pageSize = pageEndIndex - startPageIndex;
          nextPageIndex = -1;
        } else {
          pageSize = ConvertExtension.ToInt32(connectionProps.getProp("itemsperpage"));
        }
      } else {	// no paging, just get up to maxitems
        if (pageStartIndex == 0) {
          pageStartIndex = pageEndIndex;
        }
        nextPageIndex = -1;
        pageSize = pageEndIndex;
      }
      endIndex = pageStartIndex - pageSize;

      doSelect(pageStartIndex, endIndex);
    } catch (Exception e) {
      throw new RemoteSessionException(e);
    } finally {
      this.shutDown();
    }
  }

  /// <summary>
  /// Each pass selects message i, fetches either the full message or only its headers, fills the
  /// current row, adds the paging token and then advances. As a result, each message yields one
  /// row, and decodeAttachment fills the body and part columns before addRow runs.
  /// </summary>
  public void doSelect(int startIndex, int endIndex) {
    includeMessage = ConvertExtension.ToBoolean(connectionProps.getProp("IncludeMessage"), false);
    downloadAttachments = ConvertExtension.ToBoolean(connectionProps.getProp("DownloadAttachments"), false);

    // pageSize starting at startId and page down
    for (int i = startIndex; i > endIndex; i--) {
      client.setMail(i);

      if (includeMessage) {
        client.getNextMessage();
        this.decodeAttachment(connectionProps.getCurrentWritableRow(), i, client.getMessage(), client.getMessageBuf(), "");
        addRow(connectionProps.getCurrentWritableRow(), i);
      } else {
        client.readMessageHeader();
        addRow(connectionProps.getCurrentWritableRow(), i);
      }

      appendNextPageToken(connectionProps.getCurrentWritableRow());

      connectionProps.advanceRow();
    }
  }

  /// <summary>
  /// Id is the server UID when uidmode is true; otherwise it is the index that was passed to
  /// setMail.
  /// </summary>
  public void addRow(TableRow r, int id) {
    bool useUIDMode = ConvertExtension.ToBoolean(connectionProps.getProp("uidmode"), false);
    if (useUIDMode) {
      r.set("Id", client.getMailMessageUID());
    } else {
      r.set("Id", Convert.ToString(id));
    }

    r.set("Size", Convert.ToString(client.getMailSize()));
    r.set("Subject", client.getMailSubject());
    r.set("Date", client.getMailSentDate());
    r.set("From", client.getMailFrom());
    r.set("To", client.getMailTo());
    r.set("CC", client.getMailCC());

    if (includeMessage) {
      r.set("Headers", client.getMessage());
    }
  }

  /// <summary>
  /// Decodes one MIME level and calls itself for each multipart part, with parentNum as the dotted
  /// prefix of part ids. The prefix is empty at the top, so the third top-level part has id 3 and
  /// its first child has id 3.1.
  /// </summary>
  public void decodeAttachment(TableRow row, int id, String message, String messageBuf, String parentNum) {
    MimeMessage mm = new MimeMessage();
    mm.setMessage(message);
    mm.setMessageBuf(messageBuf);

    String attachmentFolder = ConvertExtension.ToStr(connectionProps.getProp("AttachmentFolder"), "");
    // Pairs of backslashes become slashes, and a non-empty folder gets a trailing slash so that
    // file names can be appended directly.
    if (attachmentFolder.Contains("\\")) {
      attachmentFolder = attachmentFolder.Replace("\\\\", "/");
    }
    if (!DataFunctions.isEmpty(attachmentFolder) && !attachmentFolder.EndsWith("/")) {
      attachmentFolder = attachmentFolder + "/";
    }

    String emlFolder = ConvertExtension.ToStr(connectionProps.getProp("EMLFolder"), "");
    if (emlFolder.Contains("\\")) {
      emlFolder = emlFolder.Replace("\\\\", "/");
    }
    if (!DataFunctions.isEmpty(emlFolder) && !emlFolder.EndsWith("/")) {
      emlFolder = emlFolder + "/";
    }

    // With more than one message in the mailbox, files go into a per-message subfolder, so message
    // 7 of 25 is saved as EMLFolder + '7/7.eml'.
    String parentPath = "";
    if (client.getMessageCount() > 1) {
      parentPath = id + "/";
    }

    bool overwrite = ConvertExtension.ToBoolean(connectionProps.getProp("Overwrite"), false);
    // Runs only at the top level and only when both DownloadAttachments and EMLFolder are set. An
    // existing file is kept unless Overwrite is true.
    if (downloadAttachments && !DataFunctions.isEmpty(emlFolder) && DataFunctions.isEmpty(parentNum)) {
      if (overwrite || !System.IO.File.Exists(emlFolder + parentPath + id + ".eml")) {
        Common.WriteTextToFile(connectionProps, message, emlFolder + parentPath + id + ".eml");
        Common.WriteBufferToFile(connectionProps, messageBuf, emlFolder + parentPath + id + ".eml", true);
      }
    }

    try {
      mm.decode();
    } catch (ParseException pe) {
      // For error code 282, the part columns are blanked, the raw buffer becomes the body, and
      // this level ends without walking its parts. Any other failure is raised as a decode error
      // that names the id.
      if ((pe.getErrorCode() == 282)) {
        row.set("part:contenttype#", "");
        row.set("part:filename#", "");
        row.set("part:id#", "");
        row.set("part:size#", "");
        row.set("body", messageBuf);
        return;
      } else {
        throw Errors.error("POP Core", 
            "Could not decode MimeMessage for index id: {0} {1}", 
            id,
            ExceptionUtils.getExceptionString(pe));
      }
    } catch (Exception e) {
      throw Errors.error("POP Core", 
          "Could not decode MimeMessage for index id: {0} {1}", id, 
          ExceptionUtils.getExceptionString(e));
    }

    bool hasBody = false;

    for (int i = 0; i < mm.getContentSize(); i++) {
      if (mm.getContentType(i).ToLower().StartsWith("multipart")) {
        this.decodeAttachment(row, id, mm.getData(i), MimeMessage.decodeBase64(mm.getDataBuf(i)),
            parentNum + (i + 1) + ".");
      } else {
        String contentType = mm.getContentType(i);
        // Only the first nameless part at this level whose content type is exactly text/plain or
        // text/html becomes the body, and only while the row's body reads as 0.
        if ((row.getInt("body") == 0) && mm.getFileName(i).Equals("") && (contentType.Equals("text/plain") || contentType.Equals("text/html")) && !hasBody) {
          hasBody = true;
          string lowerContentType = mm.GetContentTypeHeader(i).ToLower();
          // Example: for 'text/plain; charset="utf-8"; format=flowed', the text after charset= is
          // cut at the next semicolon and its quotes are stripped, giving utf-8.
          int charsetindex = lowerContentType.IndexOf("charset=");
          if (charsetindex == -1) {
            row.set("body", MimeMessage.decodeBase64(mm.getDataBuf(i)));
          } else {
            charsetindex = charsetindex + "charset=".Length;
            var encoding = lowerContentType.Substring(charsetindex);
            charsetindex = encoding.IndexOf(';');
            if (charsetindex != -1) {
              encoding = encoding.Substring(0, charsetindex);
            } 
            encoding = encoding.Replace("\"", "").Trim();
            row.set("body", MimeMessage.decodeBase64(mm.getDataBuf(i), encoding));
          }
        } else { // if it has a name, treat it as an attachment.
          // A named part is saved into the folder, with its name cleaned by getAttachmentFileName,
          // unless the file exists and Overwrite is false. With no folder, the part's bytes go
          // base64-encoded into AttachmentData#.
          if (!DataFunctions.isEmpty(mm.getFileName(i))) {
            if (downloadAttachments) {
              if (!DataFunctions.isEmpty(attachmentFolder)) {
                String attachmentPath = attachmentFolder + parentPath + getAttachmentFileName(mm.getFileName(i));
                if (overwrite || !System.IO.File.Exists(attachmentPath)) {
                  Common.WriteToFile(connectionProps, mm.getDataBuf(i), attachmentPath);
                }

                row.set("AttachmentData", "Saved to: " + attachmentFolder);
              } else {
                // So long as a folder isn't set include the string of the bytes.
                if (DataFunctions.isEmpty(attachmentFolder)) {
                  row.set("AttachmentData#", MimeMessage.encodeBase64(mm.getDataBuf(i)));
                }
              }
            }
          }
        }

        // When a part id or file name was requested, every other part reaches continue and writes
        // no part columns. After getAttachment, the row therefore holds only the matching part.
        // partid is checked first.
        if (!DataFunctions.isEmpty(partid)) {
          if (!partid.Equals(parentNum + (i + 1))) {
            continue;
          }

          if (!DataFunctions.isEmpty(localfile)) {
            Common.WriteToFile(connectionProps, mm.getDataBuf(i), localfile);
            row.set("content", localfile);
          } else {
            row.set("content", MimeMessage.decodeBase64(mm.getDataBuf(i)));
          }
        } else if (!DataFunctions.isEmpty(partfilename)) {
          if (!partfilename.Equals(ConvertExtension.ToStr(mm.getFileName(i), ""))) {
            continue;
          }
          
          if (!DataFunctions.isEmpty(localfile)) {
            Common.WriteToFile(connectionProps, mm.getDataBuf(i), localfile);
            row.set("content", localfile);
          } else {
            row.set("content", MimeMessage.decodeBase64(mm.getDataBuf(i)));
          }
        }
        row.set("part:contenttype#", ConvertExtension.ToStr(mm.getContentType(i), ""));
        row.set("part:filename#", ConvertExtension.ToStr(mm.getFileName(i), ""));
        row.set("part:id#", parentNum + (i + 1));
        row.set("part:size#", Convert.ToString(mm.getSize(i)));
      }
    }
    //if no body set the entire message
    if (!hasBody && DataFunctions.isEmpty(parentNum) && row.getInt("body") == 0) {
      row.set("body", messageBuf);
    }
  }

  /// <summary>
  /// Keeps the text after the last slash or backslash, empties '.' and '..', and replaces colons
  /// with underscores. Example: 'a/b\c:d.txt' gives 'c_d.txt'.
  /// </summary>
  private static String getAttachmentFileName(String fileName) {
    int index = Math.Max(fileName.LastIndexOf('/'), fileName.LastIndexOf('\\'));
    String name = index >= 0 ? fileName.Substring(index + 1) : fileName;
    if (name.Equals(".") || name.Equals("..")) {
      name = "";
    }
    return name.Replace(":", "_");
  }

  /// <summary>
  /// Needs id plus either partid or partfilename, and partid wins when both are set. A null content
  /// afterwards means no part matched. Validation runs after the connection opens, shutDown still
  /// runs, and errors here are not wrapped.
  /// </summary>
  public void getAttachment() {
    try {
    openConnection();
    String id = connectionProps.getProp("id");
    if (DataFunctions.isEmpty(id)) {
      throw Errors.error("POP Core", "Id must be specified.");
    }

    String partID = connectionProps.getProp("partid");
    String partFileName = connectionProps.getProp("partfilename");
    if (DataFunctions.isEmpty(partID) && DataFunctions.isEmpty(partFileName)) {
      throw Errors.error("POP Core", "PartId or PartFileName must be specified.");
    }
    if (!DataFunctions.isEmpty(partID)) {
      partid = connectionProps.getProp("partid");
    } else if (!DataFunctions.isEmpty(partFileName)) {
      partfilename = connectionProps.getProp("partfilename");
    }
    String localFile = connectionProps.getProp("localfile");
    if (!DataFunctions.isEmpty(localFile)) {
      localfile = connectionProps.getProp("localfile");
    }
    downloadAttachments = false;
    int intID = ConvertExtension.ToInt32(connectionProps.getProp("id"));

    client.setMail(intID);
    client.getNextMessage();
    this.decodeAttachment(connectionProps.getCurrentWritableRow(), intID, client.getMessage(), client.getMessageBuf(), "");

    TableRow currentRow = connectionProps.getCurrentWritableRow();
    if (currentRow.get("content") == null) {
      throw Errors.error("POP Core", "The requested attachment part or file could not be found.");
    }
    connectionProps.advanceRow();
    } finally {
      this.shutDown();
    }
  }

  public void appendNextPageToken(TableRow row) {
    if (nextPageIndex > 0) {
      row.set("nextpageindex", Convert.ToString(nextPageIndex));
    }
  }

  /// <summary>
  /// Any failure, connect errors included, is raised as a delete error.
  /// </summary>
  public void doDelete() {
    try {
      openConnection(); 

      client.setMail(ConvertExtension.ToInt32(connectionProps.getProp("Id")));
      client.deleteMessage();
    } catch (Exception e) {
      throw Errors.error("POP Core", 
          "Error deleting POP message. {0}", 
          ExceptionUtils.getExceptionString(e));
    } finally {
      this.shutDown();
    }

  }

  /// <summary>
  /// The status, transfer and header callbacks have empty bodies, so nothing is recorded from them.
  /// </summary>
  public void onStatus(int code, string message, int level) {
  }

  public void onTransfer(int messageNumber, long bytesTransferred, int percentDone, byte[] text, bool endOfLine) {
  }

  public void onHeader(string field, string value) {
  }
} // end POPConnection class

} //namespace
