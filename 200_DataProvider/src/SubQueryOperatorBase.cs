/*
 * Evaluates a sub-query as an expression value and caches the result. GetResult calls
 * PrepareSubQuery, which opens a scope for the source statement, executes it and checks it with
 * IsValidResult. The result then goes to CreateResult and is released afterwards unless
 * ShouldKeepResult says otherwise. Correlated instances clear the cache on every Wrap so the query
 * re-runs per row, while uncorrelated ones run once until Reset. Subclasses supply the validation,
 * the value conversion and the factory method used for copies.
 */
namespace DataProvider {
    using System;

    internal abstract class SubQueryOperatorBase
     : AliasedOperator
     {
        private SourceExpression
        source;

        private IFactory
        factory;

        private ICompilationContext
        context;

        /// <summary>
        /// The last computed value; null means the next GetResult will execute the query.
        /// </summary>
        private IElement
        cachedResult = null;

        private String
        queryName;
        /// <summary>
        /// When true, the cached value survives Wrap calls across rows.
        /// </summary>
        private bool uncorrelated;

        private bool assignment;

        /// <summary>
        /// The statement node of the latest run, used in the debug trace and in the error message.
        /// </summary>
        private ColumnSchemaRow lastQuery;
        protected abstract ColumnExprBase
        CreateOperator(SourceExpression source, String name, IExpression parent, bool assignment, IFactory factory, ICompilationContext context);
        protected abstract bool
        IsValidResult(ResultSet result);
        protected abstract IElement
        CreateResult(ResultSet result);
        /// <summary>
        /// Both the alias and the label are the query name.
        /// </summary>
        internal SubQueryOperatorBase(SourceExpression source, String name, IExpression parent, bool assignment, bool uncorrelated, IFactory factory, ICompilationContext context) : base((Expression)source, parent, name, name)
        {
            this.source = source;
            IStatementBuilder builder = factory.GetParentFactory();
            try
            {
                // Climbs the builder chain to the nearest IFactory and falls back to the given
                // factory if none is found or an exception is thrown along the way.
                while (builder != null && !(builder is IFactory))
                {
                    builder = builder.GetInner();
                }
            }
            catch (System.Exception)
            {
                builder = null;
            }
            // Example: if the chain runs through builder A to B, and B is an IFactory, B is used.
            // If the chain ends in null or throws, the factory passed in is kept.
            this.factory = builder == null ? factory : (IFactory)builder;
            this.context = context;
            this.queryName = name;
            this.uncorrelated = uncorrelated;
            this.assignment = assignment;
        }

        public override int GetDepth()
        {
            // -99 means no value has been computed yet.
            int depth = this.cachedResult != null ? this.cachedResult.GetDepth() : -99;
            return depth;
        }

        public override bool IsAssignment()
        {
            // True when the flag given at construction is set, or when the parent expression
            // reports assignment.
            bool result = this.GetParentExpression() != null && this.GetParentExpression().IsAssignment() || this.assignment;
            return result;
        }

        private ConnectionSettings5
        BuildSettings(int index, int type)
        {
            // Settings for one result column, named by the alias and the query name, with the
            // caller's type and fixed numeric fields.
            ConnectionSettings5 settings = new ExtendedSettings(index, "", "", this.ResolveAlias(), this.ResolveAlias(), this.queryName, this.queryName, type, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return settings;
        }

        protected ConnectionSettings5
        WrapWithLimit(int index, ConnectionSettings5 template)
        {
            ConnectionSettings5 settings = ExtendedSettings.FromSettings(index, this.ResolveAlias(), this.ResolveAlias(), this.queryName, this.queryName, template);
            return settings;
        }

        protected virtual ConnectionSettings5
        GetLimitNode(int index, int type)
        {
            // Ignores the requested type and always builds type 16 settings;
            // ScalarSubQueryOperator overrides this.
            ConnectionSettings5 settings = this.BuildSettings(index, 16);
            return settings;
        }

        protected virtual IScopeContext
        ExecuteSubQuery(SelectStatement statement, ExecutionState2 state)
        {
            // Runs the statement through the factory chosen in the constructor, wrapped as a
            // parsed statement.
            IScopeContext scope = this.factory.CreateContext(this.context.GetFactory(), new ParsedStatement((ColumnSchemaRow)statement), null, state);
            IScopeContext result = scope;
            return result;
        }

        protected virtual bool NeedsRefresh(bool force)
        {
            bool result = false;
            return result;
        }

        protected virtual ResultSet
        PrepareSubQuery(bool force, int flags)
        {
            IScopeContext scope = this.OpenSubQueryContext();
            this.lastQuery = scope.GetSettings().GetTarget().GetNode();
            IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)this.context.GetFactory());
            reporter.ReportNamed("Preparing to execute correlated or scalar sub-query:\n\t" + this.lastQuery, TraceLevel.Debug);
            ResultSet result = this.factory.CreateScope(scope, flags, false);
            // IsValidResult is abstract; a false answer becomes an exception carrying the
            // formatted query text.
            if (!this.CheckResult(result))
            {
                IdentifierFormatter formatter = IdentifierFormatter.I();
                String text = formatter.Ak(this.lastQuery);
                throw new System.Exception("Sub-query result is wrong or not supported: " + text);
            }
            ResultSet validated = result;
            return validated;
        }

        protected ICompilationContext
        GetQueryContext()
        {
            ICompilationContext result = this.context;
            return result;
        }

        protected IElement
        GetResult(bool force)
        {
            IElement value;
            // NeedsRefresh is false in this class, so a set cached value is always returned.
            if (this.cachedResult != null && !this.NeedsRefresh(force))
            {
                value = this.cachedResult;
            }
            else
            {
                // Cleared first, so a failing run leaves no earlier value behind.
                this.cachedResult = null;
                ResultSet result = null;
                try
                {
                    result = this.PrepareSubQuery(force, this.context.GetFlags());
                    this.cachedResult = this.ComputeResult(result);
                    value = this.cachedResult;
                }
                finally
                {
                    // Runs even when CreateResult throws, so the result set is released unless a
                    // subclass keeps it.
                    if (result != null && !this.ShouldKeepResult())
                    {
                        result.RP();
                    }
                }
            }
            return value;
        }

        public virtual bool ShouldKeepResult()
        {
            bool result = false;
            return result;
        }

        public override void Reset()
        {
            this.cachedResult = null;
        }

        public override void Prepare(ICompilationContext context)
        {
        }

        public override IElement Wrap(IChildCollection row)
        {
            IElement value;
            // Correlated operators drop the cached value here, so each row triggers a new
            // execution; this base method does not use the row itself.
            if (!this.uncorrelated)
            {
                this.cachedResult = null;
            }
            value = this.GetResult(false);
            return value;
        }

        public override IElement Unwrap(IChildCollection row)
        {
            IElement value = this.Wrap(row);
            return value;
        }

        protected override ColumnExprBase CreateCopy()
        {
            ColumnExprBase copy = this.CreateOperator(this.source, this.queryName, this.GetParentExpression(), this.assignment, this.factory, this.context);
            return copy;
        }

        public override ConnectionSettings5 GetRange(int index, int type)
        {
            ConnectionSettings5 settings = null;
            try
            {
                // Any exception from GetLimitNode is swallowed and replaced by default type 16
                // settings, so column metadata is always produced.
                settings = this.GetLimitNode(index, type);
            }
            catch (System.Exception)
            {
            }
            ConnectionSettings5 result = settings == null ? this.BuildSettings(index, 16) : settings;
            return result;
        }

        public override void Link(IBaseNode oldNode, IBaseNode newNode)
        {
        }

        public override RecordList2<IBaseNode> GetSubtree()
        {
            RecordList2<IBaseNode> result = null;
            return result;
        }

        public override bool IsLiteral()
        {
            return true;
        }

        public override int CompareTo(IElement other, ICompilationContext context)
        {
            try
            {
                // Never positive: 0 only when the other is a sub-query operator over the same MZ()
                // object, and -1 otherwise, including when the comparison throws.
                return other is SubQueryOperatorBase && (object)this.MZ() == (object)((SubQueryOperatorBase)other).MZ() ? 0 : -1;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }

        private IScopeContext
        OpenSubQueryContext()
        {
            try
            {
                // Always runs the source statement with no correlation state; CorrelatedOperator's
                // override decides whether to use its own state.
                return this.ExecuteSubQuery(this.source.GetSource(), null);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private bool
        CheckResult(ResultSet result)
        {
            try
            {
                return this.IsValidResult(result);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private IElement
        ComputeResult(ResultSet result)
        {
            try
            {
                return this.CreateResult(result);
            }
            catch (System.Exception)
            {
                throw;
            }
        }  
    }
}
