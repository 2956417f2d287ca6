/*
 * Translates a parsed SQL-style query into a keyed request for an LDAP search, add, modify,
 * modify-RDN or delete operation and dispatches it through the context, passing itself along as
 * the handler. Execute pulls the connection and query from the context, builds an LdapTable in
 * InitializeTable, then hands over to ProcessRequest, which fills the request and chooses the
 * operation class. ProcessResult reshapes each returned row: it splits DNs, fans out row-split
 * attributes and collects referral URLs. The Referrals list and NextReferralUrl are shared between
 * result handling and ProcessRequest, which calls itself again for each referral still marked
 * unfollowed.
 */
using System;

using QueryRewriting;

namespace QueryRewriting
{
  /// <summary>
  /// Per-execution state: the three format lists, encodings and Referrals only grow, and nothing
  /// here clears them between recursive ProcessRequest passes.
  /// </summary>
  internal class LdapCommand : IPathProvider, IOperationHandler
  {
    /// <summary>
    /// Column names whose "other:dataFormat" is "splitDataByRow". Requests tag them "HASH", and
    /// ProcessResult emits one output row per combination of their values.
    /// </summary>
    protected internal ValueList<string> RowSplitAttributes = new ValueList<string>();
    /// <summary>
    /// Prefixes of "splitDataByCol" columns, cut at the last underscore, so "phone_1" and "phone_2"
    /// both add "phone" and the list can hold repeats. Requests tag them "BYCOLUMN", and
    /// AddModifications gathers their numbered columns into one indexed value list.
    /// </summary>
    protected internal ValueList<string> ColumnSplitAttributes = new ValueList<string>();
    /// <summary>
    /// Every column that is neither row-split nor column-split; its emptiness, with the other two
    /// lists, decides whether LoadColumnFormats runs.
    /// </summary>
    protected internal ValueList<string> DelimitedAttributes = new ValueList<string>();
    /// <summary>
    /// SetEncoding passes each lowercased column name or prefix with "UTF8" or "BASE64" to u; the
    /// search branch walks it with k, and lookups through i always use lowercased names.
    /// </summary>
    protected internal ColumnEncodings encodings = new ColumnEncodings();
    /// <summary>
    /// Every referral URL seen, plus the starting URL built on the first pass. A NameKey's enabled
    /// flag means the URL was already followed; FindUnfollowedReferral and CollectReferrals pick
    /// the first entry whose flag is false.
    /// </summary>
    protected internal ValueList<NameKey> Referrals = new ValueList<NameKey>();
    /// <summary>
    /// The referral ProcessRequest follows next. CollectReferrals sets it while rows arrive, and it
    /// is cleared to "" once that URL is marked followed or its pass fails.
    /// </summary>
    protected internal string NextReferralUrl = null;
    /// <summary>
    /// Read from the "FollowReferrals" request value on every pass; when false, a referral pass
    /// only logs the URL and returns.
    /// </summary>
    protected internal bool FollowReferrals = false;
    /// <summary>
    /// Counts the rows EmitCombinations writes for one entry: reset to 0 per entry and incremented
    /// before each row, giving Ids "1|dn", "2|dn" and so on.
    /// </summary>
    protected internal int ReferralCounter = 0;
    protected internal IFileSystemView Context;
    /// <summary>
    /// Separator AddModifications uses to split one delimited column value into several attribute
    /// values; set again on every ProcessRequest pass.
    /// </summary>
    protected internal string Delimiter;
    /// <summary>
    /// Passed to BuildFilter and, for searches, turns most failures into a logged message instead
    /// of an exception.
    /// </summary>
    protected internal bool SupportEnhancedSql;
    /// <summary>
    /// ApplySearchOptions writes into this field rather than into a request parameter, so
    /// ProcessRequest must be given this same object.
    /// </summary>
    protected internal IStringList Request = null;
    protected internal QueryDefinition Query = null;
    protected internal DataConnection Connection = null;
    /// <summary>
    /// Built by InitializeTable only for select, update, delete or insert queries.
    /// </summary>
    protected internal LdapTable operation = null;
    /// <summary>
    /// Operation kind taken from the query; ProcessRequest branches on the "action" request string
    /// instead.
    /// </summary>
    protected internal OperationType action = OperationType.Unknown;
    /// <summary>
    /// Gates the referral and error messages written through logger; set from the connection's
    /// FilterRestrictedKeysFlag option via XU.
    /// </summary>
    protected internal bool LoggingEnabled = true;
    private CommandContext logger;
    /// <summary>
    /// Built in Execute after the table is set up; ProcessResult checks each key of a returned row
    /// against it.
    /// </summary>
    protected internal ColumnMapping columnMapping = null;

    /// <summary>
    /// Returns an empty description in every case.
    /// </summary>
    public string GetDescription()
    {
      string description = "";
      return description;
    }

    /// <summary>
    /// Context, Connection and Query must be assigned before InitializeTable, because it reads
    /// Query and GetColumnInfos reads Connection; columnMapping must exist before rows reach
    /// ProcessResult.
    /// </summary>
    public void Execute(IFileSystemView context)
    {
      this.Context = context;
      Connection = ((DataConnection)context.HV("connection"));
      Query = ((QueryDefinition)this.Context.HV("query"));
      // An already assigned Request is kept, so values placed on it before Execute survive;
      // otherwise a new one comes from context.aa.
      bool noRequest = Request == null;
      if (noRequest)
      {
        Request = context.aa();
      }
      Request.He(context.af());
      this.LoggingEnabled = Connection.XU(TraceOptions.FilterRestrictedKeysFlag);
      logger = Connection.UO();
      SupportEnhancedSql = Connection.GetBoolSetting("SupportEnhancedSQL", true);
      // Runs before ProcessRequest, whose Get, Post and Merge branches call into operation.
      InitializeTable(StringUtil.na(Request.Hg("delimiter"), ";"));
      columnMapping = DataTypeConverter.Y(this.Context, Query.j().r());
      // The Request field itself is passed, so what ApplySearchOptions writes into this.Request
      // ends up in the request that gets dispatched.
      ProcessRequest(context, Request);
    }

    /// <summary>
    /// Rejects every query type other than select, update, delete and insert before anything is
    /// dispatched. When Query is null or Query.A() is true, action and operation are left as they
    /// were.
    /// </summary>
    private void InitializeTable(string delimiter)
    {
      bool hasQuery = this.Query != null && !this.Query.A();
      if (hasQuery)
      {
        action = this.Query.Y();
        bool supported = action == OperationType.Select || action == OperationType.Update || action == OperationType.Delete || action == OperationType.Insert;
        if (supported)
        {
          // The ColumnMapping comes from GetColumnInfos, so Connection and Query must already be
          // set.
          operation = new LdapTable(this.Query.j(), new ColumnMapping(GetColumnInfos()), action, delimiter, Request);
        }
        else
        {
          throw LdapErrorMessages.CreateOperationError("Only get, post, merge, and delete are valid actions.", new object[0]);
        }
      }
    }

    /// <summary>
    /// Fills the request and runs one LDAP operation, then follows referrals by calling itself. A
    /// call with a non-empty "rows@next" is a referral pass: host, port and base DN from the URL
    /// are given to the request, and the same request object, with every key from earlier passes,
    /// is reused. Recursion stops once NextReferralUrl is empty and every entry in Referrals is
    /// marked followed.
    /// </summary>
    protected internal void ProcessRequest(IFileSystemView context, IStringList request)
    {
      IPathProvider ldapOperation;
      string requestAction;
      string server = "";
      string baseDn = "";
      string port;
      string newRdn;
      bool secure;
      // Connection settings are mapped into the request first, so the "server", "baseDN" and
      // "port" lookups below see them.
      ConnectionStringMapper.MapConnectionSettings(context, request);
      this.FollowReferrals = StringUtil.nw(request.Hg("FollowReferrals"), false);
      requestAction = request.Hg("action");
      // Column formats load only while all three lists are empty, so referral passes reuse what
      // the first pass loaded.
      if (this.RowSplitAttributes.lK() == 0 && this.ColumnSplitAttributes.lK() == 0 && this.DelimitedAttributes.lK() == 0)
      {
        this.LoadColumnFormats(request);
      }
      this.Delimiter = StringUtil.na(request.Hg("delimiter"), ";");
      string logFile = request.Hg("logfile");
      // A non-empty "rows@next" marks a referral pass; hasReferral also decides how failures are
      // handled in the catch below.
      string referral = request.Hg("rows@next");
      bool hasReferral = !StringUtil.uu(referral);
      bool flag = hasReferral;
      if (flag)
      {
        // With FollowReferrals off, the pending URL is only logged, when a log file is named and
        // logging is on, and nothing is dispatched.
        flag = this.FollowReferrals;
        if (flag)
        {
          // The URL about to be followed is marked followed before connecting, so
          // FindUnfollowedReferral cannot select it again even if this pass fails; this is what
          // ends the recursion.
          NameKey current = new NameKey(this.NextReferralUrl);
          int index = this.Referrals.IndexOf(current);
          flag = index >= 0;
          if (flag)
          {
            this.Referrals.RX(index).SetEnabled(true);
            this.NextReferralUrl = "";
          }
          int start = 0;
          int serverEnd = 0;
          flag = referral.Contains("ldap://");
          if (flag)
          {
            start = referral.IndexOf("ldap://") + 7;
          }
          else
          {
            flag = referral.Contains("ldaps://");
            if (flag)
            {
              start = referral.IndexOf("ldaps://") + 8;
            }
            else
            {
              throw ExceptionFactory.r(LdapErrorMessages.CreateError("The LDAP referral could not be followed.", new object[0]).k());
            }
          }
          referral = StringSlice.h(referral, start);
          // The host ends at the first colon, else at the first slash, else at the first space,
          // else at the end of the text.
          int colon = referral.IndexOf(":");
          int slash = referral.IndexOf("/");
          int space = referral.IndexOf(" ");
          flag = colon >= 0;
          if (flag)
          {
            serverEnd = colon;
          }
          else
          {
            flag = slash >= 0;
            if (flag)
            {
              serverEnd = referral.IndexOf("/");
            }
            else
            {
              flag = space >= 0;
              if (flag)
              {
                serverEnd = space;
              }
              else
              {
                serverEnd = referral.Length;
              }
            }
          }
          request.QU("server", StringSlice.s(referral, 0, serverEnd).Trim());
          // "port" is given only when a colon exists and "basedn" only when a slash exists;
          // otherwise these keys are not touched on this pass.
          flag = colon >= 0;
          if (flag)
          {
            flag = slash >= 0;
            if (flag)
            {
              request.QU("port", StringSlice.s(referral, colon + 1, slash).Trim());
            }
            else
            {
              flag = space >= 0;
              if (flag)
              {
                request.QU("port", StringSlice.s(referral, colon + 1, space).Trim());
              }
              else
              {
                request.QU("port", StringSlice.h(referral, colon + 1).Trim());
              }
            }
          }
          flag = slash >= 0;
          if (flag)
          {
            flag = space >= 0;
            if (flag)
            {
              request.QU("basedn", StringSlice.s(referral, slash + 1, space).Trim());
            }
            else
            {
              request.QU("basedn", StringSlice.h(referral, slash + 1).Trim());
            }
          }
        }
        else
        {
          flag = StringUtil.uu(logFile) || !this.LoggingEnabled;
          if (!flag)
          {
            string message = "The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}";
            string[] arguments = new string[1];
            arguments[0] = this.NextReferralUrl;
            logger.VV(1, LogCategory.Source, StringUtil.Eb(message, arguments), new object[0]);
          }
          return;
        }
      }
      // Every server character must pass StringUtil.GO or StringUtil.GJ or be one of . - : [ ];
      // anything else throws a connection error. server stays "" when no server is given, and that
      // empty host goes into the starting referral URL.
      flag = StringUtil.uu(request.Hg("server"));
      if (!flag)
      {
        server = request.Hg("server");
        int position = 0;
        while (position < server.Length)
        {
          char c = server[position];
          flag = !StringUtil.GO(c) && !StringUtil.GJ(string.Concat(c)) && c != '.' && c != '-' && c != ':' && c != '[' && c != ']';
          if (flag)
          {
            string message = "Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.";
            object[] arguments = new object[1];
            arguments[0] = server;
            throw LdapErrorMessages.CreateConnectionError(message, arguments);
          }
          position++;
        }
      }
      // A "DN" value from the query sets "dn"; an "ID" value, handled next, is written after it
      // and wins.
      flag = StringUtil.uu(DataTypeConverter.N((SchemaNode)Query.j().Ry(), "DN"));
      if (!flag)
      {
        request.QU("dn", DataTypeConverter.N((SchemaNode)Query.j().Ry(), "DN"));
      }
      flag = StringUtil.uu(DataTypeConverter.N((SchemaNode)Query.j().Ry(), "ID"));
      if (!flag)
      {
        string id = DataTypeConverter.N((SchemaNode)Query.j().Ry(), "ID");
        // Ids built by ProcessResult have the form "count|dn", so only the part after the first
        // "|" is used as the DN.
        flag = id != null && id.IndexOf("|") != -1;
        if (flag)
        {
          id = StringSlice.h(id, id.IndexOf("|") + 1);
        }
        request.QU("dn", id);
      }
      else
      {
        // With neither DN nor ID, the base DN with its server prefix stripped becomes the target;
        // baseDn is kept for the starting referral URL, which otherwise ends in a bare "/".
        flag = !StringUtil.uu(DataTypeConverter.N((SchemaNode)Query.j().Ry(), "DN"));
        if (!flag)
        {
          baseDn = DnHelper.StripServerPrefix(StringUtil.na(request.Hg("baseDN"), ""), request.Hg("Server"));
          request.QU("dn", baseDn);
        }
      }
      // Dispatch follows the "action" request string, not the action field: Get searches, Post
      // adds, Merge modifies or renames, Delete deletes; any other string throws.
      flag = !requestAction.Equals("Get");
      if (flag)
      {
        flag = !requestAction.Equals("Post");
        if (flag)
        {
          flag = !requestAction.Equals("Merge");
          if (flag)
          {
            flag = !requestAction.Equals("Delete");
            if (flag)
            {
              throw LdapErrorMessages.CreateServerError("Only get, post, merge, and delete are valid actions.", new object[0]);
            }
            // Deletes need an "ID"; the target dn was already taken from it above.
            flag = StringUtil.uu(DataTypeConverter.N((SchemaNode)Query.j().Ry(), "ID"));
            if (!flag)
            {
              ldapOperation = new DeleteEntryCommand();
            }
            else
            {
              throw LdapErrorMessages.CreateParseError("You must specify the Id of the entry you wish to delete.", new object[0]);
            }
          }
          else
          {
            flag = StringUtil.uu(DataTypeConverter.N((SchemaNode)Query.j().Ry(), "ID"));
            if (!flag)
            {
              // Setting "rdn" renames the entry and must be the only assignment. The new RDN comes
              // from the first update column's Name, which AddModifications likewise treats as the
              // column's value.
              ValueList<LdapTable.ColumnInfo> updateColumns = operation.u();
              ColumnCollection<string> setColumns = Query.dB().t();
              flag = setColumns != null && StringUtil.aH(setColumns.t(typeof(string[])), "rdn", true);
              if (flag)
              {
                flag = setColumns.Count > 1;
                if (flag)
                {
                  throw ExceptionFactory.r(LdapErrorMessages.CreateError("When modifying the RDN, other attributes cannot be updated.", new object[0]).k());
                }
                newRdn = StringUtil.na(updateColumns.RX(0).Name, null);
                request.QU("newrdn", newRdn);
                ldapOperation = new ModifyRdnCommand();
              }
              else
              {
                // Every other update becomes REPLACE modifications; blank values there turn into
                // DELETE or are dropped.
                AddModifications(request, "REPLACE", updateColumns);
                ldapOperation = new ModifyCommand();
              }
            }
            else
            {
              throw LdapErrorMessages.CreateParseError("You must specify the Id of the item you wish to modify.", new object[0]);
            }
          }
        }
        else
        {
          // Inserts use ADD; AddModifications drops columns whose value is empty.
          ValueList<LdapTable.ColumnInfo> insertColumns = operation.GetInsertColumns(request);
          AddModifications(request, "ADD", insertColumns);
          ldapOperation = new LdapAddOperation();
        }
      }
      else
      {
        // ApplySearchOptions runs first, because it calls BuildFilter, and IsBuilt is read only
        // after that.
        ApplySearchOptions();
        // When IsBuilt reports false, "dn" is reset to the stripped base DN, replacing any value
        // taken from DN or ID above.
        flag = operation.IsBuilt();
        if (!flag)
        {
          baseDn = DnHelper.StripServerPrefix(StringUtil.na(request.Hg("baseDN"), ""), request.Hg("Server"));
          request.QU("dn", baseDn);
        }
        // A filter from the query wins; without one, "noUserFilter" is set and any filter
        // ApplySearchOptions wrote stays.
        string filter = DataTypeConverter.N((SchemaNode)Query.j().Ry(), "filter");
        flag = StringUtil.uu(filter);
        if (!flag)
        {
          request.QU("filter", filter);
        }
        else
        {
          request.QU("noUserFilter", "true");
        }
        ColumnCollection<NamedReference> selectedColumns = Query.j().Rg();
        request.HQ("limitAttributes");
        request.HQ("pushDataFormat");
        request.HQ("pushDataFormatCol");
        request.HQ("encodingCol");
        request.HQ("encodingType");
        int columnIndex = 0;
        while (columnIndex < selectedColumns.j())
        {
          string columnName = selectedColumns.N(columnIndex).GetName().Trim();
          // A "*" column hands the whole selection to AddSelectedAttributes and stops; entries
          // already added for earlier columns are kept.
          flag = StringSlice.F(columnName, "*");
          if (flag)
          {
            AddSelectedAttributes(request);
            break;
          }
          request.QU("limitAttributes#", columnName);
          // Each selected column gets a limitAttributes# entry and a matching
          // pushDataFormat#/pushDataFormatCol# pair: HASH for row-split, BYCOLUMN for
          // column-split, DELIMITED otherwise.
          flag = ContainsName(this.RowSplitAttributes, columnName);
          if (flag)
          {
            request.QU("pushDataFormat#", "HASH");
            request.QU("pushDataFormatCol#", columnName);
          }
          else
          {
            flag = ContainsName(this.ColumnSplitAttributes, columnName);
            if (flag)
            {
              request.QU("pushDataFormat#", "BYCOLUMN");
              request.QU("pushDataFormatCol#", columnName);
            }
            else
            {
              request.QU("pushDataFormat#", "DELIMITED");
              request.QU("pushDataFormatCol#", columnName);
            }
          }
          columnIndex++;
        }
        // Every column with a recorded encoding adds an encodingCol#/encodingType# pair, whether
        // or not that column was selected.
        IStreamSource encodedColumns = this.encodings.k();
        while (encodedColumns.cb())
        {
          string encodedColumn = (string)encodedColumns.cI();
          request.QU("encodingCol#", encodedColumn);
          request.QU("encodingType#", (string)this.encodings.i(encodedColumn));
        }
        ldapOperation = new LdapSearchEntriesOperation();
      }
      flag = Referrals.lK() == 0;
      if (flag)
      {
        requestAction = (Connection.GetBoolSetting("UseSSL", false) ? "EXPLICIT" : "NONE");
        request.QU("SSLMode", requestAction);
        port = request.Hg("port");
        secure = false;
        flag = (!StringUtil.uu(port) && port.Equals("636")) || requestAction.Equals("EXPLICIT");
        if (flag)
        {
          secure = true;
        }
        string[] urlParts = new string[6];
        urlParts[0] = "ldap";
        urlParts[1] = (secure ? "s" : "");
        urlParts[2] = "://";
        urlParts[3] = server;
        urlParts[4] = "/";
        urlParts[5] = baseDn;
        NameKey initial = new NameKey(string.Concat(urlParts));
        initial.SetEnabled(true);
        Referrals.Add(initial);
      }
      try
      {
        context.dl(ldapOperation, request, this, context.aa());
      }
      catch (CodedException exception)
      {
        // A message starting with "Timeout" is always rethrown.
        string message = exception.GetMessageText();
        flag = message.StartsWith("Timeout");
        if (flag)
        {
          throw;
        }
        // On a referral pass, every other failure is logged and swallowed; clearing
        // NextReferralUrl lets the continuation below move on to the next unfollowed URL.
        if (hasReferral)
        {
          this.NextReferralUrl = "";
          flag = StringUtil.uu(logFile) || !this.LoggingEnabled;
          if (!flag)
          {
            logger.VV(1, LogCategory.Source, StringUtil.Eb("Error following referral: {0}", new string[] { StringUtil.hR(exception) }), new object[0]);
          }
        }
        else
        {
          // For searches with SupportEnhancedSql, messages starting "LDAP Code: 49" or "LDAP Code:
          // 52", network-level messages and binding or missing-setting messages are rethrown;
          // anything else is logged and the method returns, which also skips following referrals.
          flag = !SupportEnhancedSql || !(ldapOperation is LdapSearchEntriesOperation);
          if (!flag)
          {
            flag = !(message.StartsWith("LDAP Code: 49") || message.StartsWith("LDAP Code: 52"));
            if (!flag)
            {
              throw;
            }
            flag = !(message.Contains("A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond") || message.Contains("No connection could be made because the target machine actively refused it") || message.Contains("Connection refused") || message.Contains("A socket operation was attempted to an unreachable network") || message.Contains("No such host is known") || message.Contains("System error:"));
            if (!flag)
            {
              throw;
            }
            flag = !message.Contains("The server requires binds to turn on integrity checking if SSL\\TLS are not already active on the connection") && !message.Contains("must be specified in connection string.");
            if (!flag)
            {
              throw;
            }
            flag = StringUtil.uu(logFile) || !this.LoggingEnabled;
            if (!flag)
            {
              logger.VV(1, LogCategory.Source, StringUtil.Eb("Error when executing query: {0}", new string[] { StringUtil.hR(exception) }), new object[0]);
            }
            return;
          }
          // Modify and delete failures mentioning "(NO_OBJECT)" report "@affectedrows" of "0"
          // through lg and ac instead of failing. Adds, renames and searches without
          // SupportEnhancedSql rethrow.
          flag = !(ldapOperation is ModifyCommand || ldapOperation is DeleteEntryCommand);
          if (!flag)
          {
            flag = !message.Contains("(NO_OBJECT)");
            if (!flag)
            {
              context.lg("@affectedrows", "0");
              context.ac();
              return;
            }
          }
          else
          {
            throw;
          }
        }
      }
      // With a log file named and the Verbosity value read through nJ above 3, each referral URL
      // and its followed flag is logged at level 4.
      flag = StringUtil.uu(logFile) || StringUtil.nJ(request.Hg("Verbosity"), 1) <= 3;
      if (!flag)
      {
        TextBuilder status = new TextBuilder();
        Enumerator2<NameKey> referralEnumerator = this.Referrals.M();
        try
        {
          while (referralEnumerator.MoveNext())
          {
            NameKey entry = referralEnumerator.Current;
            status.ZT("URL: " + entry.GetName() + "  -  IsFollowed: " + entry.GetEnabled() + "\r\n");
          }
        }
        finally
        {
          if (referralEnumerator != null)
          {
            ((IDisposable)referralEnumerator).Dispose();
          }
        }
        logger.VV(4, LogCategory.Source, StringUtil.Eb("Referral status: \r\n{0}", new string[]
        {
          status.ToString()
        }), new object[0]);
      }
      // NextReferralUrl, set by CollectReferrals while rows were handled, is followed first;
      // otherwise the first unfollowed entry in Referrals is. Each recursive pass either marks its
      // URL followed or returns at once, so the chain ends.
      flag = StringUtil.uu(this.NextReferralUrl);
      if (!flag)
      {
        request.QU("rows@next", this.NextReferralUrl);
        ProcessRequest(context, request);
      }
      else
      {
        int nextIndex = FindUnfollowedReferral();
        flag = nextIndex >= 0;
        if (flag)
        {
          this.NextReferralUrl = this.Referrals.RX(nextIndex).GetName();
          request.QU("rows@next", this.NextReferralUrl);
          ProcessRequest(context, request);
        }
      }
    }

    /// <summary>
    /// Writes search settings into this.Request, the Request field. BuildFilter runs with
    /// SupportEnhancedSql before GetDn and GetFilter are read. GetDn's value goes to
    /// "sortattributes"; the built filter is written only when the query has no "filter" of its own
    /// and the built one is not empty. "SizeLimit" is written only for a positive limit and when
    /// operation.v() is false, so a limit of 25 gives "25".
    /// </summary>
    public void ApplySearchOptions()
    {
      int limit = this.Query.B().P();
      string filter = DataTypeConverter.N((SchemaNode)this.Query.j().Ry(), "filter");
      this.operation.BuildFilter(this.SupportEnhancedSql);
      bool flag = StringUtil.uu(this.operation.GetDn());
      if (!flag)
      {
        this.Request.QU("sortattributes", this.operation.GetDn());
      }
      flag = !StringUtil.uu(filter) || StringUtil.uu(this.operation.GetFilter());
      if (!flag)
      {
        this.Request.QU("filter", this.operation.GetFilter());
      }
      flag = this.operation.v() || limit <= 0;
      if (!flag)
      {
        this.Request.QU("SizeLimit", string.Concat(limit));
      }
    }

    /// <summary>
    /// Handles one returned row. Affected-row counts go straight to the context, and rows carrying
    /// only a referral exception feed CollectReferrals. Every other row gets baseDN, rdn, DN and an
    /// Id "n|dn", and is emitted either once or once per combination of row-split values.
    /// </summary>
    public void ProcessResult(IStringList row)
    {
      string[] keys = row.cV();
      int keyIndex = 0;
      bool flag;
      while (keyIndex < keys.Length)
      {
        string key = keys[keyIndex];
        // For mapped keys whose mapping reports q() of 6, the values "0" and "9223372036854775807"
        // (long.MaxValue) are replaced with null.
        flag = this.columnMapping.q(key);
        if (flag)
        {
          flag = this.columnMapping.B(key).q() == 6 && (row.Hg(key).Equals("0") || row.Hg(key).Equals("9223372036854775807"));
          if (flag)
          {
            row.QU(key, null);
          }
        }
        keyIndex++;
      }
      flag = !StringUtil.uu(row.Hg("@affectedrows"));
      if (flag)
      {
        this.Context.lg("@affectedrows", row.Hg("@affectedrows"));
        this.Context.ac();
        return;
      }
      // A row with no dn but a "referral:Exception" value only yields referral URLs, with no
      // output row.
      string dn = StringUtil.na(row.Hg("dn"), "");
      flag = !StringUtil.uu(dn) || StringUtil.uu(row.Hg("referral:Exception"));
      if (!flag)
      {
        CollectReferrals(row);
        return;
      }
      string rdn = "";
      string baseDn = "";
      // The DN splits at its first comma not escaped by a backslash; a DN without a comma becomes
      // the rdn, with an empty baseDN.
      flag = dn.Contains(",");
      if (flag)
      {
        string[] dnParts = this.SplitDn(dn);
        rdn = dnParts[0];
        baseDn = dnParts[1];
      }
      else
      {
        rdn = dn;
      }
      row.QU("baseDN", baseDn);
      row.QU("rdn", rdn);
      row.QU("DN", dn);
      // A row with both a dn and a referral exception is still emitted after its referrals are
      // recorded.
      flag = StringUtil.uu(row.Hg("referral:Exception"));
      if (!flag)
      {
        CollectReferrals(row);
      }
      flag = StringUtil.uu(dn);
      if (!flag)
      {
        // When none of the row-split attributes has a value, one row with Id "1|DN" is still
        // written. Otherwise the row is copied to a template and EmitCombinations writes one row
        // per combination, with ReferralCounter reset so Ids restart at 1 for each entry.
        flag = this.RowSplitAttributes.lK() > 0;
        if (flag)
        {
          ValueList<int> valueCounts = new ValueList<int>();
          bool allEmpty = true;
          for (int i = 0; i < this.RowSplitAttributes.lK(); i++)
          {
            valueCounts.Add(row.Hy(this.RowSplitAttributes.RX(i)));
            flag = valueCounts.RX(i) > 0;
            if (flag)
            {
              allEmpty = false;
            }
          }
          if (allEmpty)
          {
            row.QU("Id", 1 + "|" + row.Hg("DN"));
            StringUtil.Vf(row, this.Context.aS(), false);
            this.Context.ac();
          }
          else
          {
            ValueList<int> valueIndexes = new ValueList<int>();
            for (int j = 0; j < this.RowSplitAttributes.lK(); j++)
            {
              valueIndexes.Add(0);
            }
            IStringList template = this.Context.aa();
            StringUtil.Vf(row, template, false);
            this.ReferralCounter = 0;
            this.EmitCombinations(template, this.RowSplitAttributes, valueIndexes, valueCounts, 0);
          }
        }
        else
        {
          // Without row-split attributes each entry yields exactly one row with Id "1|DN";
          // ProcessRequest and FetchEntry strip the part up to "|" back off.
          row.QU("Id", 1 + "|" + row.Hg("DN"));
          StringUtil.Vf(row, this.Context.aS(), false);
          this.Context.ac();
        }
      }
    }

    /// <summary>
    /// Recursive cartesian product over the row-split attributes. position selects the attribute,
    /// and valueIndexes holds the chosen value index per attribute, overwritten in place as the
    /// loops advance. At the last attribute a row is written with each attribute set from the
    /// template at its chosen index. Two attributes with 2 and 3 values give six rows, index pairs
    /// (0,0), (0,1), (0,2), (1,0), (1,1), (1,2), with Ids 1 through 6.
    /// </summary>
    private void EmitCombinations(IStringList template, ValueList<string> names, ValueList<int> valueIndexes, ValueList<int> valueCounts, int position)
    {
      bool flag = position < valueIndexes.lK();
      if (flag)
      {
        // current keeps this level's attribute, while position now names the next level for the
        // recursive call.
        int current = position++;
        // The "|| i == 0" makes an attribute with zero values still run once at index 0, so it
        // does not suppress the rows of the others.
        for (int i = 0; i < valueCounts.RX(current) || i == 0; i++)
        {
          valueIndexes.N(current, i);
          flag = position != valueIndexes.lK();
          if (flag)
          {
            this.EmitCombinations(template, names, valueIndexes, valueCounts, position);
          }
          else
          {
            IStringList output = this.Context.aS();
            StringUtil.Vf(template, output, false);
            for (int j = 0; j < valueIndexes.lK(); j++)
            {
              output.QU(names.RX(j), template.QO(names.RX(j), valueIndexes.RX(j)));
            }
            this.ReferralCounter++;
            output.QU("Id", this.ReferralCounter + "|" + template.Hg("dn"));
            this.Context.ac();
          }
        }
      }
    }

    /// <summary>
    /// Index of the first referral whose followed flag is false, or -1 when all are followed or the
    /// list is empty.
    /// </summary>
    private int FindUnfollowedReferral()
    {
      for (int i = 0; i < this.Referrals.lK(); i++)
      {
        bool followed = this.Referrals.RX(i).GetEnabled();
        if (!followed)
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Adds the row's referral URLs to Referrals and points NextReferralUrl at the first unfollowed
    /// one.
    /// </summary>
    private void CollectReferrals(IStringList row)
    {
      int urlCount = row.Hy("referral:urls");
      bool flag = urlCount == 0;
      if (flag)
      {
        string[] lines = StringUtil.au(row.Hg("referral:exception"), true, "\n");
        for (int i = 0; i < lines.Length; i++)
        {
          string line = lines[i];
          flag = line.IndexOf("ldap://") > -1 || line.IndexOf("ldaps://") > -1;
          if (flag)
          {
            this.AddReferral(line);
          }
        }
      }
      else
      {
        for (int j = 0; j < urlCount; j++)
        {
          this.AddReferral(row.QO("referral:urls", j));
        }
      }
      // NextReferralUrl is reset to "" after each followed entry, so it ends as "" when all are
      // followed and as the first unfollowed name otherwise; an empty list leaves it untouched.
      for (int k = 0; k < this.Referrals.lK(); k++)
      {
        flag = this.Referrals.RX(k).GetEnabled();
        if (!flag)
        {
          this.NextReferralUrl = this.Referrals.RX(k).GetName();
          return;
        }
        this.NextReferralUrl = "";
      }
    }

    /// <summary>
    /// A URL equal, by NameKey's Contains test, to one already listed is not added again, so it
    /// keeps its followed flag when reported again.
    /// </summary>
    private void AddReferral(string url)
    {
      NameKey item = new NameKey(url);
      bool known = this.Referrals.Contains(item);
      if (!known)
      {
        this.Referrals.Add(item);
      }
    }

    /// <summary>
    /// Turns update or insert columns into groups of attrType#, attrValue#, attrModOp#,
    /// attrEncoding# and pushDataFormat# entries. For each column the native type name is the
    /// attribute and ColumnInfo.Name is the value. Column-split columns are merged into
    /// indexedValues and written after the loop; the rest are split and written directly. The
    /// existing entry is fetched at most once and shared by later columns.
    /// </summary>
    private void AddModifications(IStringList request, string modOp, ValueList<LdapTable.ColumnInfo> columns)
    {
      IStringList indexedValues = this.Context.aa();
      IStringList existing = null;
      bool flag;
      for (int i = 0; i < columns.lK(); i++)
      {
        string columnName = columns.RX(i).Column.GetNativeTypeName();
        string value = columns.RX(i).Name;
        string attribute = DnHelper.StripIndexSuffix(columnName);
        string lookupName = columnName;
        int columnSize = columns.RX(i).Column.GetColumnSize();
        string ldapType = StringUtil.na(columns.RX(i).Column.GetStringProperty("other:ldaptype"), "");
        // Columns of size 6 have their value converted through DateTimeParameterValue, with "file"
        // for ldaptype "INTEGER" and with "" for "Generalized Time".
        if (columnSize == 6)
        {
          if (ldapType.Equals("INTEGER"))
          {
            value = DateTimeParameterValue.N(value).np("file");
          }
          else if (ldapType.Equals("Generalized Time"))
          {
            value = DateTimeParameterValue.N(value).np("");
          }
        }
        // For the RemoveMembersFromGroup and AddMembersFromGroup operations, the existing-value
        // check uses the name with "#" appended; lookupName serves only that check.
        flag = StringUtil.nk(this.Connection.B("opName"), "RemoveMembersFromGroup") || StringUtil.nk(this.Connection.B("opName"), "AddMembersFromGroup");
        if (flag)
        {
          lookupName += "#";
        }
        // Empty values are skipped for ADD. For REPLACE they become "" and the current entry is
        // fetched, so the delimited branch can tell a real deletion from a no-op.
        flag = StringUtil.uu(value);
        if (flag)
        {
          flag = modOp.Equals("ADD");
          if (flag)
          {
            continue;
          }
          value = "";
          flag = existing == null;
          if (flag)
          {
            existing = this.FetchEntry(DataTypeConverter.N((SchemaNode)this.Query.j().Ry(), "ID"));
          }
        }
        // ID, RDN and BaseDN columns never become attribute modifications.
        flag = StringSlice.F(attribute, "ID") || StringSlice.F(attribute, "RDN") || StringSlice.F(attribute, "BaseDN");
        if (!flag)
        {
          flag = this.ContainsName(this.ColumnSplitAttributes, attribute);
          if (flag)
          {
            // On the first REPLACE of a column-split attribute, its current values are loaded into
            // indexedValues so untouched positions are written back. The new value is then placed
            // at ParseIndexSuffix minus 1, so "phone_3" targets position 2.
            flag = indexedValues.Hy(attribute) > 0 || !StringSlice.F(modOp, "REPLACE");
            if (!flag)
            {
              flag = existing == null;
              if (flag)
              {
                existing = this.FetchEntry(DataTypeConverter.N((SchemaNode)this.Query.j().Ry(), "ID"));
              }
              for (int j = 0; j < existing.Hy(attribute); j++)
              {
                indexedValues.Un(attribute, existing.QO(attribute, j), j);
              }
            }
            indexedValues.Un(attribute, value, DnHelper.ParseIndexSuffix(columnName) - 1);
          }
          else
          {
            // Each part from FQ gets its own group; only the first part carries the attribute name
            // in attrType#, and later parts carry an empty attrType#.
            string[] parts = StringUtil.FQ(value, this.Delimiter);
            bool first = true;
            for (int k = 0; k < parts.Length; k++)
            {
              string part = parts[k];
              flag = StringSlice.F(modOp, "REPLACE");
              if (flag)
              {
                // An empty REPLACE becomes DELETE only when the fetched entry has a value under
                // lookupName; otherwise the part is skipped.
                flag = StringUtil.uu(value);
                if (flag)
                {
                  flag = existing != null && !StringUtil.uu(existing.Hg(lookupName));
                  if (!flag)
                  {
                    continue;
                  }
                  request.QU("attrModOp#", "DELETE");
                }
                else
                {
                  request.QU("attrModOp#", "REPLACE");
                }
              }
              else
              {
                request.QU("attrModOp#", modOp);
              }
              if (first)
              {
                request.QU("attrType#", columnName);
                first = false;
              }
              else
              {
                request.QU("attrType#", "");
              }
              request.QU("attrEncoding#", (string)this.encodings.i(columnName.ToLower()));
              request.QU("attrValue#", part);
              flag = this.ContainsName(this.RowSplitAttributes, columnName);
              if (flag)
              {
                request.QU("pushDataFormat#", "HASH");
              }
              else
              {
                flag = this.ContainsName(this.ColumnSplitAttributes, columnName);
                if (flag)
                {
                  request.QU("pushDataFormat#", "BYCOLUMN");
                }
                else
                {
                  request.QU("pushDataFormat#", "DELIMITED");
                }
              }
            }
          }
        }
      }
      // Column-split values go out per attribute in index order with the caller's modOp, so a
      // REPLACE resends the whole list.
      string[] attributeNames = indexedValues.cV();
      for (int i = 0; i < attributeNames.Length; i++)
      {
        string attributeName = attributeNames[i];
        for (int l = 0; l < indexedValues.Hy(attributeName); l++)
        {
          if (l == 0)
          {
            request.QU("attrType#", attributeName);
          }
          else
          {
            request.QU("attrType#", "");
          }
          request.QU("attrEncoding#", (string)this.encodings.i(attributeName.ToLower()));
          request.QU("attrValue#", indexedValues.QO(attributeName, l));
          request.QU("attrModOp#", modOp);
          flag = this.ContainsName(this.RowSplitAttributes, attributeName);
          if (flag)
          {
            request.QU("pushDataFormat#", "HASH");
          }
          else
          {
            flag = this.ContainsName(this.ColumnSplitAttributes, attributeName);
            if (flag)
            {
              request.QU("pushDataFormat#", "BYCOLUMN");
            }
            else
            {
              request.QU("pushDataFormat#", "DELIMITED");
            }
          }
        }
      }
      // When nothing was written under "attrType", EmptyUpdateBehavior records whether a target
      // exists. REPLACE fetches the entry if needed; ADD never fetches, so an empty insert gets
      // NOROWSAFFECTED.
      flag = request.Hy("attrType") == 0;
      if (flag)
      {
        if (existing == null && StringSlice.F(modOp, "REPLACE"))
        {
          existing = this.FetchEntry(DataTypeConverter.N((SchemaNode)this.Query.j().Ry(), "ID"));
        }
        flag = existing == null || StringUtil.uu(existing.Hg("dn"));
        if (flag)
        {
          request.QU("EmptyUpdateBehavior", "NOROWSAFFECTED");
        }
        else
        {
          request.QU("EmptyUpdateBehavior", "ONEROWSAFFECTED");
        }
      }
    }

    /// <summary>
    /// Reads one entry by DN with a base-object search through Context.le, using a new request
    /// holding only mapped connection settings, "dn" and "scope". A "count|dn" Id is reduced to the
    /// part after the first "|". If no entry comes back, it throws an error naming the DN;
    /// otherwise the first entry is returned.
    /// </summary>
    private IStringList FetchEntry(string id)
    {
      bool flag = id == null || id.IndexOf("|") == -1;
      if (!flag)
      {
        id = StringSlice.h(id, id.IndexOf("|") + 1);
      }
      IStringList request = this.Context.aa();
      ConnectionStringMapper.MapConnectionSettings(this.Context, request);
      request.QU("dn", id);
      request.QU("scope", "BASEOBJECT");
      IStringList[] entries = this.Context.le(new LdapSearchEntriesOperation(), request);
      flag = entries.Length > 0;
      IStringList result;
      if (flag)
      {
        result = entries[0];
      }
      else
      {
        throw ExceptionFactory.r(LdapErrorMessages.CreateError("The distinguished name {0} does not exist on the LDAP server.", new object[]
        {
          request.Hg("dn")
        }).k());
      }
      return result;
    }

    /// <summary>
    /// Expands the selection, including "*", into limitAttributes# and pushDataFormat# entries.
    /// Non-pseudo columns matching a selected name are gathered, or all of them for "*".
    /// </summary>
    private void AddSelectedAttributes(IStringList request)
    {
      IStringList tableRequest = this.Context.aa();
      tableRequest.QU("query:table", this.Query.j().r());
      tableRequest.QU("connectionobject", request.Hg("connectionobject"));
      ColumnDescriptor[] columns = this.GetColumnInfos();
      ColumnCollection<NamedReference> selectedColumns = this.Query.j().Rg();
      ValueList<string> columnNames = new ValueList<string>();
      ListEnumerator<NamedReference> enumerator = selectedColumns.N();
      try
      {
        while (enumerator.MoveNext())
        {
          NamedReference selected = enumerator.Current;
          string selectedName = selected.GetName().Trim();
          for (int i = 0; i < columns.Length; i++)
          {
            ColumnDescriptor column = columns[i];
            string columnName = column.GetNativeTypeName();
            bool flag = StringUtil.nw(column.GetStringProperty("IsPseudoColumn"), false);
            if (!flag)
            {
              // A name selected twice, or "*" alongside named columns, gathers a column more than
              // once.
              flag = StringSlice.F(selectedName, "*") || StringSlice.F(selectedName, columnName);
              if (flag)
              {
                columnNames.Add(columnName);
              }
            }
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      LookupTable<string, string> attributes = new LookupTable<string, string>();
      Enumerator2<string> enumerator2 = columnNames.M();
      try
      {
        while (enumerator2.MoveNext())
        {
          string columnName = enumerator2.Current;
          bool matched = false;
          Enumerator2<string> enumerator3 = this.ColumnSplitAttributes.M();
          try
          {
            while (enumerator3.MoveNext())
            {
              string prefix = enumerator3.Current;
              // A name starting with a column-split prefix plus "_", ignoring case, is entered
              // under that prefix with a BYCOLUMN pair, so "Phone_1" under prefix "phone" requests
              // "phone".
              bool flag = columnName.ToLower().StartsWith(string.Concat(prefix.ToLower(), "_"));
              if (flag)
              {
                attributes.j(prefix, prefix);
                request.QU("pushDataFormat#", "BYCOLUMN");
                request.QU("pushDataFormatCol#", prefix);
                matched = true;
                break;
              }
            }
          }
          finally
          {
            if (enumerator3 != null)
            {
              ((IDisposable)enumerator3).Dispose();
            }
          }
          if (!matched)
          {
            attributes.j(columnName, columnName);
          }
          // Every gathered name also gets a HASH or DELIMITED pair, so a column-split column ends
          // up with a BYCOLUMN pair for its prefix followed by one for its full name.
          bool rowSplit = this.ContainsName(this.RowSplitAttributes, columnName);
          if (rowSplit)
          {
            request.QU("pushDataFormat#", "HASH");
            request.QU("pushDataFormatCol#", columnName);
          }
          else
          {
            request.QU("pushDataFormat#", "DELIMITED");
            request.QU("pushDataFormatCol#", columnName);
          }
        }
      }
      finally
      {
        if (enumerator2 != null)
        {
          ((IDisposable)enumerator2).Dispose();
        }
      }
      IStreamSource attributeKeys = attributes.Jn();
      while (attributeKeys.cb())
      {
        request.QU("limitAttributes#", attributes.t((string)attributeKeys.cI()));
      }
    }

    /// <summary>
    /// Column descriptors for the query's table, from DataTypeConverter.Vc with the connection and
    /// three parts of the Rn mapping spec; used for the ColumnMapping, format loading and "*"
    /// expansion.
    /// </summary>
    protected internal ColumnDescriptor[] GetColumnInfos()
    {
      MappingSpec table = this.Query.j().Rn();
      return DataTypeConverter.Vc(this.Connection, table.j(), table.L(), table.M());
    }

    /// <summary>
    /// Sorts each column into one of the three format lists by "other:dataFormat" and records its
    /// encoding. Column-split columns are stored by the text before their last underscore, so
    /// "phone_1" gives "phone". Unrecognised formats count as delimited.
    /// </summary>
    private void LoadColumnFormats(IStringList request)
    {
      IStringList tableRequest = this.Context.aa();
      tableRequest.QU("query:table", this.Query.j().r());
      tableRequest.QU("connectionobject", StringUtil.na(request.Hg("connectionobject"), ""));
      ColumnDescriptor[] columns = this.GetColumnInfos();
      for (int i = 0; i < columns.Length; i++)
      {
        ColumnDescriptor column = columns[i];
        string dataFormat = StringUtil.na(column.GetStringProperty("other:dataFormat"), "delimitedData");
        string columnName = column.GetNativeTypeName();
        string encoding = StringUtil.na(column.GetStringProperty("other:encoding"), "UTF8");
        if (StringSlice.F(dataFormat, "splitDataByRow"))
        {
          this.RowSplitAttributes.Add(columnName);
          this.SetEncoding(encoding, columnName);
        }
        else
        {
          if (StringSlice.F(dataFormat, "splitDataByCol"))
          {
            this.ColumnSplitAttributes.Add(StringSlice.s(columnName, 0, columnName.LastIndexOf("_")));
            this.SetEncoding(encoding, StringSlice.s(columnName, 0, columnName.LastIndexOf("_")));
          }
          else
          {
            this.DelimitedAttributes.Add(columnName);
            this.SetEncoding(encoding, columnName);
          }
        }
      }
    }

    /// <summary>
    /// Accepts only utf8 and base64, as StringSlice.F compares them; any other encoding throws an
    /// error naming the column. Keys are lowercased.
    /// </summary>
    private void SetEncoding(string encoding, string columnName)
    {
      bool flag = StringSlice.F(encoding, "utf8");
      if (flag)
      {
        this.encodings.u(columnName.ToLower(), "UTF8");
      }
      else
      {
        flag = StringSlice.F(encoding, "base64");
        if (!flag)
        {
          throw ExceptionFactory.r(LdapErrorMessages.CreateError("Invalid encoding ' {0} ' specified for column ' {1} '.", new object[]
          {
            encoding,
            columnName
          }).k());
        }
        this.encodings.u(columnName.ToLower(), "BASE64");
      }
    }

    /// <summary>
    /// Linear scan that uses StringSlice.F as the name comparison.
    /// </summary>
    private bool ContainsName(ValueList<string> names, string name)
    {
      for (int i = 0; i < names.lK(); i++)
      {
        string candidate = names.RX(i);
        bool flag = StringSlice.F(candidate, name);
        if (flag)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the RDN and the remainder after the first comma not preceded by a backslash; a
    /// backslash and the character after it are copied together. For "cn=a\,b,dc=x" the scan passes
    /// the escaped comma at index 5, stops at index 7, and the remainder is taken from index 8.
    /// Math.Min keeps that start within the string when no comma is found.
    /// </summary>
    private string[] SplitDn(string dn)
    {
      char[] chars = dn.ToCharArray();
      TextBuilder rdn = new TextBuilder();
      int i = 0;
      while (i < chars.Length)
      {
        char c = chars[i];
        bool flag = c == ',';
        if (flag)
        {
          break;
        }
        flag = c == '\\';
        if (flag)
        {
          rdn.ZT(c);
          i++;
          if (i < chars.Length)
          {
            rdn.ZT(chars[i]);
          }
        }
        else
        {
          rdn.ZT(c);
        }
        i++;
      }
      return new string[]
      {
        rdn.ToString(),
        StringSlice.h(dn, Math.Min(i + 1, chars.Length))
      };
    }

    public LdapCommand()
    {
    }
  }
}
