/*
 * Defines an abstract base for commands that run a query on a data connection and hand back a
 * wrapped reader. SetConnection must come first, because Execute uses Context and Capabilities,
 * and this class assigns them only there. Execute does the following in order: opens a trace span,
 * runs the OnPrepareStatement hook, checks capabilities, binds parameters and rewrites the query
 * unless Prepare already built a statement, and optionally logs the masked query. It then runs
 * ApplyExecutionPolicy, asks the subclass for a reader through CreateStatement, and wraps that
 * reader through WrapStatement. Any failure is logged with masked text and rethrown as a
 * CodedException. The nested RestrictionFilter checks catalog and schema names found in the parsed
 * query.
 */
using System;
namespace QueryRewriting
{
	internal abstract class QueryCommandBase : IPlanState
	{
		protected internal DataConnection ActiveConnection = null;

		/// <summary>
		/// SetConnection assigns the same object here and to ActiveConnection; this field then
		/// supplies settings, logging and the statement factory.
		/// </summary>
		protected internal ConfigSource Context = null;

		/// <summary>
		/// Prepare sets this only when prepared statements are allowed. While it is non-null,
		/// Execute skips capability checks and preparation, and SetFetchSize and SetExtraProperties
		/// push their values to it at once. Release clears it.
		/// </summary>
		protected internal ISqlContext CurrentStatement = null;

		protected internal ResultSet Cursor = null;

		protected internal CommandContext Log = null;

		protected internal CommandParameters Parameters = new CommandParameters();

		/// <summary>
		/// Zero means no explicit limit, and RewriteQuery injects MaxRows only while it stays 0.
		/// BindParameters also skips binding when FlagTests.HasFlagTwo(RowLimit) is true.
		/// </summary>
		protected internal int RowLimit = 0;

		protected internal int RetryLimit = 6;

		protected internal bool UseStatementCache = true;

		protected internal bool UseResultCache = true;

		protected internal bool UseParameterCache = true;

		protected internal bool PassthroughEnabled = true;

		/// <summary>
		/// True only while Prepare runs, and reset in its finally. BindParameters binds nothing
		/// during that time.
		/// </summary>
		protected internal bool IsPreparing = false;

		protected internal bool IsEnabled;

		protected internal CachedSettings Capabilities = null;

		protected internal QueryContext Builder = null;

		/// <summary>
		/// Built lazily by GetMetadataQuery, then reused for every later call on this command.
		/// </summary>
		private global::ColumnMapping metadataMapping = null;

		private LookupTable<string, object> cachedValues = null;

		private string errorText = null;

		private LookupTable<string, string> extraProperties = null;

		/// <summary>
		/// It is volatile, so a value written by Cancel on another thread is seen by
		/// IsCancelRequested. Execute resets it to false at the start of each run.
		/// </summary>
		internal volatile bool IsCancelled = false;

		/// <summary>
		/// Set by CaptureTarget, and by PrepareForExecution when a rewrite changed the query.
		/// GetColumnMap loads nothing while this is null.
		/// </summary>
		protected internal MappingSpec Target = null;

		protected internal LookupTable<string, ColumnMapping> ColumnMap = null;

		protected internal QueryDefinition CurrentQuery;

		/// <summary>
		/// GetObjectName passes this value as the d argument of ResolveObjectName, where 1 takes
		/// the same branch as a query whose Wn() is non-null.
		/// </summary>
		protected internal int Timeout;

		protected internal int FetchSize;

		/// <summary>
		/// Created once by EnsureParameterMasker and shared by the error path and LogQuery.
		/// </summary>
		private ParameterMasker parameterMasker = null;

		/// <summary>
		/// Stamped by ApplyExecutionPolicy just before each statement is created.
		/// </summary>
		public long LastExecutionTicks;

		protected internal QueryCommandBase()
		{
			RowLimit = 0;
			PassthroughEnabled = true;
			FetchSize = 0;
		}

		/// <summary>
		/// Execute treats a null result as an unsupported operation and throws.
		/// </summary>
		public abstract DataReaderWrapper CreateStatement();

		/// <summary>
		/// The argument is stored exactly as given, so the DateTime-to-string conversion in
		/// SetParameters is not applied to it.
		/// </summary>
		public virtual DataReaderWrapper Execute(CommandParameters a)
		{
			DataReaderWrapper result;
			// The outer finally disposes this span on every path, including a throw from the
			// attribute calls just below.
			ICursorHandle span = Tracer.e.P(Constants2.r + ".statement");
			try
			{
				span.L("db.operation.name", CurrentQuery.Y().ToString());
				span.L("db.query.text", CurrentQuery.F());
				// Log is fetched again on each run; ApplyExecutionPolicy and WrapStatement use it
				// without a null check, so they rely on this line.
				Log = Context.UO();
				
				this.Parameters = a;
				// Cleared so that a cancel from an earlier run does not carry over.
				IsCancelled = false;
				long startTicks = ArrayUtil.h();
				// Lets the catch block log the query only when the success path has not already
				// done so.
				bool queryLogged = false;
				QueryDefinition query = CurrentQuery;
				try
				{
					span.k();
					OnPrepareStatement();
					
					
					// A statement built by Prepare has already passed these checks and been
					// rewritten, so they are not repeated.
					if (CurrentStatement == null)
					{
						CheckCapabilities();
						
						OnBeforeExecute();
						
						PrepareForExecution();
					}
					if (Capabilities.GetVerbosity() >= 2)
					{
						
						LogQuery(span, query);
						queryLogged = true;
					}
					
					// This runs before CreateStatement, so an exception it lets through stops the
					// run before any reader exists.
					ApplyExecutionPolicy();
					DataReaderWrapper reader = CreateStatement();
					if (reader == null)
					{
						throw CacheErrorFactory.W(ErrorCode.General, "The query cannot be executed: {0} is not supported.", new object[1]
						{
							DataTypeConverter.NB(CurrentQuery.Y())
						});
					}
					
					// If wrapping fails, pK() is called on the raw reader with its own errors
					// ignored, and the wrapping exception is rethrown.
					try
					{
						reader = WrapStatement(reader);
					}
					catch (Exception)
					{
						if (reader != null)
						{
							try
							{
								
								reader.pK();
							}
							catch (Exception)
							{
							}
						}
						throw;
					}
					
					if (Capabilities.GetVerbosity() >= 2)
					{
						
						DataTypeConverter.v(Context, CurrentQuery, RowLimit, -1L, startTicks, parameterMasker);
					}
					result = reader;
				}
				catch (Exception ex)
				{
					// Every failure is recorded on the span and logged with the query text and
					// message passed through the masker. A CodedException is rethrown unchanged;
					// any other exception goes to CacheErrorFactory.t together with its message.
					span.r(ex);
					
					// A failure inside LogQuery is written to the connection log, so it cannot
					// replace the original error.
					if (Capabilities.GetVerbosity() >= 2 && !queryLogged)
					{
						try
						{
							
							LogQuery(span, query);
						}
						catch (Exception logError)
						{
							ActiveConnection.UO().VK(2, LogCategory.Exec, logError);
						}
					}
					
					// The masker may not exist yet if the failure came before LogQuery ran.
					EnsureParameterMasker();
					
					// A null CurrentQuery is logged as the text <NULL>.
					string text = ((CurrentQuery != null) ? parameterMasker.t(CurrentQuery.F(), "parameter") : "<NULL>");
					string message = ErrorMessages.j(ex);
					string text2 = parameterMasker.t(message, "parameter");
					
					
					Context.VJ(1, LogCategory.SqlMessage, "Query Failed: [{0}]. Error: {1}", new object[2]
					{
						text,
						text2
					});
					string[] array = StringUtil.v(6);
					foreach (string str in array)
					{
						
						
						Context.VJ(5, LogCategory.SqlMessage, str, new object[0]);
					}
					
					ActiveConnection.UO().VK(2, LogCategory.Exec, ex);
					
					
					if (ex is CodedException)
					{
						throw;
					}
					throw CacheErrorFactory.t(ErrorCode.General, ex, message, new object[0]);
				}
			}
			finally
			{
				if (span != null)
				{
					((IDisposable)span).Dispose();
				}
			}
			
			return result;
		}

		/// <summary>
		/// A statement is built only when the AllowPreparedStatement setting is true (default
		/// false); otherwise this returns the existing CurrentStatement, which may be null.
		/// IsPreparing stays true throughout, so PrepareForExecution binds no parameter values.
		/// </summary>
		public virtual ISqlContext Prepare()
		{
			IsPreparing = true;
			try
			{
				IDataSource factory = GetStatementFactory();
				
				if (StringUtil.nw(Context.ym("AllowPreparedStatement"), false))
				{
					CheckCapabilities();
					OnBeforeExecute();
					PrepareForExecution();
					// The options carry the rewritten CurrentQuery and Timeout; the fetch size and
					// the current Parameters are then applied to the new statement.
					IOptions options = new IOptions(CurrentQuery, Timeout, null, null);
					CurrentStatement = factory.nZ(options);
					CurrentStatement.ll(FetchSize);
					CurrentStatement.le(GetParameters());
					Cursor = factory.gT(CurrentStatement);
				}
				return CurrentStatement;
			}
			finally
			{
				IsPreparing = false;
			}
		}

		public ISqlContext GetCurrentStatement()
		{
			return CurrentStatement;
		}

		public ResultSet GetCursor()
		{
			return Cursor;
		}

		public DataConnection GetConnection()
		{
			return ActiveConnection;
		}

		/// <summary>
		/// Capabilities is rebuilt from the new connection each time, so settings from an earlier
		/// connection do not carry over.
		/// </summary>
		public void SetConnection(DataConnection a)
		{
			ActiveConnection = a;
			Context = a;
			Capabilities = a.CreateAuthFlags();
		}

		public QueryDefinition GetQuery()
		{
			return CurrentQuery;
		}

		public virtual void SetQuery(QueryDefinition a)
		{
			CurrentQuery = a;
		}

		public int GetTimeout()
		{
			return Timeout;
		}

		public void SetTimeout(int a)
		{
			Timeout = a;
		}

		/// <summary>
		/// An existing prepared statement receives the value at once, so no re-prepare is needed.
		/// </summary>
		public void SetFetchSize(int a)
		{
			FetchSize = a;
			if (CurrentStatement != null)
			{
				CurrentStatement.ll(a);
			}
		}

		public int GetRowLimit()
		{
			return RowLimit;
		}

		public void SetRowLimit(int a)
		{
			RowLimit = a;
		}

		public CommandParameters GetParameters()
		{
			return Parameters;
		}

		/// <summary>
		/// For each parameter whose B() is 5 or 6 and whose value is a DateTime, the string form is
		/// passed to P(). A Utc value is first converted to local time, so 12:00 Utc on a UTC+2
		/// machine gives 14:00 text in the current culture's format. A null argument just clears
		/// Parameters.
		/// </summary>
		public void SetParameters(CommandParameters a)
		{
			if (a != null)
			{
				using (ListEnumerator<DbParameter2> enumerator = a.N())
				{
					while (enumerator.MoveNext())
					{
						DbParameter2 current = enumerator.Current;
						if ((current.B() == 6 || current.B() == 5) && current.L() is DateTime)
						{
							try
							{
								DateTime dateTime = (DateTime)current.L();
								string text = "";
								if (dateTime.Kind == DateTimeKind.Utc)
								{
									text = dateTime.ToLocalTime().ToString();
								}
								else
								{
									text = dateTime.ToString();
								}
								
								
								
								current.P(text);
							}
							catch (Exception ex)
							{
								throw CacheErrorFactory.t(ErrorCode.General, ex, "Error parsing date value in parameter [{0}]", new object[1]
								{
									current.N()
								});
							}
						}
						
					}
				}
			}
			Parameters = a;
		}

		public void SetUseStatementCache(bool a)
		{
			
			UseStatementCache = a;
		}

		public void SetUseResultCache(bool a)
		{
			
			UseResultCache = a;
		}

		public void SetUseParameterCache(bool a)
		{
			
			UseParameterCache = a;
		}

		/// <summary>
		/// The flag is set before the factory call, so IsCancelRequested reports true even if that
		/// call throws.
		/// </summary>
		public virtual void Cancel()
		{
			IsCancelled = true;
			GetStatementFactory().gd(CurrentStatement);
		}

		/// <summary>
		/// Once the statement reference is dropped, the next Execute goes through the full
		/// preparation path again.
		/// </summary>
		public virtual void Release()
		{
			if (CurrentStatement != null)
			{
				CurrentStatement.py();
				
				CurrentStatement = null;
			}
			if (cachedValues != null)
			{
				cachedValues = null;
			}
		}

		public virtual void CaptureTarget()
		{
			
			Target = GetObjectName();
		}

		public virtual int GetRetryLimit()
		{
			return RetryLimit;
		}

		/// <summary>
		/// Returning true makes ApplyColumnSelection read the ColumnFilter setting; an override
		/// that returns false uses ColumnSet.cgt instead.
		/// </summary>
		public virtual bool HasColumnFilter()
		{
			return true;
		}

		public IOptions GetStatementInfo()
		{
			return CurrentStatement?.pw();
		}

		public void SetErrorText(string a)
		{
			errorText = a;
		}

		public string GetErrorText()
		{
			return errorText;
		}

		public bool IsCancelRequested()
		{
			return IsCancelled;
		}

		public IDataSource GetStatementFactory()
		{
			return Context.Un();
		}

		/// <summary>
		/// Kept for statements that CreatePreparedStatement makes later, and also copied at once
		/// onto a statement that already exists.
		/// </summary>
		public void SetExtraProperties(LookupTable<string, string> a)
		{
			extraProperties = a;
			if (CurrentStatement != null && a != null)
			{
				IStreamSource keys = a.Jn();
				while (keys.cb())
				{
					
					string text = (string)keys.cI();
					string value = a.t(text);
					
					CurrentStatement.dw(text, value);
				}
			}
		}

		public QueryContext GetStatementBuilder()
		{
			if (Builder == null)
			{
				Builder = new DefaultStatementBuilder(ActiveConnection);
			}
			
			return Builder;
		}

		public ParameterMasker GetParameterMasker()
		{
			if (parameterMasker == null)
			{
				EnsureParameterMasker();
			}
			
			return parameterMasker;
		}

		/// <summary>
		/// The first matching branch decides the result. No j() gives the spec from
		/// MappingSpec.P("").v(). Passthrough returns j()'s identifier unchanged. d == 1 or a
		/// non-null Wn() returns the identifier's h(), and a null identifier stays null. A non-null
		/// Wd() returns the identifier itself. Anything else gives the P("").v() spec. Example:
		/// with passthrough off, d = 1 and j() set, the result is GetIdentifier().h().
		/// </summary>
		public static MappingSpec ResolveObjectName(ConfigSource a, QueryDefinition b, int d)
		{
			MappingSpec result = null;
			
			if (b.j() == null)
			{
				result = MappingSpec.P("").v();
			}
			else if (a.Ua().GetQueryPassthrough())
			{
				
				if (b.j() != null)
				{
					result = b.j().GetIdentifier();
				}
				else
				{
					result = MappingSpec.P("").v();
				}
			}
			else if (d == 1 || b.Wn() != null)
			{
				
				MappingSpec spec = b.j().GetIdentifier();
				
				if (spec != null)
				{
					spec = spec.h();
				}
				result = spec;
			}
			else if (b.Wd() != null)
			{
				result = b.j().GetIdentifier();
			}
			else
			{
				
				result = MappingSpec.P("").v();
			}
			return result;
		}

		/// <summary>
		/// A missing SqlDialect option falls back to the Sqlite name, and a SqlDialect value goes
		/// through bd. Any other value is cast to string, so a value of another type throws
		/// InvalidCastException, which the catch converts through ExceptionFactory.G.
		/// </summary>
		protected internal static CodeContext ResolveProvider()
		{
			CodeContext result;
			try
			{
				object obj = LdapConnectionFactory.Options.o(ConnectionFlag.SqlDialect);
				
				
				if (null == obj)
				{
					
					result = CodeContext.bK("Sqlite");
				}
				else
				{
					
					
					
					
					if (obj is SqlDialect)
					{
						
						result = CodeContext.bd((SqlDialect)obj);
					}
					else
					{
						
						result = CodeContext.bK((string)obj);
					}
				}
			}
			catch (Exception ex)
			{
				
				throw ExceptionFactory.G(ex, ErrorCode.General);
			}
			return result;
		}

		/// <summary>
		/// A CodedException from OP().X() is rethrown only when its code reads 262148; other coded
		/// errors are logged at level 2 and the run continues. Nothing is recorded when telemetry
		/// is disabled, no configuration loads or no query is set. Otherwise licenseData.i gets 1
		/// for Select, 2 for Update, Delete or Insert, and is not called for other kinds.
		/// </summary>
		protected internal virtual void ApplyExecutionPolicy()
		{
			try
			{
				if (GetConnection().OP() != null)
				{
					
					GetConnection().OP().X();
				}
			}
			catch (CodedException ex)
			{
				
				if (ex.ReadCode().Equals(262148 + ""))
				{
					throw;
				}
				Log.VV(2, LogCategory.SqlTransaction.WithSource(ActiveConnection.GetUserConnectionId()), "Update API Limit file failed. Message: {0}.", new object[1]
				{
					StringUtil.hR(ex)
				});
			}
			
			LastExecutionTicks = ArrayUtil.h();
			if (Capabilities.GetDisableTelemetry())
			{
				return;
			}
			
			
			LicenseData licenseData = DriverConfig.LoadConfiguration();
			if (licenseData == null)
			{
				return;
			}
			if (CurrentQuery == null)
			{
				return;
			}
			OperationType kind = CurrentQuery.Y();
			if (OperationType.Select == kind)
			{
				licenseData.i(Context, 1, 1);
			}
			else if (OperationType.Update == kind || OperationType.Delete == kind || OperationType.Insert == kind)
			{
				licenseData.i(Context, 2, 1);
			}
		}

		/// <summary>
		/// Repeats the OP().X() check, then reads pU() into rowCount, with any error leaving 0, and
		/// records a positive count under 4. The wrapper is chosen by interface, and the combined
		/// check must come first, because a reader implementing both interfaces would otherwise
		/// stop at the MultiResultSet branch.
		/// </summary>
		protected internal virtual DataReaderWrapper WrapStatement(DataReaderWrapper a)
		{
			try
			{
				if (GetConnection().OP() != null)
				{
					
					GetConnection().OP().X();
				}
			}
			catch (CodedException ex)
			{
				
				if (ex.ReadCode().Equals(262148 + ""))
				{
					throw;
				}
				Log.VV(2, LogCategory.SqlTransaction.WithSource(ActiveConnection.GetUserConnectionId()), "Update API Limit file failed. Message: {0}.", new object[1]
				{
					StringUtil.hR(ex)
				});
			}
			
			if (Capabilities.GetDisableTelemetry())
			{
				return a;
			}
			
			
			LicenseData licenseData = DriverConfig.LoadConfiguration();
			if (licenseData == null)
			{
				return a;
			}
			int rowCount = 0;
			if (a != null)
			{
				try
				{
					rowCount = a.pU();
				}
				catch (Exception)
				{
				}
			}
			if (rowCount > 0)
			{
				licenseData.i(Context, 4, rowCount);
			}
			
			if (a is MultiResultSet && a is OutputResultSet)
			{
				return new FullTelemetryReader(Context, a, licenseData);
			}
			if (a is MultiResultSet)
			{
				return new TelemetryRowValidator(Context, a, licenseData);
			}
			if (a is OutputResultSet)
			{
				return new TelemetryValueReader(Context, a, licenseData);
			}
			if (a != null)
			{
				return new TelemetryReaderBase(Context, a, licenseData);
			}
			return a;
		}

		/// <summary>
		/// Binding comes first, so the rewriters see the query with parameter values already bound.
		/// </summary>
		public virtual void PrepareForExecution()
		{
			BindParameters();
			
			
			if (RewriteQuery())
			{
				
				Target = GetObjectName();
			}
		}

		protected internal virtual void OnBeforeExecute()
		{
		}

		/// <summary>
		/// In passthrough mode with PassthroughEnabled, the read-only check runs under the
		/// PASSTHROUGH label; syntax validation always follows.
		/// </summary>
		public virtual void CheckCapabilities()
		{
			if (ActiveConnection.IsQueryPassthrough() && PassthroughEnabled)
			{
				CheckReadOnlyRestriction(DataConnection.DefaultPermissions, "PASSTHROUGH");
			}
			ValidateSyntax();
		}

		protected internal virtual void OnPrepareStatement()
		{
			
		}

		/// <summary>
		/// Returns true if any step changed the query, and each |= keeps an earlier true. The
		/// rewrite steps need passthrough off and a non-null j(). RegenerateSql rebuilds the
		/// definition from the provider's SQL text and rebinds through ReplaceQuery.
		/// </summary>
		public virtual bool RewriteQuery()
		{
			bool flag = false;
			if (!Capabilities.GetQueryPassthrough() && CurrentQuery.j() != null)
			{
				
				// A configured ColumnRewriter is used through P(); when that yields null, a
				// default instance takes its place.
				ColumnRewriter rewriter = ColumnRewriter.P((ColumnRewriter)Context.lT(ConnectionFlag.ColumnRewriter));
				if (rewriter == null)
				{
					rewriter = new ColumnRewriter();
				}
				rewriter.h(Context);
				flag |= rewriter.Visit(CurrentQuery);
				if (Context.dy(ConnectionFlag.CoerceLiteralTypes, false))
				{
					
					LiteralTypeCoercer coercer = new LiteralTypeCoercer(Context);
					flag |= coercer.Visit(CurrentQuery);
				}
				if (Context.dy(ConnectionFlag.RegenerateSql, false))
				{
					
					string str = ResolveProvider().bH(CurrentQuery.j());
					ReplaceQuery(new QueryDefinition(str, (DbObject)CurrentQuery.j().Clone(), CurrentQuery.Y()));
					flag = true;
				}
				// Checked again because ReplaceQuery may have swapped CurrentQuery above.
				if (CurrentQuery.j() != null)
				{
					flag |= ApplyQueryFilter();
				}
			}
			// nJ is given -1 as its default, and any negative value skips the limit step below.
			int maxRows = StringUtil.nJ(Context.ym("MaxRows"), -1);
			// Injection needs all of these: RowLimit 0, A() false, passthrough off, a Select,
			// MaxRows >= 0 and B().P() <= 0. LimitRewriter's t() then decides. Example: with
			// MaxRows = 100, an integer literal "100" is set on B().
			if (RowLimit == 0 && !CurrentQuery.A() && !Capabilities.GetQueryPassthrough() && CurrentQuery.Y() == OperationType.Select && maxRows >= 0)
			{
				
				
				SourceItem limit = CurrentQuery.B();
				if (limit.P() <= 0)
				{
					LimitRewriter limitRewriter = new LimitRewriter();
					limitRewriter.Visit(CurrentQuery);
					if (limitRewriter.t())
					{
						SourceItem limitTarget = CurrentQuery.B();
						limitTarget.C(new RowMatch(LiteralKind.Integer, maxRows + ""));
						flag = true;
					}
				}
			}
			return flag;
		}

		public virtual void ApplyColumnSelection(QueryDefinition a)
		{
			string[] array = HasColumnFilter() ? (string[])Context.lT(ConnectionFlag.ColumnFilter) : ColumnSet.cgt;
			ColumnSet columns = ColumnSet.M(array);
			QueryDefinition.i(a, Context, columns);
		}

		protected internal void ApplyFormatting(QueryDefinition a, ColumnSet b)
		{
			QueryDefinition.i(a, Context, b);
		}

		public void BindParameters()
		{
			if (!IsPreparing && !FlagTests.HasFlagTwo(RowLimit))
			{
				BindParameterValues(CurrentQuery, Parameters, Context.UQ());
			}
		}

		public MappingSpec GetObjectName()
		{
			return ResolveObjectName(Context, CurrentQuery, Timeout);
		}

		/// <summary>
		/// A non-null result is cached; a null result is loaded again on the next call while Target
		/// is set.
		/// </summary>
		public virtual LookupTable<string, ColumnMapping> GetColumnMap()
		{
			if (ColumnMap == null && Target != null)
			{
				
				ColumnMap = Context.lO(CurrentQuery.j());
			}
			return ColumnMap;
		}

		/// <summary>
		/// Queries whose j() has a relation are skipped, and so is any query whose column map fails
		/// to load. Only a loaded map is handed to ComparisonTypeValidator.
		/// </summary>
		protected internal void ApplyColumnMap()
		{
			if (CurrentQuery.j().GetRelation() != null)
			{
				return;
			}
			LookupTable<string, ColumnMapping> cols = null;
			try
			{
				
				cols = GetColumnMap();
			}
			catch (Exception)
			{
				return;
			}
			if (cols != null)
			{
				new ComparisonTypeValidator(cols).Visit(CurrentQuery);
			}
		}

		/// <summary>
		/// Binding runs again so the new definition gets the current Parameters, still subject to
		/// IsPreparing and RowLimit.
		/// </summary>
		protected internal void ReplaceQuery(QueryDefinition a)
		{
			CurrentQuery = a;
			BindParameters();
		}

		/// <summary>
		/// Any exception from the filter is converted by ExceptionFactory.G with ErrorCode.General.
		/// </summary>
		protected internal bool ApplyQueryFilter()
		{
			QueryFilter filter = new QueryFilter(GetConnection());
			try
			{
				return filter.Visit(CurrentQuery);
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.G(ex, ErrorCode.General);
			}
		}

		/// <summary>
		/// In the RestrictionFilter, catalog and schema checks start switched on. Each one is
		/// switched off when it is allowed or is not listed among the restricted names.
		/// </summary>
		protected internal void ApplySchemaRestrictions()
		{
			// The default list holds both names. Nothing is checked for a real database, for an
			// empty list, or when both AllowAnyCatalog and AllowAnySchema are true.
			string[] array = Context.dg(ConnectionFlag.RestrictedNames, new string[2] { "catalog", "schema" });
			if (!Capabilities.GetRealDb() && array.Length > 0)
			{
				
				bool flag = Context.dy(ConnectionFlag.AllowAnyCatalog, false);
				bool flag2 = Context.dy(ConnectionFlag.AllowAnySchema, false);
				
				if (CurrentQuery != null && CurrentQuery.j() != null && (!flag || !flag2))
				{
					RestrictionFilter p = new RestrictionFilter(Context);
					if (flag || !StringUtil.nU(array, "catalog"))
					{
						p.SetCatalogRestricted(false);
					}
					if (flag2 || !StringUtil.nU(array, "schema"))
					{
						p.SetSchemaRestricted(false);
					}
					new global::ColumnMapping(Context, null).v(CurrentQuery.j(), p);
				}
			}
		}

		/// <summary>
		/// Only expressions whose C() is true are bound. Each is matched by name through
		/// FindParameter and given h() with a LiteralValue built from the parameter's B(), L() and
		/// the transaction. An unmatched name throws unless AllowUserVariables is true, in which
		/// case it stays unbound.
		/// </summary>
		protected internal void BindParameterValues(QueryDefinition a, CommandParameters b, ITransaction d)
		{
			if (a == null || a.j() == null)
			{
				return;
			}
			ColumnCollection<RowMatch> expressions = a.j().GetExpressions();
			if (expressions != null)
			{
				using (ListEnumerator<RowMatch> enumerator = expressions.N())
				{
					while (enumerator.MoveNext())
					{
						
						
						RowMatch current = enumerator.Current;
						if (!current.C())
						{
							
							
							continue;
						}
						
						
						
						DbParameter2 parameter = FindParameter(b, current.q());
						if (parameter == null)
						{
							if (!Context.dU("AllowUserVariables", false))
							{
								
								throw CacheErrorFactory.W(ErrorCode.General, "Unable to bind the parameter: {0}.", new object[1] { current.q() });
							}
						}
						else
						{
							
							current.h(new LiteralValue(parameter.B(), parameter.L(), d));
						}
					}
				}
			}
		}

		/// <summary>
		/// statement.pQ() is skipped when nZ returned null.
		/// </summary>
		protected internal virtual ISqlContext CreatePreparedStatement(IDataSource a, IOptions b)
		{
			ISqlContext statement = a.nZ(b);
			if (statement != null)
			{
				statement.ll(FetchSize);
				if (extraProperties != null)
				{
					IStreamSource keys = extraProperties.Jn();
					while (keys.cb())
					{
						
						string text = (string)keys.cI();
						string value = extraProperties.t(text);
						
						statement.dw(text, value);
					}
				}
			}
			if (statement != null)
			{
				ActiveConnection.ld(statement.pQ());
			}
			return statement;
		}

		/// <summary>
		/// This runs a separate OAuthResetQuery on the same connection. Its timeout of 1 is also
		/// the d value that its GetObjectName passes to ResolveObjectName, so that query takes the
		/// d == 1 branch.
		/// </summary>
		protected internal void ResetSchemaCache()
		{
			
			DataReaderWrapper reader = null;
			try
			{
				OAuthResetQuery resetQuery = new OAuthResetQuery();
				resetQuery.SetConnection(ActiveConnection);
				resetQuery.SetQuery(QueryDefinition.i("RESET SCHEMA CACHE"));
				resetQuery.SetTimeout(1);
				reader = resetQuery.Execute(new CommandParameters());
			}
			finally
			{
				if (reader != null)
				{
					reader.pK();
				}
			}
		}

		/// <summary>
		/// The template is built once, with case-sensitive mode when CaseSensitiveMetadata is set;
		/// each call takes A() of it and passes b to t().
		/// </summary>
		protected internal global::ColumnMapping GetMetadataQuery(ConfigSource a, DbObject b)
		{
			if (metadataMapping == null)
			{
				
				
				
				metadataMapping = new global::ColumnMapping(a, null);
				
				if (ActiveConnection.GetBoolProperty(ConnectionFlag.CaseSensitiveMetadata, false))
				{
					metadataMapping.N(global::ColumnMapping.gJ.j);
				}
			}
			global::ColumnMapping result = metadataMapping.A();
			
			result.t(b);
			return result;
		}

		/// <summary>
		/// Target must be set first, for example by CaptureTarget, or this dereferences null.
		/// </summary>
		protected internal virtual ColumnDescriptor[] BuildColumnDefinitions(QueryContext a)
		{
			return a.Kl(Target.j(), Target.L(), Target.M());
		}

		/// <summary>
		/// A syntax error is fatal unless the connection is in passthrough; in passthrough it is
		/// only logged, and only when Log is set.
		/// </summary>
		protected internal void ValidateSyntax()
		{
			try
			{
				SqlHelpers.ApplyStandardVisitors(CurrentQuery.j());
			}
			catch (Exception)
			{
				if (!ActiveConnection.IsQueryPassthrough())
				{
					throw;
				}
				if (Log != null)
				{
					Log.VV(2, LogCategory.SqlTransaction.WithSource(ActiveConnection.GetUserConnectionId()), "The query's syntax is invalid, Query: {0}.", new object[1]
					{
						CurrentQuery.F()
					});
				}
			}
		}

		/// <summary>
		/// Returns at once when XU(a) is true. Otherwise a readonly setting throws, and a writable
		/// source calls Y(a, b); CheckCapabilities passes PASSTHROUGH as b.
		/// </summary>
		public void CheckReadOnlyRestriction(uint a, string b)
		{
			if (ActiveConnection.XU(a))
			{
				return;
			}
			if (ActiveConnection.GetBoolSetting("readonly", false))
			{
				throw CacheErrorFactory.W(ErrorCode.General, "The read-only data source supports only SELECT queries.", new object[0]);
			}
			ActiveConnection.Y(a, b);
		}

		/// <summary>
		/// Entries with a null value or a null name are skipped, and the first match wins. The
		/// offsets passed to StringUtil.t skip a leading @ on either name.
		/// </summary>
		private DbParameter2 FindParameter(CommandParameters a, string b)
		{
			DbParameter2 result = null;
			for (int i = 0; i < a.j(); i++)
			{
				DbParameter2 parameter = ((ColumnCollection<DbParameter2>)a).N(i);
				if (parameter == null || parameter.N() == null)
				{
					continue;
				}
				bool startsWith = b.StartsWith("@");
				string text = parameter.N();
				if (StringUtil.t(b, startsWith ? 1 : 0, text, text.StartsWith("@") ? 1 : 0))
				{
					result = parameter;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Only StoredProcedureQuery instances add parameter names for which XB() is true. Any
		/// error while reading them is ignored, which leaves the base masker in place.
		/// </summary>
		private void EnsureParameterMasker()
		{
			if (parameterMasker != null)
			{
				return;
			}
			parameterMasker = new ParameterMasker();
			parameterMasker.N(StringUtil.hW(ParameterMasker.axh));
			if (!(this is StoredProcedureQuery))
			{
				return;
			}
			try
			{
				ParameterInfo2[] array = ((StoredProcedureQuery)this).GetAllColumns().k();
				for (int i = 0; i < array.Length; i++)
				{
					ParameterInfo2 info = array[i];
					if (info.XB())
					{
						parameterMasker.i(info.j());
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void LogQuery(ICursorHandle a, QueryDefinition b)
		{
			
			
			EnsureParameterMasker();
			// With Log set, the text comes from DataTypeConverter.x; otherwise the raw F() text is
			// used.
			string text = ((Log != null) ? DataTypeConverter.x(b) : b.F());
			a.L("db.query.text", text);
			DataTypeConverter.KQ(Context, parameterMasker.t(text, "parameter"), RowLimit);
			
			
			
			
			if (Parameters != null && Parameters.j() > 0)
			{
				TextBuilder builder = new TextBuilder();
				for (int i = 0; i < Parameters.j(); i++)
				{
					DbParameter2 parameter = ((ColumnCollection<DbParameter2>)Parameters).N(i);
					if (parameter == null)
					{
						continue;
					}
					
					if (i != 0)
					{
						builder.ZT(", ");
					}
					// A parameter without a name is listed under StringUtil.Gs(i).
					string text2 = ((parameter.N() != null) ? parameter.N() : StringUtil.Gs(i));
					builder.ZT(text2);
					builder.ZT(" = ");
					object obj = parameter.L();
					string text3 = text2;
					OperationType kind = b.Y();
					// For Call and Execute, the masking lookup name comes from procedure column i
					// when GD(text2) is true and that column exists. For Upsert it comes from the
					// i-th definition column.
					if (OperationType.Call == kind || OperationType.Execute == kind)
					{
						if (StringUtil.GD(text2) && ((StoredProcedureQuery)this).GetAllColumns().j() > i)
						{
							StoredProcedureQuery procedure = (StoredProcedureQuery)this;
							text3 = procedure.GetAllColumns().i(i);
						}
					}
					else if (OperationType.Upsert == kind && i < b.Wn().GetDefinitionColumns().j())
					{
						text3 = b.Wn().GetDefinitionColumns().N(i).t();
					}
					if (text3.StartsWith("@"))
					{
						
						text3 = StringSlice.h(text3, 1);
					}
					// The lookup name is compared without its @, and a match prints ****** in
					// place of the value.
					if (parameterMasker.D("parameter", text3))
					{
						
						obj = "******";
					}
					if (obj == null)
					{
						builder.ZT("null");
						continue;
					}
					if (obj is DateTimeParameterValue)
					{
						
						DateTimeParameterValue dateValue = (DateTimeParameterValue)obj;
						// An sE() of 1 formats as yyyy-MM-dd; any other value uses StringUtil.axw.
						builder.ZT(dateValue.np((1 != dateValue.sE()) ? StringUtil.axw : "yyyy-MM-dd"));
						continue;
					}
					
					builder.ZT(obj);
				}
				Context.VJ(2, LogCategory.ExecParsed, StringFormatter.j("Parameter: {0}", new object[1] { builder.ToString() }), new object[0]);
			}
		}

		/// <summary>
		/// Validate checks only specs for which wL() is true; each expected name is read from the
		/// context on first use and cached per filter.
		/// </summary>
		internal sealed class RestrictionFilter : IRestrictionFilter
		{
			private ConfigSource context;

			private bool checkCatalog;

			private bool checkSchema;

			private bool caseSensitive;

			private string catalogName;

			private string schemaName;

			private string userViewsSchemaName;

			public RestrictionFilter(ConfigSource a)
			{
				context = a;
				checkCatalog = true;
				checkSchema = true;
			}

			public void SetCatalogRestricted(bool a)
			{
				checkCatalog = a;
			}

			public void SetSchemaRestricted(bool a)
			{
				checkSchema = a;
			}

			public void Validate(ResultMapper a, MappingSpec b)
			{
				if (!b.wL())
				{
					return;
				}
				if (checkCatalog && b.j() != null && !NamesMatch(GetCatalogName(), b.j()))
				{
					throw CacheErrorFactory.W(ErrorCode.General, "The catalog name '{0}' is invalid.", new object[1]
					{
						b.j()
					});
				}
				// A schema passes if it matches either the connection schema or the user-views
				// schema name.
				if (checkSchema && b.L() != null && !NamesMatch(GetSchemaName(), b.L()) && !NamesMatch(GetUserViewsSchemaName(), b.L()))
				{
					throw CacheErrorFactory.W(ErrorCode.General, "The schema name '{0}' is invalid.", new object[1]
					{
						b.L()
					});
				}
			}

			/// <summary>
			/// Two nulls match and a single null never does. Otherwise StringUtil.nk compares,
			/// unless caseSensitive is set, in which case exact Equals is required.
			/// </summary>
			private bool NamesMatch(string a, string b)
			{
				if (a == null || b == null)
				{
					return a == null && b == null;
				}
				if (caseSensitive)
				{
					return a != null && a.Equals(b);
				}
				return StringUtil.nk(a, b);
			}

			private string GetCatalogName()
			{
				if (catalogName == null)
				{
					catalogName = context.UT();
				}
				return catalogName;
			}

			private string GetSchemaName()
			{
				if (schemaName == null)
				{
					schemaName = context.UV();
				}
				return schemaName;
			}

			private string GetUserViewsSchemaName()
			{
				if (userViewsSchemaName == null)
				{
					userViewsSchemaName = context.ym("UserViewsSchemaName");
					// Falls back to UserViews whenever StringUtil.uu is true for the setting.
					if (StringUtil.uu(userViewsSchemaName))
					{
						userViewsSchemaName = "UserViews";
					}
				}
				return userViewsSchemaName;
			}
		}
	}
}
