using System;
using System.Collections;

namespace QueryEngine {
  /// <summary>
  /// Ties one connection and data provider to lazily built script machinery; clientFactory,
  /// scriptCatalog and the one-entry writer cache are shared across calls and guarded by syncRoot.
  /// </summary>
  internal class DataSourceSession {
    private ClientFactory clientFactory;
    private ScriptCatalog scriptCatalog;
    private IConnectionSettings settings;
    private DataConnection connection;
    private BaseProvider provider;
    private string baseDirectory;
    private ILogSink logger;
    private string cachedSource;
    private SchemaRowWriter cachedWriter;
    private object syncRoot = new object();

    public DataSourceSession(IConnectionSettings settings, BaseProvider provider) {
      this.settings = settings;
      connection = settings.Ko();
      this.provider = provider;
      logger = connection == null ? null : connection.HQ();
    }

    /// <summary>
    /// Builds a request context and loads it with the named values scripts read: connection,
    /// dataaccess, logger, statestore and, when a request is given, its statement, query,
    /// parameters and behavior. Both request and items may be null.
    /// </summary>
    public RequestContext2 Execute(CommandRequest request, ItemCollection items) {
      RequestContext2 context = null;
      // Double-checked creation: only the thread that builds the factory takes its first context
      // from n(); every other call, and later calls, get one from C().
      if (clientFactory == null) {
        lock (syncRoot) {
          if (clientFactory == null) {
            clientFactory = CreateClientFactory(connection);
            context = clientFactory.n();
            // Cleared right after the first context is taken, so later contexts are not built from
            // it.
            clientFactory.A = null;
          }
        }
      }
      if (context == null) {
        context = clientFactory.C();
      }
      RequestContext3 state = ((FeedQueryContext)(object)context).q();
      state.o.p = true;
      state.o.fsv = true;
      // Scripts see either the raw settings object or the connection built from it, chosen by
      // UseConnectionSettings; both go under the same "connection" name.
      if (connection.Gy(SettingKey.UseConnectionSettings, false)) {
        state.J("connection", settings);
      } else {
        state.J("connection", connection);
      }
      state.J("dataaccess", provider);
      ILogSink sessionLogger = connection == null ? null : connection.HQ();
      state.J("logger", sessionLogger);
      // Each request gets its own state store, so values cached by one request are not seen by the
      // next.
      state.J("statestore", new SynchronizedCache(sessionLogger));
      if (request != null) {
        state.J("statement", request.GetStatement());
        SessionContext query = request.GetQuery();
        SqlText sql = query == null ? null : (SqlText)query.GetSession().bm();
        state.J("query", sql);
        state.J("parameters", request.GetParameters());
        state.J("behavior", request.GetBehavior());
        // An empty string rather than null when there is no query, so scripts reading queryid
        // always get a string.
        state.J("queryid", (object)(query == null ? "" : query.GetName()));
        // Order matters when lookups are tried in sequence: connection values come before the SQL
        // text and parameters.
        ath[] sources = new ath[2];
        sources[0] = new atz(GetContext());
        sources[1] = new aix(sql, request.GetParameters(), request.GetBehavior());
        SpecialValues.J(state, sources);
      }
      if (items != null) {
        state.bh(new ResultListener(items));
      }
      HeaderCollection attributes = request == null ? null : request.GetAttributes();
      if (attributes == null) {
        attributes = new HeaderCollection();
      }
      // Kinds 0 to 4 map to an HTTP-method hint; any other kind, such as the -1 set by
      // CommandRequest.Create, adds none and leaves any existing hint as it is.
      if (request != null) {
        switch (request.GetKind()) {
          case 0:
            attributes.C("@x-http-method", "GET");
            break;
          case 1:
            attributes.C("@x-http-method", "POST");
            break;
          case 2:
            attributes.C("@x-http-method", "MERGE");
            break;
          case 3:
            attributes.C("@x-http-method", "DELETE");
            break;
          case 4:
            attributes.C("@x-http-method", "GETDELETED");
            break;
        }
      }
      // Attributes are applied last, so an "@x-http-method" from the kind replaces one the caller
      // passed in the attributes.
      ParameterMapper.a(state, (IDictionary)attributes);
      return context;
    }

    public DataConnection GetContext() {
      return connection;
    }

    /// <summary>
    /// Returns the script catalog, picked once per session; "Gmail" is the fallback when the
    /// default is forced, no provider name is set, or the name equals the value ColumnBinder.xM
    /// reports.
    /// </summary>
    public ScriptCatalog GetProvider() {
      if (scriptCatalog != null) {
        return scriptCatalog;
      }
      lock (syncRoot) {
        if (scriptCatalog == null) {
          string providerName;
          if (connection.xw(SettingKey.UseDefaultProvider)) {
            providerName = "Gmail";
          } else {
            providerName = GetContext().Hw();
            if (StringUtil.yv(providerName) || StringUtil.Qn(providerName, ColumnBinder.xM((AdapterOptions)connection))) {
              providerName = "Gmail";
            }
          }
          scriptCatalog = ScriptCatalog.ForProvider(providerName);
        }
        return scriptCatalog;
      }
    }

    public SourceLocation ResolveFile(string path) {
      return ResolveLocation(path, FileFlag | ProviderFlag | EngineFlag);
    }

    /// <summary>
    /// Looks a script up in a fixed order whatever the flag order: engine schema provider, then
    /// file store or disk, then the built-in catalog. The first non-empty hit wins; null means bad
    /// path or not found.
    /// </summary>
    public SourceLocation ResolveLocation(string path, int flags) {
      if (StringUtil.yv(path)) {
        return null;
      }
      SourceLocation location = new SourceLocation();
      try {
        // Path methods throw on invalid path characters; that case is treated as not found.
        string directory = System.IO.Path.GetDirectoryName(path);
        location.FileName = System.IO.Path.GetFileName(path);
        if (System.IO.Path.IsPathRooted(path)) {
          location.Directory = directory;
        } else {
          // Relative paths resolve against the session base directory, which is computed once.
          location.Directory = StringUtil.M(GetBaseDirectory(), directory, false);
        }
      } catch (Exception) {
        return null;
      }

      if ((flags & EngineFlag) > 0) {
        ISchemaProvider schemaProvider = connection.sa();
        if (schemaProvider != null) {
          try {
            string source = schemaProvider.se(location.FileName);
            if (!StringUtil.yv(source)) {
              // Directory is cleared because engine-supplied text has no location on disk.
              location.Directory = null;
              location.Origin = EngineFlag;
              location.Source = source;
              return location;
            }
          } catch (Exception ex) {
            if (logger != null) {
              logger.LogDetail(5, "[ |Q-Id]\t[META|Schema] Engine ", LogFormat.k("Warning: {0}", new object[] { StringUtil.vb(ex) }), "META", "Schema");
            }
            // An engine failure ends the lookup at once and does not fall through to files or the
            // catalog, unlike a file failure.
            return null;
          }
        }
      }

      if ((flags & FileFlag) > 0) {
        FlD files = connection.sy();
        try {
          if (files != null) {
            string source = files.IF(location.FileName, false);
            if (!StringUtil.yv(source)) {
              location.Content = null;
              location.Source = source;
              location.Origin = FileFlag;
              return location;
            }
          } else {
            string filePath = StringUtil.R(location.Directory, location.FileName);
            if (StringUtil.cc(filePath)) {
              location.Content = filePath;
              location.Source = null;
              location.Origin = FileFlag;
              return location;
            }
          }
        } catch (Exception ex) {
          if (logger != null) {
            logger.LogDetail(5, "[ |Q-Id]\t[META|Schema] Engine ", LogFormat.k("Warning: {0}", new object[] { StringUtil.vb(ex) }), "META", "Schema");
          }
        }
      }

      if ((flags & ProviderFlag) > 0) {
        ScriptCatalog catalog = GetProvider();
        string source = catalog.GetScript(location.FileName);
        if (!StringUtil.yv(source)) {
          location.Content = null;
          location.Source = source;
          location.Origin = ProviderFlag;
          return location;
        }
      }

      if (logger != null) {
        string logName;
        try {
          logName = StringUtil.cG(location.FileName);
        } catch (System.IO.IOException) {
          logName = location.FileName;
        }
        logger.LogDetail(5, "[ |Q-Id]\t[META|Schema] Engine ", LogFormat.k("Invalid object name '{0}'", new object[] { logName }), "META", "Schema");
      }
      return null;
    }

    /// <summary>
    /// Lists .rsd and .rsb schema names from every source. AddUnique keeps the first entry per
    /// name, so the engine provider beats the file store, which beats the folder, which beats the
    /// built-in scripts.
    /// </summary>
    public TypedList<ColumnSpec2> EnumerateSchemas() {
      UniqueKeyCollection<ColumnSpec2> schemas = new UniqueKeyCollection<ColumnSpec2>();
      ISchemaProvider schemaProvider = connection.sa();
      ColumnSpec2 entry;
      if (schemaProvider != null) {
        TypedList<string> names = schemaProvider.xI();
        using (Cursor2<string> cursor = names.CreateEnumerator()) {
          while (cursor.MoveNext()) {
            string name = cursor.Current;
            if (IsSchemaFile(name)) {
              entry = SchemaFactory.CreateReader();
              entry.HU("rsb:fullpath", (string)null);
              entry.HU("rsb:filename", name);
              schemas.AddUnique(name, entry);
            }
          }
        }
      }

      string schemaDirectory = null;
      FlD files = connection.sy();
      if (files != null) {
        using (Cursor2<string> cursor = files.xT().CreateEnumerator()) {
          while (cursor.MoveNext()) {
            string name = cursor.Current;
            if (IsSchemaFile(name)) {
              entry = SchemaFactory.CreateReader();
              entry.HU("rsb:fullpath", (string)null);
              entry.HU("rsb:filename", name);
              schemas.AddUnique(name, entry);
            }
          }
        }
      } else {
        // With no file store, the folder is taken from sm() when sk() is set, otherwise from sX().
        string resourceUri = connection.sk();
        if (!StringUtil.yv(resourceUri)) {
          schemaDirectory = StringUtil.cO(connection.sm());
        } else {
          schemaDirectory = StringUtil.cO(connection.sX());
        }
      }

      if (!StringUtil.yv(schemaDirectory)) {
        System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(schemaDirectory);
        if (directory.Exists) {
          foreach (System.IO.FileInfo file in directory.GetFiles("*.*")) {
            string name = file.Name;
            if (IsSchemaFile(name)) {
              entry = SchemaFactory.CreateReader();
              // Only entries found on disk carry a full path; all others store null.
              entry.HU("rsb:fullpath", file.FullName);
              entry.HU("rsb:filename", name);
              schemas.AddUnique(name, entry);
            }
          }
        }
      }

      // Built-in scripts are listed unless ExcludeEmbeddedSchemas is set.
      if (!connection.Vz("ExcludeEmbeddedSchemas", false)) {
        ScriptCatalog catalog = GetProvider();
        foreach (string name in catalog.GetScriptNames()) {
          if (IsSchemaFile(name)) {
            entry = SchemaFactory.CreateReader();
            entry.HU("rsb:fullpath", (string)null);
            entry.HU("rsb:filename", name);
            schemas.AddUnique(name, entry);
          }
        }
      }

      return schemas.GetValues();
    }

    public TypedList<ColumnSpec2> LoadSource(SourceLocation location) {
      HeaderCollection attributes = new HeaderCollection();
      attributes.C("@info", "1");
      ItemCollection items = new ItemCollection();
      RequestContext2 context = Execute(CommandRequest.Create(null, attributes), items);
      ApplySource(context, location);
      return items.TakeItems();
    }

    /// <summary>
    /// Keeps one parsed writer for the last Source text. Taking it from the cache empties the
    /// cache, so two threads never share a writer at once.
    /// </summary>
    public void ApplySource(RequestContext2 context, SourceLocation location) {
      if (StringUtil.yv(location.Source)) {
        // No Source text: Content is a path handed to the context unchanged.
        context.eT(location.Content);
        return;
      }
      RequestContext3 state = ((FeedQueryContext)(object)context).q();
      SchemaRowWriter writer = null;
      try {
        lock (syncRoot) {
          if (cachedSource != null && cachedSource.Equals(location.Source)) {
            writer = cachedWriter;
            cachedWriter = null;
            cachedSource = null;
          }
        }
        if (writer == null) {
          SchemaRowWriter parsed = new SchemaRowWriter((string)null);
          parsed.n(location.Directory, location.FileName, location.Source, (string)null, (string)null);
          writer = parsed;
        }
        writer.eH(state);
      } finally {
        lock (syncRoot) {
          // Puts the writer back only if no other thread filled the cache first; it is returned
          // even when eH threw.
          if (cachedWriter == null) {
            if (writer != null) {
              cachedWriter = writer;
              cachedSource = location.Source;
            } else {
              cachedWriter = null;
              cachedSource = null;
            }
          }
        }
      }
    }

    public void ApplyContent(RequestContext2 context, ICommand command) {
      context.eT(command);
    }

    public void ApplySourceOptions(RequestContext2 context, SourceLocation location, HeaderCollection attributes) {
      if (attributes != null) {
        ParameterMapper.a(((FeedQueryContext)(object)context).q(), (IDictionary)attributes);
      }
      ApplySource(context, location);
    }

    public void ApplyFennoNixptions(RequestContext2 context, ICommand command, HeaderCollection attributes) {
      if (attributes != null) {
        ParameterMapper.a(((FeedQueryContext)(object)context).q(), (IDictionary)attributes);
      }
      ApplyContent(context, command);
    }

    /// <summary>
    /// Unlike ApplySource, this always parses a fresh writer, because the iterator keeps using it
    /// after this returns.
    /// </summary>
    internal OperationIterator CreateSourceExecution(RequestContext2 context, SourceLocation location, HeaderCollection attributes, INotifier notifier) {
      FeedQueryContext query = (FeedQueryContext)(object)context;
      SchemaRowWriter writer;
      if (StringUtil.yv(location.Source)) {
        writer = new SchemaRowWriter(location.Content);
        writer.v();
      } else {
        writer = new SchemaRowWriter((string)null);
        writer.n(location.Directory, location.FileName, location.Source, (string)null, (string)null);
      }
      return OperationIterator.Create(query, writer, (ColumnSpec2)null, attributes, notifier, true);
    }

    internal OperationIterator CreateContentExecution(RequestContext2 context, ICommand command, HeaderCollection attributes, INotifier notifier) {
      return OperationIterator.Create((FeedQueryContext)(object)context, command, (ColumnSpec2)null, attributes, notifier, true);
    }

    /// <summary>
    /// Source text wins over a Content path; null when the location is null or has neither.
    /// </summary>
    internal SchemaRowWriter CreateLoader(SourceLocation location) {
      if (location == null) {
        return null;
      }
      SchemaRowWriter writer;
      if (location.Source != null) {
        writer = new SchemaRowWriter((string)null);
        writer.n(location.Directory, location.FileName, location.Source, (string)null, (string)null);
        return writer;
      }
      if (location.Content != null) {
        writer = new SchemaRowWriter(location.Content);
        writer.v();
        return writer;
      }
      return null;
    }

    private string GetBaseDirectory() {
      if (baseDirectory == null) {
        baseDirectory = StringUtil.Hj(connection.sm(), false);
      }
      return baseDirectory;
    }

    /// <summary>
    /// Matches .rsd or .rsb ignoring case, leaving out names SchemaHelper marks as system objects.
    /// </summary>
    private static bool IsSchemaFile(string name) {
      if (!(StringUtil.Fj(name, ".rsd", true) || StringUtil.Fj(name, ".rsb", true))) {
        return false;
      }
      return !SchemaHelper.IsSystemObject(name);
    }

    /// <summary>
    /// Each recognised engine option clears a global FeatureFlags switch, which affects every
    /// session in the process.
    /// </summary>
    private static ClientFactory CreateClientFactory(DataConnection connection) {
      string[] options = connection.xD(SettingKey.EngineOptions);
      if (options != null) {
        foreach (string option in options) {
          if (option.Equals("ITERATOR_SHALLOW_CLONE_RESULTS")) {
            FeatureFlags.E(40, false);
          } else if (option.Equals("COMPLEX_RSBSCRIPT")) {
            FeatureFlags.E(41, false);
          }
        }
      }

      // Extension assemblies are looked for in the schema folder first, then in its bin subfolder;
      // any failure leaves the path null and is ignored.
      string assemblyDirectory = null;
      try {
        string directory = StringUtil.cO(connection.sX());
        if (!StringUtil.yv(directory)) {
          string binDirectory = StringUtil.R(directory, "bin");
          if (StringUtil.Z(directory, "*.dll").Length != 0) {
            assemblyDirectory = directory;
          } else if (StringUtil.cf(binDirectory) && StringUtil.Z(binDirectory, "*.dll").Length != 0) {
            assemblyDirectory = binDirectory;
          }
        }
      } catch (Exception) {
      }

      Type loaderType = (Type)connection.HD(SettingKey.SchemaProviderType);
      FlB loader;
      if (loaderType != null) {
        try {
          loader = (FlB)Activator.CreateInstance(loaderType);
        } catch (Exception ex) {
          // A configured loader type that cannot be created is fatal, not replaced by the default
          // loader.
          throw new SinkException("", StringUtil.vb(ex), ex);
        }
      } else {
        loader = CreateDefaultLoader();
      }
      if ((object)loader is IContextHolder) {
        ((IContextHolder)(object)loader).SetContext(connection);
      }
      return new ClientFactory((string)null, assemblyDirectory, loader, 8);
    }

    private static FlB CreateDefaultLoader() {
      return Flw.C();
    }

    /// <summary>
    /// Bit values combined in ResolveLocation's flags and stored in SourceLocation.Origin.
    /// </summary>
    public static readonly int FileFlag = 1;
    public static readonly int ProviderFlag = 2;
    public static readonly int EngineFlag = 4;
    public static readonly int BaseFlag = 1;
  }
}
