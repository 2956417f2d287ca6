/*
 * Holds the state one driver operation works with: the session, its property map, the stored
 * connection settings, a row iterator with its page buffer, and flags derived from the settings.
 * Initialize must run first. The single-argument form builds the settings through
 * ConnectionSettingsBuilder and, when no result is cached yet, reads the server version to decide
 * pretty-print, collection, TTL and transaction support, then caches the results in the connection
 * settings. The iterator members share the session's "statestore" entry, so a paged read started
 * by OpenIterator can be resumed by LoadIteratorState under an id built from the entity and the
 * server. The static helpers build and split the identifiers, field names and dataverse paths used
 * by the SQL dialect.
 */
using System;
using System.Collections;

namespace App.Counters
{
  /// <summary>
  /// Couchbase-specific functionality
  /// </summary>
  internal class CouchbaseContext
  {
    #region -- Variables --
    /// <summary>
    /// These are assigned by Initialize. The iterator, transaction and settings helpers below read
    /// them without null checks.
    /// </summary>
    protected internal ProcedureSession Host = null;
    protected internal ArgumentMap Settings = null;
    protected internal RowIterator Iterator = null;
    protected internal PageExchange RowBuffer = null;
    protected internal ConnectionSettings2 Connection = null;
    protected internal bool SupportsCollections;
    protected internal bool IsAnalyticsService;
    protected internal bool UseTransactions;
    #endregion

    #region -- Public members --
    /// <summary>
    /// This lighter form takes an already built property map and does not call
    /// ConnectionSettingsBuilder or contact the server. A ComparisonException while reading is
    /// swallowed, so any flag not yet assigned keeps its default. SupportsCollections here depends
    /// on a ServerSupportsCollections value stored by the other Initialize.
    /// </summary>
    public void Initialize(ProcedureSession connection, ArgumentMap requestedProperties)
    {
      Host = connection;
      Settings = requestedProperties;
      try
      {
        Connection = (ConnectionSettings2)Host.fJ("connection");
        IsAnalyticsService = KeywordValidator.tw(Settings.fR("CouchbaseService"), "Analytics");
        // This relies on ApplyConnectionSettings having replaced UseTransactions with one of the
        // option constants; a missing value would throw here.
        UseTransactions = !Settings.fR("UseTransactions").Equals(NeverOption);
        SupportsCollections = KeywordValidator.tG(Settings.fR("ServerSupportsCollections"), false);
			}
      catch(ComparisonException)
      { /*ignore*/ }
    }

    public void Initialize(ProcedureSession connection)
    {
      Host = connection;
      Settings = Host.Ts();
      // Settings must be in place before this call, because ApplyConnectionSettings rewrites that
      // same map in place.
      Connection = ConnectionSettingsBuilder.ApplyConnectionSettings(Host, Settings);
      IsAnalyticsService = KeywordValidator.tw(Settings.fR("CouchbaseService"), "Analytics");
      UseTransactions = !Settings.fR("UseTransactions").Equals(NeverOption);
      String serverSupportsPretty = Connection.hi(ServerSupportsPrettyKey);
      String serverSupportsCollections = Connection.hi(ServerSupportsCollectionsKey);
      // Detection runs only when no cached _serverSupportsPretty value is found in the connection
      // settings; otherwise both cached strings are used as they are.
      if(KeywordValidator.ji(serverSupportsPretty))
      {
        bool supportsPretty;
        bool supportsCollections;
        ArgumentMap[] info = connection.MO((IProcedure)new PoolsInfoHandler(), Settings);
        if(info.Length > 0)
        {
          // For a version such as "7.1.3-1234", the third part "3-1234" is cut at the '-' to "3",
          // which gives major 7, minor 1 and build 3.
          String implementationVersion = info[0].fR("implementationVersion");
          String[] versionParts = KeywordValidator.xJ(implementationVersion, '.');
          if(versionParts[2].Contains("-"))
            versionParts[2] = versionParts[2].Substring(0, versionParts[2].IndexOf('-'));
          int major = KeywordValidator.ty(versionParts[0], 0);
          int minor = KeywordValidator.ty(versionParts[1], 0);
          int build = KeywordValidator.ty(versionParts[2], 0);
          // Pretty output needs 4.5 or later and collections need 7 or later; for example, 4.6
          // yields pretty true and collections false.
          supportsPretty = major > 4 || (major == 4 && minor >= 5);
          supportsCollections = major >= 7;

					bool INFER = KeywordValidator.tw(Settings.fR("TypeDetectionScheme"), "infer");
					if(INFER && (major < 4 || (major == 4 && minor < 5)))
            throw new ComparisonException("Couchbase", "Please use another TypeDetectionScheme, INFER is not available before Couchbase 4.5");

          bool EXPOSETTL = KeywordValidator.tG(Settings.fR("ExposeTTL"), false);
          bool USEN1QL = KeywordValidator.tw(Settings.fR("CouchbaseService"), "N1QL");
          if(EXPOSETTL)
          {
            if(!USEN1QL)
              throw new ComparisonException("Couchbase", "Must use N1QL when TTL support is enabled");
            // TTL needs 6.5.1 or later: 6.5.0 fails, while 6.5.1 and 6.6.0 pass.
            bool supportsTTL = major > 6 || (major == 6 && minor > 5) || (major == 6 && minor == 5 && build >= 1);
            if(!supportsTTL)
              throw new ComparisonException("Couchbase", "Server does not fully support TTL. 6.5.1 required, " + implementationVersion + " found");
          }

          // Transactions need the n1ql service and a major version of at least 7.
          if(UseTransactions)
          {
            if(!USEN1QL)
              throw new ComparisonException("Couchbase", "Must use N1QL when transaction support is enabled");
            if (major < 7)
              throw new ComparisonException("Couchbase", "Server does not support Transactions. 7.0.0 required, " + implementationVersion + " found");
          }
        }
        else 
          throw new ComparisonException("Couchbase", "Could not retrieve status information from server");
        
        // The flags are cached as iX strings in the connection settings; an exception while
        // storing them is ignored.
        serverSupportsPretty = KeywordValidator.iX(supportsPretty);
        serverSupportsCollections = KeywordValidator.iX(supportsCollections);
        try
        {
          Connection.Pa(ServerSupportsPrettyKey, serverSupportsPretty);
          Connection.Pa(ServerSupportsCollectionsKey, serverSupportsCollections);
        }
        catch(System.Exception) { }
      }
      // Both values are put into Settings whether they were detected now or taken from the cache,
      // so later code can read them from the property map.
      Settings.MU("ServerSupportsPretty", serverSupportsPretty);
      Settings.MU("ServerSupportsCollections", serverSupportsCollections);
      SupportsCollections = KeywordValidator.tG(serverSupportsCollections, false);
    }
		#endregion

		#region -- Protected members --

		/// <summary>
		/// Add a property to the schema table parameters object
		/// </summary>
		/// <param name="key">Schema parameter name</param>
		/// <param name="val">Property value</param>
		protected internal void SetConnectionProperty(String key, String val)
		{
			ConnectionInfo connectionInfo = (ConnectionInfo)Host.fJ("connection");
			connectionInfo.D(val, key);
		}

		/// <summary>
		/// Result rows have six columns in the same order for success and failure: flag, code,
		/// message, status or reason, count, and key. SuccessRow fills the code with "0" and leaves
		/// the message empty.
		/// </summary>
		private ResultRow SuccessRow(String status, String count, String key)
    {
      ResultRow lst = new ResultRow();
      lst.Add(("true"));
      lst.Add(("0"));
      lst.Add(("")); 
      lst.Add(status);
      lst.Add(count);
      lst.Add(key);
      return lst;
    }


    /// <summary>
    /// The reason takes the status column and the count is "0", so consumers read both row kinds by
    /// the same positions.
    /// </summary>
    private ResultRow FailureRow(String code, String msg, String reas, String key)
    {
      ResultRow outerList = new ResultRow();
      outerList.Add(("false"));
      outerList.Add(code);
      outerList.Add(msg);
      outerList.Add(reas);
      outerList.Add(("0"));
      outerList.Add(key);
      return outerList;
    }

		protected internal bool IsSchemaDocument(ArgumentMap properties)
		{
			if(!KeywordValidator.ji(properties.fR("@isschema"))) return false;
			if(!KeywordValidator.ji(properties.fR(IsChildTableKey))) return false;
			return true;
		}

    /// <summary>
    /// Turns the outcome of one insert into result rows. errorReason passing ji counts as success,
    /// a null insertedKeys means the parent insert had a problem, and childIndex -1 marks parent
    /// documents while any other value marks a child row.
    /// </summary>
    protected internal ItemList<ResultRow> ProcessInsertRows(bool supportsRetryReasons, ItemList<string> insertedKeys, int childIndex, KeyIndex<string, string> parentKeys, string errorReason)
    {
      bool success = KeywordValidator.ji(errorReason);
      ItemList<ResultRow> realOuterList = new ItemList<ResultRow>();

      // With no inserted keys, success reports every parentKeys entry as CREATED with count 1, and
      // failure gives one duplicate-key row with a null key.
      if(insertedKeys == null) /* Some problem during insert of parent doc */
      {
        if(success)
        {
          KeyEnumerator keys = KeywordValidator.dd(parentKeys);
          while(keys.UM())
          {
            realOuterList.Add(SuccessRow("CREATED", "1", (String)keys.Ub()));
          }
        }
        else
        {
          realOuterList.Add(FailureRow("400", "Could not insert row", "Duplicate primary key", null));
        }
      }
      else
      {
        if(success) /* Successful insert of parent */
        {
          // Each returned key counts as CREATED when parentKeys contains it and as a duplicate-key
          // failure otherwise; inserting A and B with only A in parentKeys gives one of each.
          if(childIndex == -1) /* Parent documents */
          {
            using(StringEnumerator<string> inserted = insertedKeys.GetIterator())
            {
              while(inserted.MoveNext())
              {
                String ins = inserted.Current;
                if(parentKeys.ContainsKey(ins))
                  realOuterList.Add(SuccessRow("CREATED", "1", ins));
                else
                  realOuterList.Add(FailureRow("400", "Could not insert row", "Duplicate primary key", ins));
              }
            }
          }
          else if(!supportsRetryReasons)
          {
            // Without retry reasons, each key is matched against the parent keys by prefix. "p1$2"
            // starts with "p1", so its row gets count "1"; a key with no match gets "0". Every row
            // here has status "DELETED".
            using(StringEnumerator<string> inserted = insertedKeys.GetIterator())
            {
              while(inserted.MoveNext())
              {
                String ins = inserted.Current;
                KeyEnumerator e = KeywordValidator.dd(parentKeys);
                bool found = false;
                while(e.UM())
                {
                  if(ins.StartsWith((String)e.Ub()))
                  {
                    found = true;
                    break;
                  }
                }
                realOuterList.Add(SuccessRow("DELETED", found ? "1" : "0", ins));
              }
            }
          }
          else
          {
            // In retry-reason mode only the first key is checked, and childIndex is reported as
            // the count.
            if(parentKeys.ContainsKey(insertedKeys.ItemAt(0)))
              realOuterList.Add(SuccessRow("CREATED", "" + childIndex, insertedKeys.ItemAt(0)));
            else
              realOuterList.Add(FailureRow("400", "Could not insert row", "Primary key does not correspond to any parent document", insertedKeys.ItemAt(0)));
          }
        }
        else
        { /* Failed to insert */
          // A failed parent insert gives one row per key, while a failed child insert gives a
          // single row for the first key.
          if(childIndex == -1) /* Parent documents */
          {
            using(StringEnumerator<string> inserted = insertedKeys.GetIterator())
            {
              while(inserted.MoveNext())
              {
                String key = inserted.Current;
                realOuterList.Add(FailureRow("400", "Failed to create row", errorReason, key));
              }
            }
          }
          else
          { /* 4.5 and 5.0 style child inserts */
            realOuterList.Add(FailureRow("400", "Failed to create child row", errorReason, insertedKeys.ItemAt(0)));
          }
        }
      }
      return realOuterList;
    }

    /// <summary>
    /// Sets the iteratorid that OpenIterator and FetchNextPage use, so it must run before them. The
    /// id joins EntityResolver.o's value and Server with ':', which keeps iterators for different
    /// servers apart. If no state is stored, Iterator keeps its current value. RowBuffer comes from
    /// the single shared "rowbuffer" entry, not from the state stored per id.
    /// </summary>
    protected internal void LoadIteratorState()
    {
      SynchronizedCache ss = (SynchronizedCache)Host.fJ("statestore");
      String id = EntityResolver.o(Host, Settings) + ":" + Settings.fR("Server");
      Settings.MU("iteratorid", id);
			IteratorState cache = (IteratorState)(object)ss.GetEntry(id);
			if (cache != null)
			{
				Iterator = cache.C;
			}
			RowBuffer = (PageExchange)(object)ss.GetEntry("rowbuffer");
    }

    protected internal void OpenIterator(IProcedure properties)
    {
			// The timeout comes from the Timeout setting (60 is given to ty as the second
			// argument) and is passed to both the iterator and the page buffer. The buffer size
			// comes from PageSize, which ApplyConnectionSettings may have raised to RowScanDepth.
			Iterator = Host.Mi(properties, Settings);
			Iterator.fG(1);
      int responseTimeout = KeywordValidator.ty(Settings.fR("Timeout"), 60);
      Iterator.fz(responseTimeout);
      Iterator.fa(2);
      SynchronizedCache ss = (SynchronizedCache)Host.fJ("statestore");
      int bSize = KeywordValidator.ty(Settings.fR("PageSize"), 1000);
      RowBuffer = new PageExchange(bSize, responseTimeout);
      // The buffer and the iterator are stored in statestore so that a later LoadIteratorState can
      // pick both up.
      ss.AddEntry("rowbuffer", RowBuffer);
      IteratorState cache = new IteratorState();
      cache.C = Iterator;
      ss.AddEntry(Settings.fR("iteratorid"), cache);
    }

    protected internal void FetchNextPage(int pageNumber)
    {
      bool eofReached = false;

      try
      {
        while(Iterator.TG())
        {
          ArgumentMap props = Iterator.Tz();
          if(!KeywordValidator.tG(props.fR("@isschema"), false))
          {
            eofReached = true;
            break;
          }

          ArgumentMap cached = Host.Tc();
          cached.fK(true);
          cached.fe(props);
          Host.Te();
        }
      }
      catch(ComparisonException)
      {
        // On failure, the state stored for this id becomes a new IteratorState whose C is not
        // assigned, so the next LoadIteratorState does not resume the failed stream. The exception
        // is then rethrown.
        SynchronizedCache ss = (SynchronizedCache)Host.fJ("statestore");
        String id = Settings.fR("iteratorid");
        ss.AddEntry(id, new IteratorState());
        throw;
      }

      if(eofReached) /* all pending server rows buffered */
      {
        // After end of input, every buffered slice goes to the session's result sink as a
        // DocumentMutation built from the buffer's PageTable. The read buffer is released only
        // after all slices have been sent.
        ResultSink main = ((ExecutionContext)(object)Host).m();

        ItemList<System.Collections.ArrayList> slices = RowBuffer.AcquireReadBuffer();
        for(int i = 0; i < slices.GetCount(); i++)
        {
          DocumentMutation mutation = new DocumentMutation(true, new UserInputStore(RowBuffer.PageTable), new ResultRow(slices.ItemAt(i)), null);
          BatchItem res = new BatchItem(null, mutation);
          main.Sy(res);
        }
        RowBuffer.ReleaseReadBuffer();

        PageProvider pr = (PageProvider)Host.fJ("PAGEPROVIDER");
        // The page provider receives the next page number as a string; for example, page 2 gives
        // "3".
        pr.Ps("" + (pageNumber + 1));
      }
    }

    protected internal void CloseIterator()
    {
      Iterator.UO();
    }

    protected internal TransactionManager GetTransaction()
    {
      if(!UseTransactions)
      {
        return null;
      }

      // One TransactionManager is kept per connection cache under "couchbasetransaction". It is
      // looked up with bU, and the first caller creates it and stores it with JY, so later calls
      // get the same instance. When transactions are off, the result is null.
      CacheBase ss = ((ConnectionInfo)(object)Connection).FL();

      TransactionManager transaction = (TransactionManager)(object)ss.bU("couchbasetransaction");
      if(transaction == null)
      {
        transaction = new TransactionManager();
        ss.JY("couchbasetransaction", transaction);
      }

      return transaction;
    }

    protected internal bool UsesInferScheme()
    {
      // Infer counts only on the n1ql service; with analytics this returns false even when the
      // scheme is infer.
      bool inferEnabled = KeywordValidator.tw(Settings.fR("TypeDetectionScheme"), "infer")
        && KeywordValidator.tw(Settings.fR("CouchbaseService"), "n1ql");
      return inferEnabled;
    }

    protected internal void RequireSetting(String opName, String propName)
    {
      // Throws when ji holds for the session's value of propName; for example, "Insert" and
      // "Bucket" give the message "Insert requires a Bucket".
      if(KeywordValidator.ji(Host.YG(propName)))
        throw new ComparisonException("Couchbase", opName + " requires a " + propName);
    }

    /// <summary>
    /// Wrap the given name in backticks
    /// </summary>
    /// <param name="s">The String to quote</param>
    /// <returns>The quoted String</returns>
    public static String QuoteIdentifier(String s)
		{
			return "`" + s + "`";
		}

    /// <summary>
    /// Return the name of the magic primary key field in SQL conventions.
    /// </summary>
    /// <param name="flavorValue"></param>
    /// <returns></returns>
    public static String DocumentIdField(String flavorValue)
    {
      // With flavorValue "." the name is "Document.Id"; the Expiration and Parent names follow the
      // same pattern.
      return "Document" + flavorValue + "Id";
    }

    public static String DocumentExpirationField(String flavorValue)
    {
      return "Document" + flavorValue + "Expiration";
    }

    public static String DocumentParentField(String flavorValue)
    {
      return "Document"+flavorValue+"Parent";
    }

    public static bool IsKeyColumn(ColumnDefinition column)
    {
      // A view-key flag rules a column out as a key even if another test would match. Otherwise
      // the column is a key when Yb holds, when its IsKey flag is "true", or when its path is the
      // META id expression.
      if(KeywordValidator.tw(column.Rn(ViewKeyFlagKey), "true"))
        return false;
      return column.Yb() || KeywordValidator.tw(column.Rn(KeyFlagKey), "true") || KeywordValidator.tw(column.Rn(PathKey), "META(`TABLE_OR_ALIAS`).id");
    }

    public static bool IsTtlColumn(ColumnDefinition column)
    {
      return KeywordValidator.tw(column.Rn(IsTtlKey), "true");
    }

    public static bool IsParentReference(ColumnDefinition column)
    {
      return KeywordValidator.tw(column.Rn(IsParentRefKey), "true");
    }

    public static String GetFieldPath(ColumnDefinition column)
    {
      // The Field property comes first; the Path property is used only when ji holds for the
      // field.
      String result = column.Rn(FieldKey);
      if(KeywordValidator.ji(result))
        result = column.Rn(PathKey);
      return result;
    }

    public static TableReference ResolveTableOrDefault(SchemaSource st, TableReference tn)
    {
      // A null reference gives st.cR(). Otherwise the reference is looked up through wz, and the
      // original is kept when no mapping exists.
      if(tn == null)
        return st.cR();
      TableReference mapped = st.wz(tn.H());
      if(mapped == null)
        return tn;
      return mapped;
    }

    public static String[] SplitPath(String jpact, int i)
    {
      // Splits child paths at '$' from the right, taking i segments. For "a$b$c" with i 2, the
      // first '$' found is at 3, so result[2] is hO over 4..5 and jl becomes 3; the next is at 1,
      // so result[1] is hO over 2..3 and result[0] is hO over 0..1. Fewer than i '$' characters
      // give null.
      if(i == 0)
        return new String[] { jpact };
      int jl = jpact.Length;
      String[] result = new String[i + 1];
      while(i > 0)
      {
        int index = jpact.LastIndexOf('$', jl - 1);
        if(index == -1)
          return null;
        result[i] = NameMatcher.hO(jpact, index + 1, jl);
        jl = index;
        i--;
      }
      result[0] = NameMatcher.hO(jpact, 0, jl);
      return result;
    }

    public static String[] SplitDataverseScope(String dsn)
    {
      // "dv/scope" splits at the first '/' into two entries; with no '/', the whole value is one
      // entry. JoinDataverseScope reverses this.
      int scopeIdx = dsn.IndexOf('/');
      String[] result;
      if(scopeIdx == -1)
        result = new String[] { dsn };
      else
      {
        result = new String[] { NameMatcher.hO(dsn, 0, scopeIdx), NameMatcher.r(dsn, scopeIdx + 1) };
      }

      return result;
    }

    public static String JoinDataverseScope(String[] store)
    {
      if(store.Length == 1)
        return store[0];
      else
        return store[0] + "/" + store[1];
    }

    public static String[] ParseDataverseName(String datasetFlavor)
    {
      // Returns null when ji holds for the input. Otherwise the value is parsed as a table
      // reference and gives one name or two, depending on whether F is null. ComparisonException
      // passes through unchanged, and any other exception is wrapped in one.
      if(KeywordValidator.ji(datasetFlavor))
        return null;
      NameTokenizer tokenizer = new NameTokenizer(datasetFlavor);
      try
      {
        TableReference table = NameParser.p(tokenizer);
        if(table.t().Length != 3 || table.L() != null)
          throw new ComparisonException("Couchbase", "Dataverse property must be set to `Dataverse`.`Scope` or `Dataverse`");

        if(table.F() == null)
          return new String[] { table.S() };

        return new String[] { table.F(), table.S() };
      }
      catch(ComparisonException)
      {
        throw;
      }
      catch(System.Exception x)
      {
        throw new ComparisonException("Couchbase", KeywordValidator.Mq(x), x);
      }
    }

    public static String TruncateIdentifier(String name, int maxLength)
    {
      // A maxLength of zero or less disables truncation. For a 40-character name with maxLength
      // 30, the suffix "_40" is 3 characters long, so the result is hO over 0..27 followed by
      // "_40", 30 characters in all.
      if(maxLength <= 0)
        return name;
      if(name.Length <= maxLength)
        return name;
      String oldLen = "_" + name.Length;
      return NameMatcher.hO(name, 0, maxLength - oldLen.Length) + oldLen;
    }
    #endregion

    /// <summary>
    /// Keys with the "other:" prefix name column properties read through Rn; the others name
    /// entries in the settings map or in the cached connection settings.
    /// </summary>
    public static readonly String ScopeKey = "other:Scope", CollectionKey = "other:Collection";
    public static readonly String BucketNameKey = "other:Bucketname";
    public static readonly String FlavorExpressionKey = "other:FlavorExpr";
    public static readonly String PathKey = "other:Path", DataverseKey = "other:Dataverse", KeyFlagKey = "other:IsKey",
                                  StrictStringKey = "StrictCompareString", StrictNumberKey = "StrictCompareNumber", StrictBooleanKey = "StrictCompareBoolean",
                                  StrictDateKey = "StrictCompareDate", IsTtlKey = "other:IsTTL", IsParentRefKey = "other:IsParentRef";
    public static readonly String InsertNullValuesKey = "InsertNullValues", UpdateNullValuesKey = "UpdateNullValues";
    public static readonly String ServerSupportsPrettyKey = "_serverSupportsPretty", ServerSupportsCollectionsKey = "_serverSupportsCollections", ServerSupportsViewsKey = "_serverSupportsViews";
    public static readonly String AlwaysOption = "Always",ExplicitOption = "Explicit", NeverOption = "Never";
    public static readonly String BucketKey = "other:Bucket", FlavorExprKey = "other:FlavorExpr", FlavorValueKey = "other:FlavorValue", IsExternalKey = "other:IsExternal";
    public static readonly string FieldKey = "other:Field", ViewKeyFlagKey = "other:IsViewKey";
    public static readonly String IsSyntheticKey = "other:IsSynthetic", PathSpecKey = "other:PathSpec", IsChildTableKey = "@ischildtable", ChildPathKey = "other:ChildPath", IsArrayKey = "other:IsArray";
    public static readonly String ViewDataTypeKey = "other:ViewDataType";
  }
}
