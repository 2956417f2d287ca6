/*
 * Carries per-execution state for query evaluation: the command, its parameter values and count,
 * the resolver session, the connection settings and comparers built over this context. The
 * optimization and case-sensitivity flags are read once in the constructor. Binders and cursors
 * reach parameters through FindParameter and formatting through GetValueFormatter.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    internal class QueryContext : ComparerSource
    {
        public QueryContext(ConnectionHandle command, DataValueCollection parameters, int parameterCount, Resolver session)
        {
            this.source = command;
            this.session = session;
            this.parameters = parameters;
            this.parameterCount = parameterCount;
            // Only an ExecRequest supplies a filter walker and root field; for other commands both
            // stay null.
            bool flag = command is ExecRequest;
            if (flag)
            {
                this.filterWalker = ((ExecRequest)command).GetFilterWalker();
                this.rootNode = ((ExecRequest)command).GetRootField();
            }
            // Both comparers are given this context, so they see its settings and case rule.
            this.columnVisitor = new SortKey.KeyComparer(this);
            this.expressionVisitor = new Atom.AtomComparer(this);
            this.options = (IConnectionSettings)command.GetConnectionSettings();
            this.featureEnabled = this.options.GetBoolean(SettingKey.QueryEngineOptimization, false);
            // With this setting off, IsCaseInsensitive returns true.
            this.caseSensitive = this.options.GetBooleanSetting("QueryEngineCaseSensitive", false);
        }

        public static void WriteLogEntry(int level, string message, ILogSink log)
        {
            log.LogDetail(level, "EM", message, "SQL ", "Messag");
        }

        public static void LogError(string message, ILogSink log)
        {
            QueryContext.WriteLogEntry(6, message, log);
        }

        public IConnectionSettings GetOptions()
        {
            return this.options;
        }

        public DataValueConverter GetValueFormatter(bool full)
        {
            // full selects the full converter, otherwise the basic one. KeyIndex formats filter
            // literals with the basic one, and ResultSetCursor2 converts values with the full one.
            return full ? this.options.GetFullConverter() : this.options.GetBasicConverter();
        }

        public bool IsFeatureEnabled()
        {
            return this.featureEnabled;
        }

        public KeyOrder GetColumnVisitor()
        {
            return this.columnVisitor;
        }

        public ComparerBase GetExpressionVisitor()
        {
            return this.expressionVisitor;
        }

        public bool IsCaseInsensitive()
        {
            return !this.caseSensitive;
        }

        public Resolver GetSession()
        {
            return this.session;
        }

        public DataValueCollection GetParameters()
        {
            return this.parameters;
        }

        /// <summary>
        /// Returns the stored count as is when it is zero or flag two is set. When flag eight is
        /// set, it returns 0 if the query has a having condition, can be optimized, is distinct,
        /// has joins or select items, or has an aggregate call among its table sources. Every other
        /// case returns the stored count.
        /// </summary>
        public int ResolveParameterCount()
        {
            bool flag = this.parameterCount == 0 || ColumnFlagHelper.TestFlagTwo(this.parameterCount);
            int result;
            if (flag)
            {
                result = this.parameterCount;
            }
            else
            {
                bool flag2 = ColumnFlagHelper.TestFlagEight(this.parameterCount);
                if (flag2)
                {
                    ColumnSource query = this.source.GetCommand().GetStatement().GetQuery();
                    bool flag3 = query.GetHavingCondition() != null || query.CanOptimize() || query.IsDistinct() || query.GetJoinList().GetCount() > 0 || query.GetSelectItems().GetCount() > 0;
                    if (flag3)
                    {
                        result = 0;
                        return result;
                    }
                    ItemSequence<ColumnBase> enumerator = query.GetTableSources().CreateEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ColumnBase column = enumerator.Current;
                            bool flag4 = column is RoutineReference && QueryBinder.IsAggregateFunction(column.GetName());
                            if (flag4)
                            {
                                result = 0;
                                return result;
                            }
                        }
                    }
                    finally
                    {
                        bool flag5 = enumerator != null;
                        if (flag5)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
                result = this.parameterCount;
            }
            return result;
        }

        public FilterWalker GetSettings()
        {
            return this.filterWalker;
        }

        public QueryField GetRootNode()
        {
            return this.rootNode;
        }

        public Assumption GetDataSource()
        {
            return this.session.GetResolverCache();
        }

        public ExecSettings GetCommandBuilder()
        {
            return this.session.GetOwner();
        }

        /// <summary>
        /// Null until SetVisitedNodes is called; the setter stores the caller's set itself.
        /// </summary>
        public HashSet<QueryField> GetVisitedNodes()
        {
            return this.visitedNodes;
        }

        public void SetVisitedNodes(HashSet<QueryField> visitedNodes)
        {
            this.visitedNodes = visitedNodes;
        }

        public ConnectionHandle GetSource()
        {
            return this.source;
        }

        public DataValue FindParameter(string pn)
        {
            DataValueCollection values = this.GetParameters();
            bool flag = values == null || values.Count == 0;
            DataValue result;
            if (flag)
            {
                bool flag2 = !ColumnFlagHelper.TestFlagTwo(this.parameterCount);
                if (flag2)
                {
                    throw new Exception("Parameters not assigned");
                }
                result = new DataValue(pn, 16, (object)"0");
            }
            else
            {
                bool flag3 = pn[0] == '@' || (pn[0] == '?' && pn.Length > 1);
                if (flag3)
                {
                    pn = StringUtil2.Substring(pn, 1);
                }
                ItemSequence<DataValue> enumerator = values.CreateEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        DataValue value = enumerator.Current;
                        string text = value.GetName();
                        bool flag4 = text[0] == '@' || (text[0] == '?' && text.Length > 1);
                        if (flag4)
                        {
                            text = StringUtil2.Substring(text, 1);
                        }
                        bool flag5 = IdentifierComparer.NamesEqual(pn, text);
                        if (flag5)
                        {
                            result = value;
                            return result;
                        }
                    }
                }
                finally
                {
                    bool flag2 = enumerator != null;
                    if (flag2)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                // The message shows pn after its prefix was stripped.
                throw new Exception("Parameter '" + pn + "' not found");
            }
            return result;
        }

        private ConnectionHandle source;

        private DataValueCollection parameters;

        private Resolver session;

        /// <summary>
        /// Also tested through ColumnFlagHelper in ResolveParameterCount and FindParameter.
        /// </summary>
        private int parameterCount;

        private HashSet<QueryField> visitedNodes;

        private FilterWalker filterWalker;

        private QueryField rootNode;

        private bool featureEnabled;

        private KeyOrder columnVisitor;

        private ComparerBase expressionVisitor;

        private IConnectionSettings options;

        private bool caseSensitive = false;
    }
}
