/*
 * Builds and sends requests to the Exchange Web Services SOAP interface. ExchangeExecutor holds
 * the state its subclasses share: input is the incoming item, ews is the connection Initialize
 * builds from it, and the recurrence fields are filled by ReadRecurrence or the setters before the
 * getters read them. Its helpers emit XML in two ways: as formatted text fragments (folder ids,
 * impersonation, field URIs) or as Iv element trees (envelope, header, attachments).
 * ExchangeAddAttachmentsExecutor shows the full path: assign input, call Initialize, build
 * envelope, header and body, serialize, send through Qx, then parse attachment ids or an error out
 * of the response.
 */
using System;
using System.IO;
using System.Security;


namespace belmelia {
	/// <summary>
	/// Base for the Exchange executors. A subclass must assign input before calling Initialize,
	/// because Initialize and most helpers read settings from it.
	/// </summary>
	internal class ExchangeExecutor {
    public QY ews;
    public QQU input;
    protected internal Hzr query;

    /// <summary>
    /// Creates ews from the input's connection info and then configures it. The bearer token, the
    /// log option and the record-to-file option are applied only when rH.Le does not hold for their
    /// settings. The query object is cast to Hzr, so a stored object of another type throws
    /// InvalidCastException here.
    /// </summary>
    public void Initialize() {
      QdM connectionInfo = this.input.mT();
      this.ews = new QY(connectionInfo, ez.XM(this.input));
      if (!rH.Le(connectionInfo.BI("token"))) {
        this.ews.G("Bearer " + connectionInfo.BI("token"));
      }
      this.ews.VG(this.input.OO("server"));
      this.ews.qy("text/xml; charset=utf-8");
      if (!rH.Le(this.input.OO("logfile"))) {
        this.ews.qp("TransferredRequest=On");
      }
      string recordToFile = this.input.OO("recordtofile");
      if (!rH.Le(recordToFile)) {
        // The record path is wrapped in double quotes inside the option string.
        this.ews.qp("RecordToFile=\"" + recordToFile + "\"");
      }
      this.query = (Hzr)this.input.Ox("query");
    }

    /// <summary>
    /// Returns one line per folder for a FolderIds block. In distinguished mode with useFolderName
    /// and a non-null folderName, only that one name is emitted and folders is ignored. Otherwise a
    /// requested name is kept only if it appears in the known list for the server version, and the
    /// output follows the known list's order, not the request's. With folders "inbox,calendar,foo",
    /// calendar comes before inbox and foo is dropped. Non-distinguished mode emits every entry as
    /// a FolderId.
    /// </summary>
    public string BuildFolderIds(string folders, bool distinguished, string version, bool useFolderName, string folderName) {
      string result = "";
      if (distinguished) {
        if (useFolderName && folderName != null) {
          return rH.py("        <t:DistinguishedFolderId Id=\"{0}\"/>\r\n", new string[] { EscapeXml(folderName) });
        }
        string knownFolders;
        // The extended list adds names such as archiveinbox and favorites. Requesting one of them
        // against a version without the extended list yields no line.
        if (this.SupportsExtendedFolders(version)) {
          knownFolders = "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs";
        } else {
          knownFolders = "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,publicfoldersroot";
        }
        string[] knownFolderNames = rH.CF(knownFolders, false, ',');
        for (int i = 0 ; i < knownFolderNames.Length ; i++) {
          string knownFolder = knownFolderNames[i];
          // The request is split again on every pass of the outer loop. The break below stops at
          // the first equal entry, so a folder named twice in folders still appears only once.
          string[] requestedFolders = rH.CF(folders, false, ',');
          for (int j = 0 ; j < requestedFolders.Length ; j++) {
            string requestedFolder = requestedFolders[j];
            // Equals is case-sensitive, so "Inbox" does not match the lower-case known name.
            if (knownFolder.Equals(requestedFolder)) {
              // When a shared mailbox is set, each folder id carries a nested Mailbox element
              // naming that address, so the request addresses that mailbox's folder.
              if (!rH.Le(this.input.OO("sharedmailboxemail"))) {
                result = result + "        <t:DistinguishedFolderId Id=\"" + EscapeXml(requestedFolder) + "\">\n\t   <t:Mailbox>\n\t     <t:EmailAddress>" + EscapeXml(this.input.OO("sharedmailboxemail")) + "</t:EmailAddress>\n\t   </t:Mailbox>\n        </t:DistinguishedFolderId>\n";
              } else {
                result = result + rH.py("        <t:DistinguishedFolderId Id=\"{0}\"/>\r\n", new string[] { EscapeXml(requestedFolder) });
              }
              break;
            }
          }
        }
      } else {
        string[] folderIds = rH.CF(folders, false, ',');
        for (int i = 0 ; i < folderIds.Length ; i++) {
          string folderId = folderIds[i];
          result = result + rH.py("        <t:FolderId Id=\"{0}\"/>\r\n", new string[] { EscapeXml(folderId) });
        }
      }
      return result;
    }

    /// <summary>
    /// Returns an ExchangeImpersonation header fragment. type becomes the element name inside
    /// ConnectingSID and value becomes its text: type "PrimarySmtpAddress" with value "x" gives
    /// &lt;t:PrimarySmtpAddress&gt;x&lt;/t:PrimarySmtpAddress&gt;. Returns an empty string when
    /// rH.Le holds for value, so callers can append the result unconditionally.
    /// </summary>
    public string BuildImpersonationHeader(string value, string type) {
      if (!rH.Le(value)) {
        return rH.py("    <t:ExchangeImpersonation>\r\n      <t:ConnectingSID>\r\n        <t:{0}>{1}</t:{0}>\r\n      </t:ConnectingSID>\r\n    </t:ExchangeImpersonation>\r\n", new string[] { EscapeXml(type), EscapeXml(value) });
      }
      return "";
    }

    /// <summary>
    /// Null passes through as null. Otherwise SecurityElement.Escape replaces the XML special
    /// characters with entities, so interpolated names cannot break the surrounding markup.
    /// </summary>
    private static string EscapeXml(string text) {
      return text == null ? null : SecurityElement.Escape(text);
    }

    /// <summary>
    /// The traversal setting goes through rH.Do with "Shallow". The check is case-sensitive, so
    /// "deep" is rejected with an OW ExchangeError.
    /// </summary>
    protected internal string GetTraversal() {
      string traversal = rH.Do(this.input.OO("traversal"), "Shallow");
      if (!traversal.Equals("Shallow") && !traversal.Equals("Deep") && !traversal.Equals("SoftDeleted")) {
        throw new OW("ExchangeError", "Traversal must be be one of [\"Shallow\", \"Deep\", \"SoftDeleted\"].");
      }
      return traversal;
    }

    /// <summary>
    /// Returns FieldURI or IndexedFieldURI lines for the fields of item chosen by its select
    /// setting. Every branch of the guard needs a non-empty select, and the last branch needs
    /// nothing more, so any non-empty select enters the loop. A field is selected when select is
    /// "*" or contains the lower-cased field name as a substring; a field with no fielduri is
    /// skipped. A field with a fieldindex gets the indexed form, and a line already in the result
    /// is not added again.
    /// </summary>
    public string BuildFieldUris(QQU item) {
      string select = item.OO("select");
      string fieldFormat = "          <t:FieldURI FieldURI=\"{0}\" />\r\n";
      string indexedFieldFormat = "          <t:IndexedFieldURI FieldURI=\"{0}\" FieldIndex=\"{1}\" />\r\n";
      // Lower-casing both select and each field name makes the selection test case-insensitive.
      select = select.ToLower();
      string fields = "";
      if ((select.IndexOf("itemid") > 0 && select.IndexOf("itemchangekey") > 0 && select.Length > "itemid".Length + ",".Length + "itemchangeky".Length) || (select.IndexOf("itemid") > 0 && select.Length > "itemid".Length) || (select.IndexOf("itemchangekey") > 0 && select.Length > "itemchangekey".Length) || (select.Length > 0)) {
        for (int i = 0 ; i < item.OQ("fieldname") ; i++) {
          string fieldName = item.Nz("fieldname", i).ToLower();
          if (!rH.Le(item.Nz("fielduri", i)) && (select.Equals("*") || select.IndexOf(fieldName) > -1)) {
            if (rH.Le(item.Nz("fieldindex", i))) {
              if (fields.IndexOf(rH.py(fieldFormat, new string[] { item.Nz("fielduri", i) })) < 0) {
                fields = fields + rH.py(fieldFormat, new string[] { item.Nz("fielduri", i) });
              }
            } else if (fields.IndexOf(rH.py(indexedFieldFormat, new string[] { item.Nz("fielduri", i), item.Nz("fieldindex", i) })) < 0) {
              fields = fields + rH.py(indexedFieldFormat, new string[] { item.Nz("fielduri", i), item.Nz("fieldindex", i) });
            }
          }
        }
      }
      return fields;
    }

    /// <summary>
    /// Finds where name followed by a slash occurs in xpath and hands that position to QTA.M. If
    /// the resulting segment has both "[" and "]" after its first character and rH.Le does not hold
    /// for index, the segment goes through QTA.X with the bracket position. index only acts as a
    /// switch; its value never enters the result.
    /// </summary>
    public string GetXPathSegment(string name, string xpath, string index) {
      int position = xpath.IndexOf(name + "/");
      string segment = QTA.M(xpath, position);
      int openBracket = segment.IndexOf("[");
      int closeBracket = segment.IndexOf("]");
      if (openBracket > 0 && closeBracket > 0 && !rH.Le(index)) {
        segment = QTA.X(segment, 0, openBracket);
      }
      return segment;
    }

    /// <summary>
    /// Maps a table name, case-insensitively, to an item element name. Only contacts match by
    /// substring: "Contacts" gives Contact, while "Calendar_RequiredAttendees" matches no rule and
    /// gives Message.
    /// </summary>
    public string GetItemType(string table) {
      if (table.ToLower().Equals("calendar")) {
        return "CalendarItem";
      } else if (table.ToLower().IndexOf("contact") > -1) {
        return "Contact";
      } else if (table.ToLower().Equals("tasks")) {
        return "Task";
      } else if (table.ToLower().Equals("folders")) {
        return "Folder";
      } else {
        return "Message";
      }
    }

    /// <summary>
    /// Returns the response XPath for rows of table. The two attendee tables share the CalendarItem
    /// path with Calendar. Unlike in GetItemType, the contacts test here is an exact match, so a
    /// name such as "Contacts_Extra" does not get the Contact path.
    /// </summary>
    public string GetItemsXPath(string table) {
      if (!table.ToLower().Equals("calendar") && !table.ToLower().Equals("calendar_requiredattendees") && !table.ToLower().Equals("calendar_optionalattendees")) {
        if (!table.ToLower().Equals("contacts")) {
          if (!table.ToLower().Equals("tasks")) {
            if (!table.ToLower().Equals("folders")) {
              if (!rH.Dm(table, "Calendar_ModifiedOccurrences")) {
                return "/Items/Message";
              }

              return "/Items/CalendarItem/ModifiedOccurrences/Occurrence";
            }

            return "/Folders/Folder";
          }

          return "/Items/Task";
        }

        return "/Items/Contact";
      }

      return "/Items/CalendarItem";
    }

    public void ReadRecurrence(QQU item, string table) {
      this.ReadRecurrence(item, table, "");
    }

    /// <summary>
    /// Fills the shared recurrence state. When rH.Le holds for source, it scans the item's
    /// fieldname and fieldvalue lists, and a later matching field overwrites an earlier one.
    /// Otherwise only the exact names "Calendar" and "Tasks" are parsed, and only the first parsed
    /// row is used. Any other table, or a parse with no rows, leaves the earlier values unchanged.
    /// </summary>
    public void ReadRecurrence(QQU item, string table, string source) {
      if (rH.Le(source)) {
        for (int i = 0 ; i < item.OQ("fieldname") ; i++) {
          if (rH.Dm(item.Nz("fieldname", i), "Recurrence_Type")) {
            this.SetRecurrenceType(item.Nz("fieldvalue", i));
          } else if (rH.Dm(item.Nz("fieldname", i), "Recurrence_Duration")) {
            this.SetRecurrenceDuration(item.Nz("fieldvalue", i));
          }
        }
      } else {
        QOF recurrenceFields = new QOF();
        IH parser = new IH(item);
        if (table.Equals("Calendar")) {
          // rec_type and rec_dur are the keys read from the first parsed row below.
          recurrenceFields.F("", "rec_type");
          recurrenceFields.F("", "rec_dur");
          parser.D(recurrenceFields, "", false);
        } else if (table.Equals("Tasks")) {
          recurrenceFields.F("", "rec_type");
          recurrenceFields.F("", "rec_dur");
          parser.D(recurrenceFields, "", false);
        }
        if (table.Equals("Calendar") || table.Equals("Tasks")) {
          parser.X(source);
          HBv<QdM> rows = parser.u();
          if (rows.SW() > 0) {
            this.SetRecurrenceType(rows.gm(0).BI("rec_type"));
            this.SetRecurrenceDuration(rows.gm(0).BI("rec_dur"));
          }
        }
      }
    }

    public void SetRecurrenceType(string value) {
      recurrenceType = value;
    }

    public void SetRecurrenceDuration(string value) {
      recurrenceDuration = value;
    }

    /// <summary>
    /// Throws OW with ExchangeError when rH.Le holds for the stored type, which starts as an empty
    /// string. Callers must therefore run ReadRecurrence or SetRecurrenceType first.
    /// </summary>
    public string GetRecurrenceType() {
      if (rH.Le(recurrenceType)) {
        throw new OW("ExchangeError", "Recurrence_Type field must be set.");
      }
      return recurrenceType;
    }

    /// <summary>
    /// Same rule as GetRecurrenceType, applied to the duration.
    /// </summary>
    public string GetRecurrenceDuration() {
      if (rH.Le(recurrenceDuration)) {
        throw new OW("ExchangeError", "Recurrence_Duration field must be set.");
      }
      return recurrenceDuration;
    }

    /// <summary>
    /// Compares the version lower-cased. Only the five Exchange 2007 and 2010 names listed return
    /// false. Every other value returns true, including unknown strings and the Exchange2013_SP1
    /// that GetServerVersion produces. A null version throws on ToLower.
    /// </summary>
    private bool SupportsExtendedFolders(string version) {
      version = version.ToLower();
      if (!version.Equals("exchange2007") && !version.Equals("exchange2007_sp1") && !version.Equals("exchange2010") && !version.Equals("exchange2010_sp1") && !version.Equals("exchange2010_sp2")) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Builds the attachments element from the entries rH.Aq returns for files. SendMail uses a
    /// t:Attachments wrapper and any other operation uses m:Attachments. An entry passing rH.pD is
    /// expanded through rH.b, and each match passing rH.t is added. An entry passing neither test
    /// is skipped without error. An IOException becomes an OW FileError, which ends the whole list.
    /// </summary>
    protected internal Iv BuildAttachments(string files, string operation) {
      Iv attachments = null;
      if (rH.Dm(operation, "SendMail")) {
        attachments = new Iv("t:Attachments");
      } else {
        attachments = new Iv("m:Attachments");
      }
      string[] fileList = rH.Aq(files, ",");
      foreach (string file in fileList) {
        try {
          if (rH.t(file) || rH.pD(file)) {
            if (!rH.pD(file)) {
              attachments.e(BuildFileAttachment(rH.e(file), rH.Lr(HUv.F(this.input, file, 2)), operation));
            } else {
              string[] matches = rH.b(file, "*");
              foreach (string match in matches) {
                if (rH.t(match)) {
                  attachments.e(BuildFileAttachment(rH.e(match), rH.Lr(HUv.F(this.input, match, 2)), operation));
                }
              }
            }
          }
        } catch (IOException ex) {
          throw new OW("FileError", rH.sF(ex));
        }
      }
      return attachments;
    }

    /// <summary>
    /// Builds one FileAttachment element; the order of the appends sets the child order. For
    /// SendMail, IsInline and IsContactPhoto, both false, come before Name and Content. Other
    /// operations get only Name and Content. content is inserted as given.
    /// </summary>
    protected internal Iv BuildFileAttachment(string name, string content, string operation) {
      Iv fileAttachment = new Iv("t:FileAttachment");
      Iv nameElement = new Iv("t:Name");
      Iv contentElement = new Iv("t:Content");
      nameElement.b(name);
      contentElement.b(content);
      if (rH.Dm(operation, "SendMail")) {
        Iv isInline = new Iv("t:IsInline");
        Iv isContactPhoto = new Iv("t:IsContactPhoto");
        isInline.b("false");
        isContactPhoto.b("false");
        fileAttachment.e(isInline);
        fileAttachment.e(isContactPhoto);
      }
      fileAttachment.e(nameElement);
      fileAttachment.e(contentElement);
      return fileAttachment;
    }

    /// <summary>
    /// The Version attribute names the schema version the server should apply; in Wf the value
    /// comes from GetServerVersion.
    /// </summary>
    protected internal Iv BuildHeader(string version) {
      Iv header = new Iv("soap:Header");
      Iv serverVersion = new Iv("t:RequestServerVersion");
      serverVersion.q("Version", version);
      header.e(serverVersion);
      return header;
    }

    /// <summary>
    /// Declares the xsi, m, t and soap prefixes that every element name built in this file uses, so
    /// each request must be rooted in this envelope.
    /// </summary>
    protected internal Iv BuildEnvelope() {
      Iv envelope = new Iv("soap:Envelope");
      envelope.q("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
      envelope.q("xmlns:m", "http://schemas.microsoft.com/exchange/services/2006/messages");
      envelope.q("xmlns:t", "http://schemas.microsoft.com/exchange/services/2006/types");
      envelope.q("xmlns:soap", "http://schemas.xmlsoap.org/soap/envelope/");
      return envelope;
    }

    /// <summary>
    /// Parses response at xpath with an IH built from input. If the first row's ResponseClass
    /// attribute is Error, returns its response code and message text joined by ". ", so code C and
    /// text T give "C. T". Otherwise returns defaultMessage.
    /// </summary>
    protected internal string GetErrorMessage(string xpath, IH parser, string response, string defaultMessage) {
      parser = new IH(this.input);
      parser.D(new QOF(), xpath, true);
      parser.X(response);
      HBv<QdM> rows = parser.u();
      if (rows.SW() > 0 && rH.Dm(rows.gm(0).BI("_@responseclass"), "Error")) {
        string message = rows.gm(0).BI("responsecode");
        message = message + ". " + rows.gm(0).BI("messagetext");
        return message;
      }
      return defaultMessage;
    }

    /// <summary>
    /// Collects, in field order, each field where rH.Le does not hold for its aggregate xpath,
    /// keyed by prefix plus that xpath together with the field name. Fields without an aggregate
    /// xpath are left out.
    /// </summary>
    public QOF BuildAggregateXPaths(string prefix) {
      QOF xpaths = new QOF();
      for (int i = 0 ; i < this.input.OQ("fieldname") ; i++) {
        string aggregateXPath = this.input.Nz("fieldaggregatexpath", i);
        if (!rH.Le(aggregateXPath)) {
          xpaths.F(prefix + aggregateXPath, this.input.Nz("fieldname", i));
        }
      }
      return xpaths;
    }

    /// <summary>
    /// A platform matching Exchange_Online through rH.DN is sent as Exchange2013_SP1. Any other
    /// platform string is used unchanged as the version.
    /// </summary>
    protected internal string GetServerVersion() {
      string platform = this.input.OO("platform");
      string version = rH.DN(platform, "Exchange_Online") ? "Exchange2013_SP1" : platform;
      return version;
    }

    /// <summary>
    /// Shared recurrence state, written by ReadRecurrence or the setters and read by the getters.
    /// It persists on the instance between calls.
    /// </summary>
    private string recurrenceType = "";
    private string recurrenceDuration = "";
    protected internal QOF aggregateFields = null;
    /// <summary>
    /// Month-first date with a 12-hour clock and an AM/PM designator. The field is public and
    /// static, so a write affects every instance.
    /// </summary>
    public static string DateTimeFormat = "M/d/yyyy h:mm:ss tt";
  }

	/// <summary>
	/// Handles the add-attachments command. Wf runs the whole request and stores the resulting ids
	/// on the item.
	/// </summary>
	internal class ExchangeAddAttachmentsExecutor : ExchangeExecutor, Yl {
    public string WI() {
      string result = null;
      return result;
    }

    /// <summary>
    /// Order matters: input must be set before Initialize, which builds ews from it. Attachments
    /// and AttachmentContent are exclusive, and an OW InputError is thrown when rH.Le is false for
    /// both. When the response arrives, the joined ids are written to AttachmentIds before item.mW
    /// is called.
    /// </summary>
    public void Wf(QQU item) {
      this.input = item;
      QdM settings = item.mU();
      rH.sr(item.mT(), settings, false);
      Initialize();
      if (!rH.Le(item.OO("Attachments")) && !rH.Le(item.OO("AttachmentContent"))) {
        throw new OW("InputError", "You can only specify one of this inputs: Attachments or AttachmentContents");
      }
      // Only the file-list route calls er.L with CreateAttachment; the content routes skip this
      // call.
      if (!rH.Le(item.OO("Attachments"))) {
        ((er)item.Ox("connection")).L(pY.bon, "CreateAttachment");
      }
      string version = this.GetServerVersion();
      string itemId = item.OO("ItemId");
      QTT request = new QTT();
      request.BK("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      Iv envelope = this.BuildRequest(version, itemId);
      envelope.q(string.Empty, request, true);
      QI message = new QI(this.ews);
      message.r(request.ToString());
      // Qx.A returns the response text that ParseAttachmentIds reads.
      string response = new Qx().A(message);
      string attachmentIds = this.ParseAttachmentIds(response);
      item.gC("AttachmentIds", attachmentIds);
      item.mW();
    }

    private Iv BuildRequest(string version, string itemId) {
      Iv envelope = this.BuildEnvelope();
      envelope.e(this.BuildHeader(version));
      envelope.e(this.BuildBody(itemId));
      return envelope;
    }

    /// <summary>
    /// The Attachments file list takes priority. Otherwise AttachmentName is required:
    /// AttachmentContent is used when set, and the stream:content object is the fallback. If
    /// neither applies, the body carries an empty m:Attachments element.
    /// </summary>
    private Iv BuildBody(string itemId) {
      Iv body = new Iv("soap:Body");
      Iv createAttachment = new Iv("m:CreateAttachment");
      Iv parentItemId = new Iv("m:ParentItemId");
      parentItemId.q("Id", itemId);
      Iv attachments = new Iv("m:Attachments");
      if (!rH.Le(this.input.OO("Attachments"))) {
        attachments = this.BuildAttachments(this.input.OO("Attachments"), "CreateAttachment");
      } else {
        if (rH.Le(this.input.OO("AttachmentName"))) {
          throw new OW("InputError", "AttachmentName is required when specifying AttachmentContent or Content");
        }
        if (!rH.Le(this.input.OO("AttachmentContent"))) {
          attachments.e(this.BuildFileAttachment(this.input.OO("AttachmentName"), this.input.OO("AttachmentContent"), "CreateAttachment"));
        } else if (this.input.Ox("stream:content") != null) {
          Qvd contentStream = (Qvd)this.input.Ox("stream:content");
          attachments.e(this.BuildFileAttachment(this.input.OO("AttachmentName"), rH.Lr(rH.D(contentStream)), "CreateAttachment"));
        }
      }
      createAttachment.e(parentItemId);
      createAttachment.e(attachments);
      body.e(createAttachment);
      return body;
    }

    /// <summary>
    /// Joins the AttachmentId id attribute of every returned FileAttachment with commas, so two
    /// rows with ids A and B give "A,B". If no FileAttachment row is found, throws Bd with the
    /// server's error text from GetErrorMessage, or with the generic message when the response has
    /// none.
    /// </summary>
    private string ParseAttachmentIds(string response) {
      QTT ids = new QTT();
      IH parser = new IH(this.input);
      parser.D(new QOF(), "/Envelope/Body/CreateAttachmentResponse/ResponseMessages/CreateAttachmentResponseMessage/Attachments/FileAttachment", true);
      parser.X(response);
      HBv<QdM> rows = parser.u();
      if (rows.SW() > 0) {
        using (QOp<QdM> iterator = rows.r()) {
          while (iterator.MoveNext()) {
            QdM row = iterator.Current;
            ids.BK((ids.i() > 0 ? "," + row.BI("AttachmentId@id") : row.BI("AttachmentId@id")));
          }
        }
        return ids.ToString();
      } else {
        throw new Bd(GetErrorMessage("/Envelope/Body/CreateAttachmentResponse/ResponseMessages/CreateAttachmentResponseMessage", parser, response, "Create Attachment procedure failed. Please verify the inputs are correct, otherwise please contact our support team."));
      }
    }
  }
}
