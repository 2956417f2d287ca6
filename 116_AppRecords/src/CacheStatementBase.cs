/*
 * Base for statements run against a CacheHost session. Initialize stores the session, command and
 * mode and derives the cache key, and Execute drives each run. Execute logs the query and its
 * parameters when hg() is 2 or more, and passes the statement to the data access's nI. When Source
 * is null it runs Validate, OnBeforeExecute and PrepareCache, then SetStartTime, the subclass's
 * ExecuteStatement and ProcessResult, wrapping any failure in a DataAccessException. The default
 * PrepareCache applies date formatting and cache rules, and rebuilds the cache key when the rules
 * change the command.
 */
using System;
using System.Data;
using System.Data.SqlTypes;

namespace App.Records
{
    /* ---------------------------------------------------------------------
     * CacheStatementBase is the base class that implements the
     * database statement.
     * --------------------------------------------------------------------- */
    abstract class CacheStatementBase: Fd, IDataAccessor
    {
        protected internal CacheStatementBase() : base()
        {
            // Starts at 0. CacheStatement may pass a different value to the statements it runs.
            this.Options = 0;
        }

        protected internal abstract DataReader ExecuteStatement();

        protected internal CacheHost Session;
        protected internal ConnectionOptions Logger;
        protected internal int Options;
        protected internal CacheCommand Command;
        protected internal int ExecutionMode;
        protected internal bool IsClosed;

        protected internal DataReader Result;
        protected internal SP CacheKey;

        protected internal AccessDictionary<string, Wu> ColumnMetadata;
        protected internal CommandInfo Source;

        /// <summary>
        /// Starts as an empty collection. Execute replaces it with whatever is passed in, including
        /// null.
        /// </summary>
        protected internal CommandParameters Arguments = new CommandParameters();

        private bool detectDataTruncation;

        private YT provider;

        private AccessDictionary<string, object> namedParameters;

        /// <summary>
        /// Set by SetStartTime just before ExecuteStatement. CacheStatement.ProcessResult passes it
        /// to the timing report.
        /// </summary>
        public long Timestamp;

        /// <summary>
        /// Does nothing, and GetCreator always returns null.
        /// </summary>
        public void Attach(IDataAccessor owner)
        {
        }

        public IDataAccessor GetCreator()
        {
            IDataAccessor owner = null;
            return owner;
        }

        public virtual DataReader Execute(CommandParameters parameters)
        {
            this.Logger = this.Session.Pa();
            this.Arguments = parameters;
            long startTime = 0L;

            if (this.Session.hg() >= 2)
            {
                startTime = ByteArrayUtility.p();
                this.Session.LG(StringFormatter.j("Executing query: [{0}].", new object[] { this.Command.D() }), 2);
                if (this.Arguments != null && this.Arguments.w() > 0)
                {
                    StringBuilderWrapper text = new StringBuilderWrapper();
                    for (int i = 0; i < this.Arguments.w(); i++)
                    {
                        EJ parameter = this.Arguments.N(i);
                        if (i != 0)
                        {
                            text.uq(", ");
                        }
                        // Unnamed parameters are shown by their index, for example "0 = 5, name =
                        // null".
                        text.uq(parameter.g() == null ? i + "" : parameter.g());
                        text.uq(" = ");
                        text.uq(parameter.B() == null ? "null" : parameter.B());
                    }
                    this.Session.LG(StringFormatter.j("Parameter: {0}", new object[] { text.ToString() }), 2);
                }
            }

            DataAccessBase access = this.Session.Ly();
            access.nI(this);
            DataReader result;
            try
            {
                // Validation and preparation are skipped when Source is already set.
                if (this.Source == null)
                {
                    this.Validate();
                    this.OnBeforeExecute();
                    this.PrepareCache();
                }
                this.SetStartTime();
                DataReader reader = this.ExecuteStatement();
                if (reader == null)
                {
                    throw ExceptionFactory.m("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[] { this.Command.U() });
                }
                this.Result = this.ProcessResult(reader);
                // Timing is reported through ConnectionStringParser.B unless the reader is an FJ
                // whose WY() holds.
                if (!((object)reader is FJ && ((FJ)(object)reader).WY()))
                {
                    if (this.Session.hg() >= 2)
                    {
                        ConnectionStringParser.B(this.Session, this.Command, this.Options, -1L, startTime);
                    }
                }
                result = this.Result;
            }
            catch (Exception ex)
            {
                string sql = this.Command == null ? "<NULL>" : this.Command.D();
                this.Session.LG("Query Failed: [" + sql + "]. Error: " + ExceptionHelper.K(ex), 0);
                // Every failure, including the specific errors from Validate and ExecuteStatement,
                // is logged at level 0 and rethrown as a DataAccessException carrying the text
                // from ExceptionHelper.K.
                throw new DataAccessException("EvdeFenStatement", ExceptionHelper.K(ex));
            }
            return result;
        }

        public CacheHost GetSession()
        {
            CacheHost context = this.Session;
            return context;
        }

        public CacheCommand GetCommand()
        {
            CacheCommand torquesql = this.Command;
            return torquesql;
        }

        public int GetExecutionMode()
        {
            int rc = this.ExecutionMode;
            return rc;
        }

        public int GetOptions()
        {
            int paramsSet = this.Options;
            return paramsSet;
        }

        public void SetOptions(int paramSet)
        {
            this.Options = paramSet;
        }

        public CommandParameters GetArguments()
        {
            CommandParameters parameters = this.Arguments;
            return parameters;
        }

        public void FormatDateArguments(CommandParameters v_dictionary_0)
        {
            if (v_dictionary_0 != null)
            {
                /* For a date-type parameter, we need to convert it to local time formatted string. */
                iE<EJ> a = v_dictionary_0.o();
                try
                {
                    while (a.MoveNext())
                    {
                        EJ slist = a.Current;
                        // Only parameters whose A() is 5 or 6 and which hold a DateTime are
                        // rewritten, as strings in the current culture's default format. A UTC
                        // value is converted with ToLocalTime first; any other Kind is formatted
                        // as it is.
                        if (slist.A() == 6 || slist.A() == 5)
                        {
                            if (slist.B() is DateTime)
                            {
                                try
                                {
                                    DateTime sdatetime = (DateTime)slist.B();
                                    string stime;
                                    if (sdatetime.Kind == DateTimeKind.Utc)
                                    {
                                        stime = sdatetime.ToLocalTime().ToString();
                                    }
                                    else
                                    {
                                        stime = sdatetime.ToString();
                                    }
                                    slist.o(stime);
                                }
                                catch (Exception)
                                {
                                    throw new DataAccessException("Error", ExceptionFactory.H("Error parsing date value in parameter [{0]}]", new object[] { slist.g() }));
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (a != null)
                    {
                        ((IDisposable)a).Dispose();
                    }
                }
            }
            // The passed collection becomes Arguments even when it is null.
            this.Arguments = v_dictionary_0;
        }

        public virtual void Release()
        {
            /* reset the result set */
            if (this.Result != null)
            {
                // A close error here propagates before Source is cleared, while errors from
                // closing Source's reader are ignored.
                this.Result.Close();
                this.Result = null;
            }

            if (this.Source != null)
            {
                DataReader rs = this.Source.e();
                if (rs != null)
                {
                    try { rs.Close(); }
                    catch (Exception) { }
                }
            }
            this.Source = null;

            /* clear the parameter */
            if (this.namedParameters != null)
            {
                this.namedParameters = null;
            }
        }

        public virtual void Initialize(CacheHost context, CacheCommand v_Torquesql_0, int v_cs_1)
        {
            this.Session = context;
            this.Command = v_Torquesql_0;
            this.ExecutionMode = v_cs_1;
            // The key is computed from the command as given; PrepareCache may recompute it after
            // rules rewrite the command.
            this.CacheKey = GetCacheKey();
        }

        public void SetParameter(string v_Name_0, object v_value_1)
        {
            // Names rejected by DataHelper.dQ are ignored.
            if (!DataHelper.dQ(v_Name_0))
            {
                if (this.namedParameters == null)
                {
                    this.namedParameters = new AccessDictionary<string, object>();
                }
                // Names are lower-cased, so "Id" and "ID" share one entry. A null value removes an
                // existing entry, but a null for a new name is stored.
                string v_lowerCaseName_2 = v_Name_0.ToLower();
                if (this.namedParameters.ContainsKey(v_lowerCaseName_2))
                {
                    if (v_value_1 == null)
                    {
                        this.namedParameters.y(v_lowerCaseName_2);
                    }
                    else
                    {
                        this.namedParameters.r(v_lowerCaseName_2, v_value_1);
                    }
                }
                else
                {
                    this.namedParameters.r(v_lowerCaseName_2, v_value_1);
                }
            }
        }

        public object GetParameter(string v_Name_0)
        {
            // Returns null when the name is rejected or no parameters have been set; lookup is
            // lower-cased as in SetParameter.
            if (!DataHelper.dQ(v_Name_0) && this.namedParameters != null)
            {
                string v_lowerCaseName_1 = v_Name_0.ToLower();
                return this.namedParameters.N(v_lowerCaseName_1);
            }
            else
            {
                return null;
            }
        }

        internal YT CreateProvider()
        {
            // Created lazily from the configured type through Activator. When nothing is
            // configured it stays null, and configuration is read again on the next call.
            if (this.provider == null)
            {
                Object v_yObj_0 = ConfigurationHelper.h.C(ColumnType.CounterProvider);
                if (v_yObj_0 != null)
                {
                    this.provider = (YT)Activator.CreateInstance((Type)v_yObj_0);
                }
            }
            return this.provider;
        }

        public static SP BuildCacheKey(CacheHost v_context_0, CacheCommand v_Command_1, int v_cs_2)
        {
            // Checked in order: no V() gives an empty SP; Lg() gives V().MJ(); mode 1 or a set
            // Lw() gives V().MJ() passed through x(); a set Le() gives V().MJ(); anything else
            // gives an empty SP. Only the mode-1 branch can return null, when MJ() returns null.
            if (v_Command_1.V() == null)
            {
                return new SP("");
            }
            if (v_context_0.Lg())
            {
                if (v_Command_1.V() != null)
                {
                    return v_Command_1.V().MJ();
                }
                return new SP("");
            }
            if (v_cs_2 == 1 || v_Command_1.Lw() != null)
            {
                SP ds = v_Command_1.V().MJ();
                if (ds != null)
                {
                    ds = ds.x();
                }
                return ds;
            }
            if (v_Command_1.Le() != null)
            {
                return v_Command_1.V().MJ();
            }
            return new SP("");
        }

        public DataAccessBase CreateCommand(EP config)
        {
            DataAccessBase driverDataSource = (this.Session.Q(config));
            driverDataSource.nI(this);
            return driverDataSource;
        }

        protected internal static SqlDialects CreateSqliteConnection()
        {
            try
            {
                // The dialect name comes from configuration and defaults to Sqlite; any failure is
                // rethrown as a DataAccessException.
                return SqlDialects.e(ConfigurationHelper.h.N(ColumnType.SqlDialect, "Sqlite"));
            }
            catch (Exception ex)
            {
                throw new DataAccessException("", ExceptionHelper.K(ex));
            }
        }

        private static iV GetDynamicLibraries()
        {
            string[] expressions = ConfigurationHelper.h.C(ColumnType.DynamicLibraries, new string[0]);
            iV dynamicLibraries = iV.g(expressions);
            return dynamicLibraries;
        }

        protected internal virtual void SetStartTime()
        {
            this.Timestamp = ByteArrayUtility.p();
        }

        protected internal virtual DataReader ProcessResult(DataReader v_Result_0)
        {
            DataReader v_result_1 = v_Result_0;

            return v_result_1;
        }

        protected internal virtual void PrepareCache()
        {
            ApplyDateFormat();

            // The cache key is rebuilt only when ApplyCacheRules reports that the command changed.
            bool v_regularExpressionWillBeCalled_0 = this.ApplyCacheRules();
            if (v_regularExpressionWillBeCalled_0)
            {
                this.CacheKey = GetCacheKey();
            }
        }

        protected internal virtual void OnBeforeExecute()
        {
            return;
        }

        protected internal virtual void Validate()
        {
        }

        public virtual Boolean ApplyCacheRules()
        {
            Boolean v_flag_0 = false;

            /* parameter binding */
            Qu plist;
            // Binding and rewriting run only when Lg() is false and the command has a V(). The
            // binder comes from configuration through Qu.F, with a new Qu as the fallback.
            if (!Session.Lg() && Command.V() != null)
            {
                plist = Qu.F((Qu)ConfigurationHelper.h.C(ColumnType.ParameterBinder));
                if (plist == null)
                {
                    plist = new Qu();
                }
                plist.j(Session);
                v_flag_0 |= plist.m(Command);
                if (ConfigurationHelper.h.Q(ColumnType.RewriteQuery, false))
                {
                    // The command is replaced by the dialect's rendering of V(). ReplaceCommand
                    // also reapplies date formatting, and the rewrite always counts as a change.
                    string newsql = CreateSqliteConnection().eT(Command.V());
                    this.ReplaceCommand(CacheCommand.p(newsql));
                    v_flag_0 = true;
                }
            }

            if (Command.V() != null)
            {
                // PreEvaluate runs whenever V() exists, even when Lg() holds, and its result is
                // combined with the earlier ones.
                v_flag_0 |= PreEvaluate();
            }

            Boolean v_regularExpressionWillBeCalled_0 = v_flag_0;
            return v_regularExpressionWillBeCalled_0;
        }

        public virtual void ApplyConfig(CacheCommand v_Torquesql_0)
        {
            try
            {
                iV dLibrary = CacheStatementBase.GetDynamicLibraries();
                if (dLibrary != null)
                {
                    v_Torquesql_0.i(dLibrary);
                }
            }
            catch (Exception tx)
            {
                // Failures while attaching libraries are only logged as a warning at level 2; the
                // command is left as it was.
                this.Session.LG(StringFormatter.j("Warning: {0}", new object[] { DataHelper.ki(tx) }), 2);
            }
        }

        public void ApplyDateFormat()
        {
            // Runs when detectDataTruncation is set or WR.r accepts Options. The default pattern
            // includes milliseconds and a time-zone offset.
            if (this.detectDataTruncation || WR.r(this.Options))
            {
                ConnectionStringParser.K(this.Command, this.Arguments, ConfigurationHelper.h.N(ColumnType.DateFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
            }
        }

        protected internal SP GetCacheKey()
        {
            SP ds = CacheStatementBase.BuildCacheKey(this.Session, this.Command, this.ExecutionMode);
            return ds;
        }

        protected internal virtual AccessDictionary<string, Wu> GetColumnMetadata()
        {
            // Computed once, and only when a cache key exists. The stored value is Session.A of
            // V().
            if (this.ColumnMetadata == null && this.CacheKey != null)
            {
                ResultSet<mJ> pks = null;
                ResultSet<SP> fks = null;
                if (Command.o() != null)
                {
                    pks = Command.o().XE();

                    if ((object)Command.o() is Sl)
                    {
                        fks = ((Sl)(object)Command.o()).T();
                    }
                }
                this.ColumnMetadata = this.Session.A(Command.V());
            }
            return this.ColumnMetadata;
        }

        protected internal void ReplaceCommand(CacheCommand newCommand)
        {
            this.Command = newCommand;
            // Date formatting is applied again so that the new command gets it too.
            this.ApplyDateFormat();
        }

        protected internal static void CheckColumnWritable(CacheHost v_context_0, iZ field, Wu relation)
        {
            Boolean v_sqlLoadWriteToReadonly_0 = v_context_0.p("allowreadonlycolumnsinupdate", false);
            // Throws only when the session's allowreadonlycolumnsinupdate setting is off and both
            // F and NN hold for the field's j().
            Boolean v_ro_2 = (relation.F(field.j())) && (relation.NN(field.j()));
            if (!v_sqlLoadWriteToReadonly_0 && v_ro_2)
            {
                throw ExceptionFactory.m("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { field.j() });
            }
        }

        protected internal bool PreEvaluate()
        {
            Qo evaluator = new Qo(this.GetSession());
            try
            {
                // Any error from the evaluator is rethrown as a DataAccessException.
                return evaluator.m(this.Command);
            }
            catch (Exception ex)
            {
                throw new DataAccessException("preEvaluate", DataHelper.ki(ex));
            }
        }
    }
}
