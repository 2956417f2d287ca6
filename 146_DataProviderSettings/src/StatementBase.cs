/*
 * Base for statements that run a parsed query on a connection. Execute logs the query and its
 * parameters. Unless a command is already prepared, it validates, runs the pre-bind hook and
 * prepares the schema; a subclass then builds the result, which may be wrapped. PrepareSchema
 * binds parameters into the parsed tree and rewrites the query, refreshing the catalog name when
 * anything changed. Failures are logged and rethrown as ProviderException. Prepare runs the same
 * steps but prepares a command only when AllowPreparedStatement is true, and NameValidator rejects
 * qualified names whose catalog or schema differ from the session's.
 */
using System;
namespace DataProviderSettings
{
	internal abstract class StatementBase
	{
		protected internal SageConnection connection;
		protected internal ISession session;
		protected internal IDocumentContext dataReader;
		protected internal PreparedStatement dataSource;
		protected internal ITraceSink driver;
		protected internal int offset;
		protected internal ParsedStatement query;
		protected internal int parameterMode;
		protected internal bool readOnlyFlag;
		protected internal ClientInfo schemaInfo;
		protected internal ColumnMap<string, ColumnSet> columnMetadata;
		protected internal bool allowOperation;
		protected internal bool inPrepare;
		protected internal DatabaseInfo settings;
		private ColumnMap<string, object> attributes;
		private string queryTag;
		private IParameterSource schemaCache;
		/// <summary>
		/// Set by Cancel and cleared at the start of Execute; IsExecuted reports it.
		/// </summary>
		internal volatile bool executing;
		public long startTicks;
		protected internal abstract IRowSet BuildStatement();

		protected internal ColumnBinder parameters = new ColumnBinder();
		protected internal int fetchSize = 6;
		protected internal bool buffered = true;
		protected internal StatementBase()
		{
			offset = 0;
			allowOperation = true;
		}

		/// <summary>
		/// Needs Attach first, since session and settings are read at once.
		/// </summary>
		public virtual IRowSet Execute(ColumnBinder a)
		{
			driver = ((IDataSource)session).GetLogger();
			parameters = a;
			executing = false;
			long d = 0L;
			// At log level 2 or above, the start time is taken for timing. Each parameter is
			// logged as name = value, using its index when it has no name, e.g. 0 = 5, @id = null.
			if (settings.GetLogLevel() >= 2)
			{
				d = Clock.CurrentMillis();
				session.LogMessage(StringFormatter.Format("Executing query: [{0}]", query.GetSourceText()), 2, "EXEC", "Parsed");
				if (parameters != null && parameters.Count() > 0)
				{
					StringBuffer e = new StringBuffer();
					for (int g = 0; g < parameters.Count(); g++)
					{
						ColumnValue o = parameters.Get(g);
						if (g != 0)
						{
							e.Append(", ");
						}

						e.Append(o.GetName() == null ? g + "" : o.GetName());
						e.Append(" = ");
						object p = o.GetValue();
						if (p == null)
						{
							e.Append("null");
						}
						else if (p is DateConverter)
						{
							e.Append(((DateConverter)p).Format(KeywordHelper.DefaultDateFormat));
						}
						else
						{
							e.Append(p);
						}
					}

					session.LogMessage(StringFormatter.Format("Parameter: {0}", e.ToString()), 2, "EXEC", "Parsed");
				}
			}

			try
			{
				// A command already prepared by Prepare skips validation and schema preparation,
				// so its earlier binding and rewrites are reused.
				if (dataReader == null)
				{
					this.ValidateQuery();
					OnPreBind();
					PrepareSchema();
				}

				this.MarkStart();
				IRowSet t = BuildStatement();
				// Subclasses return null for query kinds they do not handle.
				if (t == null)
				{
					throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: {0} is not supported.", query.GetKind());
				}

				try
				{
					t = WrapResult(t);
				}
				catch (Exception v)
				{
					if (t != null)
					{
						try
						{
							t.CloseSource();
						}
						catch (Exception aa)
						{
						}
					}

					throw;
				}

				// Timing is logged here only for results that are not lazy indexers.
				if (!(t is IIndexer && ((IIndexer)t).IsLazy()))
				{
					if (settings.GetLogLevel() >= 2)
					{
						ConnectionParser.LogTiming(session, query, offset, -1L, d);
					}
				}

				return t;
			}
			catch (Exception ar)
			{
				Exception v = ar;
				string aa = query == null ? "<NULL>" : query.GetSourceText();
				session.LogMessage("Query Failed: [" + aa + "]. Error: " + ErrorHelper.GetMessage(v), 0, "SQL ", "Messag");
				session.LogException(v, 0);
				// ProviderExceptions pass through unchanged; any other exception is wrapped with
				// its message and kept as the inner exception.
				if (v is ProviderException)
				{
					throw;
				}

				throw new ProviderException("EvdeFenStatement", ErrorHelper.GetMessage(v), v);
			}
		}

		public virtual IDocumentContext Prepare()
		{
			// inPrepare stops BindParameters from binding during preparation and is reset even on
			// failure.
			inPrepare = true;
			try
			{
				ProviderContext a = GetSession();
				// With the setting off nothing is prepared, and the current dataReader, possibly
				// null, is returned.
				if (KeywordHelper.ToBool(session.GetStringSetting("AllowPreparedStatement"), false))
				{
					this.ValidateQuery();
					OnPreBind();
					PrepareSchema();
					CommandRequest d = new CommandRequest(query, parameterMode, null, null);
					dataReader = a.Prepare(d);
					dataSource = a.Describe(dataReader);
				}

				return dataReader;
			}
			finally
			{
				inPrepare = false;
			}
		}

		public PreparedStatement GetDataSource()
		{
			PreparedStatement a = dataSource;
			return a;
		}

		public SageConnection GetConnection()
		{
			SageConnection a = connection;
			return a;
		}

		/// <summary>
		/// The same object serves as connection and session; settings are derived from it once
		/// here.
		/// </summary>
		public void Attach(SageConnection a)
		{
			connection = a;
			session = a;
			settings = a.CreateDatabaseInfo();
		}

		public ParsedStatement GetQuery()
		{
			ParsedStatement a = query;
			return a;
		}

		public virtual void SetQuery(ParsedStatement a)
		{
			query = a;
		}

		public int GetParameterMode()
		{
			int a = parameterMode;
			return a;
		}

		public void SetParameterMode(int a)
		{
			parameterMode = a;
		}

		public int GetOffset()
		{
			int a = offset;
			return a;
		}

		public void SetOffset(int a)
		{
			offset = a;
		}

		public ColumnBinder GetParameters()
		{
			ColumnBinder a = parameters;
			return a;
		}

		public void SetParameters(ColumnBinder a)
		{
			if (a != null)
			{
				RowValueEnumerator<ColumnValue> t = a.Iterate();
				try
				{
					while (t.MoveNext())
					{
						ColumnValue d = t.Current;
						// Parameters with data type 5 or 6 holding a DateTime are turned into
						// strings in place, and UTC values are converted to local time first.
						if ((d.GetDataType() == 6 || d.GetDataType() == 5) && d.GetValue() is DateTime)
						{
							try
							{
								DateTime e = (DateTime)d.GetValue();
								string g = "";
								if (e.Kind == DateTimeKind.Utc)
								{
									g = e.ToLocalTime().ToString();
								}
								else
								{
									g = e.ToString();
								}

								d.SetValue(g);
							}
							catch (Exception o)
							{
								throw new ProviderException("Error", ErrorFactory.Format("Error parsing date value in parameter [{0}]", d.GetName()), o);
							}
						}
					}
				}
				finally
				{
					if (t != null)
					{
						t.Dispose();
					}
				}
			}

			parameters = a;
		}

		public void SetBuffering(bool a)
		{
			buffered = a;
		}

		public void Cancel()
		{
			// Cancellation goes through the wrapped connection for the current command.
			executing = true;
			GetSession().Cancel(dataReader);
		}

		/// <summary>
		/// Clearing the prepared command makes the next Execute validate and prepare again.
		/// </summary>
		public virtual void Reset()
		{
			if (dataReader != null)
			{
				dataReader.Detach();
				dataReader = null;
			}

			if (attributes != null)
			{
				attributes = null;
			}
		}

		public virtual void ResolveSchemaInfo()
		{
			this.schemaInfo = GetCatalogName();
		}

		public virtual int GetFetchSize()
		{
			int a = fetchSize;
			return a;
		}

		public virtual bool HasColumnFilter()
		{
			bool a = true;
			return a;
		}

		public CommandRequest GetActiveData()
		{
			CommandRequest a = dataReader != null ? dataReader.GetQuery() : null;
			return a;
		}

		public void SetQueryTag(string a)
		{
			queryTag = a;
		}

		public string GetQueryTag()
		{
			string a = queryTag;
			return a;
		}

		public bool IsExecuted()
		{
			bool a = executing;
			return a;
		}

		public ProviderContext GetSession()
		{
			ProviderContext a = session.GetWrappedConnection();
			return a;
		}

		internal IParameterSource GetSchemaCache()
		{
			if (schemaCache == null)
			{
				schemaCache = new SessionParameterSource(session);
			}

			IParameterSource a = schemaCache;
			return a;
		}

		/// <summary>
		/// No statement gives an empty name, and passthrough gives the statement's table as
		/// written. Parameter mode 1 or a drop statement gives the table unqualified, an alter
		/// statement gives it as written, and anything else gives an empty name.
		/// </summary>
		public static ClientInfo ResolveCatalog(ISession a, ParsedStatement d, int e)
		{
			if (d.GetStatement() == null)
			{
				return new ClientInfo("");
			}

			if (a.CreateDatabaseInfo().IsPassthrough())
			{
				if (d.GetStatement() != null)
				{
					return d.GetStatement().GetTable();
				}

				return new ClientInfo("");
			}

			if ((e == 1 || d.AsDropModel() != null) && d.GetStatement() != null)
			{
				ClientInfo g = d.GetStatement().GetTable();
				if (g != null)
				{
					g = g.ToUnqualified();
				}

				return g;
			}
			else
			{
				if (d.AsAlterModel() != null && d.GetStatement() != null)
				{
					return d.GetStatement().GetTable();
				}

				return new ClientInfo("");
			}
		}

		/// <summary>
		/// An absent SqlDialect option means Sqlite, and a ServiceContext builds a sender for that
		/// context. Any other value is cast to a dialect name, and every failure is rethrown as
		/// ProviderException.
		/// </summary>
		protected internal static RequestSender CreateCatalogProvider()
		{
			try
			{
				object a = ProviderSetup.formatOptions.GetValue(CacheFeature.SqlDialect);
				if (null == a)
				{
					return RequestSender.ForDialect("Sqlite");
				}
				else if (a is ServiceContext)
				{
					return RequestSender.ForContext((ServiceContext)a);
				}
				else
				{
					return RequestSender.ForDialect((string)a);
				}
			}
			catch (Exception d)
			{
				throw new ProviderException("", ErrorHelper.GetMessage(d), d);
			}
		}

		protected internal virtual void MarkStart()
		{
			startTicks = Clock.CurrentMillis();
			// Tracing begins only when settings enable it and a tracer is configured.
			if (!settings.IsTracingEnabled())
			{
				return;
			}

			QueryTracer a = AppSettings.GetTracer();
			if (a != null)
			{
				a.Begin((IDataSource)session);
			}
		}

		protected internal virtual IRowSet WrapResult(IRowSet a)
		{
			IRowSet d = a;
			return d;
		}

		protected internal virtual void PrepareSchema()
		{
			BindParameters();
			// The catalog name is recomputed only when the rewrite changed the query.
			if (RewriteQuery())
			{
				schemaInfo = GetCatalogName();
			}
		}

		protected internal virtual void OnPreBind()
		{
		}

		protected internal virtual void ValidateQuery()
		{
		}

		/// <summary>
		/// Returns whether any step changed the query. Rewriting is skipped in passthrough mode or
		/// when there is no parsed statement. It uses a copy of the session's rewriter options, or
		/// a new rewriter when none is set.
		/// </summary>
		public virtual bool RewriteQuery()
		{
			bool a = false;
			if (!settings.IsPassthrough() && query.GetStatement() != null)
			{
				QueryRewriter d = QueryRewriter.CopyOf((QueryRewriter)session.GetRawOption(CacheFeature.RewriterOptions));
				if (d == null)
				{
					d = new QueryRewriter();
				}

				d.SetSession(session);
				a |= d.Apply(query);
				if (session.GetBoolOption(CacheFeature.RewriteAliases, false))
				{
					AliasRewriter e = new AliasRewriter(session);
					a |= e.Apply(query);
				}

				if (session.GetBoolOption(CacheFeature.NormalizeQuery, false))
				{
					// The statement is formatted in the configured dialect and parsed again, and
					// ReplaceQuery then binds parameters into the new tree.
					string g = CreateCatalogProvider().Format(query.GetStatement());
					ReplaceQuery(ParsedStatement.Parse(g));
					a = true;
				}

				if (query.GetStatement() != null)
				{
					a |= PreEvaluate();
				}
			}

			// A MaxRows of 0 or more adds a limit only for selects at offset 0 that are not
			// retryable, in non-passthrough mode with the limit feature on. The query must also
			// have no positive limit, and LimitChecker must allow one; MaxRows 100 gives a limit
			// of 100. The default -1 turns this off.
			int o = KeywordHelper.ToInt(session.GetStringSetting("MaxRows"), -1);
			if (offset == 0 && !query.IsRetryable() && session.IsFeatureEnabled("limit") && !settings.IsPassthrough() && query.GetKind() == ParameterKind.Select && o >= 0)
			{
				RestrictionBag p = query.AsSelectModel();
				if (p.GetLimit() > 0)
				{
					return a;
				}

				LimitChecker t = new LimitChecker();
				t.Visit(query);
				if (!t.CanApplyLimit())
				{
					return a;
				}

				RestrictionBag v = query.AsSelectModel();
				v.SetLimit(new ValueExpression(FieldKind.Number, o + ""));
				a = true;
				return a;
			}

			return a;
		}

		public virtual void ApplyColumnList(ParsedStatement a)
		{
			// Without a column filter, RewriteVisitor.NoColumns replaces the session's
			// ColumnFilter option.
			string[] d = HasColumnFilter() ? (string[])session.GetRawOption(CacheFeature.ColumnFilter) : RewriteVisitor.NoColumns;
			RewriteVisitor e = RewriteVisitor.ForColumns(d);
			ParsedStatement.NormalizeStatement(a, session, e);
		}

		public void BindParameters()
		{
			// Binding is skipped while preparing and when OffsetRules treats the offset as
			// deferred.
			bool a = !inPrepare && !OffsetRules.IsDeferred(offset);
			if (a)
			{
				BindParameterValues(query, parameters, session.GetOAuthSettings());
			}
		}

		protected internal ClientInfo GetCatalogName()
		{
			ClientInfo a = ResolveCatalog(session, query, parameterMode);
			return a;
		}

		protected internal virtual ColumnMap<string, ColumnSet> LoadColumnMetadata()
		{
			// Once loaded, or while schemaInfo is null, the stored map, possibly null, is returned
			// without reloading.
			if (columnMetadata != null || this.schemaInfo == null)
			{
				return columnMetadata;
			}

			columnMetadata = session.GetMetadataMap(query.GetStatement());
			ColumnMap<string, ColumnSet> a = columnMetadata;
			return a;
		}

		protected internal void ReplaceQuery(ParsedStatement a)
		{
			query = a;
			BindParameters();
		}

		protected internal static void CheckReadOnly(SageConnection a, CommandNode d, ColumnSet e)
		{
			bool g = a.GetBoolSetting("allowreadonlycolumnsinupdate", false);
			// Fails only when the column is in the set, is read-only, and
			// allowreadonlycolumnsinupdate is false.
			bool o = ((ColumnCollection<ColumnInfo>)e).Contains(d.GetName()) && e.IsReadOnly(d.GetName());
			bool p = !o ? true : g;
			if (!p)
			{
				throw ErrorFactory.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", d.GetName());
			}
		}

		protected internal bool PreEvaluate()
		{
			PreEvaluator a = new PreEvaluator(GetConnection());
			try
			{
				return a.Evaluate(query);
			}
			catch (Exception d)
			{
				throw new ProviderException("preEvaluate", KeywordHelper.GetMessage(d), d);
			}
		}

		protected internal void ApplyCatalogRestrictions()
		{
			ISession t = session;
			string[] a = t.GetStringArrayOptionOrDefault(CacheFeature.ValidatedNames, new string[]{"catalog", "schema"});
			// Runs only when settings allow validation and ValidatedNames, which defaults to
			// catalog and schema, is non-empty. Nothing is walked when both checks are switched
			// off.
			if (!settings.SkipsValidation() && a.Length > 0)
			{
				bool d = session.GetBoolOption(CacheFeature.SkipCatalogValidation, false);
				bool e = session.GetBoolOption(CacheFeature.SkipSchemaValidation, false);
				if (query != null && query.GetStatement() != null)
				{
					if (d && e)
					{
						return;
					}

					StatementBase.NameValidator g = new StatementBase.NameValidator(session);
					if (d)
					{
						g.SetValidateCatalog(false);
					}

					if (e)
					{
						g.SetValidateSchema(false);
					}

					new StatementWalker((IDataSource)session, null).Walk(query.GetStatement(), g);
				}
			}
		}

		protected internal void BindParameterValues(ParsedStatement a, ColumnBinder d, BindSettings e)
		{
			if (a != null && a.GetStatement() != null)
			{
				ColumnList<ValueExpression> g = a.GetStatement().GetParameterExpressions();
				if (g != null)
				{
					// Alter and drop statements bind by position, counting only parameter
					// expressions; other statements bind by name. A missing value throws unless
					// AllowUserVariables is set, and then the parameter stays unbound.
					if (a.AsAlterModel() != null || a.AsDropModel() != null)
					{
						int o = 0;
						RowValueEnumerator<ValueExpression> w = g.Iterate();
						try
						{
							while (w.MoveNext())
							{
								ValueExpression p = w.Current;
								if (!p.IsParameter())
								{
									continue;
								}

								ColumnValue t = this.GetParameterAt(d, o);
								if (t == null)
								{
									if (!session.GetBoolSetting("AllowUserVariables", false))
									{
										throw new ProviderException("EvdeFenStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", p.GetName()));
									}
								}
								else
								{
									p.Bind(new ColumnMapping(t.GetDataType(), t.GetValue(), e));
								}

								o++;
							}
						}
						finally
						{
							if (w != null)
							{
								w.Dispose();
							}
						}
					}
					else
					{
						RowValueEnumerator<ValueExpression> w = g.Iterate();
						try
						{
							while (w.MoveNext())
							{
								ValueExpression p = w.Current;
								if (!p.IsParameter())
								{
									continue;
								}

								ColumnValue t = FindParameterByName(d, p.GetName());
								if (t == null)
								{
									if (!session.GetBoolSetting("AllowUserVariables", false))
									{
										throw new ProviderException("EvdeFenStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", p.GetName()));
									}
								}
								else
								{
									p.Bind(new ColumnMapping(t.GetDataType(), t.GetValue(), e));
								}
							}
						}
						finally
						{
							if (w != null)
							{
								w.Dispose();
							}
						}
					}
				}
			}
		}

		private ColumnValue GetParameterAt(ColumnBinder a, int d)
		{
			if (a == null || d >= a.Count())
			{
				return null;
			}

			return a.Get(d);
		}

		private ColumnValue FindParameterByName(ColumnBinder a, string d)
		{
			// Unnamed entries are skipped and the first match wins. The comparison starts past one
			// leading @ on either side, e.g. offsets 1 and 0 for @id and id.
			for (int e = 0; e < a.Count(); e++)
			{
				ColumnValue g = a.Get(e);
				if (g == null || g.GetName() == null)
				{
					continue;
				}

				int o = d.StartsWith("@") ? 1 : 0;
				string p = g.GetName();
				int t = p.StartsWith("@") ? 1 : 0;
				if (KeywordHelper.RegionEquals(d, o, p, t))
				{
					return g;
				}
			}

			return null;
		}

		internal sealed class NameValidator : IBindWriter
		{
			private ISession session;
			private bool validateCatalog;
			private bool validateSchema;
			private bool caseSensitive;
			private string catalog;
			private string schema;
			public NameValidator(ISession a)
			{
				session = a;
				validateCatalog = true;
				validateSchema = true;
			}

			public void SetValidateCatalog(bool a)
			{
				validateCatalog = a;
			}

			public void SetValidateSchema(bool a)
			{
				validateSchema = a;
			}

			/// <summary>
			/// Only qualified names are checked. A null catalog or schema part passes, and the
			/// schema UserViews is always accepted.
			/// </summary>
			public void Validate(StatementScope a, ClientInfo d)
			{
				if (d.IsQualified())
				{
					if (validateCatalog)
					{
						if (d.GetCatalog() == null || this.NamesEqual(this.GetCatalog(), d.GetCatalog()))
						{
						}
						else
						{
							throw ErrorFactory.Create("Verification", ErrorFactory.Format("The catalog name '{0}' is invalid.", d.GetCatalog()));
						}
					}

					if (validateSchema)
					{
						if (d.GetSchema() == null || this.NamesEqual(GetSchema(), d.GetSchema()) || this.NamesEqual("UserViews", d.GetSchema()))
						{
						}
						else
						{
							throw ErrorFactory.Create("Verification", ErrorFactory.Format("The schema name '{0}' is invalid.", d.GetSchema()));
						}
					}
				}
			}

			/// <summary>
			/// Two nulls are equal and one null is not. Case is ignored unless caseSensitive is
			/// set, which nothing in this class does.
			/// </summary>
			private bool NamesEqual(string a, string d)
			{
				if (a == null || d == null)
				{
					return a == null && d == null;
				}

				if (caseSensitive)
				{
					return a != null && a.Equals(d);
				}
				else
				{
					return KeywordHelper.EqualsIgnoreCase(a, d);
				}
			}

			/// <summary>
			/// The session's catalog is read once and kept; a null result is fetched again on the
			/// next call.
			/// </summary>
			private string GetCatalog()
			{
				if (catalog == null)
				{
					catalog = ((IDataSource)session).GetCatalog();
				}

				return catalog;
			}

			private string GetSchema()
			{
				if (schema == null)
				{
					schema = ((IDataSource)session).GetSchema();
				}

				return schema;
			}
		}
	}
}
