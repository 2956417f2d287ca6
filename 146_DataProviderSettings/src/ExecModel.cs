/*
 * Runs queries for a session, either handing them straight to an underlying provider or splitting
 * them into parts the provider runs and parts evaluated locally. ExecuteQuery is the main path: it
 * checks passthrough, provider support and statement kind, and sends UPDATEs that name extra
 * tables through a select-then-update-per-row loop. Otherwise it asks an evaluator how much the
 * provider supports, then either executes straight or runs through a kJk. Execute either compiles
 * and decomposes at once or calls the session's connection after storing the filter and client
 * info in fields that ExecuteQuery reads. Transaction, metadata and lifecycle calls go to the
 * wrapped target through overridable On* hooks, and static fields hold console tracing state
 * shared by all instances.
 */
namespace DataProviderSettings
{
   using System;

   ///<remarks>
   /// Executes queries against a data source, decomposing them where the data source lacks support for them.
   ///<remarks>
   internal class ExecModel : IQueryPlanner, ProviderContext
   {
      ///<summary>
      /// Data source the calls are delegated to
      ///<summary>
      private ProviderContext target;

      ///<summary>
      /// Context
      ///<summary>
      private ISession session;

      ///<summary>
      /// Whether the data source builds its commands itself
      ///<summary>
      private bool targetIsPlanner;

      ///<summary>
      /// Execution options holding the page size
      ///<summary>
      private ExecutionOptions options;

      ///<summary>
      /// Optional
      ///<summary>
      private ClientInfo currentInfo;

      /// <summary>
      /// Delegates with ExecutionOptions.Default, the single static instance shared by every caller
      /// of this overload.
      /// </summary>
      public ExecModel(IDataSource context, ProviderContext chain_target)
         : this(context, chain_target, ExecutionOptions.Default)
      { }

      ///<summary>
      /// Static instance count
      ///<summary>
      private static int instanceCount = 0;

      /// <summary>
      /// Shared with every block tree built by CreateDecomposer. ExecuteQuery calls h() on it
      /// before each decomposed run, and ClearChanges calls v() on it.
      /// </summary>
      private QueryOptions queryOptions = new QueryOptions();

      /// <summary>
      /// Filter passed from Execute to a nested ExecuteQuery. Execute sets it only for the length
      /// of its provider call. ExecuteQuery copies and nulls it on first read, so deeper calls
      /// never see it.
      /// </summary>
      private kvW pendingFilter = null;

      ///<summary>
      /// Current instance number (for correct display of multiple instances in debug output)
      ///<summary>
      private int instanceNumber = instanceCount++; // 0, 1, ...

      /// <summary>
      /// Order matters: session and target are set before the checks and the aggregate registration
      /// use them, and options must be assigned before setupPageSize writes the page size into it.
      /// The cast of context to ISession throws InvalidCastException when the object doesn't
      /// implement that interface.
      /// </summary>
      public ExecModel(IDataSource context, ProviderContext chain_target, ExecutionOptions execution_options)
      {
         session = (ISession)context;
         target = chain_target;

         kkv.k(target != null, "You should pass data source instance to ExecModel c-tor");
         kkv.k((object)target != this, "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");

         // Cached once and read by RequiresDecomposition on every call, so whether the target
         // counts as a planner is fixed at construction.
         targetIsPlanner = target is IQueryPlanner;

         init_command_decorators();

         options = execution_options;

         // Validation
         setupPageSize();
      }

      ///<summary>
      /// Context getter
      ///<summary>
      /// <retval>Context</retval> 
      public ISession GetDatabase()
      {
         ISession res = session;

         return res;
      }

      ///<summary>
      /// Evaluator getter
      ///<summary>
      /// <retval>Evaluator</retval> 
      public IScopeFactory GetEvaluator()
      {
         IScopeFactory res;

         // A target that can also evaluate requests is preferred over a new object created by the
         // session.
         if (target is IScopeFactory)
            res = (IScopeFactory)target;
         else
            res = GetDatabase().CreateAuthenticator();

         return res;
      }

      public ExecutionOptions GetOptions()
      {
         ExecutionOptions res = options;

         return res;
      }

      /// <summary>
      /// Returns the session's active connection rather than target. Execute and the multi-table
      /// update path therefore enter the session's connection chain instead of calling the wrapped
      /// provider directly.
      /// </summary>
      public ProviderContext GetProviderSource()
      {
         ProviderContext exec_runner_chain_5 = GetDatabase().GetActiveConnection();

         return exec_runner_chain_5;
      }

      ///<summary>
      /// Wraps a query container so that it returns the given statement.
      ///<summary>
      public IDocumentContext WrapQuery(IDocumentContext qq, ParsedStatement _correction_option)
      {
         // The inner container keeps its provider and text; only GetQuery answers with the new
         // statement.
         IDocumentContext res = new QueryWrapper(qq, new CommandRequest(_correction_option, 1));

         return res;
      }

      /// <summary>
      /// When RequiresDecomposition holds, target is known to be an IQueryPlanner, so the cast
      /// can't fail and the target builds the tree. Selects, and every statement when the target
      /// isn't a planner, get their tree from CreateDecomposer.
      /// </summary>
      public virtual IBlockTree BuildCommand(CommandBase intermediate_model, ClientInfo original_query_type, JoinKind query_type)
      {
         IBlockTree decomposer = RequiresDecomposition(intermediate_model) ? ((IQueryPlanner)target).BuildCommand(intermediate_model, original_query_type, query_type) : this.CreateDecomposer(intermediate_model, original_query_type, query_type);

         return decomposer;
      }

      /// <summary>
      /// Does nothing when the session has no logger. The query's source text is preferred; when it
      /// is null, the parsed statement's ToString is logged instead.
      /// </summary>
      public void LogQuery(IDocumentContext from)
      {
         ISession context = GetDatabase();
         ITraceSink trace_stream = ((IDataSource)context).GetLogger();

         if (trace_stream != null)
         {
            // Debug tracing
            string from_name = from.GetQuery().L().GetSourceText();
            if (from_name == null)
               from_name = from.GetQuery().L().GetStatement().ToString();

            string user_connection_name = context.GetStringSetting("_userconnection");

            string message_text = StringFormatter.S("Executing query: [{0}]", new object[] { from_name });

            // The string array lines up with the pattern's placeholders: {0} is the user
            // connection name, {1} the message, and {2} and {3} the two tag strings.
            trace_stream.g(3, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[] { user_connection_name, message_text, "EXEC", "Normlz" }, "EXEC", "Normlz");
         }
      }

      /// <summary>
      /// Reads the paging mode from the session, with "Other" as the default, and derives a page
      /// size in one of three ways; only the first two demand a positive result. For example, mode
      /// Fixed with MaxConnections 8 gives 40, while a missing MaxConnections gives 5 * -1 = -5 and
      /// the method throws.
      /// </summary>
      private void setupPageSize()
      {
         string default_from_QP = "Other";

         default_from_QP = session.GetStringOptionOrDefault(CacheFeature.PagingMode, default_from_QP);

         // -1 marks a value that could not be read. Both positive-only branches multiply it to -5,
         // which the final check rejects.
         int __hardcoded_default_page_size = -1;

         int page_size;

         bool requires_positive_size = true;

         if (StringUtil2.S(default_from_QP, "Fixed"))
         {
            int connections_count = session.GetIntOption(CacheFeature.MaxConnections, __hardcoded_default_page_size);
            page_size = 5 * connections_count;
         }
         else if (StringUtil2.S(default_from_QP, "ConnectionString"))
         {
            int configured_page_size = __hardcoded_default_page_size;

            // A PageSize setting that is missing or fails int.Parse is only traced. That leaves -1
            // and ends in the exception below; a value of 30 gives 150.
            string page_size_text = session.GetStringSetting("PageSize");

            if (page_size_text != null)
            {
               try
               {
                  configured_page_size = int.Parse(page_size_text);
               }
               catch (Exception ex)
               {
                  if (kJD.h())
                     kJD.n("Wrong connection property 'PageSize' value: " + page_size_text + "[" + ex.Message + "]", 2);
               }
            }
            else
            {
               if (kJD.h())
                  kJD.n("Connection property 'PageSize' is not initialized", 2);
            }

            page_size = 5 * configured_page_size;
         }
         else
         {
            // In this branch a missing or unparsable SQLEngineCacheSize leaves -1 and raises no
            // exception. SetPageSize then ignores the value, so the options keep their previous
            // page size.
            int cache_size = -1;

            requires_positive_size = false;

            string cache_size_text = session.GetStringSetting("SQLEngineCacheSize");
            if (cache_size_text != null)
            {
               try
               {
                  cache_size = int.Parse(cache_size_text);
               }
               catch (Exception ex)
               {
                  if (kJD.h())
                     kJD.n("Wrong connection property 'SQLEngineCacheSize' (default value will be used): " + cache_size_text + "[" + ex.Message + "]", 2);
               }
            }

            page_size = cache_size;
         }

         // A positive result can still be dropped, because SetPageSize ignores values of 150000
         // and above.
         if (page_size <= 0 && requires_positive_size)
            throw new Exception("Page size is either wrong or not assigned.");

         options.SetPageSize(page_size);
      }

      /// <summary>
      /// Select statements get a kch over the select itself. Any other statement gets a
      /// PushdownQueryNode built from original_query_type instead of the model. Both receive
      /// target, this and the shared queryOptions.
      /// </summary>
      private IBlockTree CreateDecomposer(CommandBase intermediate_model, ClientInfo original_query_type, JoinKind query_type)
      {
         // decompose
         if (intermediate_model is ISelectStatement)
         {
            ISelectStatement in_qq = (ISelectStatement)intermediate_model;

            IBlockTree decomposer = new kch(target, this, in_qq, query_type, queryOptions);

            return decomposer;
         }
         else
         {
            IBlockTree decomposer = new PushdownQueryNode(target, this, original_query_type, query_type, queryOptions);

            return decomposer;
         }
      }

      ///<summary>
      /// Debug output flag and accumulator
      ///<summary>
      public static bool ExtendedTracing = false;
      /// <summary>
      /// Gates EnterContext, TraceMessage, TraceResult and most of the console output in
      /// ExecuteQuery and Execute.
      /// </summary>
      public static bool TracingEnabled = false;
      /// <summary>
      /// Number of the entered context whose rows TraceResult prints. Context numbers start at 1,
      /// so the default 0 matches none.
      /// </summary>
      public static int ResultContext = 0;
      /// <summary>
      /// Copied from TracingEnabled once, at type initialization, when TracingEnabled is still
      /// false; setting TracingEnabled later doesn't change it.
      /// </summary>
      public static bool ShowPlan = TracingEnabled;
      /// <summary>
      /// Stack of [name, context number] pairs, pushed by EnterContext and popped by TraceResult.
      /// It is static, so all instances share it.
      /// </summary>
      public static RowList<object[]> ContextStack = new RowList<object[]>();

      /// <summary>
      /// The number is taken from contextCounter after incrementing, so the first context is #1.
      /// </summary>
      public static void EnterContext(string name)
      {
         if (!TracingEnabled)
            return;

         contextCounter++;
         Console.Out.WriteLine("<< Entering context #" + contextCounter + " [" + name + "] >>");
         ContextStack.Add(new object[] { name, contextCounter });
      }

      /// <summary>
      /// Reports the instance number, followed by "[First entry]" when no context is open, or by
      /// the number of the innermost open context.
      /// </summary>
      private string GetContextPrefix()
      {
         string s6 =
            "Execmodel(" + instanceNumber + " instance) " + (ContextStack.sB() == 0 ? "[First entry]" : " loop in [Context #" + (int)ContextStack.Nx(ContextStack.sB() - 1)[1] + "]") + " -> \n\t";

         return s6;
      }

      public static void TraceMessage(string msg)
      {
         if (!TracingEnabled)
            return;

         // Prefixes the innermost open context number, or nothing when the stack is empty.
         string cur_context = ContextStack.sB() == 0 ? "" : ("[Current context #" + (int)ContextStack.Nx(ContextStack.sB() - 1)[1] + "]" + " ");

         Console.Out.WriteLine(cur_context + msg);
      }

      /// <summary>
      /// Closes the innermost context: it is popped and reported once, and a second call for the
      /// same context number returns early through lastReportedContext. Rows are printed only when
      /// no exception was passed and the context number equals ResultContext.
      /// </summary>
      public static void TraceResult(Exception exc_out_name, IRowSet arr)
      {
         if (!TracingEnabled)
            return;

         if (ContextStack.sB() == 0)
            return;

         var entryFrame = ContextStack.Nx(ContextStack.sB() - 1);
         if (lastReportedContext == (int)entryFrame[1])
            return;

         lastReportedContext = (int)entryFrame[1];

         ContextStack.RemoveAt(ContextStack.sB() - 1);

         if (exc_out_name != null)
            Console.Out.WriteLine("<< Exception while getting result of context #" + entryFrame[1] + " [" + entryFrame[0] + "] " + "(" + exc_out_name + ")" + ">> \n\t");
         else
         {
            Console.Out.WriteLine("<< Getting result of context #" + entryFrame[1] + " [" + entryFrame[0] + "] " + ">> \n\t");

            if (entryFrame == null || (int)entryFrame[1] != ResultContext)
               return;

            ColumnInfo[] metadata = arr.GetColumns(); // result set contract

            {
               // Header line: row number zero, followed by metadata[kx].X() for each column.
               string s6 = String.Format("#{0:d5} ", 0);

               for (int kx = 0; kx < metadata.Length; kx++)
                  s6 = String.Format("{0}| {1} ", s6, metadata[kx].X());

               Console.Out.WriteLine(s6);
            }

            // Trace result
            try
            {
               // Rows are numbered from 1 in five-digit form, such as #00001, and null values are
               // shown as <NULL>.
               int out_line_count = 0;

               while (arr.MoveNext())
               {
                  string s6 = String.Format("#{0:d5} ", ++out_line_count);

                  for (int kx = 0; kx < metadata.Length; kx++)
                  {
                     object value = arr.GetValue(kx);
                     s6 = String.Format("{0}|{1}", s6, value == null ? "<NULL>" : value);
                  }

                  Console.Out.WriteLine(s6);
               }
            }
            catch (Exception ex)
            {
               // Any failure while reading is rethrown as a new Exception that carries only the
               // original message.
               throw new Exception("[Tracing info] Getting resultset has been interrupted by exception: " + ex.Message);
            }
         }
      }

      /// <summary>
      /// Builds a ReaderFlag over the session and this model and fills it through l. It passes the
      /// query, parameters, decomposer, filter and the currentInfo set by Execute, and returns that
      /// same object as the row set. The tracing context is entered before the work and closed in
      /// finally, with the exception if one escaped; that exception is rethrown unchanged.
      /// </summary>
      private IRowSet ExecuteDecomposed(IDocumentContext qq, ColumnBinder pars, int model, kJk decomposer, kvW col, string context_statement_text /* for tracing only */)
      {
         // Execution via Decomposer
         ReaderFlag res = new ReaderFlag(session, this);

         Exception exc_out_name = null;

         try
         {
            EnterContext(context_statement_text);
            res.l(qq, pars, model, decomposer, col, currentInfo);
         }
         catch (Exception ex)
         {
            exc_out_name = ex;
            throw;
         }
         finally
         {
            TraceResult(exc_out_name, res);
         }

         return res;
      }

      /// <summary>
      /// Handles an UPDATE that names extra tables in two stages. It first runs a SELECT over those
      /// tables whose output lists each assignment's HI() expression, followed by the vuu built
      /// from the updated table. It then issues one single-table UPDATE per returned row and sums
      /// the affected row counts.
      /// </summary>
      private IRowSet ExecuteMultiTableUpdate(IDocumentContext qq, UpdateCommand update, ColumnBinder pars, int nesting)
      {
         ClientInfo table = update.sK();
         ColumnList<ClientInfo> table_list = update.R();
         ColumnList<CommandNode> assignments = update.se();
         ColumnList<CommandNode> filter = new ColumnList<CommandNode>();

         using (RowValueEnumerator<CommandNode> assignment_enumerator = assignments.M())
         {
            while (assignment_enumerator.MoveNext())
            {
               CommandNode _expression = assignment_enumerator.Current;

               // Every assignment's HI() must be a CommandNode; anything else aborts before any
               // query runs.
               if (!(_expression.HI() is CommandNode))
                  throw new Exception("Expression cannot be assigned in UPDATE statement");

               filter.Add((CommandNode)_expression.HI());
            }
         }

         filter.Add(new vuu(table));

         QueryCommand select = new QueryCommand(update.L());
         select.ND(filter);
         select.Na(update.sQ());
         select.T(table_list);
         select.A(update.J());

         IDocumentContext select_container = WrapQuery(qq, new ParsedStatement(select));

         // The select goes through the session's connection, not target, with nesting 0.
         IRowSet result = GetProviderSource().ExecuteQuery(select_container, pars, 0);

         StringBuffer upd_stmt_str = new StringBuffer("UPDATE ");
         RequestSender compiler = RequestSender.M();
         upd_stmt_str.PC(compiler.dg(table)).PC(" SET ");
         ColumnBinder new_par_list = new ColumnBinder();
         ColumnInfo[] metadata = result.GetColumns();
         // Builds the fixed part once. Each result column gets a parameter named by its 1-based
         // position, and the first assignments.W() columns become SET items. For example, two
         // assignments and four result columns give UPDATE t SET [a]=@1, [b]=@2.
         for (int kx = 0; kx < metadata.Length; kx++)
         {
            string par_name = (kx + 1).ToString();

            ColumnValue _param = new ColumnValue(par_name, metadata[kx].b(), null);
            new_par_list.Add(_param);

            if (kx < assignments.W())
            {
               if (kx > 0)
                  upd_stmt_str.PC(", ");

               upd_stmt_str.PC("[").PC(assignments.u(kx).L()).PC("]");

               upd_stmt_str.PC("=@").PC(par_name);
            }
         }

         int affected_rows = 0;

         ProviderContext source = GetProviderSource();

         // For each selected row the remaining columns form the WHERE clause. Continuing the
         // example, that is WHERE [c3]=@3 AND [c4]=@4, or [c3] IS NULL when that value is null.
         // Every parameter, including those used only by SET, is rebound to the row's value.
         while (result.MoveNext())
         {
            StringBuffer _update_template_string = new StringBuffer().PC(upd_stmt_str).PC(" WHERE ");

            for (int kx = 0; kx < metadata.Length; kx++)
            {
               ColumnValue _param = new_par_list.u(kx);
               object metadata_value = result.GetValue(kx);
               _param.T(metadata_value);

               if (kx < assignments.W())
                  continue;

               // The first WHERE column has an index equal to assignments.W(), so only the later
               // ones get an AND.
               if (kx > assignments.W())
                  _update_template_string.PC(" AND ");

               _update_template_string.PC("[").PC(metadata[kx].X()).PC("]");

               if (metadata_value == null)
                  _update_template_string.PC(" IS NULL");
               else
               {
                  _update_template_string.PC("=@").PC((kx + 1).ToString());
               }
            }

            // Each per-row statement is parsed anew and wrapped around the caller's container,
            // then logged and run with the caller's nesting value.
            IDocumentContext pqq = WrapQuery(qq, ParsedStatement.Parse(_update_template_string.ToString()));

            LogQuery(pqq);

            IRowSet _upd_res = source.ExecuteQuery(pqq, new_par_list, nesting);

            affected_rows += _upd_res.GetSourceRowCount();
         }

         // Only the summed count is returned; the rows of the select are not exposed.
         IRowSet res = new AffectedRowsResult(affected_rows);

         return res;
      }

      /// <summary>
      /// With need_compile, the request is validated and decomposed directly, bypassing the support
      /// checks in ExecuteQuery. Otherwise ProviderSupport must recognize the query, which is then
      /// sent to the session's connection with col and query stored in fields. The finally block
      /// clears both fields even when the call throws, so they never outlive this call.
      /// </summary>
      public virtual IRowSet Execute(IDocumentContext qq, ColumnBinder pars, int model, bool need_compile, kvW col, ClientInfo query /* for debug outputs only */)
      {
         IRowSet res;

         if (need_compile)
         {
            CommandRequest _decomposer = qq.GetQuery();
            kJk decomposer = new kJk(_decomposer.L().GetStatement(), GetDatabase(), options);
            IScopeFactory _dict = GetEvaluator();
            IEntryScope state = _dict.ValidateRequest(_decomposer);
            // Passes true, the same flag ExecuteQuery uses when the evaluation reports neither
            // full nor partial support.
            decomposer.n(state, true);

            res = ExecuteDecomposed(qq, pars, model, decomposer, col, TracingEnabled ? (GetContextPrefix() + "Direct recursion") : null);
         }
         else
         {
            if (!ProviderSupport.Supports(qq.GetQuery()))
               throw new Exception("Provider doesn't support query: " + RequestSender.M().df(qq.GetQuery().L().GetStatement()));

            ProviderContext c = GetProviderSource();

            pendingFilter = col;
            currentInfo = query;

            try
            {
               // Trace, DEBUG
               if (TracingEnabled)
               {
                  TraceMessage("*** Executing via IDataAccess chain top entry *** -> \n\t" + qq.GetQuery().L().GetStatement().ToString());
               }

               LogQuery(qq);

               res = c.ExecuteQuery(qq, pars, model);
            }
            finally
            {
               pendingFilter = null;
               currentInfo = null;
            }
         }

         return res;
      }

      public virtual void Release()
      {
         target.Release();

         kJD.q(session);
      }

      public virtual void Reset()
      {
         target.Reset();
      }

      public virtual ProviderContext GetDataSource()
      {
         ProviderContext backend = target;

         return backend;
      }

      /// <summary>
      /// Passthrough is decided on every call. When the session is the connection type checked
      /// below, its IsQueryPassthrough flag decides; otherwise KeywordHelper.nT decides on a
      /// session string setting, with false passed. The passthrough path sends the query to target
      /// without reading or clearing pendingFilter.
      /// </summary>
      public IRowSet ExecuteQuery(IDocumentContext qq, ColumnBinder pars, int model)
      {
         CommandRequest _decomposer = qq.GetQuery();

         bool executeStraight;

         if (session is SageConnection)
            executeStraight = ((SageConnection)session).IsQueryPassthrough();
         else
            executeStraight = KeywordHelper.nT(session.GetStringSetting(""), false);

         if (executeStraight)
         {
            IRowSet res = target.ExecuteQuery(qq, pars, model);

            return res;
         }

         // Taken and cleared before any branch below can recurse, so a filter set by Execute
         // applies only to the first nested call.
         kvW filterQuery = pendingFilter;
         pendingFilter = null;

         // Execute immediately on the provider unless the query is one the model evaluates itself
         if (!ProviderSupport.Supports(_decomposer) || RequiresDecomposition(_decomposer.L().GetStatement()))
         {
            // Only UPDATEs with a non-empty table list take the multi-table path; everything else
            // in this branch goes to target unchanged.
            if (target == null)
               throw new Exception("Provider doesn't support query: " + _decomposer.L().GetSourceText());

            CommandBase intermediate_model = _decomposer.L().GetStatement();

            if (intermediate_model is UpdateCommand)
            {
               UpdateCommand update = (UpdateCommand)intermediate_model;
               ColumnList<ClientInfo> table_list = update.R();

               if (table_list != null && table_list.W() > 0)
               {
                  IRowSet res = ExecuteMultiTableUpdate(qq, update, pars, model);

                  return res;
               }
            }

            IRowSet result = target.ExecuteQuery(qq, pars, model);
            return result;
         }

         // Use kJk
         string context_statement_text = null;
         if (TracingEnabled)
         {
            context_statement_text = GetContextPrefix() + _decomposer.L().GetStatement().ToString();
            Console.Out.WriteLine(context_statement_text);
         }

         // A null select model aborts with the statement's own Error when it has one, and with a
         // generic exception otherwise.
         RestrictionBag query = _decomposer.L().AsSelectModel();

         if (query == null)
         {
            Exception _e = _decomposer.L().Error;
            if (_e == null)
               _e = new Exception("Wrong query object");
            throw _e;
         }

         // Runs before the kJk is built on every path that reaches this point, whether or not
         // evaluation follows.
         GetChangeSet().h();

         kJk decomposer = new kJk(query, GetDatabase(), options);

         // With a filter present, evaluation is skipped and the filter goes straight to
         // ExecuteDecomposed.
         if (filterQuery == null && target != null) // Evaluate only when no filter was requested and a data source is attached
         {
            long evaluation_ms_start = Clock.L();

            IScopeFactory _dict = GetEvaluator();
            IEntryScope state = _dict.ValidateRequest(_decomposer);

            // The elapsed time is measured only for the trace line below.
            DataSourceKind evaluation_code = state.GetState();

            if (TracingEnabled)
            {
               string dbg_append = " (evaluated in " + (Clock.L() - evaluation_ms_start) + " msec)";
               Console.Out.WriteLine("Evaluation result -> " + evaluation_code + dbg_append);
            }

            // Supported runs the query on target unchanged, inside a tracing context. Partial and
            // every other state configure the decomposer, with false and true respectively, and
            // continue.
            switch (evaluation_code)
            {
               case DataSourceKind.Supported:
                  {
                     // *** ONLY RECOGNITION, EXECUTE STRAIGHT ***

                     IRowSet value = null;
                     Exception exc_out_name = null;

                     try
                     {
                        EnterContext("Execmodel bypassed ->\n\t" + query);

                        value = target.ExecuteQuery(qq, pars, model);
                     }
                     catch (Exception ex)
                     {
                        exc_out_name = ex;
                        throw;
                     }
                     finally
                     {
                        TraceResult(exc_out_name, value);
                     }

                     return value;
                  }

               case DataSourceKind.Partial:
                  {
                     decomposer.n(state, false);

                     break;
                  }

               default:
                  {
                     decomposer.n(state, true);

                     break;
                  }
            }

            if (ShowPlan)
               TraceState(state.GetItems(), decomposer.L());

            // A non-null result ends the call. Null falls back to ExecuteDecomposed below, where
            // the filter is null on this path.
            IRowSet res = decomposer.o(qq, pars, model, this, session);
            if (res != null)
               return res;
         }

         IRowSet result_value = ExecuteDecomposed(qq, pars, model, decomposer, filterQuery, TracingEnabled ? ("Decompose and execute evaluated query ->\n\t" + query) : null);

         return result_value;
      }

      /// <summary>
      /// Prints one line per unsupported item. Operators are described by W(), nodes by L(), client
      /// infos by v(), the two QueryHandlerBase markers as partial WHERE and GROUP BY, and anything
      /// else by ToString. The "Pushing level" line needs TracingEnabled, but the item lines print
      /// whenever the caller reached this method through ShowPlan.
      /// </summary>
      private void TraceState(RowList<object> state_stack, ErrorCode main_level)
      {
         if (TracingEnabled)
            Console.Out.WriteLine("Pushing level -> " + main_level);

         if (state_stack == null)
            return;

         using (ColumnEnumerator<object> state_items = state_stack.k())
         {
            while (state_items.MoveNext())
            {
               object obj = state_items.Current;

               String what_happend = "not supported: ";
               if (obj is BinaryExpression)
               {
                  what_happend += " operator " + ((BinaryExpression)obj).W();
               }
               else if (obj is CommandNode)
               {
                  what_happend += ((CommandNode)obj).L();
               }
               else if (obj is ClientInfo)
               {
                  what_happend += ((ClientInfo)obj).v();
               }
               else if (obj == QueryHandlerBase.bgx)
               {
                  what_happend += " WHERE (partial only)";
               }
               else if (obj == QueryHandlerBase.bgy)
               {
                  what_happend += " GROUP BY (partial)";
               }
               else
               {
                  what_happend += obj;
               }

               Console.Out.WriteLine(what_happend);
            }
         }
      }

      /// <summary>
      /// True only for a planner target and a non-select statement. ExecuteQuery then sends the
      /// statement to target, and BuildCommand lets the target build it.
      /// </summary>
      private bool RequiresDecomposition(CommandBase intermediate_repr)
      {
         bool mandatory_decomposition = targetIsPlanner && !(intermediate_repr is ISelectStatement);

         return mandatory_decomposition;
      }

      /// <summary>
      /// Registers eleven aggregate filters on the session, one new instance each, every time a
      /// model is constructed; with no session, nothing is registered.
      /// </summary>
      private void init_command_decorators()
      {
         if (session == null)
            return;

         ((IDataSource)session).AddFilter(new CountAggregate());

         ((IDataSource)session).AddFilter(new CountBigAggregate());

         ((IDataSource)session).AddFilter(new StatisticalAggregate());

         ((IDataSource)session).AddFilter(new MedianAggregate());

         ((IDataSource)session).AddFilter(new StdDevAggregate());

         ((IDataSource)session).AddFilter(new StdDevPopAggregate());

         ((IDataSource)session).AddFilter(new VarianceAggregate());

         ((IDataSource)session).AddFilter(new VariancePopAggregate());

         ((IDataSource)session).AddFilter(new SumAggregate());

         ((IDataSource)session).AddFilter(new MinAggregate());

         ((IDataSource)session).AddFilter(new MaxAggregate());
      }

      /// <summary>
      /// Falls back to a DefaultCursor over the session when there is no target or the target
      /// returns null.
      /// </summary>
      public IDocumentContext CreateQuery(CommandRequest model)
      {
         IDocumentContext qq = target == null ? null : target.CreateQuery(model);

         if (qq != null)
            return qq;

         IDocumentContext wrapper_container = new DefaultCursor(GetDatabase(), model);

         return wrapper_container;
      }

      /// <summary>
      /// Always returns null.
      /// </summary>
      public PreparedStatement GetDefaultMapping(IDocumentContext qq)
      {
         PreparedStatement newCont = null;

         return newCont;
      }

      public CatalogInfo[] GetCapabilities()
      {
         CatalogInfo[] catalogs = OnGetStatistics();

         return catalogs;
      }

      public SchemaInfo2[] GetTypeInfo(string catalog)
      {
         SchemaInfo2[] schemas = OnGetTypeInfo(catalog);

         return schemas;
      }

      public void Flush()
      {
         OnFlush();
      }

      public bool GetAutoCommit()
      {
         bool autocommit = OnGetAutoCommit();

         return autocommit;
      }

      public void SetAutoCommit(bool autocommit)
      {
         OnSetAutoCommit(autocommit);
      }

      public void BeginTransaction()
      {
         OnBeginTransaction();
      }

      public void CommitTransaction()
      {
         OnCommitTransaction();
      }

      public void RollbackTransaction()
      {
         OnRollbackTransaction();
      }

      public int GetIsolationLevel()
      {
         int isolationLevel = OnGetIsolationLevel();

         return isolationLevel;
      }

      public void SetIsolationLevel(int isolationLevel)
      {
         OnSetIsolationLevel(isolationLevel);
      }

      /// <summary>
      /// Does nothing; idle notifications aren't forwarded to target.
      /// </summary>
      public void OnIdle()
      {

      }

      public TableInfo[] GetTables(string catalog, string schema, string tableNameLike, string[] types)
      {
         TableInfo[] tables = OnGetTables(catalog, schema, tableNameLike, types);

         return tables;
      }

      public ColumnInfo[] GetColumns(string catalog, string schema, string tableNameLike)
      {
         ColumnInfo[] columns = OnGetColumns(catalog, schema, tableNameLike);

         return columns;
      }

      /*
       * foreign keys for referenced table [catalog.schema.table]
       */
      public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableNameLike, int model)
      {
         ForeignKeyInfo[] keys = OnGetForeignKeys(catalog, schema, tableNameLike, model);

         return keys;
      }

      public IndexInfo[] GetIndexes(string catalog, string schema, string tableNameLike)
      {
         IndexInfo[] indexes = OnGetIndexes(catalog, schema, tableNameLike);

         return indexes;
      }

      public ProcedureInfo[] GetProcedures(string catalog, string schema, string tableNameLike)
      {
         ProcedureInfo[] procedures = OnGetProcedures(catalog, schema, tableNameLike);

         return procedures;
      }

      public ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureNameLike)
      {
         ProcedureParameterInfo[] parameters = OnGetProcedureParameters(catalog, schema, procedureNameLike);

         return parameters;
      }

      /// <summary>
      /// Acts on the model-wide queryOptions through v(), whatever qq is passed.
      /// </summary>
      public void ClearChanges(IDocumentContext qq)
      {
         GetChangeSet().v();
      }

      protected QueryOptions GetChangeSet()
      {
         QueryOptions kvv = queryOptions;

         return kvv;
      }

      /// <summary>
      /// Each On* hook forwards to target after the kkv.k call with its own message; subclasses
      /// override these to serve the call themselves.
      /// </summary>
      protected virtual bool OnGetAutoCommit()
      {
         kkv.k(target != null, "You should override the method: onGetAutoCommit");

         bool autocommit = target.GetAutoCommit();

         return autocommit;
      }

      protected virtual void OnSetAutoCommit(bool autocommit)
      {
         kkv.k(target != null, "You should override the method: onSetAutoCommit");

         target.SetAutoCommit(autocommit);
      }

      protected virtual void OnBeginTransaction()
      {
         kkv.k(target != null, "You should override the method: onBeginTransaction");

         target.BeginTransaction();
      }

      protected virtual void OnCommitTransaction()
      {
         kkv.k(target != null, "You should override the method: onCommitTransaction");

         target.CommitTransaction();
      }

      protected virtual void OnRollbackTransaction()
      {
         kkv.k(target != null, "You should override the method: onRollbackTransaction");

         target.RollbackTransaction();
      }

      protected virtual int OnGetIsolationLevel()
      {
         kkv.k(target != null, "You should override the method: onGetIsolationLevel");

         int isolationlevel = target.GetIsolationLevel();

         return isolationlevel;
      }

      protected virtual void OnSetIsolationLevel(int isolationlevel)
      {
         kkv.k(target != null, "You should override the method: onSetIsolationLevel");

         target.SetIsolationLevel(isolationlevel);
      }

      protected virtual TableInfo[] OnGetTables(string catalog, string schema, string tableNameLike, string[] types)
      {
         kkv.k(target != null, "You should override the method: onGetTables");

         TableInfo[] tables = target.GetTables(catalog, schema, tableNameLike, types);

         return tables;
      }

      protected virtual ColumnInfo[] OnGetColumns(string catalog, string schema, string tableNameLike)
      {
         kkv.k(target != null, "You should override the method: onGetColumns");

         ColumnInfo[] metadata = target.GetColumns(catalog, schema, tableNameLike);

         return metadata;
      }

      protected ForeignKeyInfo[] OnGetForeignKeys(string catalog, string schema, string tableNameLike, int model)
      {
         kkv.k(target != null, "You should override the method: getForeignKeys");

         ForeignKeyInfo[] indexes = target.GetForeignKeys(catalog, schema, tableNameLike, model);

         return indexes;
      }

      protected IndexInfo[] OnGetIndexes(string catalog, string schema, string tableNameLike)
      {
         kkv.k(target != null, "You should override the method: onGetIndexes");

         IndexInfo[] indexes = target.GetIndexes(catalog, schema, tableNameLike);

         return indexes;
      }

      protected virtual ProcedureInfo[] OnGetProcedures(string catalog, string schema, string tableNameLike)
      {
         kkv.k(target != null, "You should override the method: onGetProcedures");

         ProcedureInfo[] procedures = target.GetProcedures(catalog, schema, tableNameLike);

         return procedures;
      }

      protected virtual ProcedureParameterInfo[] OnGetProcedureParameters(string catalog, string schema, string procedureNameLike)
      {
         kkv.k(target != null, "You should override the method: onGetProcedureParameters");

         ProcedureParameterInfo[] parameters = target.GetProcedureParameters(catalog, schema, procedureNameLike);

         return parameters;
      }

      /// <summary>
      /// This hook, OnGetTypeInfo and OnFlush forward to target without the kkv.k call the other
      /// hooks make.
      /// </summary>
      public virtual CatalogInfo[] OnGetStatistics()
      {
         CatalogInfo[] catalogs = target.GetCapabilities();

         return catalogs;
      }

      public virtual SchemaInfo2[] OnGetTypeInfo(string catalog)
      {
         SchemaInfo2[] schemas = target.GetTypeInfo(catalog);

         return schemas;
      }

      public virtual void OnFlush()
      {
         target.Flush();
      }

      #region Tracing

      ///<summary>
      /// Counter of the entered debug contexts.
      ///<summary>
      private static int contextCounter = 0;

      ///<summary>
      /// Number of the context whose result has been traced last.
      ///<summary>
      private static int lastReportedContext = 0;

      #endregion

      #region Recognized level

      ///////////////////////////////////////////////

      private sealed class ProviderSupport
      {
         /// <summary>
         /// A request counts as supported only when its kind compares equal to
         /// ParameterKind.Recognized. Execute requires this on its non-compiling path, and
         /// ExecuteQuery forwards the query instead of evaluating it when the check fails.
         /// </summary>
         public static bool Supports(CommandRequest qr)
         {
            bool recognised_at_typing_level = qr.L().GetKind().CompareTo(ParameterKind.Recognized) == 0;

            return recognised_at_typing_level;
         }
      }

      #endregion
   }

   ///<summary>
   /// Result holding only the number of affected rows.
   ///<summary>
   internal sealed class AffectedRowsResult : MW
   {
      int affectedRows = 0;

      /// <summary>
      /// Only GetAffectedRows is overridden; it returns the count given here.
      /// </summary>
      public AffectedRowsResult(int _affected_rows)
      {
         affectedRows = _affected_rows;
      }

      public override int GetAffectedRows()
      {
         int _res = affectedRows;
         return _res;
      }
   }

   ///<summary>
   /// Query container operational for constructing combined query objects.
   ///<summary>
   internal sealed class QueryWrapper : IDocumentContext
   {
      ///<summary>
      /// Wrapped query container
      ///<summary>
      private IDocumentContext inner;

      ///<summary>
      /// Query returned in place of the wrapped container's query
      ///<summary>
      private CommandRequest query;

      public QueryWrapper(IDocumentContext qq, CommandRequest _correction_option)
      {
         inner = qq;
         SetQuery(_correction_option);
      }

      public IDataSource GetProvider()
      {
         IDataSource _context = inner.GetProvider();

         return _context;
      }

      public string GetText()
      {
         string _processed_name = inner.GetText();

         return _processed_name;
      }

      ///<summary>
      /// Query needed in order to creating composite object
      ///<summary>
      public CommandRequest GetQuery()
      {
         CommandRequest _needed_by_query = this.query;

         return _needed_by_query;
      }

      public void SetQuery(CommandRequest _correction_option)
      {
         this.query = _correction_option;
      }

      ///<summary>
      /// Override terminal.
      ///<summary>
      public void Detach()
      {

      }
   }

   ///<summary>
   /// Execution options, including the page size.
   ///<summary>
   internal abstract class ExecutionOptions
   {
      private bool cacheEnabled = false;

      /// Page size
      private int pageSize = 150000;

      private bool batching = false;
      private int commandTimeout = 0;

      private RowList<JoinKind> capabilities = new RowList<JoinKind>();

      /// <summary>
      /// Cross and Inner are the default capabilities until Configure receives a non-null list,
      /// which replaces them entirely.
      /// </summary>
      public ExecutionOptions()
      {
         capabilities.Add(JoinKind.Cross);
         capabilities.Add(JoinKind.Inner);
      }

      protected virtual void SetCacheEnabled(bool _b_paging_on_remote)
      {
         cacheEnabled = _b_paging_on_remote;
      }

      protected virtual void Configure(bool _b_disable_paging, int disable_paging_threshold, RowList<JoinKind> _after_engines_add)
      {
         batching = _b_disable_paging;
         // Non-positive values are stored as 0, so -5 becomes 0 while 30 stays 30.
         commandTimeout = disable_paging_threshold > 0 ? disable_paging_threshold : 0;

         if (_after_engines_add != null)
            capabilities = _after_engines_add;
      }

      public bool IsCacheEnabled()
      {
         bool _b_paging_on_remote = cacheEnabled;

         return _b_paging_on_remote;
      }

      public bool IsBatching()
      {
         bool _b_disable_paging = batching;

         return _b_disable_paging;
      }

      public int GetCommandTimeout()
      {
         int _disable_paging_threshold = commandTimeout;

         return _disable_paging_threshold;
      }

      public RowList<JoinKind> GetCapabilities()
      {
         RowList<JoinKind> _connection_types_mul = capabilities;

         return _connection_types_mul;
      }

      ///<summary>
      /// Page size setter
      ///<summary>
      public void SetPageSize(int size0)
      {
         // Values outside 1..149999 are dropped and the previous size is kept. For example, 0, -5
         // and 150000 all leave 150000 in place, while 40 is stored.
         if (size0 <= 0 || size0 >= 150000)
            return;

         pageSize = size0;
      }

      ///<summary>
      /// Page size getter
      ///<summary>
      public int GetPageSize()
      {
         int _page_size = pageSize;

         return _page_size;
      }

      /// <summary>
      /// A NullExecutionOptions shared by every ExecModel built with the two-argument constructor.
      /// </summary>
      public static ExecutionOptions Default = new NullExecutionOptions();
   }


   ///<summary>
   /// Options that ignore every configuration change.
   ///</summary>
   internal sealed class NullExecutionOptions : ExecutionOptions
   {
      /// <summary>
      /// Only the two protected hooks are emptied; SetPageSize isn't virtual, so a page size set on
      /// this type still takes effect.
      /// </summary>
      protected override void SetCacheEnabled(bool c)
      {

      }

      protected override void Configure(bool c, int _, RowList<JoinKind> __)
      {

      }
   }
}
