namespace QueryRewriting
{
	using System;
	using System.IO;
	using System.Xml.Serialization;
	using System.Transactions;
	
	/// <summary>
	/// Resolves, lists and runs scripts for a connection.
	/// </summary>
	internal class ScriptRepository
	{
		/// <summary>
		/// These are bit flags meant to be OR-ed; ResolvePath tests them by mask.
		/// </summary>
		public static readonly int FlagFileSystem = 1;
		public static readonly int FlagEmbedded = 2;
		public static readonly int FlagRepository = 4;
		
		public static readonly int FlagDefault = 1;
		
		private DatabaseSession session;
		private SapSchemaRegistry scriptManager;
		private ConnectionBase baseConnection;
		private Connection connection;
		
		private IQuerySource querySource;
		private string basePath;
		
		private IOutputSink logger;
		
		private string cachedScriptKey;
		private ScriptRecord cachedScript;
		
		private object syncRoot = new object();
		
		/// <summary>
		/// Constructs a new script repository.
		/// </summary>
		/// <param name="baseConnection">The connection.</param>
		/// <param name="querySource">The data access source.</param>
		public ScriptRepository(ConnectionBase baseConnection, IQuerySource querySource)
		{
			this.baseConnection = baseConnection;
			connection = baseConnection.GetSelf();
			this.querySource = querySource;
			logger = (connection == null) ? null : connection.GetClientIdentity();
		}
		
		/// <summary>
		/// Creates a request context for executing the specified request.
		/// </summary>
		/// <param name="request">The request to be executed.</param>
		/// <param name="result">A result to collect rows into, if any.</param>
		/// <returns>A request context.</returns>
		public RequestContext Execute(ScriptRequest request, RequestResult result)
		{
			RequestContext context = null;
			
			// Double-checked creation: only the thread that creates the session takes its first
			// context from N(); every other call uses U().
			if ((session) == null)
			{
				lock (syncRoot)
				{
					if ((session) == null)
					{
						session = CreateSession(connection);
						
						context = session.N();
						// Cleared at once after the first context is taken from the new session.
						session.H = null;
					}
				}
			}
			
			if (context == null) 
			{
				context = session.U();
			}
			
			RequestBuilder builder = ((IExecutionHost) context).t();
			builder.a.cws = true;
			builder.a.L = true;
			
			// PassBaseConnection chooses whether scripts see the outer connection or the one
			// returned by GetSelf.
			if (connection.GetBoolOptionOr(OptionKey.PassBaseConnection, false)) 
			{
				builder.b("connection", baseConnection);
			}
			else
			{
				builder.b("connection", connection);
			}
			
			builder.b("dataaccess", querySource);
			
			IOutputSink logSink = (connection == null) ? null : connection.GetClientIdentity();
			
			builder.b("logger", logSink);
			builder.b("apicalllimiter", connection.GetResultSink());
			builder.b("statestore", new StateStore(logSink));

			if ((request) != null) 
			{
				builder.b("statement", request.GetSource());
				
				ConnectionSource source = request.GetFileRef();
				
				// The query is cloned so that the script cannot change the command text the
				// request holds.
				ICommandText query = (source == null) ? null : ((ICommandText) source.q().Clone());
				
				builder.b("query", query);
				builder.b("parameters", request.GetParameters());
				builder.b("behavior", request.GetBehavior());
				// An empty query id is bound when there is no source, so the script never gets a
				// missing value.
				builder.b("queryid", (source == null) ? "" : source.V());
				
				ArgumentBinder.S(builder, new IProjectReader[]{ new ConnectionPropertyReader(GetConnection()), new QueryPropertyProvider(query, request.GetParameters(), request.GetBehavior()) });
			}
			
			if ((result) != null)
			{
				builder.AK(new RowListener(result));
			}
			
			// A request without options still gets a fresh FPS, so the HTTP method can always be
			// set.
			FPS options = ((request) == null) ? null : request.GetOptions();
			
			if ((options) == null)
			{
				options = new FPS();
			}
			if ((request) != null)
			{
				// Only values 0 to 4 set a method; Create uses -1, so those requests bind no HTTP
				// method.
				switch (request.GetHttpMethod())
				{
				case 0:
					options.b("@x-http-method", "GET");
					break;
				case 1:
					options.b("@x-http-method", "POST");
					break;
				case 2:
					options.b("@x-http-method", "MERGE");
					break;
				case 3:
					options.b("@x-http-method", "DELETE");
					break;
				case 4:
					options.b("@x-http-method", "GETDELETED");
					break;
				}
			}
			
			RequestOptionsBinder.F(builder, options);
			
			return context;
		}
		
		/// <summary>
		/// Retrieves the connection.
		/// </summary>
		/// <returns>The connection associated with this repository.</returns>
		public Connection GetConnection()
		{
			return connection;
		}
		
		/// <summary>
		/// Verifies that a script manager is registered for the schema of the
		/// connection associated with this repository.
		/// </summary>
		public void EnsureSchemaRegistered()
		{
			// Checks the same schema choice that GetScriptManager makes, but without caching
			// anything; it throws only when ValidateSchema is on, which is the default.
			if ((scriptManager) == null)
			{
				string schema;
				
				if (connection.GetBoolOption(OptionKey.UseDefaultSchema))
				{
					schema = "SAPERP";
				}
				else
				{
					schema = GetConnection().GetDefaultSchema();
					
					// An empty schema, or one matching CustomizedDefaultSchemaName, falls back to
					// the built-in "SAPERP" schema.
					if ((StringUtil2.CZ(schema) == true) || (StringUtil2.uQ(schema, GetConnection().GetSettingString("CustomizedDefaultSchemaName")) == true))
					{
						schema = "SAPERP";
					}
				}
				
				bool validate = baseConnection.GetBoolOptionOr(OptionKey.ValidateSchema, true);
				
				if ((validate) && (SapSchemaRegistry.ContainsSystem(schema) == false))
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "Script manager is not registered for schema '{0}'. Please check whether the schema is valid.", new Object[] {schema});
				}
			}
		}
		
		/// <summary>
		/// Retrieves the script manager for the connection associated with
		/// this repository.
		/// </summary>
		/// <returns>The script manager.</returns>
		public SapSchemaRegistry GetScriptManager()
		{
			// Double-checked lazy creation; the registry is created once per repository.
			if ((scriptManager) != null)
			{
				return scriptManager;
			}
			
			lock (syncRoot)
			{
				if ((scriptManager) == null)
				{
					string schema;
					
					if (connection.GetBoolOption(OptionKey.UseDefaultSchema))
					{
						schema = "SAPERP";
					}
					else
					{
						schema = GetConnection().GetDefaultSchema();
						
						if ((StringUtil2.CZ(schema) == true) || (StringUtil2.uQ(schema, GetConnection().GetSettingString("CustomizedDefaultSchemaName")) == true))
						{
							schema = "SAPERP";
						}
					}
					
					scriptManager = SapSchemaRegistry.ForSystem(schema);
				}
				
				return scriptManager;
			}
		}
		
		/// <summary>
		/// Retrieves the object information for the specified path.
		/// </summary>
		/// <param name="path">An object name or file path.</param>
		/// <returns>The object information, or null if not found.</returns>
		public ObjectInfo ResolveFile(string path)
		{
			return ResolvePath(path, FlagFileSystem | FlagEmbedded | FlagRepository);
		}
		
		public ObjectInfo ResolvePath(string path, int flags)
		{
			// An empty path resolves to null without logging.
			if (StringUtil2.CZ(path) == true)
			{
				return null;
			}
			
			ObjectInfo info = new ObjectInfo();
			
			try
			{
				// Path methods throw on illegal characters; any such failure is treated as not
				// found.
				string directory = System.IO.Path.GetDirectoryName(path);
				info.w = System.IO.Path.GetFileName(path);
				
				if (System.IO.Path.IsPathRooted(path))
				{
					info.M = directory;
				}
				else
				{
					// Relative paths are combined with the base path taken from the schema name.
					info.M = StringUtil2.V(GetBasePath(), directory, false);
				}
			}
			catch (System.Exception)
			{
				return null;
			}
			
			// Search order is key store, then file system, then embedded schemas; the first hit
			// wins even if the same name exists further down.
			if ((flags & FlagRepository) > 0) 
			{
				IKeyProvider keys = this.connection.GetContext();
				
				if (keys != null) 
				{
					try 
					{
						string text = keys.GetKey(info.w);
						
						if (StringUtil2.CZ(text) == false) 
						{
							// Stored script text has no directory.
							info.M = null;
							info.g = FlagRepository;
							info.y = text;

							return info;
						}
					} 
					catch (System.Exception ex) 
					{
						// A key store failure is only logged and the search goes on to the other
						// sources.
						if ((logger) != null) 
						{
							logger.Log(5, LogCategory.MetaSchema.ChainValue("Engine"), LogMessages.Format("Warning: {0}", new object[] { StringUtil2.xq(ex) }), new object[0]);
						}
					}
				}
			}
			
			if ((flags & FlagFileSystem) > 0) 
			{
				INameBuilder names = this.connection.GetViewManager();
				
				try 
				{
					// When a view manager is present it replaces the disk lookup, and the disk is
					// never checked.
					if (names != null) 
					{
						string text = names.Quote(info.w, false);
						
						if (StringUtil2.CZ(text) == false) 
						{
							info.L = null;
							info.y = text;
							info.g = FlagFileSystem;
							
							return info;
						}
					}
					else
					{
						string fullPath = StringUtil2.X(info.M, info.w);

						if (StringUtil2.D(fullPath) == true) 
						{
							info.L = fullPath;
							info.y = null;
							info.g = FlagFileSystem;
							
							return info;
						}
					}
				} 
				catch (System.Exception ex) 
				{
					if ((logger) != null) 
					{
						logger.Log(5, LogCategory.MetaSchema.ChainValue("Engine"), LogMessages.Format("Warning: {0}", new object[] { StringUtil2.xq(ex) }), new object[0]);
					}
				}
			}
			
			if ((flags & FlagEmbedded) > 0) 
			{
				// Throws when validation is on and the schema is not registered, rather than
				// returning null.
				EnsureSchemaRegistered();
				
				SapSchemaRegistry registry = GetScriptManager();
				
				string text = registry.GetSchemaFile(info.w);
				
				if (StringUtil2.CZ(text) == false) 
				{
					info.L = null;
					info.y = text;
					info.g = FlagEmbedded;

					return info;
				}
			}
			
			// Reached only when no enabled source matched; it logs and returns null.
			if ((logger) != null) 
			{
				string name;
				
				try 
				{
					name = StringUtil2.J(info.w);
				} 
				catch (System.IO.IOException) 
				{
					name = info.w;
				}
				
				logger.Log(5, LogCategory.MetaSchema.ChainValue("Engine"), LogMessages.Format("Invalid object name '{0}'", new object[] { name }), new object[0]);
			}
			
			return null;
		}
		
		/// <summary>
		/// Retrieves all available script and repository objects.
		/// </summary>
		/// <returns>A list of all available script and repository objects.</returns>
		public ResultList<ResultRow> ListAll()
		{
			return ListObjects(FlagFileSystem | FlagEmbedded | FlagRepository);
		}
		
		public ResultList<ResultRow> ListObjects(int flags)
		{
			ResultBuilder<ResultRow> rows = new ResultBuilder<ResultRow>();
			
			// Rows are keyed by file name, so a name found in several sources is added once per
			// source unless rows.I merges them.
			if ((flags & FlagRepository) != 0) 
			{
				IKeyProvider keys = (this.connection.GetContext());
				
				if (keys != null) 
				{
					foreach (string name in keys.GetKeys())
					{
						if (IsScriptFile(name) == true)
						{
							ResultRow row = RowFactory.CreateRow();
							row.sf("rsb:fullpath", null);
							row.sf("rsb:filename", name);

							rows.I(name, row);
						}
					}
				}
			}
			
			if ((flags & FlagFileSystem) != 0) 
			{
				string directoryPath = null;
				
				INameBuilder names = (this.connection.GetViewManager());

				// When a view manager is present, directoryPath stays null and the disk scan below
				// is skipped.
				if (names != null) 
				{
					foreach (string name in names.GetSegments())
					{
						if (IsScriptFile(name) == true)
						{
							ResultRow row = RowFactory.CreateRow();
							row.sf("rsb:fullpath", null);
							row.sf("rsb:filename", name);

							rows.I(name, row);
						}
					}
				}
				else 
				{
					string schema = this.connection.GetDefaultSchema();
					
					if (StringUtil2.CZ(schema) == false)
					{
						directoryPath = (StringUtil2.CK(this.connection.GetSchemaName()));
					}
					else
					{
						directoryPath = (StringUtil2.CK(this.connection.GetLocation()));
					}
				}
				
				if (StringUtil2.CZ(directoryPath) == false)
				{
					System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(directoryPath);
					
					if (directory.Exists == true)
					{
						System.IO.FileInfo[] files = directory.GetFiles("*.*");
						
						for (int index = 0; index < files.Length; index++)
						{
							System.IO.FileInfo file = files[index];
							
							string fileName = file.Name;
							
							if (IsScriptFile(fileName) == true) 
							{
								ResultRow row = RowFactory.CreateRow();
								row.sf("rsb:fullpath", file.FullName);
								row.sf("rsb:filename", fileName);

								rows.I(fileName, row);
							}
						}
					}
				}
			}
			
			if ((flags & FlagEmbedded) != 0) 
			{
				// ExcludeEmbeddedSchemas hides built-in schemas from the listing only; ResolvePath
				// still finds them.
				if (this.connection.GetSettingBool("ExcludeEmbeddedSchemas", false) == false)
				{
					SapSchemaRegistry registry = GetScriptManager();
					
					string[] schemaFiles = registry.GetSchemaFileContents();

					for (int index = 0; index < schemaFiles.Length; index++)
					{
						string name = schemaFiles[index];

						if (IsScriptFile(name) == true) 
						{
							ResultRow row = RowFactory.CreateRow();
							row.sf("rsb:fullpath", null);
							row.sf("rsb:filename", name);

							rows.I(name, row);
						}
					}
				}
			}
			
			return rows.R();
		}
		
		public ResultList<ResultRow> FetchResults(ObjectInfo info)
		{
			FPS options = new FPS();
			// The "@info" option asks the script for its description rows rather than running it
			// normally.
			options.b("@info", "1");
			
			RequestResult result = new RequestResult();
			
			RequestContext context = Execute(ScriptRequest.Create(null, options), result);
			ApplyFile(context, info);
			
			ResultList<ResultRow> rows = result.p();
			
			return rows;
		}
		
		/// <summary>
		/// Runs the specified script file or stored script text in the request context.
		/// </summary>
		/// <param name="context">The request context.</param>
		/// <param name="info">The object information of the script.</param>
		public void ApplyFile(RequestContext context, ObjectInfo info)
		{
			// With no stored text the script is run from its file path in L.
			if (StringUtil2.CZ(info.y) == true)
			{
				context.az(info.L);
			}
			else
			{
				RequestBuilder builder = ((IExecutionHost) context).t();
				
				ScriptRecord script = null;
				
				try
				{
					// A single cached script is kept per repository; it is taken out under the
					// lock so that two threads never share one instance.
					lock (syncRoot) 
					{
						if ((cachedScriptKey != null) && (cachedScriptKey.Equals(info.y) == true))
						{
							script = cachedScript;
							
							cachedScript = null;
							cachedScriptKey = null;
						}
					}
					
					if ((script) == null)
					{
						ScriptRecord parsed = new ScriptRecord((string) null);
						parsed.b(info.M, info.w, info.y, null, null);
						script = parsed;
					}

					script.Bg(builder);
				}
				finally
				{
					lock (syncRoot)
					{
						// The script is put back for reuse only if no other thread cached one
						// meanwhile, and this happens even when Bg throws.
						if ((cachedScript) == null)
						{
							if ((script) != null)
							{
								cachedScript = script;
								cachedScriptKey = info.y;
							}
							else
							{
								cachedScript = null;
								cachedScriptKey = null;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Runs the specified source in the request context.
		/// </summary>
		/// <param name="context">The request context.</param>
		/// <param name="source">The source to run.</param>
		public void AttachSource(RequestContext context, IKeyProvider2 source)
		{
			context.az(source);
		}
		
		/// <summary>
		/// Binds the options and runs the specified script in the request context.
		/// </summary>
		/// <param name="context">The request context.</param>
		/// <param name="info">The object information of the script.</param>
		/// <param name="options">The options to bind, if any.</param>
		public void ApplyFileWithOptions(RequestContext context, ObjectInfo info, FPS options)
		{
			if ((options) != null)
			{
				RequestOptionsBinder.F(((IExecutionHost) context).t(), options);
			}
			
			ApplyFile(context, info);
		}
		
		/// <summary>
		/// Binds the options and runs the specified source in the request context.
		/// </summary>
		/// <param name="context">The request context.</param>
		/// <param name="source">The source to run.</param>
		/// <param name="options">The options to bind, if any.</param>
		public void AttachSourceWithOptions(RequestContext context, IKeyProvider2 source, FPS options)
		{
			if ((options) != null)
			{
				RequestOptionsBinder.F(((IExecutionHost) context).t(), options);
			}
			
			AttachSource(context, source);
		}
		
		/// <summary>
		/// Creates a command that reads the results of the specified script.
		/// </summary>
		/// <param name="context">The request context.</param>
		/// <param name="info">The object information of the script.</param>
		/// <param name="options">The options to use.</param>
		/// <param name="listener">The event listener to use.</param>
		/// <returns>A command instance.</returns>
		internal DataCommand CreateReader(RequestContext context, ObjectInfo info, FPS options, IEventSink2 listener)
		{
			IExecutionHost host = ((IExecutionHost) context);
			DataCommand command;
			
			// A file-based script is loaded by c() from its path; a text-based script gets its
			// directory, name and text through b().
			if (StringUtil2.CZ(info.y) == true)
			{
				ScriptRecord script = new ScriptRecord(info.L);
				script.c();

				command = DataCommand.D(host, script, null, options, listener, true);
			}
			else
			{
				ScriptRecord script = new ScriptRecord((string) null);
				script.b(info.M, info.w, info.y, null, null);

				command = DataCommand.D(host, script, null, options, listener, true);
			}
			
			return command;
		}
		
		/// <summary>
		/// Creates a command that reads the results of the specified source.
		/// </summary>
		/// <param name="context">The request context.</param>
		/// <param name="source">The source to run.</param>
		/// <param name="options">The options to use.</param>
		/// <param name="listener">The event listener to use.</param>
		/// <returns>A command instance.</returns>
		internal DataCommand CreateReaderFromSource(RequestContext context, IKeyProvider2 source, FPS options, IEventSink2 listener)
		{
			return DataCommand.D((IExecutionHost) context, source, null, options, listener, true);
		}
		
		internal ScriptRecord CreateLoader(ObjectInfo info)
		{
			ScriptRecord script = null;
			
			if ((info) != null)
			{
				// Text wins over path; with neither set, or with a null info, the result is null.
				if ((info.y) != null)
				{
					script = new ScriptRecord((string) null);
					script.b(info.M, info.w, info.y, null, null);

					return script;
				}
				else if ((info.L) != null) 
				{
					script = new ScriptRecord(info.L);
					script.c();
				}
			}

			return script;
		}

		private string GetBasePath()
		{
			// Computed once and cached; a later change to the schema name is not seen.
			if ((basePath) == null)
			{
				basePath = (StringUtil2.gf(connection.GetSchemaName(), false));
			}
			
			return basePath;
		}
		
		/// <summary>
		/// Determines whether the specified name is a script file.
		/// </summary>
		/// <param name="name">The file name.</param>
		/// <returns>True if the name is a script file.</returns>
		private static bool IsScriptFile(string name)
		{
			// Only names ending in .rsd or .rsb, compared without case, count as scripts, unless
			// TypeMapper.Y excludes the name.
			if ((StringUtil2.UB(name, ".rsd", true) == false) && (StringUtil2.UB(name, ".rsb", true) == false))
			{
				return false;
			}
			
			if (TypeMapper.Y(name))
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Creates the database session for the specified connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns>A database session.</returns>
		private static DatabaseSession CreateSession(Connection connection)
		{
			string[] flags = connection.GetStringArrayOption(OptionKey.DebugFlags);
			
			if (flags != null)
			{
				foreach (string flag in flags)
				{
					// Debug flags are matched exactly and with case; unknown flags are ignored.
					if (flag.Equals("ITERATOR_SHALLOW_CLONE_RESULTS"))
					{
						ErrorReporter.A(40, false);
					}
					else if (flag.Equals("COMPLEX_RSBSCRIPT"))
					{
						ErrorReporter.A(41, false);
					}
				}
			}

			string binPath = null;
			
			// Any failure while probing for DLLs leaves binPath null instead of failing the
			// session.
			try
			{
				string location = StringUtil2.CK(connection.GetLocation());
				
				if (StringUtil2.CZ(location) == false)
				{
					string binDirectory = StringUtil2.X(location, "bin");
					
					// DLLs in the location itself take precedence over a "bin" subfolder.
					if (StringUtil2.m(location, "*.dll").Length != 0) // Finds DLLs right below the top directory
					{
						binPath = location;
					}
					else if ((StringUtil2.CN(binDirectory) == true) && (StringUtil2.m(binDirectory, "*.dll").Length != 0)) // Finds DLLs in the "bin" directory
					{
						binPath = binDirectory;
					}
				}
			}
			catch (System.Exception)
			{
			}
			
			System.Type resolverType = (System.Type) connection.GetOption(OptionKey.TypeResolverType);
			
			ITypeResolver resolver;
			
			if (resolverType != (System.Type) null)
			{
				try
				{
					resolver = ((ITypeResolver) System.Activator.CreateInstance(resolverType));
				}
				catch (System.Exception ex)
				{
					// A custom resolver type that cannot be created, for example one without a
					// public parameterless constructor, fails the session with InvalidOperation.
					throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.InvalidOperation);
				}
			}
			else
			{
				resolver = CreateTypeResolver();
			}
			
			if ((resolver) is IHandleProvider)
			{
				((IHandleProvider) resolver).SetHandle(connection);
			}
			
			DatabaseSession session = new DatabaseSession(null, binPath, resolver, 8);
			
			return session;
		}
		
		/// <summary>
		/// Retrieves the default type resolver.
		/// </summary>
		/// <returns>The type resolver.</returns>
		private static ITypeResolver CreateTypeResolver()
		{
			ITypeResolver resolver = CoreOperationTypes.GetInstance();

			return resolver;
		}
	}
}
