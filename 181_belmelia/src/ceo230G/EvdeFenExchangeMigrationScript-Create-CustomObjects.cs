/*
 * Builds and runs requests for a mail and calendar data connector. leJ works out table
 * dependencies and their WHERE filters. leY adjusts which expressions, criteria and key columns
 * the query layer accepts. leH prepares a JSON snoozeReminder call. leG, leO and leI each build an
 * Exchange Web Services SOAP envelope (CreateAttachment, DeleteItem, FindFolder), post it through
 * Yk, turn the XML reply into rows or an error, and map the platform value Exchange_Online to
 * server version Exchange2013_SP1. The three SOAP classes follow the same order: store the context
 * in evb, call R(), build the request on r, send, parse, and release the request.
 */
using System;
using System.Linq;
using EvdeFen.ODBCm;
namespace ceo230G {
  /// <summary>
  /// Finds, per query, the tables the current table depends on, and gives each dependency it adds a
  /// WHERE filter on UserId or GroupId.
  /// </summary>
  internal class leJ : lmk {
    /// <summary>
    /// Set at the start of each aV call and read by YL and s; while it is still null, YL returns an
    /// empty list.
    /// </summary>
    private JvI currentTable;

    private fO settings = null;
    /// <summary>
    /// Becomes true once YL adds a dependency and is never reset. After that, the reflect-value
    /// route in ShouldAddDependency always fails, so only tables in DependentTables can still get a
    /// dependency.
    /// </summary>
    private bool dependencyAdded = false;
    public leJ(fO settings, qe context) : base(settings, context) {
      r = true;
      this.settings = settings;
    }

    /// <summary>
    /// Stores the query's table before delegating to the base class, so that later YL and s calls
    /// work against this query's table.
    /// </summary>
    public override tb aV(mr query, dUI handler, int index) {
      currentTable = query.bY().K().u();
      tb result = base.aV(query, handler, index);
      return result;
    }

    /// <summary>
    /// Returns either an empty list or one dependency. The dependency is built from the column that
    /// lIr.w gives for the table, the first piece that qd.FH yields from column.he() with '.' as
    /// separator, and "Id". Its filter is filled in by s before it is added.
    /// </summary>
    public override Jbq<lmk.mi> YL(string tableName) {
      Jbq<lmk.mi> dependencies = new Jbq<lmk.mi>();
      if (currentTable != null) {
        JZS column = lIr.w(settings, currentTable.VL());
        if (ShouldAddDependency(column, currentTable, tableName)) {
          lmk.mi dependency = new lmk.mi(column.A(), qd.FH(column.he(), '.')[0], "Id");
          s(dependency);
          dependencies.Add(dependency);
          dependencyAdded = true;
        }
      }

      return dependencies;
    }

    /// <summary>
    /// Decides whether YL may add a dependency on tableName. Missing settings or a missing column
    /// always give false.
    /// </summary>
    private bool ShouldAddDependency(JZS column, JvI table, string tableName) {
      if (settings == null || column == null) {
        return false;
      }

      // A dependency is required when the table has no dq() value, or when the eir map has no
      // entry for the column's lowercased name.
      bool required = table.dq() == null || !eir.ContainsKey(column.A().ToLower());
      // Names in DependentTables skip the reflect-value and table checks below and return the
      // required flag directly.
      foreach (string dependentTable in DependentTables) {
        if (qd.yx(tableName, dependentTable)) {
          // For Events, an id entry already in eir turns the dependency off even if it would
          // otherwise be required.
          if (qd.yx(tableName, "Events") && eir.ContainsKey("id")) {
            required = false;
          }

          return required;
        }
      }

      // Both flags are read through qd.yv with false as the fallback. The reflect-value route is
      // also closed once a dependency has been added.
      bool reflectValue = !dependencyAdded && qd.yv(column.it("other:reflectvalue"), false);
      bool hasTables = table.l(column.A(), column.Vo()).A() != 0;
      bool alwaysRequest = qd.yv(settings.rE("alwaysrequesttabledependencies"), false);
      // Returns false unless reflect-value is on and either table.l reports a nonzero count or
      // alwaysrequesttabledependencies is set. Example: reflect-value on, count 0, setting off
      // gives false; with the setting on, the required flag decides.
      if (!reflectValue || (!hasTables && !alwaysRequest)) {
        return false;
      }

      return required;
    }

    /// <summary>
    /// Checks UserId, then GroupId. The first key that is either present in eir or has a setting
    /// not reported empty by qd.Ft sets dependency.v and ends the loop, so UserId wins when both
    /// qualify. If neither qualifies, v is left unchanged.
    /// </summary>
    public void s(lmk.mi dependency) {
      string[] keyColumns = new string[]{"UserId", "GroupId"};
      foreach (string keyColumn in keyColumns) {
        if (eir.ContainsKey(keyColumn.ToLower()) || !qd.Ft(settings.rE(keyColumn))) {
          // A configured setting value takes precedence. Otherwise the value comes from OY.jP on
          // currentTable.dq(), which must then be castable to JGb.
          string value = qd.Ft(settings.rE(keyColumn)) ? OY.jP((JGb)currentTable.dq(), keyColumn) : settings.rE(keyColumn);
          // Doubling single quotes keeps the value inside the quoted literal. A null value becomes
          // an empty string, e.g. O'Neil becomes WHERE UserId='O''Neil'.
          dependency.v = "WHERE " + keyColumn + "='" + (value ?? "").Replace("'", "''") + "'";
          return;
        }
      }
    }

    /// <summary>
    /// Table names that ShouldAddDependency handles without the reflect-value and table checks.
    /// </summary>
    private static string[] DependentTables = new string[]{"Events", "EventAttachments", "MessageAttachments", "GroupMembers"};
  }

  /// <summary>
  /// Adjusts query handling. It refuses count expressions, refuses criteria when epn.j() matches
  /// EventInstances, and reports a fixed set of table and column pairs as keys through dca values.
  /// </summary>
  internal class leY : lxS {

    protected internal override JYm PP(JvI table) {
      // These flags and the table are assigned before delegating, so they are already in place
      // when base.PP runs.
      epq = true;
      b = "none";
      currentTable = table;
      JYm result = base.PP(table);
      return result;
    }

    protected internal override bool Pg(JGf expression) {
      // Only a Jxt whose K() matches count is refused. Every other expression is left to the base
      // class.
      if (expression is Jxt && qd.yx(expression.K(), "count")) {
        return false;
      }

      return base.Pg(expression);
    }

    protected internal override bool PV(Jvb criteria) {
      if (qd.yx(epn.j(), "EventInstances")) {
        return false;
      }

      return base.PV(criteria);
    }

    protected internal override void NE() {
      // Installs a leU as epv before the base setup runs.
      epv = new leU();
      base.NE();
    }

    /// <summary>
    /// Returns dca((dca.my)3, 1) for each listed table and column pair and dca((dca.my)0, -1) for
    /// everything else. Example: table events with column calendarId gives the first result, while
    /// events with column subject gives the second.
    /// </summary>
    protected internal override object Li(JGS expression, JcY tableInfo, string columnName) {
      string tableName = tableInfo.j();
      bool requiredKey =
        (qd.yx("events", tableName) && qd.yx(columnName, "calendarId")) ||
        (qd.yx("calendars", tableName) && qd.yN(new string[]{"calendarGroupId", "userId"}, columnName, true)) ||
        (qd.yx("messages", tableName) && qd.yN(new string[]{"parentFolderId", "userId"}, columnName, true)) ||
        (qd.yx("messageattachments", tableName) && qd.yx(columnName, "messageId")) ||
        (qd.yx("eventattachments", tableName) && qd.yx(columnName, "eventId")) ||
        (qd.yx("calendarview", tableName) && qd.yx(columnName, "calendarid")) ||
        (qd.yx("extendedproperties", tableName) && qd.yx(columnName, "id")) ||
        (qd.yN(new string[]{"calendargroups", "contacts", "mailfolders"}, tableName, true) && qd.yx(columnName, "userId")) ||
        (qd.yx("groupmembers", tableName) && qd.yx(columnName, "groupId"));
      if (requiredKey) {
        return new dca((dca.my)3, 1);
      }

      return new dca((dca.my)0, -1);
    }
    private JvI currentTable = null;
  }

  internal class leP : lbU {

  }

  internal class leH : lIa {

    /// <summary>
    /// Prepares a snoozeReminder call. Missing EventId, or a missing DateTime or TimeZone, raises a
    /// "500" error before anything is built.
    /// </summary>
    public override void Nd() {
      string baseUrl = a.Fb("url");
      string eventId = a.Fb("EventId");
      string dateTime = a.Fb("dateTime");
      string timeZone = a.Fb("timeZone");
      if (qd.Ft(eventId)) {
        throw led.e("500", "Column {0} is required", new object[]{"EventId"});
      }

      if (qd.Ft(dateTime) || qd.Ft(timeZone)) {
        throw led.e("500", "Columns {0} are required", new object[]{"DateTime and TimeZone"});
      }

      // The date is parsed by bs and written back with kd(""), so the body carries that format
      // rather than the raw input.
      bs reminderTime = bs.w(dateTime);
      dateTime = reminderTime.kd("");
      string body = "{ \n \"newReminderTime\": { \n \"dateTime\": \" " + dateTime + "\", \n \"timeZone\": \"" + timeZone + "\" \n }\n}";
      // The URL goes into r and the JSON body into w. Example: url "X/", v "me/" and EventId "42"
      // give "X/me/events/42/snoozeReminder".
      r = baseUrl + v + "events/" + eventId + "/snoozeReminder";
      w = body;
    }
  }

  internal class leG : lem, Sw {

    public string SU() {
      string result = null;
      return result;
    }

    /// <summary>
    /// Runs CreateAttachment. It copies the input row into context.JE(), builds and posts the SOAP
    /// envelope, then stores the comma-joined new attachment ids as output AttachmentIds before
    /// calling context.Ji().
    /// </summary>
    public void EY(dSv context) {
      evb = context;
      lJY inputRow = context.Jg();
      qd.FE(context.JE(), inputRow, false);
      R();
      // Attachments and AttachmentContent cannot both be given; supplying both stops the call
      // before any request is built.
      if (!qd.Ft(context.oJ("Attachments")) && !qd.Ft(context.oJ("AttachmentContent"))) {
        throw new kU("InputError", "You can only specify one of this inputs: Attachments or AttachmentContents");
      }

      if (!qd.Ft(context.oJ("Attachments"))) {
        // Only the Attachments input switches the connection with M(Zt.bss, "CreateAttachment").
        vS connection = (vS)context.ox("connection");
        connection.M(Zt.bss, "CreateAttachment");
      }

      // Exchange_Online is sent as server version Exchange2013_SP1; any other platform value is
      // passed through unchanged.
      string platform = context.oJ("platform").Equals("Exchange_Online") ? "Exchange2013_SP1" : context.oJ("platform");
      string itemId = context.oJ("ItemId");
      lYJ xml = new lYJ();
      xml.Fm("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      PG envelope = BuildEnvelope(platform, itemId);
      envelope.G("", xml, true);
      lO request = new lO(r);
      request.I(xml.ToString());
      string response = new Yk().R(request);
      string attachmentIds = ParseAttachmentIds(response);
      context.PV("AttachmentIds", attachmentIds);
      context.Ji();
    }

    /// <summary>
    /// The header from T(version) is appended before the body, so the envelope from K() holds them
    /// in that order.
    /// </summary>
    private PG BuildEnvelope(string version, string itemId) {
      PG envelope = K();
      envelope.B(T(version));
      envelope.B(BuildBody(itemId));
      return envelope;
    }

    /// <summary>
    /// Attachments come from one of three sources, in priority order: the Attachments input through
    /// iE; otherwise AttachmentContent; otherwise the stream:content stream, read with qd.R and
    /// passed through qd.by. The last two require AttachmentName. With no content and no stream,
    /// the Attachments element is sent empty.
    /// </summary>
    private PG BuildBody(string itemId) {
      PG body = new PG("soap:Body");
      PG createAttachment = new PG("m:CreateAttachment");
      PG parentItemId = new PG("m:ParentItemId");
      parentItemId.w("Id", itemId);
      PG attachments = new PG("m:Attachments");
      if (!qd.Ft(evb.oJ("Attachments"))) {
        attachments = iE(evb.oJ("Attachments"), "CreateAttachment");
      }
      else {
        if (qd.Ft(evb.oJ("AttachmentName"))) {
          throw new kU("InputError", "AttachmentName is required when specifying AttachmentContent or Content");
        }

        if (!qd.Ft(evb.oJ("AttachmentContent"))) {
          attachments.B(bV(evb.oJ("AttachmentName"), evb.oJ("AttachmentContent"), "CreateAttachment"));
        }
        else if (evb.ox("stream:content") != null) {
          deS contentStream = (deS)evb.ox("stream:content");
          attachments.B(bV(evb.oJ("AttachmentName"), qd.by(qd.R(contentStream)), "CreateAttachment"));
        }
      }

      createAttachment.B(parentItemId);
      createAttachment.B(attachments);
      body.B(createAttachment);
      return body;
    }

    /// <summary>
    /// Joins the id attribute of each returned FileAttachment's AttachmentId with commas, e.g. ids
    /// A and B give "A,B". No rows means failure, and kJ builds the error details from the response
    /// message element.
    /// </summary>
    private string ParseAttachmentIds(string response) {
      lYJ ids = new lYJ();
      Pm parser = new Pm(evb);
      parser.aL(new llb(), "/Envelope/Body/CreateAttachmentResponse/ResponseMessages/CreateAttachmentResponseMessage/Attachments/FileAttachment", true);
      parser.y(response);
      Jbq<lJY> rows = parser.l();
      if (rows.dW() <= 0) {
        throw new rq(this.kJ("/Envelope/Body/CreateAttachmentResponse/ResponseMessages/CreateAttachmentResponseMessage", parser, response, "Create Attachment procedure failed. Please verify the inputs are correct, otherwise please contact our support team."));
      }

      using (llm<lJY> enumerator = rows.s()) {
        while (enumerator.MoveNext()) {
          lJY row = enumerator.Current;
          ids.Fm(ids.X() > 0 ? "," + row.Fb("AttachmentId@id") : row.Fb("AttachmentId@id"));
        }
      }

      return ids.ToString();
    }
  }

  internal class leO : lem, Sw {

    /// <summary>
    /// Runs DeleteItem on one item, identified by itemid and itemchangekey. On success the parser
    /// emits the response class and code; on failure it throws.
    /// </summary>
    public void EY(dSv context) {
      evb = context;
      Pm parser = new Pm(context);
      parser.l("ews");
      llb columns = new llb();
      R();
      if (qd.O()) {
        qd.bq(context, (string[])null);
        r.yO("UsePlatformHTTPClient=true");
      }

      // The delete type falls back to HardDelete through qd.yq when none is given.
      string deleteType = qd.yq(evb.oJ("deletetype"), "HardDelete");
      string folderName = evb.oJ("foldername");
      string itemId = evb.oJ("itemid");
      string changeKey = evb.oJ("itemchangekey");
      string version = evb.oJ("platform").Equals("Exchange_Online") ? "Exchange2013_SP1" : evb.oJ("platform");
      string deleteAttributes = BuildDeleteAttributes(folderName, deleteType);
      string impersonation = ir(evb.oJ("ImpersonationUser"), evb.oJ("ImpersonationType"));
      // The lowercased folder name must occur within this comma-separated list of well-known
      // folder names; otherwise rq is thrown before any request is built.
      if (!"calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".Contains(folderName.ToLower())) {
        throw new rq("The table name [" + folderName + "] is not a valid table name.");
      }

      lO request = new lO(r);
      // Placeholders are filled in order: {0} server version, {1} delete attributes, {2} item id,
      // {3} change key, {4} impersonation header. The item id and change key are XML-escaped
      // first.
      string template = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{4}  </soap:Header>\r\n  <soap:Body>    <m:DeleteItem {1}>      <m:ItemIds>        <t:ItemId Id=\"{2}\" ChangeKey=\"{3}\" />      </m:ItemIds>    </m:DeleteItem>  </soap:Body></soap:Envelope>";
      request.I(qd.bb(template, new string[]{version, deleteAttributes, System.Security.SecurityElement.Escape(itemId), System.Security.SecurityElement.Escape(changeKey), impersonation}));
      string response = "";
      try {
        try {
          response = new Yk().R(request);
          string contentType = request.M();
          // Only a content type containing xml, in any case, is accepted for parsing; anything
          // else raises a "500" error.
          if (contentType.ToLower().Contains("xml")) {
            parser.O(contentType);
          }
          else {
            throw PH.B("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[]{contentType});
          }

          // A reply without the text NoError anywhere counts as failure. The first response
          // message's ResponseCode and MessageText become a kU, which the catch below wraps again.
          if (response.IndexOf("NoError") < 0) {
            columns.K("/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage/ResponseCode", "ResponseCode");
            columns.K("/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage/MessageText", "MessageText");
            parser.l("");
            parser.aL(columns, "/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage", false);
            parser.y(response);
            Jbq<lJY> rows = parser.l();
            throw new kU("ExchangeError [" + rows.gY(0).Fb("ResponseCode") + "]", rows.gY(0).Fb("MessageText"));
          }

          // On success, the ResponseClass and ResponseCode attributes are mapped to columns, and
          // the parser is run over the reply.
          columns.K("/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage@ResponseClass", "ResponseClass");
          columns.K("/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage@ResponseCode", "ResponseCode");
          parser.aL(columns, "/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage", false);
          parser.y(response);
          parser.y();
        }
        catch (System.Exception ex) {
          System.Exception error = ex;
          if (!qd.Ft(response) && response.IndexOf("<s:Fault>") > -1) {
            columns.K("/Envelope/Body/Fault/faultcode", "ResponseCode");
            columns.K("/Envelope/Body/Fault/faultstring", "MessageText");
            parser.l("");
            parser.aL(columns, "/Envelope/Body/Fault", false);
            parser.y(response);
            Jbq<lJY> rows = parser.l();
            error = new kU("ExchangeError [" + rows.gY(0).Fb("ResponseCode") + "]", rows.gY(0).Fb("MessageText"));
          }

          throw new rq(error);
        }
      }
      finally {
        // Runs whether the call returned normally or threw.
        request.B();
      }
    }

    /// <summary>
    /// Example: calendar with no SendCancellationsMode gives DeleteType="HardDelete"
    /// SendMeetingCancellations="SendToNone". tasks instead adds
    /// AffectedTaskOccurrences="SpecifiedOccurrenceOnly", and any other folder gets only
    /// DeleteType. The comparison uses the folder name as given, so Calendar gets no extra
    /// attribute.
    /// </summary>
    private string BuildDeleteAttributes(string folderName, string deleteType) {
      string attributes = "DeleteType=\"" + System.Security.SecurityElement.Escape(deleteType) + "\"";
      string cancellations = qd.Ft(evb.oJ("SendCancellationsMode")) ? " SendMeetingCancellations=\"SendToNone\"" : " SendMeetingCancellations=\"" + System.Security.SecurityElement.Escape(evb.oJ("SendCancellationsMode")) + "\"";
      string occurrences = " AffectedTaskOccurrences=\"SpecifiedOccurrenceOnly\"";
      if (folderName.Equals("calendar")) {
        attributes += cancellations;
      }
      else if (folderName.Equals("tasks")) {
        attributes += occurrences;
      }

      return attributes;
    }

    public string SU() {
      string result = "";
      return result;
    }
  }

  internal class leI : lem, Sw, wb {

    /// <summary>
    /// Runs FindFolder and streams each returned folder as a row through the wb callbacks
    /// registered on the parser.
    /// </summary>
    public void EY(dSv context) {
      evb = context;
      Pm parser = new Pm(evb);
      llb columns = new llb();
      R();
      if (qd.O()) {
        qd.bq(context, (string[])null);
        r.yO("UsePlatformHTTPClient=true");
      }

      string traversal = s();
      string baseShape = "IdOnly";
      string parentFolderName = evb.oJ("parentfoldername");
      string parentFolderIds = evb.oJ("parentfolderid");
      string folderIds = "";
      // Parent folders are chosen in priority order. A semicolon-separated parentfolderid list is
      // used first, each id passed to bg as a non-well-known id. Next comes parentfoldername.
      // Failing both, the request starts at root for Deep traversal, or at root and
      // publicfoldersroot for any other traversal.
      if (!qd.Ft(parentFolderIds)) {
        foreach (string folderId in qd.Fv(parentFolderIds, ";")) {
          folderIds += bg(folderId, false, evb.oJ("platform"));
        }
      }
      else if (!qd.Ft(parentFolderName)) {
        folderIds = bg(parentFolderName.ToLower(), true, evb.oJ("platform"));
      }
      else if (qd.yx(traversal, "Deep")) {
        folderIds = bg("root", true, evb.oJ("platform"));
      }
      else {
        folderIds = bg("root, publicfoldersroot", true, evb.oJ("platform"));
      }

      string version = evb.oJ("platform").Equals("Exchange_Online") ? "Exchange2013_SP1" : evb.oJ("platform");
      string filter = evb.oJ("filter");
      string restriction = "";
      string sortOrder = qd.yq(evb.oJ("sortorder"), "");
      string impersonation = ir(evb.oJ("ImpersonationUser"), evb.oJ("ImpersonationType"));
      // Page size falls back to -1, meaning no limit is sent, and the offset falls back to 0.
      int pageSize = qd.yE(evb.oJ("pagesize"), -1);
      int offset = qd.yE(evb.oJ("nextpage"), 0);
      string additionalProperties = I(evb);
      if (!qd.Ft(additionalProperties)) {
        additionalProperties = qd.bb("        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n", new string[]{additionalProperties});
      }

      if (!qd.Ft(filter)) {
        restriction = qd.bb("      <m:Restriction>{0}</m:Restriction>\r\n", new string[]{filter});
      }

      // Placeholders in the template are: {0} version, {1} traversal, {2} base shape, {3} extra
      // properties, {4} paging view, {5} restriction, {6} sort order, {7} parent folder ids, {8}
      // impersonation header.
      string paging = BuildPagingView(offset, pageSize);
      lO request = new lO(r);
      string template = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n  xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{8}  </soap:Header>\r\n  <soap:Body>\r\n    <m:FindFolder Traversal=\"{1}\" >\r\n      <m:FolderShape>\r\n        <t:BaseShape>{2}</t:BaseShape>\r\n{3}      </m:FolderShape>\r\n{4}{5}{6}      <m:ParentFolderIds>\r\n{7}      </m:ParentFolderIds>\r\n    </m:FindFolder>\r\n  </soap:Body>\r\n</soap:Envelope>";
      request.I(qd.bb(template, new string[]{version, traversal, baseShape, additionalProperties, paging, restriction, sortOrder, folderIds, impersonation}));
      string response = "";
      try {
        try {
          response = new Yk().R(request);
          string contentType = request.M();
          if (contentType.ToLower().Contains("xml")) {
            parser.O(contentType);
          }
          else {
            throw PH.B("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[]{contentType});
          }

          if (response.IndexOf("NoError") < 0) {
            columns.K(FindFolderResponsePath + "/ResponseCode", "ResponseCode");
            columns.K(FindFolderResponsePath + "/MessageText", "MessageText");
            parser.l("");
            parser.aL(columns, FindFolderResponsePath, false);
            parser.y(response);
            Jbq<lJY> rows = parser.l();
            throw new kU("ExchangeError [" + rows.gY(0).Fb("ResponseCode") + "]", rows.gY(0).Fb("MessageText"));
          }

          // The RootFolder paging attributes are read as columns, so each row carries the total
          // count, last-item flag and next offset needed to request the following page.
          columns.K(RootFolderPath + "@TotalItemsInView", "TotalItemsInView");
          columns.K(RootFolderPath + "@IncludesLastItemInRange", "IncludesLastItemInRange");
          columns.K(RootFolderPath + "@IndexedPagingOffset", "IndexedPagingOffset");
          // A fresh parser is used for the success path, so settings from the error-path parser do
          // not carry over. The catch block then works on this parser if a later step fails.
          parser = new Pm(evb);
          parser.u(true);
          string foldersPath = RootFolderPath + "/Folders";
          Jbq<string> folderPaths = new Jbq<string>();
          folderPaths.Add(foldersPath + "/Folder");
          folderPaths.Add(foldersPath + "/SearchFolder");
          folderPaths.Add(foldersPath + "/ContactsFolder");
          folderPaths.Add(foldersPath + "/TasksFolder");
          folderPaths.Add(foldersPath + "/CalendarFolder");
          // Rows are taken from all five folder element kinds, so search, contact, task and
          // calendar folders appear alongside plain folders.
          parser.ar(columns, folderPaths, true);
          // Registers this instance, whose aq and aN members serve as the parser's callbacks.
          parser.yS(this);
          parser.K(RootFolderPath);
          parser.y(response);
          parser.y();
        }
        catch (System.Exception ex) {
          System.Exception error = ex;
          if (!qd.Ft(response) && response.IndexOf("<s:Fault>") > -1) {
            columns.K("/Envelope/Body/Fault/faultcode", "ResponseCode");
            columns.K("/Envelope/Body/Fault/faultstring", "MessageText");
            parser.l("");
            parser.aL(columns, "/Envelope/Body/Fault", false);
            parser.y(response);
            Jbq<lJY> rows = parser.l();
            error = new kU("ExchangeError [" + rows.gY(0).Fb("ResponseCode") + "]", rows.gY(0).Fb("MessageText"));
          }

          throw new rq(error);
        }
      }
      finally {
        request.B();
      }
    }

    /// <summary>
    /// Example: offset 0 and page size 50 give IndexedPageFolderView MaxEntriesReturned="50"
    /// BasePoint="Beginning" Offset="0". A page size of 0 or less omits MaxEntriesReturned.
    /// </summary>
    private string BuildPagingView(int offset, int pageSize) {
      string maxEntries = "";
      if (pageSize > 0) {
        maxEntries = "MaxEntriesReturned=\"" + pageSize + "\" ";
      }

      string view = "      <m:IndexedPageFolderView {0}BasePoint=\"Beginning\" Offset=\"" + offset + "\"/>\r\n";
      return qd.bb(view, new string[]{maxEntries});
    }

    public string SU() {
      string result = "";
      return result;
    }

    /// <summary>
    /// On the first call only, k is filled from context.JS().JF() and passed to OY.VB with the
    /// other:internalname lookup for the table; later calls reuse it. Every call ends with
    /// context.Ji().
    /// </summary>
    public void aq(dSv context) {
      if (this.k == null) {
        this.k = (llb)(object)context.JS().JF();
        OY.VB(this.k, OY.X(context, context.JE().Fb("tablename")), "other:internalname");
      }

      context.Ji();
    }

    public void aN(Jbq<lJY> rows) {
    }
    private static string FindFolderResponsePath = "/Envelope/Body/FindFolderResponse/ResponseMessages/FindFolderResponseMessage";

    private static string RootFolderPath = string.Concat(FindFolderResponsePath, "/RootFolder");

    /// <summary>
    /// Holds the same five folder element names as the paths EY registers on the parser.
    /// </summary>
    public static string[] t = new string[]{"Folder", "ContactsFolder", "CalendarFolder", "SearchFolder", "TasksFolder"};
  }
}
