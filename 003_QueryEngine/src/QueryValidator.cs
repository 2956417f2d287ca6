namespace QueryEngine
{
    using System.Data;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Threading;

    /// <summary>
    /// Decides how much of a query the service can run. Mode 0 runs it fully, mode 2 runs it partly
    /// with the rest done locally, and mode 1 does not push it down at all.
    /// </summary>
    internal class QueryValidator : IConnectionProvider
    {
        protected bool allowMinAggregate;
        protected bool allowHaving;
        protected bool allowMaxAggregate;
        protected string formulaMode;
        protected bool allowCountDistinct;
        protected bool allowCountAggregate;
        protected bool allowLimit;
        protected bool allowLeftJoin;
        protected bool allowOffset;
        private QueryValidator.ValidationResult result;
        protected ExpressionContext statement;
        protected ITableStore functionHost;
        protected bool allowOrderBy;
        protected bool allowAvgAggregate;
        protected bool allowInnerJoin;
        protected bool allowFullJoin;
        protected bool allowCommaJoin;
        protected bool allowCrossJoin;
        protected bool allowSumAggregate;
        protected bool allowGroupBy;
        protected bool allowSubqueries;
        protected bool allowNaturalJoin;
        protected bool allowRightJoin;
        private ResultList<object> resultRows;

        public QueryValidator()
        {
            // "aggs" turns on all five basic aggregates, but COUNT_DISTINCT still needs its own
            // flag.
            bool alternative = this.IsFeatureEnabled("aggs");
            this.allowCountAggregate = alternative || this.IsFeatureEnabled("count");
            this.allowAvgAggregate = alternative || this.IsFeatureEnabled("avg");
            this.allowMaxAggregate = alternative || this.IsFeatureEnabled("max");
            this.allowMinAggregate = alternative || this.IsFeatureEnabled("min");
            this.allowSumAggregate = alternative || this.IsFeatureEnabled("sum");
            this.allowCountDistinct = this.IsFeatureEnabled("countdistinct");
            bool flag = this.IsFeatureEnabled("joins");
            // "joins" enables every join kind, while "outerjoins" covers only left and right
            // joins.
            bool flag3 = this.IsFeatureEnabled("outerjoins");
            this.allowLeftJoin = (flag || flag3) || this.IsFeatureEnabled("leftjoins");
            this.allowRightJoin = (flag || flag3) || this.IsFeatureEnabled("rightjoins");
            this.allowFullJoin = flag || this.IsFeatureEnabled("fulljoins");
            this.allowInnerJoin = flag || this.IsFeatureEnabled("innerjoins");
            this.allowCrossJoin = flag || this.IsFeatureEnabled("crossjoins");
            // The capability key is looked up with this exact spelling, so renaming it would
            // change which flag is read.
            this.allowNaturalJoin = flag || this.IsFeatureEnabled("natualjoins");
            this.allowCommaJoin = flag || this.IsFeatureEnabled("commajoins");
            this.allowSubqueries = this.IsFeatureEnabled("subqueries");
            this.allowHaving = this.IsFeatureEnabled("having");
            this.allowOrderBy = this.IsFeatureEnabled("orderby");
            this.allowGroupBy = this.IsFeatureEnabled("groupby");
            this.allowLimit = this.IsFeatureEnabled("limit");
            this.allowOffset = this.IsFeatureEnabled("offset");
            this.formulaMode = ConnectorRegistry.Settings.s((SettingKey)0x31, PartialMode);
        }

        public IRowSource GetSession(ExpressionContext a)
        {
            object obj2 = this;
            bool lockTaken = false;
            try
            {
                // Locks the instance because statement and result are shared fields that
                // ValidateQuery overwrites.
                Monitor.Enter(obj2, ref lockTaken);
                this.statement = a;
                // Only index 1 is validated. A statement with no T() returns mode 1, and every
                // other case returns mode 0.
                if (a.GetIndex() == 1)
                {
                    CacheQuery qx = a.GetContext();
                    if (qx.T() == null)
                    {
                        return new ValidationResult((QueryMode)1);
                    }
                    if (qx.B() != null)
                    {
                        return this.ValidateQuery(qx.B());
                    }
                }
                return new ValidationResult((QueryMode)0);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj2);
                }
            }
        }

        public void SetConnection(ITableStore a)
        {
            this.functionHost = a;
        }

        public ITableStore GetConnection()
        {
            return this.functionHost;
        }

        protected internal virtual IRowSource ValidateQuery(IQueryTarget a)
        {
            // Each check can only raise the mode. ValidationResult.SetState never lowers a 1 back
            // to 2 or 0, so once one check returns 1 the query stays at 1.
            this.result = new QueryValidator.ValidationResult((QueryMode)0);
            if ((a is JoinQuery) || (a is AliasedSelectQuery))
            {
                this.result.SetState((QueryMode)1);
            }
            using (ListEnumerator<NamedExpression> items = a.Qg().T())
            {
                while (items.MoveNext())
                {
                    if (!this.AllowsSelectItem(items.Current))
                    {
                        this.result.SetState((QueryMode)2);
                    }
                }
            }
            if (a is SelectQuery)
            {
                using (ListEnumerator<TableReference2> sources = ((SelectQuery)a).GetSources().T())
                {
                    while (sources.MoveNext())
                    {
                        if (!this.AllowsGroupItem(sources.Current))
                        {
                            this.result.SetState((QueryMode)1);
                        }
                    }
                }
            }
            else if (!this.AllowsGroupItem(a.Qb()))
            {
                this.result.SetState((QueryMode)1);
            }
            if (a.RR() != null)
            {
                using (ListEnumerator<AliasRef> joins = a.RR().T())
                {
                    while (joins.MoveNext())
                    {
                        if (!this.AllowsJoinKind(joins.Current))
                        {
                            this.result.SetState((QueryMode)1);
                        }
                    }
                }
            }
            if (a is SelectQuery)
            {
                ExpressionList<TableReference2> eks = ((SelectQuery)a).GetSources();
                // With more than one source and comma joins not allowed, the query is marked 1.
                if (((eks != null) && (eks.r() > 1)) && !this.allowCommaJoin)
                {
                    this.result.SetState((QueryMode)1);
                }
            }
            if (a.QV() != null)
            {
                // In Partial mode the WHERE clause is always marked 2. The check still runs so any
                // subquery or function rules inside it are applied.
                if (MetadataHelper.HX(PartialMode, formulaMode))
                {
                    this.result.SetState((QueryMode)2);
                    this.AllowsExpression(a.QV());
                }
                else if (!this.AllowsExpression(a.QV()))
                {
                    this.result.SetState((QueryMode)2);
                }
            }
            if (a.RJ() != null)
            {
                using (ListEnumerator<SqlExpression> groups = a.RJ().T())
                {
                    while (groups.MoveNext())
                    {
                        if (!this.AllowsGroupBy(groups.Current))
                        {
                            this.result.SetState((QueryMode)2);
                        }
                    }
                }
            }
            if (a is SelectQuery)
            {
                if (!this.AllowsWhereClause(((SelectQuery)a).GetHavingClause()))
                {
                    this.result.SetState((QueryMode)2);
                }
            }
            if (a.RF() != null)
            {
                using (ListEnumerator<IOrderItem> orders = a.RF().T())
                {
                    while (orders.MoveNext())
                    {
                        if (!this.AllowsOrderItem(orders.Current))
                        {
                            this.result.SetState((QueryMode)2);
                        }
                    }
                }
            }
            if (a.w() != null)
            {
                if (!this.AllowsLimit(a.w()))
                {
                    this.result.SetState((QueryMode)2);
                }
            }
            if (a.q() != null)
            {
                if (!this.AllowsOffset(a.q()))
                {
                    this.result.SetState((QueryMode)2);
                }
            }
            // The row payload is attached only for the partial result.
            if (this.result.GetRows() == ((QueryMode)2))
            {
                this.result.SetPayload(this.resultRows);
            }
            return this.result;
        }

        protected internal virtual bool AllowsJoinKind(AliasRef a)
        {
            switch (a.l())
            {
                case ((CursorOptions)0):
                    return this.allowLeftJoin;

                case ((CursorOptions)1):
                    return this.allowRightJoin;

                case ((CursorOptions)2):
                    return this.allowFullJoin;

                case ((CursorOptions)3):
                    return this.allowInnerJoin;

                case ((CursorOptions)4):
                    return this.allowCrossJoin;

                case ((CursorOptions)5):
                    return this.allowNaturalJoin;

                case ((CursorOptions)6):
                    return this.allowCommaJoin;
            }
            // An unrecognised join kind is treated as unsupported.
            return false;
        }

        protected internal virtual bool AllowsSelectItem(NamedExpression a)
        {
            if (a is FunctionCall2)
            {
                string str = a.Name();
                // Aggregate names are compared case-insensitively; each is blocked only when its
                // own flag is off.
                if ((!this.allowCountAggregate && MetadataHelper.HX("COUNT", str))
                    || (!this.allowAvgAggregate && MetadataHelper.HX("AVG", str))
                    || (!this.allowMaxAggregate && MetadataHelper.HX("MAX", str))
                    || (!this.allowMinAggregate && MetadataHelper.HX("MIN", str))
                    || (!this.allowSumAggregate && MetadataHelper.HX("SUM", str))
                    || (!this.allowCountDistinct && MetadataHelper.HX("COUNT_DISTINCT", str)))
                {
                    return false;
                }
                return true;
            }
            if (a is ExpressionReference)
            {
                return this.allowSubqueries;
            }
            if (a is CommandType)
            {
                return true;
            }
            if (a is ColumnExpression)
            {
                return false;
            }
            if (a is BinaryExpression)
            {
                return false;
            }
            return false;
        }

        protected internal virtual bool AllowsGroupItem(TableReference2 a)
        {
            if (a.HasSubquery())
            {
                return false;
            }
            if (a.HasDetails())
            {
                return false;
            }
            return true;
        }

        protected internal virtual bool AllowsExpression(SqlExpression a)
        {
            if (a is LogicalCondition)
            {
                LogicalCondition ekx = (LogicalCondition)a;
                bool flag = this.AllowsExpression(ekx.Left());
                bool flag2 = this.AllowsExpression(ekx.Right());
                if (flag && flag2)
                {
                    return true;
                }
                return false;
            }
            if (a is NotCondition)
            {
                return this.AllowsExpression(((NotCondition)a).GetOperand());
            }
            if (a is ExpressionNode)
            {
                return this.allowSubqueries;
            }
            if (a is ExistsCondition)
            {
                return this.allowSubqueries;
            }
            if (a is ComparisonCondition)
            {
                // Comparisons are checked operand by operand only in NoFormula mode; in other
                // modes every comparison is accepted.
                if (MetadataHelper.HX(NoFormulaMode, this.formulaMode))
                {
                    ComparisonCondition ekc2 = (ComparisonCondition)a;
                    bool flag3 = this.AllowsColumnReference(ekc2.Left());
                    bool flag4 = this.AllowsColumnReference(ekc2.Right());
                    if (flag3 && flag4)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            return true;
        }

        protected internal virtual bool AllowsColumnReference(SqlExpression a)
        {
            if (a is FunctionCall2)
            {
                FunctionCall2 ery = (FunctionCall2)a;
                // A function call counts as pushable only when the host's custom function store
                // reports it as nullable. With no host, it is never pushable.
                if (this.functionHost != null)
                {
                    IConfigStore tt = this.functionHost.GetCustomFunctions();
                    if ((tt != null) && tt.HasOption(ery.TableNameText(), ery.Name()))
                    {
                        return true;
                    }
                }
                return false;
            }
            if (a is ExpressionWrapper2)
            {
                return this.allowSubqueries;
            }
            return true;
        }

        /// <summary>
        /// A missing HAVING clause always passes. A present one also needs allowHaving and every
        /// expression inside it to pass.
        /// </summary>
        protected internal virtual bool AllowsWhereClause(Condition a)
        {
            if (a != null)
            {
                if (!this.allowHaving)
                {
                    return false;
                }
                return this.AllowsExpression(a);
            }
            return true;
        }

        protected internal virtual bool AllowsOrderItem(IOrderItem a)
        {
            return this.allowOrderBy;
        }

        protected internal virtual bool AllowsGroupBy(SqlExpression a)
        {
            return this.allowGroupBy;
        }

        protected internal virtual bool AllowsLimit(SqlExpression a)
        {
            return this.allowLimit;
        }

        protected internal virtual bool AllowsOffset(SqlExpression a)
        {
            return this.allowOffset;
        }

        protected internal virtual bool IsFeatureEnabled(string a)
        {
            return CapabilityProvider.j(a);
        }

        protected internal virtual string[] GetFeatureNames()
        {
            return CapabilityProvider.a();
        }

        public static string FullMode = "Full";
        public static string NoFormulaMode = "NoFormula";
        public static string PartialMode = "Partial";

        /// <summary>
        /// The state only rises from 0 through 2 to 1. A request for a lower state is ignored.
        /// </summary>
        internal sealed class ValidationResult : IRowSource
        {
            private QueryMode state;
            private ResultList<object> payload;

            public ValidationResult(QueryMode a)
            {
                this.state = a;
            }

            public void SetState(QueryMode a)
            {
                if (a == ((QueryMode)2))
                {
                    if (this.state == (QueryMode)1)
                    {
                        return;
                    }
                }
                else if (a == (QueryMode)0)
                {
                    if ((this.state == (QueryMode)1) || (this.state == (QueryMode)2))
                    {
                        return;
                    }
                }
                this.state = a;
            }

            public void SetPayload(ResultList<object> a)
            {
                this.payload = a;
            }

            public QueryMode GetRows()
            {
                return this.state;
            }

            public ExpressionContext GetSchema()
            {
                return null;
            }

            public ResultList<object> GetValues()
            {
                return null;
            }
        }
    }
}
