/*
 * Maps table-style actions (Get, Post, Merge, Delete) on mail messages to named Gmail procedures,
 * runs named stored procedures with an OAuth input/output mapping variant, registers these
 * operation types with connection settings and a COUNT aggregate, copies query limits into request
 * bags, and emits column metadata for the message table. In MailMessagesTable and
 * StoredProcedureExecutor, Prepare builds a PropertyBag from the request, chooses a handler and
 * passes handler, bag and itself to OY on the RequestContext. ProcessResults then reshapes a
 * result bag and calls Context.Eb. Fields that Prepare sets (Context, CountValue, IncludeMessage,
 * DownloadAttachments, Mailbox) are read back in ProcessResults, so Prepare must run first on the
 * same instance.
 */
using System;
using System.Net.Mail;
using System.Threading;
using System.Security.Cryptography;
using System.Web;
using System.Linq;

namespace CertificateSelection {
 internal class MailMessagesTable : ProviderOperationBase, IProviderOperation {
  /// <summary>
  /// Context keeps the request so ProcessResults can read location and call Eb; ProcedureName and
  /// Operation record the chosen Gmail procedure name and the object handed to OY.
  /// </summary>
  protected internal RequestContext Context; protected internal string ProcedureName;
  protected internal ProviderOperationBase Operation; public string Describe() {
  // Builds the result only from five fixed markup fragments passed to gU, with nothing taken from
  // the request.
  TextBuilder svb = new TextBuilder(); svb.gU("<rsb:info                     desc='Perform an operation on Gmail messages.'>"); svb.gU("<input name='*'               desc='Inputs may vary for various operations.' />"); svb.gU("<output name='id'             desc='Id of the returned entity.' />"); svb.gU("<output name='*'              desc='Entities may be returned with many values.' />"); svb.gU("</rsb:info>"); return svb.ToString();

}
  /// <summary>
  /// Fails through ErrorFactory.o on missing Email, missing both password and OAuthAccessToken,
  /// missing required fields for the chosen action, or an unknown action, so OY is reached only
  /// after a handler has been chosen.
  /// </summary>
  public void Prepare(RequestContext a0) {
    ProcedureName = "";
    Context = a0;
    PropertyBag s0 = a0.Ea();
    s0.gh( a0.wX() );
    String sV0 = a0.EK("action");
    RequestPreparer.S(a0, s0);
    // Passing "MailMessages" makes count and searchcriteria come from the query keys
    // "MailMessagescount" and "MailMessagessearchcriteria", gives maxitems a default of 100, and
    // rejects any ORDER BY.
    QueryLimitApplier.ApplyQueryLimits(a0, s0, "MailMessages", new String[] { "count", "maxitems", "searchcriteria", "orderby" } );
    if (ValueUtilities.UH(s0.gm("ItemsPerPage")))     {
      s0.Ph("ItemsPerPage", "25"); }
    // rows@next is the paging token that ProcessResults writes as nextpageindex, optionally
    // followed by ";" and the message list. For example "3;1,2,5" gives startpageindex "3" and
    // messagestolist "1,2,5". Only the first semicolon splits, so "3;1;2" keeps "1;2" as the list.
    String sV1 = s0.gm("rows@next");
    if (!ValueUtilities.UH(sV1))     {
      if (sV1.Contains(";"))       {
        s0.Ph("startpageindex", sV1.Substring(0, sV1.IndexOf(";"))); s0.Ph("messagestolist", sV1.Substring(sV1.IndexOf(";") + 1)); }
      else       {
        s0.Ph("startpageindex", sV1); } }
    // The check reads Mailbox from the request, not from s0, and falls back to the table name.
    if (ValueUtilities.UH(a0.EK("Mailbox")))     {
      s0.Ph("Mailbox", a0.EK("table")); }
    if (ValueUtilities.UH(s0.gm("Email")))     {
      throw ErrorFactory.o("MailMessages", "You must specify the User connection property to connect to Gmail.", new object[0]); }
    if (ValueUtilities.UH(s0.gm("password")) && ValueUtilities.UH(s0.gm("OAuthAccessToken")))     {
      throw ErrorFactory.o("MailMessages", "You must specify the Password property for the corresponding User, or obtain an OAuthAccessToken from the GetOAuthAccessToken stored procedure.", new object[0]); }
    String uidMode = ValueUtilities.Ux(ValueUtilities.Z(s0.gm("uidmode"), false)).ToUpper(); s0.Ph("uidmode", uidMode);
    String isHTML = ValueUtilities.Ux(ValueUtilities.Z(s0.gm("IsHTML"), true)).ToUpper(); s0.Ph("IsHTML", isHTML);
    String showLabels = ValueUtilities.Ux(ValueUtilities.Z(s0.gm("ShowLabels"), true)).ToUpper(); s0.Ph("ShowLabels", showLabels);
    String showThreadId = ValueUtilities.Ux(ValueUtilities.Z(s0.gm("ShowThreadId"), true)).ToUpper(); s0.Ph("ShowThreadId", showThreadId);
    String showMsgId = ValueUtilities.Ux(ValueUtilities.Z(s0.gm("ShowMsgId"), true)).ToUpper(); s0.Ph("ShowMsgId", showMsgId);
    String sOverwrite = ValueUtilities.Ux(ValueUtilities.Z(s0.gm("Overwrite"), false)).ToUpper(); s0.Ph("Overwrite", sOverwrite);
    // IncludeMessage and DownloadAttachments keep their false defaults unless the caller supplies
    // a value.
    if (!ValueUtilities.UH(s0.gm("IncludeMessage")))     {
      this.IncludeMessage = ValueUtilities.Z(s0.gm("IncludeMessage"), false); }
    if (!ValueUtilities.UH(s0.gm("DownloadAttachments")))     {
      DownloadAttachments = ValueUtilities.Z(s0.gm("DownloadAttachments"), false); }
    // Get with Count reads mailbox totals. Get with Id searches by that list. Without Id,
    // SearchCriteria or a true uidmode also searches, and anything else lists messages.
    if (sV0.Equals("Get"))     {
      if (!ValueUtilities.UH(s0.gm("Count")))       {
        // CountValue switches ProcessResults into count mode, and the table name is passed as the
        // Id of the mailbox to count.
        CountValue = s0.gm("Count"); s0.Ph("Id", s0.gm("table")); ProcedureName = "gmailadoMailboxes"; Operation = new MailboxesTable(); }
      else       {
        if (!ValueUtilities.UH(a0.EK("Id")))         {
          // The Id is expanded only when no messagestolist came from rows@next, so a continued
          // page keeps its saved list instead of re-parsing Id.
          if (ValueUtilities.UH(s0.gm("messagestolist")))           {
            String sV3 = a0.EK("Id");
            // Expands colon ranges into a comma list. The upper bound is included, so "3,5:8"
            // becomes "3,5,6,7,8". A range whose end is below its start adds nothing.
            if (sV3.Contains(":"))             {
              String[] ranges = sV3.Split(',');
              String renderedRanges = "";
              String sV5 = ",";
              for (int i = 0; i < ranges.Length; i++) {
                if (ranges[i].Contains(":")) {
                  String[] aRange = ranges[i].Split(':');
                  int aV0 = ValueUtilities.Ue(aRange[0]);
                  // The upper bound is re-read on every pass, and with more than one colon only
                  // the first two pieces are used, so "5:7:9" runs 5 through 7.
                  while (aV0 <= ValueUtilities.Ue(aRange[1])) {
                    if (renderedRanges.Length > 0) {
                      renderedRanges += sV5; }
                    renderedRanges += aV0; aV0++; }
                }
                else {
                  if (renderedRanges.Length > 0) {
                    renderedRanges += sV5; }
                  renderedRanges = renderedRanges + ranges[i]; }
              }
              s0.Ph("messagestolist",  renderedRanges); }
            else             {
              // Only a single Id, with no comma or colon, turns on IncludeMessage in both the bag
              // and the field, so ProcessResults copies body and headers only for that case.
              if (!sV3.Contains(","))               {
                s0.Ph("IncludeMessage", "TRUE"); this.IncludeMessage = true; }
              s0.Ph("messagestolist",  sV3); } }
          ProcedureName = "gmailMailSearch"; Operation = new MailSearchTable(); }
        else         {
          if (!ValueUtilities.UH(a0.EK("SearchCriteria")) || ValueUtilities.Z(uidMode, false))           {
            ProcedureName = "gmailMailSearch"; Operation = new MailSearchTable(); }
          else           {
            ProcedureName = "gmailMailListMessages"; Operation = new ListMessagesTable(); } } } }
    else     {
      if (sV0.Equals("Post"))       {
        // Post needs either both To and Subject, or a Mailbox. For example, To and Subject without
        // Mailbox passes, Mailbox alone passes, and To alone without Mailbox throws.
        if (!((!ValueUtilities.UH(s0.gm("To")) && !ValueUtilities.UH(s0.gm("Subject"))) || !ValueUtilities.UH(s0.gm("Mailbox"))))         {
          throw ErrorFactory.o("MailMessages", "To send an email, you must specify the ToEmail and Subject fields.  To put an email, you must specify a mailbox.", new object[0]); }
        if (!ValueUtilities.UH(s0.gm("To")))         {
          String sV4 = s0.gm("To");
          // Recipients given with semicolons are rewritten with commas, so "A;B" becomes "A,B".
          s0.Ph("To",  sV4.Replace(";", ",")); }
        if (!ValueUtilities.UH(s0.gm("MessageBody")))         {
          // IsHTML was upper-cased earlier, so lower-casing it here matches whether the caller
          // wrote true or TRUE. The body then goes under html or text, and a missing body throws
          // for both send and put.
          if ((s0.gm("IsHTML").ToLower()).Equals("true"))           {
            s0.Ph("html", s0.gm("MessageBody")); }
          else           {
            s0.Ph("text", s0.gm("MessageBody")); } }
        else         {
          throw ErrorFactory.o("MailMessages", "You must specify the MessageBody field.", new object[0]); }
        if (!(ValueUtilities.UH(s0.gm("To")) || ValueUtilities.UH(s0.gm("Subject"))))         {
          ProcedureName = "gmailMailSend"; Operation = new MailSendTable(); }
        else         {
          if (!ValueUtilities.UH(s0.gm("Mailbox")))           {
            ProcedureName = "gmailMailPut"; Operation = new MailPutTable(); } }
        if (!ValueUtilities.UH(s0.gm("Attachments")))         {
          // The semicolon list in Attachments is split into indexed attachment entries, and
          // AttachmentData into indexed attachmentData entries. The gr counts of the two columns
          // must then match, or the request fails.
          HandleAttachmentOverflow(s0, new String[] { "attachment" }, new String[] { "Attachments" }); }
        if (!ValueUtilities.UH(s0.gm("AttachmentData")))         {
          HandleAttachmentOverflow(s0, new String[] { "attachmentData" }, new String[] { "AttachmentData" } );
          if ((s0.gr("Attachments")) != (s0.gr("AttachmentData")))           {
            throw ErrorFactory.o("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.", new object[0]); } } }
      else       {
        if (sV0.Equals("Merge"))         {
          // The values being set by the update come from the "_update" bag of language.service,
          // not from s0.
          QueryMetadataService proc = (QueryMetadataService) a0.EL("language.service");
          PropertyBag aV2 = proc.wU("_update");
          // The negated expression throws whenever any two of Labels, Flags and the update's
          // Mailbox are present together, so at most one kind of change is made per update.
          if (!( (ValueUtilities.UH(a0.EK("Labels")) || ValueUtilities.UH(a0.EK("Flags"))) && (ValueUtilities.UH(aV2.gm("Mailbox")) || ValueUtilities.UH(a0.EK("Labels"))) && (ValueUtilities.UH(aV2.gm("Mailbox")) || ValueUtilities.UH(a0.EK("Flags"))) ))           {
            throw ErrorFactory.o("MailMessages", "You cannot update multiple Labels, Flags, and Mailboxes at the same time.", new object[0]); }
          // The checks run in order Labels, then Flags, then Mailbox. For a move, the new Mailbox
          // becomes destination, the current table becomes Mailbox, and an Id is required.
          if (!ValueUtilities.UH(a0.EK("Labels")))           {
            ProcedureName = "gmailMailSetLabels"; Operation = new SetLabelsTable(); }
          else           {
            if (!ValueUtilities.UH(a0.EK("Flags")))             {
              ProcedureName = "gmailMailSetFlags"; Operation = new SetFlagsTable(); }
            else             {
              if (!ValueUtilities.UH(aV2.gm("Mailbox")))               {
                ProcedureName = "gmailMailMove"; Operation = new MailMoveTable(); s0.Ph("destination", aV2.gm("Mailbox")); s0.Ph("Mailbox", a0.EK("table")); if (ValueUtilities.UH(s0.gm("Mailbox")) || ValueUtilities.UH(s0.gm("Id")))                 {
                  throw ErrorFactory.o("MailMessages", "You must specify the message Id of the message you want to move.", new object[0]); } }
              else               {
                throw ErrorFactory.o("MailMessages", "You cannot update this column.", new object[0]); } } } }
        else         {
          if (sV0.Equals("Delete"))           {
            if (ValueUtilities.UH(a0.EK("Id")))             {
              throw ErrorFactory.o("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]); }
            ProcedureName = "gmailMailDelete"; Operation = new MailDeleteTable(); }
          else           {
            throw ErrorFactory.o("MailMessages", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]); } } } }
    // Runs after every action branch: semicolon lists in all six attachment columns become indexed
    // entries, then parseFields swaps mailbox and destination names for full table names. The
    // Mailbox field is captured after that swap.
    HandleAttachmentOverflow(s0, AttachmentFields, AttachmentColumns); parseFields(s0);
    if (!ValueUtilities.UH(s0.gm("Mailbox")))     {
      this.Mailbox = s0.gm("Mailbox"); }
    a0.OY(Operation, s0, this);
  }
  /// <summary>
  /// In count mode it only copies messagecount or unreadmessagecount into count, chosen through y
  /// matching CountValue against "allmail" or "unread". A CountValue matching neither leaves count
  /// as it came back.
  /// </summary>
  public void ProcessResults(PropertyBag s0) {
    bool cV0 = ValueUtilities.UH(CountValue);
    if (!cV0)     {
      if (StringUtilities.y(CountValue, "allmail"))       {
        s0.Ph("count", s0.gm("messagecount")); }
      else       {
        if (StringUtilities.y(CountValue, "unread"))         {
          s0.Ph("count", s0.gm("unreadmessagecount")); } } }
    else     {
      // A location value on the request takes precedence over the Mailbox captured in Prepare.
      if (!ValueUtilities.UH(this.Context.EK("location")))       {
        s0.Ph("Mailbox", this.Context.EK("location")); }
      else       {
        s0.Ph("Mailbox", this.Mailbox); }
      // Placeholder text replaces MessageBody when there is no body and IncludeMessage is off.
      // Headers get a placeholder only when they are absent and IncludeMessage is off.
      if (!ValueUtilities.UH(s0.gm("body")) || IncludeMessage)       {
        s0.Ph("MessageBody", s0.gm("body")); }
      else       {
        s0.Ph("MessageBody", "Only available when specifying a single message Id."); }
      if (ValueUtilities.UH(s0.gm("headers")) && !IncludeMessage)       {
        s0.Ph("Headers", "Only available when specifying a single message Id."); }
      // AttachmentData keeps real content only when IncludeMessage is on and there are
      // attachmentData entries or DownloadAttachments is set.
      if (!( ( s0.gr("AttachmentData") != 0 || DownloadAttachments ) && IncludeMessage ))       {
        s0.Ph("AttachmentData", "Only available when specifying a single message Id and DownloadAttachments=true."); }
      if (!ValueUtilities.UH(s0.gm("nextpageindex")))       {
        if (!ValueUtilities.UH(s0.gm("messagestolist")))         {
          s0.Ph("rows@next", s0.gm("nextpageindex") + ";" + s0.gm("messagestolist")); }
        else         {
          s0.Ph("rows@next", s0.gm("nextpageindex")); } }
      HandleOverflow(s0, AttachmentFields, AttachmentColumns); }
    Context.Eb();
  }
   /// <summary>
   /// For each index i, the column attachmentsField[i] is split at semicolons, trimmed, and stored
   /// with OD under subFields[i] at positions 0, 1, and so on. For example "a.txt; b.pdf" gives
   /// entries "a.txt" and "b.pdf". PartFilenames pieces also lose their double quotes. The loop is
   /// bounded by subFields.Length, so the two arrays are read as parallel.
   /// </summary>
   void HandleAttachmentOverflow(PropertyBag aV0, String[] subFields, String[] attachmentsField )  {
    for (int i = 0; i < subFields.Length; i++) {
      if ( aV0.gr(attachmentsField[i]) > 0 ) {
        string[] vals = aV0.gm(attachmentsField[i]).Split(';');
        for (int j = 0; j < vals.Length; j++) {
          string val = vals[j].Trim();
          if (attachmentsField[i].Equals("PartFilenames")) {
            aV0.OD(subFields[i], val.Replace("\"", ""), j);
            continue;
          }
          aV0.OD(subFields[i], val, j);
        }
      }
    }
  }
   /// <summary>
   /// Reverses HandleAttachmentOverflow by joining the gr count of indexed values with "; ".
   /// PartFilenames values are wrapped in quotes, so two names give "\"a.txt\"; \"b.pdf\"". A
   /// column is rewritten only when its count is above zero.
   /// </summary>
   void HandleOverflow(PropertyBag aV0, String[] subFields, String[] attachmentsField )  {
    for (int i = 0; i < subFields.Length; i++) {
      int count = aV0.gr(subFields[i]);
      var vals = "";
      if (count > 0) {
        for (int j = 0; j < count; j++) {
          if (vals.Length > 0) {
            vals += "; ";
          }
          if (attachmentsField[i].Equals("PartFilenames")) {
            vals += "\"" + aV0.Pv(subFields[i], j) + "\"";
            continue;
          }
          vals = vals + aV0.Pv(subFields[i], j);
        }
        aV0.Ph(attachmentsField[i], vals);
      }
    }
  }
   /// <summary>
   /// Sends a QueryRequest for the current query table and connectionobject through Context.sI. For
   /// each returned row whose TableName matches, by y, the mailbox or destination value, that value
   /// is replaced with the row's other:FullTableName.
   /// </summary>
   void parseFields(PropertyBag aV0) {
    PropertyBag c = Context.Ea();
    QueryMetadataService proc = (QueryMetadataService) Context.EL("language.service");
    PropertyBag s = proc.wU("_query");
    c.Ph("query:table", ValueUtilities.UU(s.gm("Table"), ""));
    c.Ph("connectionobject",  ValueUtilities.UU(aV0.gm("connectionobject"), ""));
    PropertyBag[] res = Context.sI(new QueryRequest(), c);
    foreach (PropertyBag res1 in res) {
      String tableName = res1.gm("TableName");
      String fullTableName = res1.gm("other:FullTableName");
      if (!ValueUtilities.UH(aV0.gm("mailbox")))       {
        String mailbox = aV0.gm("mailbox");
        if ( StringUtilities.y(mailbox, tableName) )         {
          aV0.Ph("mailbox", fullTableName); } }
      if (!ValueUtilities.UH(aV0.gm("destination")))       {
        String destination = aV0.gm("destination");
        if ( StringUtilities.y(destination, tableName) )         {
          aV0.Ph("destination", fullTableName); } } } }
  /// <summary>
  /// AttachmentFields and AttachmentColumns are parallel: entry i of one pairs with entry i of the
  /// other, so part:filename serves both Attachments and PartFilenames. Reordering one array
  /// without the other mismatches columns.
  /// </summary>
  protected internal string[] AttachmentFields = new String[] { "part:filename", "AttachmentData", "part:contenttype", "part:filename", "part:id", "part:size" } ;
  protected internal string[] AttachmentColumns = new String[] { "Attachments", "AttachmentData", "PartContentTypes", "PartFilenames", "PartIds", "PartSizes" } ;
  protected internal string[] BodyFormats = new String[] { "text" , "html" };
  protected internal string[] BodyColumns = new String[] { "MessageBody", "MessageBody"};
  /// <summary>
  /// Both stay false unless Prepare sets them from input or from a single-Id Get, and
  /// ProcessResults reads them to decide between real values and placeholder text.
  /// </summary>
  protected internal bool IncludeMessage = false; protected internal bool DownloadAttachments = false;
  protected internal string Mailbox = "";
  /// <summary>
  /// A non-empty CountValue, set only in the Get with Count branch, sends ProcessResults down the
  /// count path.
  /// </summary>
  protected internal string CountValue = ""; }

/// <summary>
/// Resolves a named Operation to a fixed handler type, runs RequestPreparer.S, lets MapInputs
/// rename inputs, then calls OY. ProcessResults calls MapOutputs before Eb, so subclasses can
/// adjust both sides.
/// </summary>
internal class StoredProcedureExecutor : ProviderOperationBase, IProviderOperation {
  protected internal RequestContext Context;
  protected internal string Operation;
  protected internal ProviderOperationBase Handler;
  public string Describe() {
    TextBuilder svb = new TextBuilder(); svb.gU("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>"); svb.gU("<input name='*'               desc='Inputs may vary for various operations.' />"); svb.gU("<output name='id'             desc='Id of the returned entity.' />"); svb.gU("<output name='*'              desc='Entities may be returned with many values.' />"); svb.gU("</rsb:info>"); return svb.ToString();

  }
  public void Prepare(RequestContext a0) {
    Operation = "";
    Context = a0;
    PropertyBag s0 = a0.Ea();
    s0.gh( a0.wX() );
    Operation = a0.EK("Operation");
    // Names are tested through y in a fixed order. An unmapped name throws with the name inserted,
    // before RequestPreparer.S or MapInputs run.
    if (StringUtilities.y(Operation, "gmailadoMailboxes"))     {
      Handler = new MailboxesTable(); }
    else     {
      if (StringUtilities.y(Operation, "googleAuth"))       {
        Handler = new GoogleAuthTable(); }
      else       {
        if (StringUtilities.y(Operation, "googleGetUserAuthorizationURL"))         {
          Handler = new AuthorizationUrlTable(); }
        else         {
          if (StringUtilities.y(Operation, "gmailMailGetPart"))           {
            Handler = new GetPartTable(); }
          else           {
            if (StringUtilities.y(Operation, "gmailMailDisconnect"))             {
              Handler = new DisconnectTable(); }
            else             {
              throw ErrorFactory.o("AdoStoredProcedures", "The operation {0} has not been mapped.", new object[] { Operation } ); } } } } }
    RequestPreparer.S(a0, s0);
    this.MapInputs(s0);
    a0.OY(Handler, s0, this);
  }
  public void ProcessResults(PropertyBag s0) {
    this.MapOutputs(s0);
    Context.Eb();
  }
   /// <summary>
   /// Both hooks do nothing here, so the base executor passes inputs and outputs through unchanged.
   /// </summary>
   protected internal virtual void MapOutputs(PropertyBag s0) {
  }
   protected internal virtual void MapInputs(PropertyBag s0) {
  }
}

internal class OAuthProcedure : StoredProcedureExecutor {
   /// <summary>
   /// Copies caller-facing OAuth inputs to the keys the handler reads: CallbackURL to redirect_uri,
   /// Verifier to code, and OAuthRefreshToken to refreshToken. AuthMode, ApprovalPrompt,
   /// ResponseType and AccessType are upper-cased.
   /// </summary>
   protected internal override void MapInputs(PropertyBag s0) {
    if (!ValueUtilities.UH(s0.gm("AuthMode")))     {
      s0.Ph("authmode",  s0.gm("AuthMode").ToUpper()); }
    if (!ValueUtilities.UH(s0.gm("Scope")))     {
      s0.Ph("scope", s0.gm("Scope")); }
    if (!ValueUtilities.UH(s0.gm("CallbackURL")))     {
      s0.Ph("redirect_uri", s0.gm("CallbackURL")); }
    if (!ValueUtilities.UH(s0.gm("ApprovalPrompt")))     {
      s0.Ph("approval_prompt",  s0.gm("ApprovalPrompt").ToUpper()); }
    if (!ValueUtilities.UH(s0.gm("ResponseType")))     {
      s0.Ph("response_type",  s0.gm("ResponseType").ToUpper()); }
    if (!ValueUtilities.UH(s0.gm("AccessType")))     {
      s0.Ph("access_type",  s0.gm("AccessType").ToUpper()); }
    // This runs after the AccessType copy, so an APP auth mode forces access_type OFFLINE whatever
    // the caller supplied.
    if (!ValueUtilities.UH(s0.gm("authmode")))     {
      string aV0 = s0.gm("authmode");
      if (StringUtilities.y(aV0, "APP"))       {
        s0.Ph("access_type", "OFFLINE"); } }
    if (!ValueUtilities.UH(s0.gm("OAuthRefreshToken")))     {
      s0.Ph("refreshToken", s0.gm("OAuthRefreshToken")); }
    if (!ValueUtilities.UH(s0.gm("Verifier")))     {
      s0.Ph("code", s0.gm("Verifier")); } }
   /// <summary>
   /// Each handler output present is copied to its public name (authtoken to OAuthAccessToken,
   /// refresh_token to OAuthRefreshToken, expires_in to ExpiresIn, url to URL), and gv is then
   /// called with the matching ggl: key.
   /// </summary>
   protected internal override void MapOutputs(PropertyBag s0) {
    if (!ValueUtilities.UH(s0.gm("authtoken")))     {
      s0.Ph("OAuthAccessToken", s0.gm("authtoken")); s0.gv("ggl:authtoken"); }
    if (!ValueUtilities.UH(s0.gm("refresh_token")))     {
      s0.Ph("OAuthRefreshToken", s0.gm("refresh_token")); s0.gv("ggl:refresh_token"); }
    if (!ValueUtilities.UH(s0.gm("expires_in")))     {
      s0.Ph("ExpiresIn", s0.gm("expires_in")); s0.gv("ggl:expires_in"); }
    if (!ValueUtilities.UH(s0.gm("url")))     {
      s0.Ph("URL", s0.gm("url")); s0.gv("ggl:url"); } }
}

internal class GmailAdoConfig {
  public static bool IsInitialized = false; public static bool IsLoaded = false; public static String[] PseudoColumns;
  public static String[] ExtraColumns; public static TypeRegistry<String, Type> ProcedureTypes = new TypeRegistry<String, Type>();
  public static TypeRegistry<String, Type> ProcedureCache;
  public static ConnectorOptions ConnectionSettings;
  static GmailAdoConfig() {
    PseudoColumns = new String[] { "COUNT" };
    ExtraColumns = null;
    ProcedureTypes = new TypeRegistry<String, Type>();
    ProcedureCache = null;
    ConnectionSettings = new ConnectorOptions();
    ExtensionRegistry.B(new ProviderFunctions());
    // The pseudocolumn list names the per-query options Prepare reads, such as IsHTML, ShowLabels,
    // UIDMode and DownloadAttachments. The five type names are keys as they stand.
    ConnectionSettings.N("UseOAuth=*"); ConnectionSettings.N("UseOAuthForSchemaQuery=true"); ConnectionSettings.N("XAuthProperties=Password"); ConnectionSettings.N("Pseudocolumns=MaxItems,ItemsPerPage,SearchCriteria,IsHTML,Importance,Priority,Sensitivity,DeliveryNotification,ReadReceipt,ShowLabels,ShowThreadId,ShowMsgId,UIDMode,HasAttachments,DownloadAttachments,AttachmentFolder,EMLFolder,Overwrite"); ProcedureTypes.i("MELMETRO.GMAILADOOPS.STOREDPROCEDURES", typeof(StoredProcedureExecutor)); ProcedureTypes.i("MELMETRO.GMAILADOOPS.OAUTH", typeof(OAuthProcedure)); ProcedureTypes.i("MELMETRO.GMAILADOOPS.MAILMESSAGES", typeof(MailMessagesTable)); ProcedureTypes.i("MELMETRO.GMAILADOOPS.SYSTABLECOLUMNS", typeof(SystemTableColumns)); ProcedureTypes.i("MELMETRO.GMAILADOOPS.SYSTABLES", typeof(SysTablesTable));
    AggregateRegistry.G(new CountAggregate("COUNT", "int", 1, 1));
  }
  }

/// <summary>
/// ComputeValue returns the row's count value, which MailMessagesTable fills from messagecount or
/// unreadmessagecount, and returns "0" when UH holds for it.
/// </summary>
internal sealed class CountAggregate : AggregateBase {
  public CountAggregate(string a0, string a1, int a2, int a3) : base(a0, a1, a2, a3) {
  }
  public override string ComputeValue(PropertyBag a0, ExecutionContext a1, String[] a2, String[] a3) {
    String res;
    if (ValueUtilities.UH(a0.gm("count")))     {
      res = "0"; }
    else     {
      res = a0.gm("count"); }
    return res; }
  public override bool AllowsFiltering() {
    return true; }
  public override bool AllowsGrouping() {
    return true; }
}

internal class QueryLimitApplier {
  /// <summary>
  /// Does nothing when there is no "_query" bag. maxresults takes the limit only when it is below
  /// DefaultMaxResults (limit 20 gives "20", limit 500 gives "100"). maxitems takes the limit, else
  /// an existing value, else "100" for MailMessages or "0" otherwise. orderby throws if present.
  /// Any other name is read from the key table name plus item.
  /// </summary>
  public static void ApplyQueryLimits(RequestContext aV0, PropertyBag s0, String aV1, String[] parms )  {
    QueryMetadataService proc = (QueryMetadataService) aV0.EL("language.service");
    PropertyBag s = proc.wU("_query");
    if (s==null)     {
      return; }
    for (int i = 0; i < parms.Length; i++) {
      String item = parms[i];
      if (StringUtilities.y(item, "maxresults"))       {
        if (!ValueUtilities.UH(s.gm("limit")) && ValueUtilities.Ue(s.gm("limit")) < DefaultMaxResults)         {
          s0.Ph("maxresults", s.gm("limit")); }
        else         {
          s0.Ph("maxresults",  ValueUtilities.UK(DefaultMaxResults)); } }
      else {
      if (StringUtilities.y(item, "maxitems"))       {
        if (!ValueUtilities.UH(s.gm("limit")))         {
          s0.Ph("maxitems", s.gm("limit")); }
        else         {
          if (ValueUtilities.UH(s0.gm("maxitems")))           {
            if (StringUtilities.y(aV1, "MailMessages"))             {
              s0.Ph("maxitems", "100"); }
            else             {
              s0.Ph("maxitems", "0"); } } } }
      else {
      if (StringUtilities.y(item, "orderby"))       {
        if (!ValueUtilities.UH(s.gm("orderby")))         {
          throw ErrorFactory.o("AdoQuery", "Gmail does not support ordering results.", new object[0]); } }
      else      {
        String sel = s.gm(aV1 + item);
        if (!ValueUtilities.UH(sel))         {
          s0.Ph(item, sel); } } } } }
  }
   /// <summary>
   /// Caps maxresults; a limit equal to or above it is replaced by this value.
   /// </summary>
   internal static int DefaultMaxResults = 100;
}
internal class SystemTableColumns : ProviderOperationBase {
  public RequestContext Context;
  public  string Describe() {
  TextBuilder svb = new TextBuilder(); svb.gU("<rsb:info                     desc='Gets table names by listing sheets available for each spreadsheet, after first setting up the connection.'>"); svb.gU("<input name='*'               desc='Inputs may vary for various operations.' />"); svb.gU("<output name='id'             desc='Id of the returned entity.' />"); svb.gU("<output name='*'              desc='Entities may be returned with many values.' />"); svb.gU("</rsb:info>"); return svb.ToString();

}
  /// <summary>
  /// Emits one metadata row per column of the message table by setting its fields through sn and
  /// then calling Eb, stamping each row with the TableName from the request. The column names match
  /// those MailMessagesTable fills, such as MessageBody, Headers and the attachment columns.
  /// </summary>
  public  void BuildColumns(RequestContext a0) {
    Context = a0;
    PropertyBag s0 = Context.Ea();
    s0.gh( Context.wX() );
    RequestPreparer.S(Context, s0);

    // Id is the only column marked IsKey, and it carries no Required entry.
    Context.sn("ColumnName", "Id");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("IsKey", "true");
    Context.sn("Description", "The primary key of the table.");
    Context.Eb();

    Context.sn("ColumnName", "Mailbox");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.");
    Context.Eb();

    Context.sn("ColumnName", "Subject");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "The subject of the current message.");
    Context.Eb();

    Context.sn("ColumnName", "From");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The sender name and email address of the current message.");
    Context.Eb();

    Context.sn("ColumnName", "To");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "A semicolon-separated list of the names and email addresses of the recipients.");
    Context.Eb();

    Context.sn("ColumnName", "CC");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "A semicolon-separated list of the names and email addresses of the CCed recipients.");
    Context.Eb();

    Context.sn("ColumnName", "BCC");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.");
    Context.Eb();

    // Date is the only column typed datetime. Size and PartSizes are declared as strings.
    Context.sn("ColumnName", "Date");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "datetime");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The date and time the current message was sent.");
    Context.Eb();

    Context.sn("ColumnName", "MessageBody");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "The message body. This field can only be set if you specify a single Id in SELECT.");
    Context.Eb();

    Context.sn("ColumnName", "Attachments");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.");
    Context.Eb();

    Context.sn("ColumnName", "AttachmentData");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.");
    Context.Eb();

    Context.sn("ColumnName", "Size");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The size in bytes of the current message.");
    Context.Eb();

    Context.sn("ColumnName", "Flags");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "The flags set on the current message.");
    Context.Eb();

    Context.sn("ColumnName", "Labels");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "false");
    Context.sn("Required", "false");
    Context.sn("Description", "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.");
    Context.Eb();

    Context.sn("ColumnName", "ThreadId");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.");
    Context.Eb();

    Context.sn("ColumnName", "MsgId");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The Gmail message Id associated with the current message. This is a globally unique Id assigned by Google separate from the IMAP Id/UID.");
    Context.Eb();

    Context.sn("ColumnName", "PartIds");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The Id of the message part.");
    Context.Eb();

    Context.sn("ColumnName", "PartFilenames");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The file name of the message part.");
    Context.Eb();

    Context.sn("ColumnName", "PartContentTypes");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The content type of the message part.");
    Context.Eb();

    Context.sn("ColumnName", "PartSizes");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The size of the message part.");
    Context.Eb();

    Context.sn("ColumnName", "Headers");
    Context.sn("TableName", s0.gm("TableName"));
    Context.sn("SystemDataType", "string");
    Context.sn("IsReadOnly", "true");
    Context.sn("Required", "false");
    Context.sn("Description", "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.");
    Context.Eb();
  }
}
}
