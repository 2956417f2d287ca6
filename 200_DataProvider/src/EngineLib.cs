/*
 * Resolves, lists and runs data-provider scripts for one database, and supplies the request,
 * evaluation-context, logging and message types they use. ScriptContext is the hub. BuildCommand
 * lazily creates a shared ParserFactory and fills a command's ResultWriter with connection, query
 * and header values. RunScript or CreateScriptCommand then runs a ScriptLocation that
 * ResolveScriptPath found by trying an options handler, then a script table or directory, then an
 * embedded script library, in that order. ScriptContext's syncRoot guards the lazy factory and
 * script-manager creation and a one-slot cache of the last parsed script. ExecutionRequest carries
 * per-call data into BuildCommand, DefaultEngineContext supplies converters, column lookup and
 * cached current date-time values, and LocalizedMessages2 formats log text through one static
 * instance.
 */
using System;
using System.Data.Odbc;
using System.IO;
using System.Windows.Forms;

namespace DataProvider {
  /// <summary>
  /// Holds one database's owner connection, data-access builder and logger, and lazily creates the
  /// parser factory and script manager on first use. The Search* values are bit flags that callers
  /// OR together to choose where ResolveScriptPath and ListScripts look.
  /// </summary>
  internal class ScriptContext {
    /// <summary>
    /// The values 1, 2 and 4 combine freely; for example SearchScriptTable | SearchFiles is 5,
    /// which makes ResolveScriptPath and ListScripts skip the embedded library.
    /// </summary>
    public static readonly int SearchScriptTable = 1;

    public static readonly int SearchEmbedded = 2;

    public static readonly int SearchFiles = 4;

    /// <summary>
    /// Has the same value as SearchScriptTable, so it selects only the script table or script
    /// directory.
    /// </summary>
    public static readonly int DefaultSearch = 1;

    /// <summary>
    /// Created once under syncRoot inside BuildCommand and then shared by every command this
    /// context builds.
    /// </summary>
    private ParserFactory parserFactory;

    /// <summary>
    /// Guards the lazy creation of parserFactory and scriptManager, and the cachedScript slot that
    /// RunScript takes from and refills.
    /// </summary>
    private object syncRoot = new object();

    private S3MetadataCache scriptManager;

    private IDatabaseEx database;

    private ConnectionContext connection;

    private IStatementBuilder dataAccess;

    private string baseDirectory;

    private Logger logger;

    /// <summary>
    /// Together with cachedScript, forms a single-slot cache of the last parsed script and the
    /// exact text it was parsed from; RunScript reuses the record only when the new content equals
    /// this string.
    /// </summary>
    private string cachedScriptContent;

    private ScriptRecord cachedScript;

    public ScriptContext(IDatabaseEx database, IStatementBuilder dataAccess) {
      this.database = database;
      this.connection = database.GetOwnerConnection();
      this.dataAccess = dataAccess;
      this.logger = connection == null? null : connection.GetEventLog();
    }

    public RequestContext BuildCommand(ExecutionRequest dataQueryBehavior, ChangeTracker changes) {
      RequestContext command = null;
      // Double-checked creation. Only the thread that creates the factory takes its command from
      // l(); every other call, including all later ones, gets its command from q().
      if (this.parserFactory == null) {
        lock (this.syncRoot) {
          if (this.parserFactory == null) {
            this.parserFactory = CreateParserFactory(this.connection);
            command = this.parserFactory.l();
            this.parserFactory.p = null;
          }
        }
      }
      if (command == null) {
        command = this.parserFactory.q();
      }
      ResultWriter metaData = ((ResultContext)command).B();
      metaData.t.czd = true;
      metaData.t.c = true;
      // With KeepConnectionThreadSafe set, scripts receive the database object instead of the
      // owner connection; the setting defaults to false.
      if (connection.GetBoolSetting(ConnectionOption.KeepConnectionThreadSafe, false)) {
        metaData.l("connection", this.database);
      }
      else {
        metaData.l("connection", this.connection);
      }
      metaData.l("dataaccess", this.dataAccess);
      // Each command gets its own SafeStatementCache built with the connection's current logger,
      // looked up again here rather than taken from the field.
      Logger log = connection == null? null : connection.GetEventLog();
      metaData.l("logger", log);
      metaData.l("statestore", new SafeStatementCache(log));
      if (dataQueryBehavior != null) {
        // GetConnection returns the request's statement field and GetQuery returns its parameters,
        // despite their names.
        metaData.l("statement", dataQueryBehavior.GetConnection());
        NamedItem q = dataQueryBehavior.GetStatement();
        // The script gets the result of Clone2 on the statement's target rather than the target
        // itself. With no statement, query is null and queryid is the empty string.
        ParsedStatement queryStatement = q == null? null : (ParsedStatement)q.GetTarget().Clone2();
        metaData.l("query", queryStatement);
        metaData.l("parameters", dataQueryBehavior.GetQuery());
        metaData.l("behavior", dataQueryBehavior.GetBehavior());
        metaData.l("queryid", q == null? "" : q.GetName());
        SGG.A(metaData, new IQueryHelper[] { new PropertyProvider(this.GetSettings()), new kA(queryStatement, dataQueryBehavior.GetQuery(), dataQueryBehavior.GetBehavior())});
      }
      // A change handler is attached only when a tracker is passed; ExecuteScript relies on this
      // to read back what the script recorded.
      if (changes != null) {
        metaData.qq(new SWS(changes));
      }
      CookieJar provProps = dataQueryBehavior == null? null : dataQueryBehavior.GetHeaders();
      if (provProps == null) {
        // An empty CookieJar stands in when the request has no headers, so the method entry below
        // and the SCk.XN call still have a collection to work on.
        provProps = new CookieJar();
      }
      if (dataQueryBehavior != null) {
        // Maps the request's numeric method to a header value: 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4
        // GETDELETED. Any other value, such as the -1 that ExecutionRequest.Create sets, adds no
        // @x-http-method entry.
        switch (dataQueryBehavior.GetHttpMethod()) {
        case 0:
          provProps.U("@x-http-method", "GET");
          break;
        case 1:
          provProps.U("@x-http-method", "POST");
          break;
        case 2:
          provProps.U("@x-http-method", "MERGE");
          break;
        case 3:
          provProps.U("@x-http-method", "DELETE");
          break;
        case 4:
          provProps.U("@x-http-method", "GETDELETED");
          break;
        }
      }
      SCk.XN(metaData, provProps);
      RequestContext result = command;
      return result;
    }

    /// <summary>
    /// Accepts names that StringUtil.tr matches against .rsd or .rsb (called with true as its third
    /// argument), then rejects any name that DataTypeNames.s matches. For example, orders.txt fails
    /// the first test and is rejected before the second runs.
    /// </summary>
    private static bool IsScriptFile(string fileName) {
      if (!(StringUtil.tr(fileName, ".rsd", true) || StringUtil.tr(fileName, ".rsb", true))) {
        return false;
      }
      else {
        if (DataTypeNames.s(fileName)) {
          return false;
        }
        else {
          return true;
        }
      }
    }

    /// <summary>
    /// Returns the owner connection captured in the constructor.
    /// </summary>
    public ConnectionContext GetSettings() {
      ConnectionContext result = connection;
      return result;
    }

    /// <summary>
    /// Throws when CheckSchemaRegistered (default true) is on and no script manager is registered
    /// for the schema name. The name is picked as in GetScriptManager: the fixed default when
    /// SamePackageAcrossDatasources is set, otherwise the database name, falling back to the
    /// default when StringUtil.vO flags it or StringUtil.tA matches it to the
    /// CustomizedDefaultSchemaName option.
    /// </summary>
    public void ValidateSchema() {
      // Once GetScriptManager has filled scriptManager, this method does nothing.
      if (scriptManager == null) {
        string schemaName;
        if (connection.GetBoolSetting(ConnectionOption.SamePackageAcrossDatasources)) {
          schemaName = "AmazonS3";
        }
        else {
          schemaName = this.GetSettings().GetDatabaseName();
          if (StringUtil.vO(schemaName) || StringUtil.tA(schemaName, this.GetSettings().GetConnectionOption("CustomizedDefaultSchemaName"))) {
            schemaName = "AmazonS3";
          }
        }
        // This setting is read from the database object, while the schema-name settings come from
        // the connection.
        bool checkSchema = database.GetBoolSetting(ConnectionOption.CheckSchemaRegistered, true);
        if (checkSchema && !S3MetadataCache.ContainsProvider(schemaName)) {
          throw new DetailedException("CoreEngineContext", StringUtil.ro("Script manager is not registered for schema '{0}'. Please check whether the schema is valid.", schemaName));
        }
      }
    }

    /// <summary>
    /// Creates the manager once under syncRoot with the double-checked pattern and returns the same
    /// instance on every later call.
    /// </summary>
    public S3MetadataCache GetScriptManager() {
      if (scriptManager == null) {
        lock (this.syncRoot) {
          if (scriptManager == null) {
            string schemaName;
            if (connection.GetBoolSetting(ConnectionOption.SamePackageAcrossDatasources)) {
              schemaName = "AmazonS3";
            }
            else {
              schemaName = this.GetSettings().GetDatabaseName();
              if (StringUtil.vO(schemaName) || StringUtil.tA(schemaName, this.GetSettings().GetConnectionOption("CustomizedDefaultSchemaName"))) {
                schemaName = "AmazonS3";
              }
            }
            scriptManager = S3MetadataCache.ForProvider(schemaName);
          }
        }
      }
      return scriptManager;
    }


    /// <summary>
    /// Searches all three sources; the combined bits are 1 | 2 | 4 = 7.
    /// </summary>
    public ScriptLocation ResolveScript(string resource) {
      ScriptLocation location = this.ResolveScriptPath(resource, SearchScriptTable | SearchEmbedded | SearchFiles);
      return location;
    }

    /// <summary>
    /// Returns a ScriptLocation for the first source that has the script, or null when resource is
    /// empty, its path cannot be split, or nothing is found. Sources are tried in a fixed order,
    /// whatever the bit values: options handler (SearchFiles), auth provider or file on disk
    /// (SearchScriptTable), embedded script manager (SearchEmbedded). source records the matching
    /// flag.
    /// </summary>
    public ScriptLocation ResolveScriptPath(string resource, int resourceTypes) {
      if (StringUtil.vO(resource)) {
        return null;
      }
      ScriptLocation rr = new ScriptLocation();
      try {
        // Splits resource into directory and file name. A rooted directory is used as is, while a
        // relative one is combined with the base directory by StringUtil.C. Any exception here
        // returns null without logging.
        string path = System.IO.Path.GetDirectoryName(resource);
        rr.name = System.IO.Path.GetFileName(resource);
        if (System.IO.Path.IsPathRooted(resource)) {
          rr.directory = path;
        }
        else {
          rr.directory = StringUtil.C(this.GetBaseDirectory(), path, false);
        }
      }
      catch (Exception e) {
        return null;
      }
      // Exceptions from the options handler, and from the script-table step below, are logged as
      // warnings and the search moves on to the next source.
      if ((resourceTypes & SearchFiles) > 0) {
        {
          SchemaBase ssHandler = connection.GetOptions();
          if (ssHandler != null) {
            try {
              string script = ssHandler.e(rr.name);
              if (!StringUtil.vO(script)) {
                // Text found by the options handler clears directory, while the other sources
                // clear path instead.
                rr.directory = null;
                rr.source = SearchFiles;
                rr.content = script;
                return rr;
              }
            }
            catch (Exception e) {
              if (logger != null) {
                logger.a(5, LogEntry.MetaSchemaLog.WithMessage("Engine"), LocalizedMessages2.Format("Warning: {0}", new object[] {StringUtil.xB(e)}), new object[0]);
              }
            }
          }
        }
      }
      if ((resourceTypes & SearchScriptTable) > 0) {
        {
          // With an auth provider, the script text is fetched from it by name. Without one, this
          // step only checks that directory plus name exists as a file, then returns that path
          // with null content so RunScript loads the file itself.
          IConnectionInfo cache = connection.GetAuthProvider();
          try {
            if (cache != null) {
              string script = cache.Ry(rr.name, false);
              if (!StringUtil.vO(script)) {
                rr.path = null;
                rr.content = script;
                rr.source = SearchScriptTable;
                return rr;
              }
            }
            else {
              string fullPath = StringUtil.F(rr.directory, rr.name);
              if (StringUtil.Y(fullPath)) {
                rr.path = fullPath;
                rr.content = null;
                rr.source = SearchScriptTable;
                return rr;
              }
            }
          }
          catch (Exception e) {
            if (logger != null) {
              logger.a(5, LogEntry.MetaSchemaLog.WithMessage("Engine"), LocalizedMessages2.Format("Warning: {0}", new object[] {StringUtil.xB(e)}), new object[0]);
            }
          }
        }
      }
      if ((resourceTypes & SearchEmbedded) > 0) {
        {
          // ValidateSchema runs before the embedded lookup and its exception is not caught, so an
          // unregistered schema ends the search with an error instead of a null result.
          this.ValidateSchema();
          S3MetadataCache lib = this.GetScriptManager();
          string script = lib.GetScript(rr.name);
          if (!StringUtil.vO(script)) {
            rr.path = null;
            rr.content = script;
            rr.source = SearchEmbedded;
            return rr;
          }
        }
      }
      // When nothing matched, logs an Invalid object name warning. The name goes through
      // StringUtil.SS, and the raw name is used if that throws IOException.
      if (logger != null) {
        {
          string name;
          try {
            name = StringUtil.SS(rr.name);
          }
          catch (IOException ioe) {
            name = rr.name;
          }
          logger.a(5, LogEntry.MetaSchemaLog.WithMessage("Engine"), LocalizedMessages2.Format("Invalid object name '{0}'", new object[] {name}), new object[0]);
        }
      }
      return null;
    }

    public RecordList2<AttributeCollection2> GetAllScripts() {
      RecordList2<AttributeCollection2> scripts = this.ListScripts(SearchScriptTable | SearchEmbedded | SearchFiles);
      return scripts;
    }

    /// <summary>
    /// Builds one entry per script name from each selected source, in the order options handler,
    /// script table or directory, embedded library. Names failing IsScriptFile are skipped. Every
    /// entry carries rsb:filename and is registered under that name; only entries found by scanning
    /// a directory carry a non-null rsb:fullpath.
    /// </summary>
    public RecordList2<AttributeCollection2> ListScripts(int resourceTypes) {
      Registry2<AttributeCollection2> ce = new Registry2<AttributeCollection2>();
      if ((resourceTypes & SearchFiles) != 0) {
        {
          SchemaBase ssHandler = connection.GetOptions();
          if (ssHandler != null) {
            {
              RecordList2<string> scripts = ssHandler.h();
              using (ItemEnumerator<string> d = scripts.CreateEnumerator()) {
                while (d.MoveNext()) {
                  string script = d.Current;
                  if (!IsScriptFile(script)) {
                    continue;
                  }
                  AttributeCollection2 rrp = ReaderFactory.Create();
                  rrp.XP("rsb:fullpath", null);
                  rrp.XP("rsb:filename", script);
                  ce.Register(script, rrp);
                }
              }
            }
          }
        }
      }
      if ((resourceTypes & SearchScriptTable) != 0) {
        {
          // cacheFilePath stays null when an auth provider exists, so the directory scan below
          // runs only when there is no provider.
          string cacheFilePath = null;
          IConnectionInfo cacheHandler = connection.GetAuthProvider();
          if (cacheHandler != null) {
            using (ItemEnumerator<string> e = cacheHandler.XM().CreateEnumerator()) {
              while (e.MoveNext()) {
                string resource = e.Current;
                if (!IsScriptFile(resource)) {
                  continue;
                }
                AttributeCollection2 rrp = ReaderFactory.Create();
                rrp.XP("rsb:fullpath", null);
                rrp.XP("rsb:filename", resource);
                ce.Register(resource, rrp);
              }
            }
          }
          else {
            // The scanned directory is the schema name when a profile schema is set, otherwise the
            // location, each passed through StringUtil.Sq.
            string cacheFilePathName = connection.GetSchemaFromProfile();
            if (!StringUtil.vO(cacheFilePathName)) {
              cacheFilePath = StringUtil.Sq(connection.GetSchemaName2());
            }
            else {
              cacheFilePath = StringUtil.Sq(connection.GetLocation2());
            }
          }
          if (!StringUtil.vO(cacheFilePath)) {
            // A missing directory is skipped without logging. GetFiles("*.*") lists only the top
            // level, so scripts in subfolders do not appear.
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(cacheFilePath);
            if (dir.Exists) {
              System.IO.FileInfo[] files = dir.GetFiles("*.*");
              for (int i = 0; i < files.Length; i++) {
                System.IO.FileInfo info = files[i];
                string file = info.Name;
                if (!IsScriptFile(file)) {
                  continue;
                }
                AttributeCollection2 rrp = ReaderFactory.Create();
                rrp.XP("rsb:fullpath", info.FullName);
                rrp.XP("rsb:filename", file);
                ce.Register(file, rrp);
              }
            }
          }
        }
      }
      if ((resourceTypes & SearchEmbedded) != 0) {
        // ExcludeEmbeddedSchemas set to true drops the embedded library from the listing. Unlike
        // ResolveScriptPath, this path calls GetScriptManager without ValidateSchema first.
        if (!connection.GetBoolValue("ExcludeEmbeddedSchemas", false)) {
          {
            S3MetadataCache libHandler = this.GetScriptManager();
            string[] schemas = libHandler.GetValues();
            for (int i = 0; i < schemas.Length; i++) {
              string jarFile = schemas[i];
              if (!IsScriptFile(jarFile)) {
                continue;
              }
              AttributeCollection2 rrp = ReaderFactory.Create();
              rrp.XP("rsb:fullpath", null);
              rrp.XP("rsb:filename", jarFile);
              ce.Register(jarFile, rrp);
            }
          }
        }
      }
      RecordList2<AttributeCollection2> items = ce.GetItems();
      return items;
    }

    public RecordList2<AttributeCollection2> ExecuteScript(ScriptLocation resource) {
      CookieJar headers = new CookieJar();
      headers.U("@info", "1");
      ChangeTracker changes = new ChangeTracker();
      RequestContext context = this.BuildCommand(ExecutionRequest.Create(null, headers), changes);
      this.RunScript(context, resource);
      RecordList2<AttributeCollection2> result = changes.TakeChanges();
      return result;
    }

    /// <summary>
    /// A location without content is run from its file path, with no caching. Otherwise the cached
    /// ScriptRecord is reused when its source text equals resource.content exactly, which avoids
    /// reparsing a script run repeatedly. Any other text is parsed fresh with its directory and
    /// name.
    /// </summary>
    public void RunScript(RequestContext pb, ScriptLocation resource) {
      if (StringUtil.vO(resource.content)) {
        pb.Lt(resource.path);
        return;
      }
      ResultWriter md = ((ResultContext)pb).B();
      ScriptRecord nm = null;
      try {
        // Taking the record out of the slot, rather than only reading it, keeps two threads from
        // running the same ScriptRecord at once. A second caller with the same content finds the
        // slot empty and parses its own copy.
        lock (this.syncRoot) {
          if (cachedScriptContent != null && cachedScriptContent.Equals(resource.content)) {
            nm = cachedScript;
            cachedScript = null; // don't clone it, just pick it up
            cachedScriptContent = null;
          }
        }
        if (nm == null) {
          ScriptRecord parsed = new ScriptRecord(null);
          parsed.S(resource.directory, resource.name, resource.content, null, null);
          nm = parsed;
        }
        nm.LP(md);
      }
      finally {
        // The finally block puts the record back only when the cache is still empty, so a record
        // another thread stored meanwhile is kept. On a failure before a record is parsed, nm is
        // null and the empty cache stays empty.
        lock (this.syncRoot) {
          if (cachedScript == null) {
            if (nm != null) {
              cachedScript = nm;
              cachedScriptContent = resource.content;
            }
            else {
              cachedScript = null;
              cachedScriptContent = null;
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs a request document directly, with no script lookup or caching.
    /// </summary>
    public void ExecuteWith(RequestContext npb, IIdentified reqXml) {
      npb.Lt(reqXml);
    }

    /// <summary>
    /// Hints, when given, are applied to the command's ResultWriter before the script runs, through
    /// the same SCk.XN call BuildCommand uses for request headers.
    /// </summary>
    public void RunScriptWithHints(RequestContext rf, ScriptLocation resource, CookieJar ksp) {
      if (ksp != null) {
        SCk.XN(((ResultContext)rf).B(), ksp);
      }
      this.RunScript(rf, resource);
    }

    /// <summary>
    /// Same as RunScriptWithHints, but runs a request document through ExecuteWith instead of a
    /// resolved script.
    /// </summary>
    public void ExecuteWithHints(RequestContext rf, IIdentified reqXml, CookieJar ksp) {
      if (ksp != null) {
        SCk.XN(((ResultContext)rf).B(), ksp);
      }
      this.ExecuteWith(rf, reqXml);
    }

    /// <summary>
    /// Builds a command object without running it. Unlike RunScript, it parses on every call and
    /// never touches the cached record; a location without content loads its script from path.
    /// </summary>
    internal SCx CreateScriptCommand(RequestContext pb, ScriptLocation resource, CookieJar ksp, IRegistrar pc) {
      ResultContext ss = (ResultContext)pb;
      if (StringUtil.vO(resource.content)) {
        ScriptRecord fileRecord = new ScriptRecord(resource.path);
        fileRecord.OM();
        SCx fileCommand = SCx.t(ss, fileRecord, null, ksp, pc, true);
        return fileCommand;
      }
      ScriptRecord rp = new ScriptRecord(null);
      rp.S(resource.directory, resource.name, resource.content, null, null);
      SCx pgq = SCx.t(ss, rp, null, ksp, pc, true);
      return pgq;
    }

    internal SCx CreateRawCommand(RequestContext pb, IIdentified reqXml, CookieJar ksp, IRegistrar pc) {
      SCx pgq = SCx.t((ResultContext)pb, reqXml, null, ksp, pc, true);
      return pgq;
    }

    /// <summary>
    /// Builds from content when content is non-null, from path when only path is set, and returns
    /// null when rc is null or both fields are null.
    /// </summary>
    internal ScriptRecord BuildScriptSource(ScriptLocation rc) {
      ScriptRecord md = null;
      if (rc != null) {
        if (rc.content != null) {
          md = new ScriptRecord(null);
          md.S(rc.directory, rc.name, rc.content, null, null);
          ScriptRecord msc = md;
          return msc;
        }
        if (rc.path != null) {
          md = new ScriptRecord(rc.path);
          md.OM();
        }
      }
      return md;
    }

    /// <summary>
    /// Computed once from the schema name and kept; ResolveScriptPath combines relative resource
    /// directories with it.
    /// </summary>
    private string GetBaseDirectory() {
      if (baseDirectory == null) {
        baseDirectory = StringUtil.CP(connection.GetSchemaName2(), false);
      }
      return baseDirectory;
    }

    /// <summary>
    /// Applies engine options, probes for a library folder and builds the type lookup, then
    /// constructs the factory from them. Only the two option names matched below have an effect;
    /// other entries are ignored.
    /// </summary>
    private static ParserFactory CreateParserFactory(ConnectionContext ac) {
      string[] options = ac.GetStringArraySetting(ConnectionOption.EngineOptions);
      if (options != null) {
        for (int i = 0; i < options.Length; i++) {
          string option = options[i];
          if (option.Equals("ITERATOR_SHALLOW_CLONE_RESULTS")) {
            Sbq.m(40, false);
          }
          else if (option.Equals("COMPLEX_RSBSCRIPT")) {
            Sbq.m(41, false);
          }
        }
      }
      // libPath is the location directory when StringUtil.A finds *.dll matches there, else its
      // bin subfolder when that exists and has matches, else null. Any exception while probing
      // leaves libPath null.
      string libPath = null;
      try {
        string cacheFilePath = StringUtil.Sq(ac.GetLocation2());
        if (!StringUtil.vO(cacheFilePath)) {
          string binPath = StringUtil.F(cacheFilePath, "bin");
          if (StringUtil.A(cacheFilePath, "*.dll").Length != 0) {
            libPath = cacheFilePath;
          }
          else if (StringUtil.SR(binPath) && StringUtil.A(binPath, "*.dll").Length != 0) {
            libPath = binPath;
          }
        }
      }
      catch (Exception e) {
      }
      // A configured LibraryHandlerType is created with Activator.CreateInstance, which needs a
      // public parameterless constructor. Any failure is rethrown as DetailedException with the
      // original as inner exception; without a configured type, CreateDefaultTypeLookup supplies
      // the lookup.
      Type libHandlerType = (Type)ac.GetSettingValue(ConnectionOption.LibraryHandlerType);
      ITypeLookup libHandler;
      if (libHandlerType != null) {
        {
          try {
            libHandler = (ITypeLookup)Activator.CreateInstance(libHandlerType);
          }
          catch (Exception e) {
            throw new DetailedException(Val.ObjectConfig, StringUtil.xB(e), e);
          }
        }
      }
      else {
        libHandler = CreateDefaultTypeLookup();
      }
      // Handlers that implement IHolder receive the connection before the factory is built.
      if (libHandler is IHolder) {
        ((IHolder)libHandler).SetContext(ac);
      }
      ParserFactory sv = new ParserFactory(null, libPath, libHandler, 8);
      return sv;
    }

    private static ITypeLookup CreateDefaultTypeLookup() {
      ITypeLookup lookup = bpp.q();
      return lookup;
    }
  }

  /// <summary>
  /// Result of script resolution. name and directory come from the requested path. After
  /// ResolveScriptPath, exactly one of content or path is set by the matching source, and source
  /// holds that Search* flag.
  /// </summary>
  internal class ScriptLocation {

    public string name;

    public string directory;

    public string path;

    public string content;

    public int source;

    public ScriptLocation() {
    }
  }

  /// <summary>
  /// Immutable bundle of per-call inputs for BuildCommand. Getter names do not match the fields
  /// they return: GetStatement returns query, GetConnection returns statement, GetQuery returns
  /// parameters and GetState returns queryId.
  /// </summary>
  internal class ExecutionRequest {
    private readonly EvdeFenStatement statement;

    private readonly NamedItem query;

    private readonly TypedValueList parameters;

    private readonly int behavior;

    private readonly object queryId;

    private readonly int httpMethod;

    private readonly AccessMode accessMode;

    private readonly CookieJar headers;

    /// <summary>
    /// DMLKind is stored as the method code BuildCommand maps to a header, replicationControl as
    /// accessMode, and command as the headers.
    /// </summary>
    public ExecutionRequest(EvdeFenStatement statement, NamedItem query, TypedValueList parameters, int behavior, object queryId, int DMLKind, AccessMode replicationControl, CookieJar command) {
      this.statement = statement;
      this.query = query;
      this.parameters = parameters;
      this.behavior = behavior;
      this.queryId = queryId;
      this.httpMethod = DMLKind;
      this.accessMode = replicationControl;
      this.headers = command;
    }

    /// <summary>
    /// Makes a request with only a query id and headers. behavior is 0, and method -1 means
    /// BuildCommand adds no method header.
    /// </summary>
    public static ExecutionRequest Create(string queryId, CookieJar command) {
      ExecutionRequest request = new ExecutionRequest(null, null, null, 0, queryId, -1, default(AccessMode), command);
      return request;
    }

    public NamedItem GetStatement() {
      NamedItem result = query;
      return result;
    }

    public EvdeFenStatement GetConnection() {
      EvdeFenStatement result = statement;
      return result;
    }

    public TypedValueList GetQuery() {
      TypedValueList result = parameters;
      return result;
    }

    public int GetBehavior() {
      int result = behavior;
      return result;
    }

    public object GetState() {
      object result = queryId;
      return result;
    }

    public int GetHttpMethod() {
      int result = httpMethod;
      return result;
    }

    public CookieJar GetHeaders() {
      CookieJar result = headers;
      return result;
    }
  }

  internal class ScriptEngineException : DetailedException {
    public ScriptEngineException(string message, string context, Exception e) : base(message, context, e) {
    }
  }

  /// <summary>
  /// Base for evaluation contexts. The values map is created on the first SetValue, so GetValue
  /// returns null and ClearValues does nothing until then.
  /// </summary>
  internal abstract class EngineContextBase {
    protected bool acceptDateTimeString;

    protected ConnectionProperties<string, object> values;

    protected ConnectionProperties<string, object> currentValues;

    public abstract IDatabase GetConnection();

    public abstract IValueConverter GetReader();

    public abstract IValueConverter GetWriter();

    public abstract IValueReader GetSchema();

    public abstract IMergeResolver GetCache();

    public abstract ConnectionSettings5 FindColumn(SqlNode str);

    public abstract IDataNode CreateResolver(FunctionCall barg);

    public abstract bool IsDateTimeAccepted();

    public abstract ConnectionProperties<string, object> GetCurrentValues();

    public virtual object GetValue(string key) {
      if (values == null) {
        return null;
      }
      return values.j(key);
    }

    public virtual void SetValue(string key, object obj) {
      if (values == null) {
        values = new ConnectionProperties<string, object>();
      }
      if (obj == null && values.ContainsKey(key)) {
        values.F(key);
        return;
      }
      values.I(key, obj);
    }

    public virtual void ClearValues() {
      if (values != null) {
        values.Clear();
      }
    }
  }

  /// <summary>
  /// Connection-backed context. The reader and comparer are built from the diagnostics object and
  /// the writer from the statistics object, and AcceptDateTimeStringFromSource is read once at
  /// construction.
  /// </summary>
  internal class DefaultEngineContext : EngineContextBase {
    private IDatabaseEx database;

    private ColumnSchemaRow schemaRow;

    private ConnectionSettings5[] resolvers;

    private ComparisonEvaluator comparer;

    private ValueConverter2 writer;

    private ValueConverter2 reader;

    private string functionNamespace;

    private ICountable counter;

    public DefaultEngineContext(IDatabaseEx conn, ColumnSchemaRow arg, ConnectionSettings5[] resolvers) {
      this.database = conn;
      this.schemaRow = arg;
      this.resolvers = resolvers;
      this.comparer = new ComparisonEvaluator(conn.GetDiagnostics());
      this.reader = new ValueConverter2(conn.GetDiagnostics());
      this.writer = new ValueConverter2(conn.GetStatistics());
      this.acceptDateTimeString = this.database.GetBoolValue("AcceptDateTimeStringFromSource", false);
    }

    /// <summary>
    /// Only FunctionNamespace is recorded and every other key is ignored; setting it switches
    /// CreateResolver to the namespace-based path.
    /// </summary>
    public void SetOption(ConnectionOption key, object obj) {
      if (ConnectionOption.FunctionNamespace == key) {
        this.functionNamespace = (string)obj;
      }
    }

    /// <summary>
    /// Returns -1 while no counter has been set through SetCounter.
    /// </summary>
    public int GetTotal() {
      if (this.counter != null) {
        return this.counter.GetTotal();
      }
      return -1;
    }

    /// <summary>
    /// Lets each IResettable value clear itself before the map is emptied. An exception from one
    /// value is ignored, so the remaining values are still visited and base.ClearValues still runs.
    /// </summary>
    public override void ClearValues() {
      if (this.values != null) {
        foreach (object o in this.values.Values) {
          if (o is IResettable) {
            try {
              ((IResettable)o).ClearValue();
            } catch (Exception e) {
              // Ignore
            }
          }
        }
      }
      base.ClearValues();
    }


    public override IDatabase GetConnection() {
      IDatabase result = this.database;
      return result;
    }

    public override IValueConverter GetReader() {
      IValueConverter result = this.reader;
      return result;
    }

    public override IValueConverter GetWriter() {
      IValueConverter result = this.writer;
      return result;
    }

    public override IValueReader GetSchema() {
      IValueReader result = this.database.GetCounters();
      return result;
    }

    /// <summary>
    /// Returns the first resolver whose name StringUtil.tA matches to key.l(), or null.
    /// ExtendedSettings are matched on GetUnitName and all other resolvers on GetPassword.
    /// </summary>
    public override ConnectionSettings5 FindColumn(SqlNode key) {
      if (resolvers != null) {
        string v = key.l();
        for (int i = 0; i < resolvers.Length; i++) {
          ConnectionSettings5 d = resolvers[i];
          string keyName = null;
          if (d is ExtendedSettings) {
            keyName = d.GetUnitName();
          }
          else {
            keyName = d.GetPassword();
          }
          if (StringUtil.tA(v, keyName)) {
            return d;
          }
        }
      }
      return null;
    }


    /// <summary>
    /// With a function namespace set, resolution goes through FunctionResolver, using the query
    /// plan obtained with a null row together with the namespace; otherwise the plan for schemaRow
    /// binds the call directly.
    /// </summary>
    public override IDataNode CreateResolver(FunctionCall arg) {
      if (functionNamespace != null) {
        return FunctionResolver.ResolveFunction((FunctionResolver)(object)this.database.GetQueryPlan(null), this.database.GetResultSetFactory(), schemaRow, arg, functionNamespace);
      }
      else {
        return this.database.GetQueryPlan(schemaRow).BindExpression(arg);
      }
    }

    public override bool IsDateTimeAccepted() {
      bool result = acceptDateTimeString;
      return result;
    }

    /// <summary>
    /// The values are computed on the first call and reused, so every later call sees the same
    /// timestamps from that first moment.
    /// </summary>
    public override ConnectionProperties<string, object> GetCurrentValues() {
      LoadCurrentValues();
      ConnectionProperties<string, object> result = currentValues;
      return result;
    }

    public override IMergeResolver GetCache() {
      IMergeResolver result = comparer;
      return result;
    }

    /// <summary>
    /// If any evaluation throws, the map keeps the entries added before it. Because currentValues
    /// is already non-null, it is not rebuilt on later calls.
    /// </summary>
    private void LoadCurrentValues() {
      if (currentValues == null) {
        try {
          FormulaContext parser = new DataFormulaContext(this.database, null);
          currentValues = new ConnectionProperties<string, object>();
          currentValues.I("CURRENT_TIMESTAMP", new CurrentTimestampFunction().Evaluate(parser, null));
          currentValues.I("CURRENT_DATE", new CurrentDateFunction().Evaluate(parser, null));
          currentValues.I("CURRENT_TIME", new CurrentTimeFunction().Evaluate(parser, null));
          currentValues.I("SYSDATETIME", new SysDateTimeFunction().Evaluate(parser, null));
          currentValues.I("SYSUTCDATETIME", new SysUtcDateTimeFunction().Evaluate(parser, null));
          currentValues.I("GETDATE", new GetDateFunction().Evaluate(parser, null));
          currentValues.I("GETUTCDATE", new GetUtcDateFunction().Evaluate(parser, null));
        }
        catch (Exception e) {
        }
      }
    }

    internal void SetCounter(ICountable counter) {
      this.counter = counter;
    }
  }

  /// <summary>
  /// Passes the logger and name through to LoggerAppender; TraceEventListener passes null for the
  /// logger.
  /// </summary>
  internal class EmbeddedScriptBase : LoggerAppender {
    internal static byte[] binaryData;

    public EmbeddedScriptBase(Logger2 aConnection, string n) : base(aConnection, n) {
    }
  }

  /// <summary>
  /// Log appender that prints through an IPrinter. Once Detach clears the printer, ShouldLog and
  /// IsAttached both report false.
  /// </summary>
  internal sealed class TraceEventListener : EmbeddedScriptBase {
    private IPrinter printer;

    internal TraceEventListener(IPrinter aActivity, int number, string n) : base(null, n) {
      this.printer = aActivity;
      this.Threshold = number;
    }

    protected override bool IsAttached() {
      return this.printer != null;
    }

    /// <summary>
    /// The message type is ignored and the text goes to the printer unchanged.
    /// </summary>
    protected override void Emit(int type, string msg) {
      this.printer.Print(msg);
    }

    protected override IStringBuilderChain ApplyContext(IStringBuilderChain cat) {
      return cat;
    }

    /// <summary>
    /// Level -1 passes whatever the Threshold; other levels pass only up to Threshold, so with
    /// Threshold 3 level 2 is printed and level 4 is not. A null printer rejects every level.
    /// </summary>
    public override bool ShouldLog(int number, IStringBuilderChain cat) {
      if (number != -1 && number > this.Threshold) {
        return false;
      }
      else if (this.printer == null) {
        return false;
      }
      return true;
    }

    public override void Detach() {
      this.printer = null;
      base.Detach();
    }
  }

  /// <summary>
  /// Message catalog whose single instance is created by the static constructor; Format passes that
  /// Instance to Messages.GetMessage.
  /// </summary>
  internal class LocalizedMessages2 : SettingsBase {
    public static LocalizedMessages2 Instance;

    private ConnectionProperties<string, string> translations = null;

    /// <summary>
    /// Each key is the message text used at call sites, and each value is the text kept for it,
    /// often differing only in trailing punctuation; for example, Invalid object name '{0}' gains a
    /// final period.
    /// </summary>
    protected internal LocalizedMessages2() {
      translations = new ConnectionProperties<string, string>();
      translations.I("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
      translations.I("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
      translations.I("Success: ({0} ms)", "Success: ({0} ms).");
      translations.I("NextPage: [{0}]", "NextPage: [{0}]. ");
      translations.I("Executed query: [{0}]", "Executed query: [{0}].");
      translations.I("Executing query: [{0}]", "Executing query: [{0}].");
      translations.I("Normalized query: [{0}]", "Normalized query: [{0}]");
      translations.I("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.");
      translations.I("Mode: [Schema Only]", " Mode: [Schema Only].");
      translations.I("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
      translations.I("Opened {0} connection. Version: {1}. Git: {2}.", "Opened {0} connection. Version: {1}.");
      translations.I("Edition: [{0}].", "Edition: [{0}].");
      translations.I("Connection String: {0}", "Connection String: {0}");
      translations.I("Executed  catalog query", "Executed catalog query,");
      translations.I("Executing catalog query", "Executing catalog query.");
      translations.I("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
      translations.I("Executing schema query: [{0}]", "Executing schema query: [{0}].");
      translations.I("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
      translations.I("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
      translations.I("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
      translations.I("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
      translations.I("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
      translations.I("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
      translations.I("Executed procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
      translations.I("Executing procedure schema query: [{0}]", "Executing procedure schema query: [{0}], ");
      translations.I("Executed procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
      translations.I("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
      translations.I("Executed procedure schema query: [{0}]", "Executed function schema query: [{0}], ");
      translations.I("Executing procedure schema query: [{0}]", "Executing function schema query: [{0}], ");
      translations.I("Executed procedure parameters schema query: [{0}]", "Executed function parameters schema query: [{0}]. ");
      translations.I("Executing procedure parameters schema query: [{0}]", "Executing function parameters schema query: [{0}],");
      translations.I("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
      translations.I("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
      translations.I("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
      translations.I("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
      translations.I("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
      translations.I("Args: [{0}].", "Args: [{0}].");
      translations.I("Error: {0}", "Error: {0}");
      translations.I("Cache failed: {0}", "Cache failed: {0}");
      translations.I("Warning: {0}", "Warning: {0}");
      translations.I("Invalid object name '{0}'", "Invalid object name '{0}'.");
      translations.I("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
      translations.I("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
      translations.I("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
      translations.I("Packet parsing error", "Packet parsing error");
      translations.I("Connection: PreLogin", "Connection: PreLogin");
      translations.I("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
      translations.I("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
      translations.I("Connection: Application Data", "Connection: Application Data");
      translations.I("Connection: Login", "Connection: Login");
      translations.I("SQL Batch: {0}", "SQL Batch: {0}");
      translations.I("System Query: {0}", "System query: {0}");
      translations.I("RPCBatch: {0}", "RPCBatch: {0}");
      translations.I("Parameter: {0}", "Parameter: {0}");
      translations.I("Parameter: {0} - {1}", "Parameter: {0} - {1}");
      translations.I("SMP Request Raw: ", "SMP Request Raw: ");
      translations.I("SMP Request: {0}", "SMP Request: {0}");
      translations.I("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
      translations.I("TDS Request Raw:", "TDS Request Raw: ");
      translations.I("TDS Request: {0}", "TDS Request: {0} ");
      translations.I("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
      translations.I("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
      translations.I("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
      translations.I("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
      translations.I("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
      translations.I("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
    }

    /// <summary>
    /// Returns the catalog text only when tag equals Messages.SupportedLanguage and the message is
    /// a known key; in every other case the message comes back unchanged.
    /// </summary>
    public string Translate(string tag, string message) {
      string result = message;
      if (tag.Equals(Messages.SupportedLanguage)) {
        string translation = translations.j(message);
        if (translation != null) {
          result = translation;
          return result;
        }
      }
      return result;
    }

    public static string Format(string message, params object[] args) {
      string fs = Messages.GetMessage(LocalizedMessages2.Instance, message, args);
      return fs;
    }

    static LocalizedMessages2() {
      Instance = new LocalizedMessages2();
    }
  }
}
