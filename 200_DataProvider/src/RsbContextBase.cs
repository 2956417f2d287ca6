/*
 * Executes queries by running schema scripts through one ScriptContext per instance, created on
 * first use, and turns their output into result sets. A request is turned into script parameters
 * (BuildParameters, AddParameter). A page reader is chosen from connection settings
 * (CreateDbCommand, CreateReaderFor, CreateStreamer). A result set is then assembled from that
 * reader's pages and schema rows (CreateExecutor). Calls on an instance that has a parent builder
 * ask the parent first and fall back to local behaviour. The metadata cache, schema lock,
 * ignored-type list and script context are built on first use and then reused, so later changes to
 * connection options are not seen by them.
 */
using System;
using System.Data.Common;

namespace DataProvider
{
	/// <summary>
	/// Base class for script based statement builder contexts
	/// </summary>
	internal abstract class RsbContextBase : IStatementBuilder, IConnectionHandler
	{

		/// <summary>
		/// Created by the first GetStorage call and reused afterwards.
		/// </summary>
		private S3MetadataCache metadataCache = null;
		/// <summary>
		/// Optional outer builder; when non-null, CreateTableHandle, BeginScope and Attach try it
		/// before falling back to local behaviour.
		/// </summary>
		protected internal IStatementBuilder parent;
		protected internal IDatabaseEx connectionSettings;
		protected internal ConnectionContext activeConnection;
		/// <summary>
		/// Read once in the constructor, with Int32.MaxValue passed as the default to GetIntValue.
		/// </summary>
		protected internal int defaultLongVarCharSize;
		/// <summary>
		/// Filled by GetSchemaLock on its first call with either the shared DefaultLock or a lock
		/// named after the FileLockLocation option.
		/// </summary>
		internal SyncLock schemaLock;
		/// <summary>
		/// Lower-cased entries of the ignoretypes option, parsed once by FilterIgnoredType; an
		/// empty list means no type is filtered.
		/// </summary>
		private RecordList2<string> ignoredTypes = null;
		/// <summary>
		/// Created by GetSchemaReader on first use; every script run in this class goes through it.
		/// </summary>
		private ScriptContext scriptContext = null;

		public abstract bool IsRoot ();
		public abstract void SetAutoCommit (bool autoCommit);
		public abstract void BeginTransaction ();
		public abstract void Commit ();
		public abstract void Rollback ();
		public abstract int GetTransactionDepth ();
		public abstract void SetTimeout (int timeout);
		public abstract void Reset3 ();
		public abstract ProviderEntry[] GetDatabases ();
		public abstract FieldGroup[] GetSchemas (string catalog);
		public abstract ColumnKey[] GetTables (string catalog, string schema, string table, string[] tableTypes);
		public abstract ConnectionSettings5[] GetColumns (string catalog, string schema, string table, string column);
		public abstract ConnectionDescriptor[] GetIndexes (string catalog, string schema, string table);
		public abstract ColumnDescriptor3[] GetProcedures (string catalog, string schema, string procedure, int options);
		public abstract ParameterDescriptor[] GetKeys (string catalog, string schema, string table);
		public abstract SchemaEntry[] GetSequences (string catalog, string schema, string table);
		public abstract ColumnInfo2[] GetConstraints (string catalog, string schema, string table);
		public abstract SchemaEntry[] GetTriggers (string catalog, string schema, string table);
		public abstract ColumnInfo2[] GetUniqueKeys (string catalog, string schema, string table);
		public abstract ResultSet CreateTable (EvdeFenStatement statement, TypedValueList values, int options);
		public abstract void Open ();
		public abstract void Initialize ();
		public abstract void Close ();

		/// <summary>
		/// The active connection starts as the settings' owner connection and can later be replaced
		/// by SetSchemaProvider; the other values are read once here.
		/// </summary>
		protected internal RsbContextBase (IDatabaseEx settings, IStatementBuilder parentBuilder) : base()
		{
			this.connectionSettings = settings;
			this.activeConnection = settings.GetOwnerConnection ();
			this.defaultLongVarCharSize = settings.GetIntValue("defaultlongvarcharcolumnsize", Int32.MaxValue);
			this.parent = parentBuilder;
		}

		public virtual void SetSchemaProvider (IDatabase database) {
			// The cast requires a ConnectionContext, and any other IDatabase throws
			// InvalidCastException. Members already cached from the previous connection are kept.
			this.activeConnection = (ConnectionContext) database;
		}

		public IStatementBuilder GetInner () {
			IStatementBuilder inner = this.parent;
			return inner;
		}

		/// <summary>
		/// Asks the parent chain first and builds a local QueryHandleBase only when there is no
		/// parent or the parent returns null.
		/// </summary>
		public virtual EvdeFenStatement CreateTableHandle (NamedItem item) {
			EvdeFenStatement statement = null;
			{
				bool first = this.parent == null;
				if ( !first ) {
					statement = this.parent.CreateTableHandle(item);
				}
			}
			{
				bool first = statement == null;
				if ( first ) {
					statement = new QueryHandleBase (this.activeConnection, item);
				}
			}
			EvdeFenStatement result = statement;
			return result;
		}

		/// <summary>
		/// Without a parent there is no scope and null is returned, so callers must allow for a
		/// null result.
		/// </summary>
		public virtual DescriptorSet BeginScope (EvdeFenStatement statement) {
			DescriptorSet scope;
			{
				bool first = this.parent == null;
				if ( !first ) {
					scope = this.parent.BeginScope(statement);
				} else {
					scope = null;
				}
			}
			return scope;
		}

		/// <summary>
		/// Only a buffered result set whose source state is non-null gets a page token; anything
		/// else passes through untouched. The token is stored as the NextPageToken attribute on the
		/// inner result, which must be a ResultSetBase or the cast throws.
		/// </summary>
		public virtual void AddPageToken (object result) {
			{
				bool first = !( result is BufferedResultSet );
				if ( !first ) {
					BufferedResultSet buffered = (BufferedResultSet)result;
					IQueryState state = buffered.GetSource ();
					{
						bool first0 = state != null;
						if ( first0 ) {
							AttributeCollection2 info = ReaderFactory.Create();
							info.SetAttribute ("NextPageToken", state.GetToken());
							((ResultSetBase)buffered.GetInner()).SetPageInfo(info);
						}
					}
				}
			}
		}

		public void OnNotified(ValueHolder value) {
		}

		public RecordList2<AttributeCollection2> LoadSchemaFile (string name, bool schemaFile) {
			CookieJar parameters = new CookieJar();
			parameters.Add ("@info", "1");
			string path = this.GetSchemaPath (name, schemaFile);
			ExecutionRequest request = ExecutionRequest.Create (path, parameters);
			ScriptContext context = this.GetSchemaReader ();
			ChangeTracker tracker = new ChangeTracker ();
			ScriptLocation location = context.ResolveScript ((string)request.GetState ());
			{
				bool first = location != null;
				if ( first ) {
					RequestContext requestContext = context.BuildCommand (request, tracker);
					context.RunScript (requestContext, location);
				}
			}
			RecordList2<AttributeCollection2> rows = tracker.TakeChanges ();
			return rows;
		}

		public IDatabase GetSchemaProvider () {
			IDatabase database = this.activeConnection;
			return database;
		}

		/// <summary>
		/// Without a parent the statement is not attached anywhere.
		/// </summary>
		public void Attach (EvdeFenStatement statement) {
			{
				bool first = this.parent != null;
				if ( first ) {
					this.parent.Attach(statement);
				}
			}
		}

/**
 * Returns the lock that should be used when generating schema files.
 *
 * @return the valid file lock object
 */
		protected internal SyncLock GetSchemaLock () {
			SyncLock result;
			{
				// The lock is chosen once per instance. When the shared DefaultLock reports an
				// error, a new lock is made whose name is the FileLockLocation option followed by
				// GenerateSchemaFiles; otherwise the instance uses DefaultLock.
				bool first = this.schemaLock == null;
				if ( first ) {
					{
						bool first0 = DefaultLock.GetError() != null;
						if ( first0 ) {
							this.schemaLock = new SyncLock (1, this.activeConnection.GetConnectionOption ("FileLockLocation") + "GenerateSchemaFiles");
						} else {
							this.schemaLock = DefaultLock;
						}
					}
				}
			}
			result = this.schemaLock;
			return result;
		}

/**
 * Construct the file path of the file accordingly
 *
 * @param name
 *            the file name
 * @param schemaFile
 *            true if the file requested is a schema file
 *            false if the file requested is a data file
 * @return the path of the file
 */
		protected internal string GetSchemaPath (string name, bool schemaFile) {
			string path;
			{
				// A name without any dot gets an extension: .rsd for schema files and .rsb for
				// data files. For example, Orders with schemaFile true becomes the schema folder
				// joined with Orders.rsd, while Orders.xml is kept as given.
				bool first = name.IndexOf ('.') < 0;
				if ( first ) {
					path = RsbContextBase.CombinePath (this.activeConnection.GetSchemaName2(), name) + (schemaFile ? ".rsd" : ".rsb");
				} else {
					path = RsbContextBase.CombinePath (this.activeConnection.GetSchemaName2(), name);
				}
			}
			return path;
		}

		protected internal ScriptLocation LookupSchema(string name, int options) {
			ScriptLocation location = this.GetSchemaReader ().ResolveScriptPath (name, options);
			return location;
		}

		/// <summary>
		/// For kind 4 the name is taken from an ALTER form, then a DROP form, then an SpName
		/// property, in that order; for other kinds it is the statement node's table name. An empty
		/// string is returned when no source applies.
		/// </summary>
		protected internal static string GetProcedureName (NamedItem item, int kind) {
			ParsedStatement statement = item.GetTarget ();
			string name;
			{
				bool first = kind == 4;
				if ( first ) {
					{
						bool first0 = statement.AsAlter() != null;
						if ( first0 ) {
							name = statement.AsAlter().GetName();
						} else {
							{
								bool first1 = statement.AsDrop() != null;
								if ( first1 ) {
									name = statement.AsDrop().GetTableName();
								} else {
									name = "";
									{
										// SpName is used only when it has at least three parts, so
										// catalog.schema.proc gives proc, while a shorter name
										// leaves the empty string.
										bool first2 = item.GetProperties() != null && item.GetProperties().ContainsKey ("SpName");
										if ( first2 ) {
											QualifiedName spName = (QualifiedName)item.GetProperties().Get("SpName");
											{
												bool first3 = spName.GetParts ().Length >= 3;
												if ( first3 ) {
													name = spName.GetName ();
												}
											}
										}
									}
								}
							}
						}
					}
				} else {
					{
						bool first0 = statement.GetNode() != null;
						if ( first0 ) {
							name = statement.GetNode().GetTableName();
						} else {
							name = "";
						}
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Returns null when the type should be hidden and the given name otherwise. For example,
		/// with ignoretypes set to Date,Time, DATE gives null and int gives int. A * entry hides
		/// every type.
		/// </summary>
		protected internal string FilterIgnoredType (string typeName) {
			string result = typeName;
			{
				// The option is parsed only on the first call; the list is kept even when empty,
				// so the lookup is not repeated.
				bool first = this.ignoredTypes == null;
				if ( first ) {
					this.ignoredTypes = new RecordList2<string>();
					string setting = this.activeConnection.GetConnectionOption ("ignoretypes");
					{
						bool first0 = setting == null || setting.Equals("");
						if ( !first0 ) {
							// Lower-casing here and in the Contains test makes the match
							// case-insensitive.
							setting = setting.ToLower();
							try {
								string[] types = StringUtil.Split (setting, ',');
								foreach (string type in types) {
									this.ignoredTypes.Add (type);
								}
							} catch (System.Exception ex) {
								// Any split failure is rethrown as an InvalidConnectionProperty
								// error that carries the raw setting and the underlying exception.
								throw ErrorFactory5.CreateWithCause ("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. " + "It must be a comma-separated string of types. The following value was provided: [{0}].", ex, new object[]{ setting});
							}
						}
					}
				}
			}
			{
				// With no configured types, the input is always returned unchanged.
				bool first = this.ignoredTypes.Length () > 0;
				if ( first ) {
					{
						bool first0 = (!this.ignoredTypes.Contains ("*") && !this.ignoredTypes.Contains (typeName.ToLower()));
						if ( !first0 ) {
							result = null;
						}
					}
				}
			}
			string filtered = result;
			return filtered;
		}

/**
 * Returns the metadata cache of the configured provider.
 *
 * @return the metadata cache
 */

		protected internal S3MetadataCache GetStorage () {
			{
				bool first = this.metadataCache == null;
				if ( first ) {
					{
						// The cache is picked once. UseDefaultProvider forces the fixed AmazonS3
						// provider name; otherwise the database name is the provider, with
						// AmazonS3 used when that name is null or empty.
						bool first0 = this.activeConnection.GetBoolSetting (ConnectionOption.UseDefaultProvider);
						if ( first0 ) {
							this.metadataCache = S3MetadataCache.ForProvider ("AmazonS3");
						} else {
							string provider = this.activeConnection.GetDatabaseName ();
							{
								bool first1 = StringUtil.IsNullOrEmpty(provider);
								if ( first1 ) {
									provider = "AmazonS3";
								}
							}
							this.metadataCache = S3MetadataCache.ForProvider (provider);
						}
					}
				}
			}
			S3MetadataCache cache = this.metadataCache;
			return cache;
		}

		/// <summary>
		/// Builds the name/value pairs passed to the script. Only items with index 4 or fatal
		/// statements are processed; for all others an empty CookieJar is returned. Values come
		/// from the statement's EXEC arguments or, when the statement has no node, from the
		/// supplied TypedValueList.
		/// </summary>
		protected internal CookieJar BuildParameters (NamedItem item, TypedValueList values, ParameterCollection parameters) {
			ParsedStatement statement = item.GetTarget ();
			CookieJar result = new CookieJar ();
			{
				bool first = item.GetIndex () != 4 && !statement.IsFatal ();
				if ( !first ) {
					QualifiedName procedure = null;
					{
						// ALTER and DROP forms carry the procedure name in their node. Otherwise
						// the raw text is parsed as a qualified name, and if parsing throws, the
						// whole text becomes a single-part name.
						bool first0 = statement.AsAlter() != null || statement.AsDrop() != null;
						if ( first0 ) {
							procedure = statement.GetNode().GetQualifiedName();
						} else {
							QualifiedName parsed = null;
							string text = statement.GetText ();
							try {
								parsed = NameRules.ParseQualifiedName(new TokenStream (text));
							} catch (System.Exception) {
								procedure = QualifiedName.Begin(text).Build ();
							}
							{
								bool first1 = procedure == null;
								if ( first1 ) {
									procedure = QualifiedName.BeginWithParts (parsed.GetCatalog (), parsed.GetSchema (), parsed.GetName ()).Build ();
								}
							}
						}
					}
					{
						// Parameter metadata is fetched only when the caller passed none. The
						// lookup calls GetPrimaryKeys on the connection with the procedure's
						// catalog, schema and name; a failure is logged and rethrown, wrapped with
						// its message.
						bool first2 = parameters == null;
						if ( first2 ) {
							try {
								parameters = new ParameterCollection (this.activeConnection.GetPrimaryKeys (procedure.GetCatalog (), procedure.GetSchema (), procedure.GetName ()));
							} catch (System.Exception ex) {
								this.activeConnection.GetEventLog().WriteLog (0, LogEntry.InfoLog, ex);
								throw ErrorFactory5.CreateWithCause ("RSBContextBase", "Getting ProcedureParameters failed. Error:{0}", ex, new object[]{StringUtil.GetErrorMessage (ex)});
							}
						}
					}
					// Diagnostics supplies the writer that renders values as text and Statistics
					// supplies the reader that parses strings; both are passed to every
					// AddParameter call.
					ValueConverter3 writer = this.activeConnection.GetDiagnostics ();
					ValueConverter3 reader = this.activeConnection.GetStatistics ();
					{
						bool first3 = item.GetTarget().GetNode() != null;
						if ( first3 ) {
							{
								bool first4 = item.GetTarget().GetKind() == CommandKind.ExecNamed;
								if ( first4 ) {
									ItemList2<SqlNode> arguments = item.GetTarget().GetNode().GetItems();
									// Named arguments are matched by name with a leading @
									// removed, and unnamed ones take the parameter at the same
									// position. The raw value is used without evaluation, and a
									// named parameter that is not found is not an error here.
									for (int index = 0; index < arguments.GetCount (); index++) {
										SqlNode argument = arguments.GetAt (index);
										// The cast assumes every EXEC argument expression is a
										// ValueExpression.
										object value = ((ValueExpression)argument.GetExpression()).GetRawValueObject();
										string name = argument.GetName();
										{
											bool first5 = name != null;
											if ( first5 ) {
												name = StringUtil.TrimPrefix (name, '@');
												ColumnInfo2 parameter = FindParameter (parameters, name);
												AddParameter(result, name, value, parameter, writer, reader);
											} else {
												AddParameter(result, null, value, parameters.GetParameter(index), writer, reader);
											}
										}
									}
								} else {
									{
										bool first6 = item.GetTarget().GetKind() == CommandKind.ExecPositional;
										if ( first6 ) {
											ItemList2<ValueExpression> arguments = item.GetTarget().GetNode().GetValues();
											// Positional calls differ from named ones in two ways.
											// Unnamed values are evaluated with a null context. A
											// parameter that cannot be found is an error, reported
											// by name when the argument has one and by index
											// otherwise.
											for (int index = 0; index < arguments.GetCount (); index++) {
												ValueExpression argument = arguments.GetAt (index);
												object value = argument.GetRawValueObject();
												ColumnInfo2 parameter;
												{
													bool first7 = argument.HasName();
													if ( first7 ) {
														string name = argument.GetName();
														{
															bool first8 = name != null;
															if ( first8 ) {
																name = StringUtil.TrimPrefix (name, '@');
															}
														}
														parameter = FindParameter (parameters, name);
													} else {
														value = argument.GetValue().Evaluate(null);
														parameter = parameters.GetParameter(index);
													}
												}
												{
													bool first9 = parameter == null;
													if ( first9 ) {
														{
															bool first10 = argument.HasName();
															if ( first10 ) {
																throw ErrorFactory5.Create ("RSBContextBase", "The parameter '{0}' does not exist.", new object[]{ argument.GetName() });
															}
														}
														throw ErrorFactory5.Create ("RSBContextBase", "The parameter '{0}' does not exist.", new object[]{ index });
													}
												}
												// No name is passed, so AddParameter keys the value
												// by the parameter's GetDataTypeName.
												AddParameter(result, value, parameter, writer, reader);
											}
										} else {
											// Any other command kind that has a node is rejected,
											// with the statement text in the message.
											throw new DetailedException ("RSBContextBase", "Retrieving SP args is failed. Query: " + item.GetTarget().GetText());
										}
									}
								}
							}
						} else {
							{
								bool first4 = values != null;
								if ( first4 ) {
									ItemListEnumerator<TypedValue> enumerator = values.GetEnumerator ();
									try {
										while (enumerator.MoveNext ()) {
											TypedValue typedValue = enumerator.Current;
											string name = typedValue.GetText();
											// Names like ids#2 come from array expansion. The part
											// before # is used to find the parameter, but the full
											// name stays the key. A # at position 0 is not treated
											// as a suffix.
											int hashIndex = name.IndexOf ("#");
											ColumnInfo2 parameter = null;
											{
												bool first5 = hashIndex > 0;
												if ( first5 ) {
													parameter = FindParameter (parameters, typedValue.GetText ().Substring (0, hashIndex));
												} else {
													parameter = FindParameter (parameters, typedValue.GetText ());
												}
											}
											object value = typedValue.GetValue ();
											AddParameter(result, name, value, parameter, writer, reader);
										}
									} finally {
										{
											// The enumerator is disposed even when AddParameter
											// throws.
											bool first6 = enumerator != null;
											if ( first6 ) {
												((System.IDisposable)enumerator).Dispose();
											}
										}
									}
								}
							}
						}
					}
				}
			}
			CookieJar built = result;
			return built;
		}

/**
 * Converts a series of comma separated tokens into an integer representation.
 *
 * @param schema
 *            the schema context
 * @return a number corresponding to which HTTP methods this schema supports
 */
		protected internal int GetHttpMethods (AttributeCollection2 schema) {
			// Each recognised method sets one bit, matched case-insensitively: get 1, post 2,
			// merge 4, delete 8, getdeleted 16. Unknown tokens and repeats add nothing. For
			// example, get,merge gives 1 | 4 = 5. A null token array yields 0, which
			// ValidateUpdate treats as no restriction.
			string[] methods = StringUtil.SplitTokens (schema.GetAttribute ("rsb:methods"), true, ",", true);
			int flags = 0;
			{
				bool first = methods != null;
				if ( first ) {
					for (int index = 0; index < methods.Length; ++index) {
						string method = methods[index];
						{
							bool first0 = StringUtil.EqualsIgnoreCase (method, "get");
							if ( first0 ) {
								flags |= 1;
							} else {
								{
									bool first1 = StringUtil.EqualsIgnoreCase (method, "post");
									if ( first1 ) {
										flags |= 2;
									} else {
										{
											bool first2 = StringUtil.EqualsIgnoreCase (method, "merge");
											if ( first2 ) {
												flags |= 4;
											} else {
												{
													bool first3 = StringUtil.EqualsIgnoreCase (method, "delete");
													if ( first3 ) {
														flags |= 8;
													} else {
														{
															bool first4 = StringUtil.EqualsIgnoreCase (method, "getdeleted");
															if ( first4 ) {
																flags |= 16;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			int result = flags;
			return result;
		}

/**
 * Check the methods according to the type of the input query (select, update, insert, delete).
 * Throws an exception if the schema restricts the operation.
 *
 * @param statement
 *            a parsed query
 * @param methods
 *            the HTTP methods the schema supports, as returned by GetHttpMethods
 */
		protected internal void ValidateUpdate (ParsedStatement statement, int methods) {
			{
				// Statements with a WHERE, table-ref, CASE or FROM form are rejected outright when
				// the flags are exactly 1, meaning only get is allowed.
				bool first = statement.AsWhere () != null || statement.AsTableRef () != null || statement.AsCase () != null || statement.AsFrom () != null;
				if ( first ) {
					{
						bool first0 = methods == 1;
						if ( first0 ) {
							throw ErrorFactory5.Create ("ExecutionException", "Views cannot be updated.", new object[]{});
						}
					}
				}
			}
			{
				// Zero means the schema listed no recognised methods, and nothing further is
				// checked.
				bool first = methods == 0;
				if ( first ) {
					return;
				}
			}
			{
				// The next check depends on the form: AsWhere needs bit 2 and is reported as
				// INSERT, AsCase needs bit 4 (UPDATE), and AsFrom needs bit 8 (DELETE). Forms are
				// tested in that order, so only the first match is checked, and a table-ref
				// statement passes. For example, methods 5 with an AsWhere statement fails because
				// 5 & 2 is 0.
				bool first = statement.AsWhere () != null;
				if ( !first ) {
					{
						bool first0 = statement.AsCase () != null;
						if ( !first0 ) {
							{
								bool first1 = statement.AsFrom () != null;
								if ( first1 ) {
									{
										bool first2 = (methods & 8) == 0;
										if ( first2 ) {
											throw ErrorFactory5.Create ("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", new object[]{"DELETE", statement.GetNode().GetTableName()});
										}
									}
								}
							}
						} else {
							{
								bool first1 = (methods & 4) == 0;
								if ( first1 ) {
									throw ErrorFactory5.Create ("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", new object[]{"UPDATE", statement.GetNode().GetTableName()});
								}
							}
						}
					}
				} else {
					{
						bool first0 = (methods & 2) == 0;
						if ( first0 ) {
							throw ErrorFactory5.Create ("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", new object[]{"INSERT", statement.GetNode().GetTableName()});
						}
					}
				}
			}
		}

/**
 * Returns the result set that performs the SELECT, CALL, UPDATE, INSERT, and DELETE processing.
 */
		protected virtual ResultSet CreateDbCommand (EvdeFenStatement statement, NamedItem item, TypedValueList values, int options, string content, CookieJar headers) {
			// kind is 2 for insert or bulk insert, 1 for update or upsert, 3 for delete, 4 for
			// merge and 0 otherwise. It stays 0 when the item's index is 4 or the statement is
			// fatal.
			int kind = 0;
			int index = item.GetIndex ();
			ParsedStatement parsed = item.GetTarget ();
			{
				bool first = index == 4 || parsed.IsFatal ();
				if ( !first ) {
					{
						bool first0 = parsed.GetKind() == CommandKind.Insert || parsed.GetKind() == CommandKind.BulkInsert;
						if ( first0 ) {
							kind = 2;
						} else {
							{
								bool first1 = parsed.GetKind() == CommandKind.Update || parsed.GetKind() == CommandKind.Upsert;
								if ( first1 ) {
									kind = 1;
								} else {
									{
										bool first2 = parsed.GetKind() == CommandKind.Delete;
										if ( first2 ) {
											kind = 3;
										} else {
											{
												bool first3 = parsed.GetKind() == CommandKind.Merge;
												if ( first3 ) {
													kind = 4;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// state is declared outside the try so that any failure, including one inside
			// CreateExecutor, closes the reader before the exception is rethrown.
			IQueryState state = null;
			try {
				ColumnInfoCollection extensionColumns = this.activeConnection.GetExtensionColumns ();
				NamedItem filtered = ConnectionHelper.FilterUnusedColumns (item, extensionColumns);
				// A configured column source type is instantiated on each call. When it expands
				// the item into one or more records, a FallbackPageReader over those records
				// replaces the normal reader.
				System.Type sourceType = (System.Type)this.activeConnection.GetSettingValue (ConnectionOption.ColumnSourceType);
				IColumnSource columnSource = sourceType == null ? null : (IColumnSource)System.Activator.CreateInstance (sourceType);
				{
					bool first = columnSource == null;
					if ( first ) {
						state = this.CreateReaderFor (statement, filtered, values, options, kind, content, headers);
					} else {
						NamedItem[] expanded = columnSource.ExpandRecords (this.activeConnection, filtered);
						{
							bool first0 = expanded != null && expanded.Length > 0;
							if ( first0 ) {
								state = new FallbackPageReader (this, statement, expanded, values, options, kind, content, headers);
							} else {
								state = this.CreateReaderFor (statement, filtered, values, options, kind, content, headers);
							}
						}
					}
				}
				ResultSet result = this.CreateExecutor (item, options, state);
				return result;
			} catch (System.Exception) {
				{
					bool first = state != null;
					if ( first ) {
						state.Close ();
					}
				}
				throw;
			}
		}

		/// <summary>
		/// Turns a reader into a result set. It reads the first rows, removes the leading
		/// affected-row marker, takes the column list from schema rows or from the statement, then
		/// wraps everything in a QueryBuilder bound to the state. Early returns skip the
		/// QueryBuilder for a native-query schema walker, a last-result summary, or an empty result
		/// when the statement is neither SELECT nor subquery.
		/// </summary>
		protected internal ResultSet CreateExecutor (NamedItem item, int options, IQueryState state) {
			ParsedStatement statement = item.GetTarget ();
			bool filterSchemaRows = false;
			{
				// For native queries the schema walker is opened and returned directly. The
				// exception is a BufferedPageReader, where processing continues and schema rows
				// are later filtered from a page.
				bool first = ConnectionHelper.ShouldUseNativeQuery (item, this.activeConnection);
				if ( first ) {
					SchemaWalkingResultSet schemaWalker = new SchemaWalkingResultSet (this.activeConnection, state, item);
					schemaWalker.Open();
					{
						bool first0 = state is BufferedPageReader;
						if ( first0 ) {
							filterSchemaRows = true;
						} else {
							return schemaWalker;
						}
					}
				}
			}
			QualifiedName tableName = this.ResolveTableName (statement, item.GetIndex());
			int affectedRows = -1;
			{
				// ResolveTableName can return a null from the node's GetQualifiedName; DUMMY
				// replaces it so later GetName calls have a value.
				bool first = tableName == null;
				if ( first ) {
					tableName = QualifiedName.Begin("DUMMY").Build ();
				}
			}
			RecordList2<AttributeCollection2> rows = null;
			IRowSet currentRows = null;
			{
				// Extended states are first asked to wait for rows, and their current rows are
				// used when available. Only a BufferedPageReader with no rows and no error then
				// falls back to ReadPage. Other states read a page straight away.
				bool first = state is IQueryStateExtended;
				if ( first ) {
					{
						bool first0 = state.WaitForNextRows ();
						if ( first0 ) {
							currentRows = ((IQueryStateExtended)state).GetCurrentRows ();
						}
					}
					{
						bool first0 = currentRows == null && state.GetLastError () == null && state is BufferedPageReader;
						if ( first0 ) {
							rows = state.ReadPage ();
						}
					}
				} else {
					rows = state.ReadPage ();
				}
			}
			System.Exception error = state.GetLastError ();
			{
				// After an error the rows are emptied, and statements with a node and a CASE,
				// WHERE or FROM form report 0 affected rows instead of -1.
				bool first = error != null;
				if ( first ) {
					rows = new RecordList2<AttributeCollection2>();
					{
						bool first0 = statement.GetNode() != null && (statement.AsCase () != null || statement.AsWhere () != null || statement.AsFrom () != null);
						if ( first0 ) {
							affectedRows = 0;
						}
					}
				}
			}
			// A non-null summary means the statement had a filter condition and the affected count
			// came from the LastResultInfo table; the state is closed and no rows are returned.
			ResultSetBase resultSet = this.ReadLastResultInfo (statement.GetNode(), tableName, item.GetAlias ());
			{
				bool first = resultSet != null;
				if ( first ) {
					state.Close ();
					return resultSet;
				}
			}
			RecordList2<AttributeCollection2> schemaRows = state.PeekRows ();
			{
				// This reads another page from the state and keeps only rows whose @isschema
				// attribute is non-empty as schema rows.
				bool first = filterSchemaRows;
				if ( first ) {
					RecordList2<AttributeCollection2> page = state.ReadPage ();
					schemaRows = new RecordList2<AttributeCollection2>();
					for (int index = 0; index < page.Length (); index++) {
						{
							bool first0 = StringUtil.IsNullOrEmpty(page.GetAt(index).GetAttribute("@isschema"));
							if ( !first0 ) {
								schemaRows.Add (page.GetAt (index));
							}
						}
					}
				}
			}
			{
				// The first row may carry an @affectedrows marker. When present it is parsed,
				// giving -1 if it is not a number, and removed so it is not returned as data. For
				// example, a first row with @affectedrows=3 followed by two data rows gives
				// affectedRows 3 and two rows.
				bool first = rows != null && rows.Length () > 0;
				if ( first ) {
					string affected = rows.GetAt(0).GetAttribute("@affectedrows");
					{
						bool first0 = StringUtil.IsNullOrEmpty(affected);
						if ( !first0 ) {
							affectedRows = StringUtil.ParseInt (affected, -1);
							rows.RemoveAt (0);
						}
					}
				}
			}
			ConnectionProperties<string, ColumnInfoCollection> columnMappings = null;
			bool includeAllColumns = this.activeConnection.GetBoolSetting (ConnectionOption.IncludeAllColumns, false);
			ColumnNamer namer;
			SelectStatement select;
			{
				// Schema rows, when present, define the columns and the select. Otherwise SELECT
				// statements use the connection's column mappings and are rewritten when
				// NeedsRewrite says so.
				bool first = schemaRows != null && schemaRows.Length () > 0;
				if ( first ) {
					ConnectionSettings5[] columns = ColumnBuilder.BuildColumns (this.activeConnection, tableName.GetName(), schemaRows);
					select = ColumnBuilder.BuildSelect (columns, tableName, false, statement.GetNode());
					namer = new SelectColumnNamer (select.GetItems (), columns);
				} else {
					{
						bool first0 = statement.AsSelect() != null;
						if ( first0 ) {
							columnMappings = this.activeConnection.GetColumnMappings (statement.GetNode());
							{
								bool first1 = statement.AsSelect().NeedsRewrite ();
								if ( first1 ) {
									select = QueryRewriter.RewriteSource (statement, columnMappings, null, false).AsSelect();
								} else {
									select = statement.AsSelect();
								}
							}
						} else {
							{
								// Subqueries include all columns. If the first row names DELETEBY
								// keys, the select lists just those columns in brackets, with ]
								// doubled; for example, DELETEBY Id,Name on table Orders gives
								// SELECT [Id], [Name] FROM [Orders]. Otherwise the columns come
								// from the mapping for the lower-cased table name.
								bool first1 = statement.AsSubquery() != null;
								if ( first1 ) {
									includeAllColumns = true;
									columnMappings = this.activeConnection.GetColumnMappings (statement.GetNode());
									SqlBuilder columnList = new SqlBuilder ();
									{
										bool first2 = rows != null && rows.Length() > 0;
										if ( first2 ) {
											string deleteBy = rows.GetAt(0).GetAttribute("DELETEBY");
											{
												bool first3 = StringUtil.IsNullOrEmpty(deleteBy);
												if ( !first3 ) {
													string[] keys = StringUtil.SplitList (deleteBy, true, ',');
													for (int index = 0; index < keys.Length; index++) {
														string key = keys[index];
														{
															bool first4 = columnList.GetLength () > 0;
															if ( first4 ) {
																columnList.Append (", ");
															}
														}
														columnList.Append ("[").Append (key.Replace ("]", "]]")).Append ("]");
													}
												}
											}
										}
									}
									string table = tableName.GetName();
									{
										bool first2 = columnList.GetLength () > 0;
										if ( first2 ) {
											select = ParsedStatement.ParseSingle ("SELECT " + columnList.ToString() + " FROM [" + table.Replace ("]", "]]") + "]").AsSelect ();
										} else {
											select = ColumnBuilder.BuildSelectFromColumns (columnMappings.Get (table.ToLower()), table, true, statement.GetNode()).AsSelect ();
										}
									}
								} else {
									// Any other statement produces no rows. Changes are recorded
									// on the connection cursor, the state is closed, and an empty
									// result carrying the affected count is returned.
									this.RecordChanges (tableName, rows, affectedRows, item.GetAlias ());
									state.Close ();
									SchemaResultSet emptyResult = new SchemaResultSet (this.activeConnection, null, null);
									emptyResult.SetAffectedRows (affectedRows);
									emptyResult.SetColumns (new ItemList2<SqlNode>());
									return emptyResult;
								}
							}
						}
					}
					namer = new SchemaColumnNamer (this.activeConnection, select, columnMappings, includeAllColumns);
				}
			}
			{
				// Live rows from an extended state go to a SourceResultSet. Page rows go to a
				// SchemaResultSet configured with naming options, which qualifies columns only
				// when the statement has a join.
				bool first = currentRows != null;
				if ( first ) {
					resultSet = new SourceResultSet (this.activeConnection, select, currentRows);
				} else {
					resultSet = new SchemaResultSet (this.activeConnection, select, rows);
					bool unqualifiedNames = this.activeConnection.GetBoolSetting (ConnectionOption.UnqualifiedNames, false);
					bool useSchemaName = this.activeConnection.GetBoolSetting (ConnectionOption.UseSchemaName, true);
					((SchemaResultSet)resultSet).SetUnqualifiedNames (unqualifiedNames);
					((SchemaResultSet)resultSet).SetUseSchemaName (useSchemaName);
					((SchemaResultSet)resultSet).SetQualifyColumns (statement.GetNode () != null && statement.GetNode().HasJoin());
				}
			}
			resultSet.SetColumnNamer (namer);
			resultSet.SetAffectedRows (affectedRows);
			resultSet.SetIgnoreTypeErrors(this.activeConnection.GetConnectionOption("ignoretypeerrors"));
			resultSet.Initialize (columnMappings);
			int pageCount = -1;
			{
				// Buffered options prefetch PrefetchPageCount pages, 5 by default; otherwise -1 is
				// passed.
				bool first = SchemaFlags.IsBuffered (options);
				if ( first ) {
					pageCount = this.activeConnection.GetIntSetting(ConnectionOption.PrefetchPageCount, 5);
				}
			}
			ResultSet built = new QueryBuilder (this.activeConnection, resultSet).WithState (state, pageCount).Build ();
			built.Accept (this);
			return built;
		}

		/// <summary>
		/// Returns null unless the node has a filter condition. Otherwise it reads the session's
		/// LastResultInfo table and totals affected rows: integer AffectedRows values are summed,
		/// and rows without one count 1 each when Success is true. For example, AffectedRows 2 and
		/// 5 give 7; with no AffectedRows column, three successful rows give 3.
		/// </summary>
		private SchemaResultSet ReadLastResultInfo (ColumnSchemaRow node, QualifiedName tableName, string alias) {
			{
				bool first = ConnectionHelper.HasFilterCondition (node);
				if ( first ) {
					BulkRowsTableManager manager = this.activeConnection.GetSessionInfo ();
					QualifiedName infoTable = QualifiedName.Begin("LastResultInfo").Build ();
					EvdeFenStatement statement = null;
					ResultSet result = null;
					int affectedRows = 0;
					try {
						statement = manager.QueryAllRows (infoTable);
						IStatementBuilder builder = manager.GetConnection (infoTable);
						result = builder.CreateTable (statement, null, 0);
						ColumnInfoCollection columns = new ColumnInfoCollection (result.GetColumns ());
						int successIndex = columns.FindOrdinal ("Success", null);
						int affectedIndex = columns.FindOrdinal ("AffectedRows", null);
						while (result.HasPreviousRow ()) {
							// A plain object is never an int, so when the AffectedRows column is
							// missing, every row goes to the Success check.
							object affected = new object ();
							{
								bool first0 = affectedIndex >= 0;
								if ( first0 ) {
									affected = result.GetNestedValue (affectedIndex, 11);
								}
							}
							{
								bool first0 = affected is int;
								if ( first0 ) {
									affectedRows += (int)affected;
								} else {
									{
										bool first1 = successIndex >= 0;
										if ( first1 ) {
											object success = result.GetNestedValue (successIndex, 3);
											{
												bool first2 = success is Boolean;
												if ( first2 ) {
													{
														bool first3 = (Boolean)success;
														if ( first3 ) {
															affectedRows++;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					} finally {
						{
							// The result is rewound and the statement reset even if reading fails.
							bool first0 = result != null;
							if ( first0 ) {
								result.Rewind();
							}
						}
						{
							bool first0 = statement != null;
							if ( first0 ) {
								statement.OnReset();
							}
						}
					}
					SchemaResultSet summary = new SchemaResultSet (this.activeConnection, null, null);
					summary.SetAffectedRows(affectedRows);
					// The rows recorded come from the bulk store's result info table, not from the
					// rows just counted.
					BulkStore store = this.activeConnection.GetTableMetadata ().GetBulkStore ();
					CachedTable table = store.GetTable (BulkRowsTableManager.ResultInfoTableName, false);
					this.RecordChanges (tableName, table.GetRows(), affectedRows, alias);
					return summary;
				}
			}
			return null;
		}

		/// <summary>
		/// For kind 4 the statement text is parsed as a qualified name, and only a name with at
		/// least three parts yields a table, its last part. Other kinds use the node's qualified
		/// name. In every other case the name is DUMMY.
		/// </summary>
		private QualifiedName ResolveTableName (ParsedStatement statement, int kind) {
			{
				bool first = kind == 4;
				if ( first ) {
					TokenStream tokens = new TokenStream (statement.GetText ());
					QualifiedName procedure = NameRules.ParseQualifiedName (tokens);
					{
						bool first0 = procedure.GetParts().Length >= 3;
						if ( first0 ) {
							string name = procedure.GetName ();
							return QualifiedName.Begin(name).Build ();
						}
					}
				} else {
					{
						bool first0 = statement.GetNode() != null;
						if ( first0 ) {
							return statement.GetNode ().GetQualifiedName ();
						}
					}
				}
			}
			return QualifiedName.Begin("DUMMY").Build ();
		}


		/// <summary>
		/// Changes are recorded on the connection's cursor, keyed by table and alias.
		/// </summary>
		private void RecordChanges (QualifiedName tableName, RecordList2<AttributeCollection2> rows, int affectedRows, string alias) {
			global::ChangeTracker cursor = this.activeConnection.GetCursor ();
			cursor.Record (tableName, alias, rows, affectedRows);
		}

		/// <summary>
		/// Runs a script request synchronously. The loader from the overridable CreateReader is
		/// driven by a RetryingExecutor, the first collected error is thrown, and only then are the
		/// rows taken from the loader.
		/// </summary>
		protected internal RecordList2<AttributeCollection2> ExecuteQuery (EvdeFenStatement statement, NamedItem item, TypedValueList values, int options, object content, CookieJar headers, int behavior, AccessMode mode) {
			ChangeTracker tracker = new ChangeTracker ();
			ExecutionRequest request = new ExecutionRequest (statement, item, values, options, content, behavior, mode, headers);
			RequestContext context = this.GetSchemaReader ().BuildCommand (request, tracker);
			IEntryLoader loader = this.CreateReader (context, content, headers);
			RetryingExecutor executor = new RetryingExecutor (this.activeConnection, loader);
			executor.ExecuteWithRetry ();
			RecordList2<ParseErrorDetails> errors = executor.GetErrors ();
			{
				bool first = errors.Length() > 0;
				if ( first ) {
					throw errors.GetAt(0);
				}
			}
			RecordList2<AttributeCollection2> rows = loader.ExecuteQueryWithRetry ();
			return rows;
		}

		/// <summary>
		/// A null catalog defaults to the connection's server name; an empty string is kept.
		/// </summary>
		protected internal string GetDefaultCatalog (string catalog) {
			{
				bool first = catalog == null;
				if ( first ) {
					catalog = this.activeConnection.GetServerName ();
				}
			}
			return catalog;
		}

		/// <summary>
		/// A null database defaults to the connection's database name; an empty string is kept.
		/// </summary>
		protected internal string GetDefaultDatabase (string database) {
			{
				bool first = database == null;
				if ( first ) {
					database = this.activeConnection.GetDatabaseName ();
				}
			}
			return database;
		}

		/// <summary>
		/// Joins folder and file with one slash. A single trailing / is dropped from the folder,
		/// then a trailing db.rsc. A file starting with / is appended directly, and an empty folder
		/// yields the file alone. For example, schemas/ with Orders.rsd gives schemas/Orders.rsd,
		/// and schemas/ with /Orders.rsd gives the same.
		/// </summary>
		protected internal static string CombinePath (string folder, string file) {
			{
				bool first = folder.EndsWith ("/");
				if ( first ) {
					folder = StringSlicer.Substring (folder, 0, folder.Length - 1);
				}
			}
			{
				bool first = folder.EndsWith ("db.rsc");
				if ( first ) {
					folder = StringSlicer.Substring (folder, 0, folder.Length - "db.rsc".Length);
				}
			}
			{
				bool first = file.StartsWith ("/");
				if ( first ) {
					return folder + file;
				} else {
					{
						bool first0 = StringUtil.IsNullOrEmpty(folder);
						if ( first0 ) {
							return file;
						} else {
							return folder + "/" + file;
						}
					}
				}
			}
		}

		/// <summary>
		/// The list holds pairs flat, with each key at an even index and its value after it. An
		/// empty key or value is ignored. An existing key, matched ignoring case, has its value
		/// replaced, so [a, 1] with A=2 becomes [a, 2]. A new key appends both entries.
		/// </summary>
		protected internal static void AddKeyValue (RecordList2<string> list, string key, string value) {
			{
				bool first = StringUtil.IsNullOrEmpty(key) || StringUtil.IsNullOrEmpty(value);
				if ( first ) {
					return;
				}
			}
			{
				bool first = list == null;
				if ( first ) {
					list = new RecordList2<string>();
				}
			}
			int index = RsbContextBase.FindKeyIndex (list, key);
			{
				bool first = index > -1;
				if ( first ) {
					list.SetAt (index + 1, value);
				} else {
					list.Add (key);
					list.Add (value);
				}
			}
		}

		/// <summary>
		/// Steps two at a time over the keys only, so values are never matched; returns the key's
		/// index or -1.
		/// </summary>
		protected internal static int FindKeyIndex (RecordList2<string> list, string key) {
			int count = list.Length();
			for (int index = 0; index < count; index += 2) {
				string current = list.GetAt(index);
				{
					bool first = key.Equals(current, System.StringComparison.OrdinalIgnoreCase);
					if ( first ) {
						return index;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Overridable hook used by ExecuteQuery; the default is a SimpleQueryCommand on the shared
		/// script context.
		/// </summary>
		public virtual IEntryLoader CreateReader (RequestContext context, object content, CookieJar headers) {
			IEntryLoader loader = new SimpleQueryCommand (this.GetSchemaReader (), context, content, headers);
			return loader;
		}

		/// <summary>
		/// The UseCursor setting, false by default, selects a CursorQueryCommand. Otherwise a
		/// PagedQueryCommand is used, and only it receives the item.
		/// </summary>
		internal virtual IEntryLoader CreateTableReader (RequestContext context, object content, NamedItem item, CookieJar headers, IRegistrar registrar) {
			IEntryLoader loader;
			{
				bool first = this.activeConnection.GetBoolSetting (ConnectionOption.UseCursor, false);
				if ( first ) {
					loader = new CursorQueryCommand (this.GetSchemaReader (), context, content, headers, registrar);
				} else {
					loader = new PagedQueryCommand (this.GetSchemaReader (), context, content, headers, item, registrar);
				}
			}
			return loader;
		}

		/// <summary>
		/// With the FlagDefault bit set the reader is a PageProvider built without a change
		/// tracker; otherwise it is a SequentialPageReader with a fresh tracker.
		/// </summary>
		internal IQueryState CreateStreamer (int flags, ExecutionRequest request) {
			RequestContext context;
			ChangeTracker tracker;
			IQueryState state;
			{
				bool first = (flags & FetchOptions.FlagDefault) > 0;
				if ( first ) {
					context = this.GetSchemaReader ().BuildCommand (request, null);
					state = new PageProvider (this, this.activeConnection, context, request.GetHeaders (), request.GetConnection (), request.GetStatement (), request.GetState (), request.GetBehavior ());
				} else {
					tracker = new ChangeTracker ();
					context = this.GetSchemaReader ().BuildCommand (request, tracker);
					state = new SequentialPageReader (this, this.activeConnection, context, request.GetHeaders (), request.GetConnection (), request.GetStatement (), request.GetState (), request.GetBehavior ());
				}
			}
			return state;
		}

		/// <summary>
		/// Chooses the reader for a read request. A configured statement factory takes precedence;
		/// without one, the fetch mode decides. The request passes kind as its behavior value.
		/// </summary>
		internal IQueryState CreateReaderFor (EvdeFenStatement statement, NamedItem item, TypedValueList values, int options, int kind, string content, CookieJar headers) {
			ExecutionRequest request = new ExecutionRequest (statement, item, values, options, content, kind, AccessMode.Read, headers);
			IQueryState state;
			try {
				// Any exception while resolving or using the factory is swallowed, and the
				// fetch-mode path is used instead.
				System.Type factoryType = (System.Type)this.activeConnection.GetRawSetting (ConnectionOption.StatementFactoryType);
				IStatementFactory factory = factoryType == null ? null : (IStatementFactory)System.Activator.CreateInstance (factoryType);
				{
					bool first = factory != null;
					if ( first ) {
						RequestContext factoryContext = this.GetSchemaReader ().BuildCommand (request, new ChangeTracker ());
						state = factory.Create (this, this.activeConnection, factoryContext, request.GetHeaders (), request.GetConnection (), request.GetStatement (), request.GetState (), request.GetBehavior ());
						return state;
					}
				}
			} catch (System.Exception) {
			}
			// Fetch mode defaults to NoneMode. Flags are tested in a fixed order, so when several
			// are set the first wins. Streaming gives a BufferedPageReader; no-count pairs a count
			// reader with a PageProvider; allow-retry picks a sequential reader for native queries
			// and a PagedResultReader otherwise; anything else goes to CreateStreamer.
			FetchOptions fetchOptions = (FetchOptions)(this.activeConnection.GetObjectSettingOrDefault(ConnectionOption.FetchMode, FetchOptions.NoneMode));
			int flags = fetchOptions.ResolveFlags (this.activeConnection, statement);
			{
				bool first = (flags & FetchOptions.FlagStreaming) > 0;
				if ( first ) {
					ChangeTracker tracker = new ChangeTracker ();
					RequestContext context = this.GetSchemaReader ().BuildCommand (request, tracker);
					state = new BufferedPageReader (this, this.activeConnection, context, request.GetHeaders (), request.GetConnection (), request.GetStatement (), request.GetState (), request.GetBehavior ());
				} else {
					{
						bool first0 = (flags & FetchOptions.FlagNoCount) > 0;
						if ( first0 ) {
							// The count side comes from CreateStreamer with FlagNone, and the cast
							// requires it to be a PageProviderBase.
							PageProviderBase countProvider = (PageProviderBase)this.CreateStreamer (FetchOptions.FlagNone, request);
							RequestContext context = this.GetSchemaReader ().BuildCommand (request, null);
							PageProvider pageProvider = new PageProvider (this, this.activeConnection, context, request.GetHeaders (), request.GetConnection (), request.GetStatement (), request.GetState (), request.GetBehavior ());
							state = new PagedRowProvider (this.activeConnection, countProvider, pageProvider);
						} else {
							{
								bool first1 = (flags & FetchOptions.FlagAllowRetry) > 0;
								if ( first1 ) {
									ChangeTracker tracker = new ChangeTracker ();
									RequestContext context = this.GetSchemaReader ().BuildCommand (request, tracker);
									{
										bool first2 = ConnectionHelper.ShouldUseNativeQuery (item, this.activeConnection);
										if ( first2 ) {
											state = new SequentialPageReader (this, this.activeConnection, context, request.GetHeaders (), request.GetConnection (), request.GetStatement (), request.GetState (), request.GetBehavior ());
										} else {
											state = new PagedResultReader (this, this.activeConnection, context, request.GetHeaders (), request.GetConnection (), request.GetStatement (), request.GetState (), request.GetBehavior ());
										}
									}
								} else {
									state = this.CreateStreamer (flags, request);
								}
							}
						}
					}
				}
			}
			return state;
		}

		/// <summary>
		/// Created on first use and reused, so every script run by this instance shares one context
		/// bound to the constructor's settings.
		/// </summary>
		internal ScriptContext GetSchemaReader () {
			{
				bool first = this.scriptContext == null;
				if ( first ) {
					this.scriptContext = new ScriptContext (this.connectionSettings, this);
				}
			}
			ScriptContext context = this.scriptContext;
			return context;
		}

		private void AddParameter (CookieJar target, object value, ColumnInfo2 parameter, ValueConverter3 writer, ValueConverter3 reader) {
			AddParameter(target, (string)null, value, parameter, writer, reader);
		}

		/// <summary>
		/// Null values are not added. With a parameter, its precision is used as the type code and
		/// its kind as the scale; without one, the type code is 16 and the scale 0. The key is the
		/// given name, or the parameter's data type name when no name is given.
		/// </summary>
		private void AddParameter (CookieJar target, string name, object value, ColumnInfo2 parameter, ValueConverter3 writer, ValueConverter3 reader) {
			if (value == null)
			{
				// Nothing to add
				return;
			}

			string text = null;
			int typeCode = 16;
			string key = name;
			int scale = 0;
			if (parameter != null) {
				typeCode = parameter.GetPrecision();
				scale = parameter.GetKind();
				if (name == null)
				{
					key = parameter.GetDataTypeName();
				}
			}

			if (value is string)
			{
				// For type codes 6, 7, 8 and 15 a string is parsed with the reader and written
				// back with the writer, so the script receives the writer's text form. When
				// parsing returns null, the input string is used.
				if (7 == typeCode || 8 == typeCode || 15 == typeCode || 6 == typeCode)
				{
					try
					{
						object parsed = reader.ReadObject((string)value, typeCode, scale);
						if (parsed != null)
						{
							text = writer.ToText(parsed);
						} else {
							text = (string)value;
						}
					}
					catch (System.Exception)
					{
						throw;
					}
				} else {
					text = (string)value;
				}
				target.Add(key, text);
			} else if (value is AttributeCollection2) {
				// Array values expand to one entry per element, keyed name#1, name#2 and so on,
				// and BuildParameters strips this suffix again when matching. For example, key ids
				// with three elements gives ids#1, ids#2 and ids#3.
				AttributeCollection2 array = (AttributeCollection2)value;
				int count = array.GetCount("array_value");
				for (int index = 0; index < count; ++index) {
					target.Add(key + "#" + (index + 1), array.GetIndexedValue("array_value", index));
				}
			} else if (value is DataStream) {
				// Streams are passed through as objects without conversion.
				target.Add(key, value);
			} else {
				// All other values are converted to text by the writer.
				text = writer.ToText(value);
				target.Add(key, text);
			}
		}

		/// <summary>
		/// Returns null when no parameter has the name.
		/// </summary>
		private ColumnInfo2 FindParameter (ParameterCollection parameters, string name) {
			int index = parameters.FindParameterIndex (name);
			ColumnInfo2 parameter = index > -1 ? ((DescriptorList<ColumnInfo2>)parameters).GetItem(index) : null;
			return parameter;
		}

		/// <summary>
		/// Shared by every instance; GetSchemaLock switches to a lock named after the
		/// FileLockLocation option when this one reports an error.
		/// </summary>
		internal static SyncLock DefaultLock = new SyncLock (1, "GenerateSchemaFiles");
	}
}
