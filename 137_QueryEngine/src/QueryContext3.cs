/*
 * Holds the state of one query execution: the command, its parameters, the plan, the mode and
 * session options read once at construction. Builders ask it for session services, cursor type
 * maps and parameter values. GetDepth decides from the mode, and for some modes from the shape of
 * the statement, whether to return the mode or 0. GetItem resolves parameter names against the
 * assigned parameters.
 */
namespace QueryEngine
{
    internal class QueryContext3 : IQueryContext
    {
        private ExecutableCommand command;
        private ExecutionContext parameters;
        private QueryPlan2 plan;
        private int mode;
        private System.Collections.Generic.HashSet<TableInfo> visited;
        private ExpressionVisitor scope;
        private TableInfo key;
        private bool cancelled;
        private uhK state;
        private uhh errors;
        private ISessionContext session;

        public static void LogError(int level, string message, ILogSink2 sink)
        {
            // Entries always carry the same fixed category texts; only the level and message vary.
            sink.WriteEntry(level, "EM", message, "SQL ", "Messag");
        }

        public static void LogWarning(string message, ILogSink2 sink)
        {
            // Warnings are written at level 6.
            LogError(6, message, sink);
        }

        private bool caseSensitive = false;
        public QueryContext3(ExecutableCommand command, int mode, QueryPlan2 plan)
        {
            this.command = command;
            this.plan = plan;
            parameters = command.qr();
            this.mode = mode;
            scope = command.GetScope();
            key = command.GetKey();
            // Both helper objects are created with a reference to this context.
            state = new uhO.Ad(this);
            errors = new uht.Au(this);
            this.session = (ISessionContext)command.qK();
            cancelled = this.session.GetOptionBool(ConnectionOption.ej, false);
            // Session option QueryEngineCaseSensitive, default false, is read once; HasErrors
            // returns its negation.
            caseSensitive = this.session.GetBoolOption("QueryEngineCaseSensitive", false);
        }

        public ISessionContext GetSession()
        {
            ISessionContext result = this.session;
            return result;
        }

        public TypeMap CreateCursor(bool useLogFactory)
        {
            // true selects the session's log factory, false its profile log factory.
            TypeMap result = useLogFactory ? this.session.GetLogFactory() : this.session.GetProfileLogFactory();
            return result;
        }

        public bool IsCancelled()
        {
            bool result = cancelled;
            return result;
        }

        public uhK GetState()
        {
            uhK result = state;
            return result;
        }

        public uhh GetErrors()
        {
            uhh result = errors;
            return result;
        }

        public bool HasErrors()
        {
            bool result = !caseSensitive;
            return result;
        }

        public QueryPlan2 GetCache()
        {
            QueryPlan2 result = plan;
            return result;
        }

        public ExecutionContext GetOptions()
        {
            ExecutionContext result = parameters;
            return result;
        }

        public int GetDepth()
        {
            {
                // Mode 0, or a mode for which PageOps.M holds, is returned unchanged.
                bool isPaged = mode != 0 && !PageOps.M(mode);
                if (!isPaged) 
                {
                    return mode;
                }

                // When PageOps.V is false the mode is kept without inspecting the statement.
                bool checksStatement = !PageOps.V(mode);
                if (!checksStatement) 
                {
                    ColumnSet statement = command.qX().C().S();
                    // Any of these statement features makes the method return 0.
                    bool isPlain = statement.fw() == null && !statement.fK() && !statement.e() && statement.mh().fv() <= 0 && !(statement.my().fv() > 0);
                    if (!isPlain) 
                    {
                        return 0;
                    }

                    IExpressionEnumerator<Expression> columns = statement.fJ().fr();
                    try
                    {
                        while (columns.MoveNext())
                        {
                            Expression column = columns.Current;
                            {
                                // A column that is an AggregateTerm with a keyword name also
                                // yields 0; plain columns and other calls are accepted.
                                bool isPlainColumn = !(column is AggregateTerm) || !SelectPlanBuilder.IsKeyword(column.e());
                                if (!isPlainColumn) 
                                {
                                    return 0;
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (columns != null)
                        {
                            ((System.IDisposable)columns).Dispose();
                        }
                    }
                }

                return mode;
            }
        }

        public ExpressionVisitor GetScope()
        {
            ExpressionVisitor result = scope;
            return result;
        }

        public TableInfo GetKey()
        {
            TableInfo result = key;
            return result;
        }

        public uhl GetLogger()
        {
            uhl result = plan.A();
            return result;
        }

        public QueryOptions GetRegistry()
        {
            QueryOptions result = plan.O();
            return result;
        }

        public System.Collections.Generic.HashSet<TableInfo> GetVisited()
        {
            System.Collections.Generic.HashSet<TableInfo> result = visited;
            return result;
        }

        public void SetVisited(System.Collections.Generic.HashSet<TableInfo> tables)
        {
            visited = tables;
        }

        public ExecutableCommand GetRequest()
        {
            ExecutableCommand result = command;
            return result;
        }

        public IParameterItem GetItem(string name)
        {
            ExecutionContext assigned = GetOptions();
            {
                // With no assigned parameters, modes accepted by PageOps.M get an item of type 16
                // with value "0" for any name; other modes throw.
                bool missing = assigned == null || assigned.Count == 0;
                if (missing) 
                {
                    bool allowsDefault = PageOps.M(mode);
                    if (!allowsDefault) 
                    {
                        throw new System.Exception("Parameters not assigned");
                    }

                    return new IParameterItem(name, 16, (object)"0");
                }

                // The name must be non-empty, since its first character is read. Names starting
                // with '@', or with '?' followed by more characters, go through
                // LikeMatcher.F(name, 1); a lone '?' is kept as is.
                bool isPlain = name[0] != '@' && (name[0] != '?' || !(name.Length > 1));
                if (!isPlain) 
                {
                    name = LikeMatcher.F(name, 1);
                }

                IExpressionEnumerator<IParameterItem> enumerator = assigned.fr();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IParameterItem parameter = enumerator.Current;
                        string parameterName = parameter.Q();
                        // Each assigned name goes through the same step, so either prefix style is
                        // compared the same way.
                        isPlain = parameterName[0] != '@' && (parameterName[0] != '?' || !(parameterName.Length > 1));
                        if (!isPlain) 
                        {
                            parameterName = LikeMatcher.F(parameterName, 1);
                        }

                        bool differs = !IdentifierUtil.NamesEqual(name, parameterName);
                        if (!differs) 
                        {
                            // The first matching parameter wins; later duplicates are never
                            // reached.
                            return parameter;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }

                // Reaching here means no assigned name matched after both sides were normalised.
                throw new System.Exception("Parameter '" + name + "' not found");
            }
        }
    }
}
