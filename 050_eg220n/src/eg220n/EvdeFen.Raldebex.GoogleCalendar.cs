/*
 * Rewrites query trees of EIJ columns, EIq conditions and other EID nodes, mostly through chX
 * visitor subclasses whose JI overrides return a possibly replaced node to the base traversal.
 * ColumnAliasVisitor sets column aliases from registered rules, RuleApplyingVisitor runs EmT rule
 * lists such as those in NormalizationRuleSets, and ExpressionFlatteningVisitor uses
 * ExpressionFunctionRewriter to turn binary expressions into EXPR calls. QueryNormalizer runs an
 * EmS pass, keeps the exceptions it gathers as one cXD for GetError, and has static helpers that
 * alias functions and resolve references against a column list. Many rewrites return their input
 * unchanged, so callers detect changes by reference.
 */
using eg220n;
namespace eg220n
{
    /// <summary>
    /// Applies alias rules to each visited column: rules are matched against the column's clause
    /// kind and its looked-up catalog, schema and table, and each matching rule's Apply runs before
    /// the column goes on to the base traversal. With no registered rules every column passes
    /// through unchanged.
    /// </summary>
    internal sealed class ColumnAliasVisitor : chX
    {
        /// <summary>
        /// Rules in registration order; GetMatchingRules keeps that order, so rules registered
        /// earlier are applied first.
        /// </summary>
        private EDh<AliasRuleBase> rules;
        public ColumnAliasVisitor() { rules = new EDh<AliasRuleBase>(); }
        /// <summary>
        /// Registers a rule that matches in any clause kind; a null catalog, schema or table acts
        /// as a wildcard, the column name is always compared, and Apply gives matching Eow columns
        /// the given alias.
        /// </summary>
        public void AddAliasRule(string catalog, string schema, string table, string column, string alias)
        {
            ColumnAliasVisitor.AliasRule rule = new ColumnAliasVisitor.AliasRule(catalog, schema, table, column, alias);
            rules.Add(rule);
        }
        /// <summary>
        /// Registers a rule that only matches kind 1 and uses a column's own K() value as its
        /// alias; every null argument, including the column, acts as a wildcard.
        /// </summary>
        public void AddNameAliasRule(string catalog, string schema, string table, string column)
        {
            ColumnAliasVisitor.NameAliasRule rule = new ColumnAliasVisitor.NameAliasRule(catalog, schema, table, column);
            rules.Add(rule);
        }
        /// <summary>
        /// Matching is decided once against the incoming column, so a rule's output is not
        /// rematched; each matching rule then receives the previous rule's result, in registration
        /// order.
        /// </summary>
        protected override EIJ JI(EIJ column)
        {
            int kind = GetClauseKind(column);
            AliasRuleBase[] matching = GetMatchingRules(kind, column);
            foreach (AliasRuleBase rule in matching)
            {
                column = rule.Apply(column);
            }
            return base.JI(column);
        }
        private AliasRuleBase[] GetMatchingRules(int kind, EIJ column)
        {
            EDh<AliasRuleBase> matching = new EDh<AliasRuleBase>();
            int count = rules.Xb();
            // The column's qualifier, when present, is looked up through duq.vl by its x() value;
            // a column without a qualifier, or one whose lookup gives null, is matched with null
            // catalog, schema and table.
            ERZ table = duq.vl(column.PC() == null ? null : column.PC().x());
            for (int i = 0; i < count; i++)
            {
                AliasRuleBase rule = rules.Wb(i);
                // Exactly one of the two branches applies, depending on whether the table lookup
                // succeeded; both pass the column's K() as the column name to compare.
                bool matches = (table == null && rule.Matches(kind, null, null, null, column.K()))
                    || (table != null && rule.Matches(kind, table.e(), table.V(), table.x(), column.K()));
                if (matches) matching.Add(rule);
            }
            return matching.R(typeof(AliasRuleBase));
        }
        /// <summary>
        /// Returns 1 when the column is found in the list from duq.Xz(), which takes precedence
        /// over the current clause in dup; otherwise 3 for WHERE, 6 for HAVING, 5 for ORDER BY, 4
        /// for GROUP BY and 0 for any other clause. Of the two rule kinds, only NameAliasRule looks
        /// at this value, accepting kind 1 alone.
        /// </summary>
        private int GetClauseKind(EIJ column)
        {
            int kind = 0;
            if (duq.Xz().IndexOf(column) > -1)
            {
                kind = 1;
            }
            else if (dup == EnK.Where)
            {
                kind = 3;
            }
            else if (dup == EnK.Having)
            {
                kind = 6;
            }
            else if (dup == EnK.OrderBy)
            {
                kind = 5;
            }
            else if (dup == EnK.GroupBy)
            {
                kind = 4;
            }
            return kind;
        }
        /// <summary>
        /// Makes a column's alias equal to its own name, for columns whose PT() is false.
        /// </summary>
        internal sealed class NameAliasRule : AliasRuleBase
        {
            private string catalog;
            private string schema;
            private string table;
            private string column;
            public NameAliasRule(string catalog, string schema, string table, string column) { this.catalog = catalog; this.schema = schema; this.table = table; this.column = column; }
            protected internal override EIJ Apply(EIJ item)
            {
                // Only Eow columns that are not EqI and whose PT() is false are rebuilt; all other
                // items are returned as they are.
                if (item is Eow && !(item is EqI) && !item.PT())
                {
                    // The rebuilt Eow keeps the qualifier PC() and PI(), and receives K() in both
                    // name positions.
                    item = new Eow(item.PC(), item.K(), item.K(), item.PI());
                }
                return item;
            }
            protected internal override bool Matches(int kind, string catalog, string schema, string table, string column)
            {
                // Requires kind 1; each null rule part matches anything, and each non-null part
                // must satisfy cwn.@is against the column's corresponding part. Example: a rule
                // with only table T set matches column C of T in kind 1, but not in a WHERE clause
                // (kind 3).
                if (kind == 1
                    && (this.catalog == null || cwn.@is(catalog, this.catalog))
                    && (this.schema == null || cwn.@is(schema, this.schema))
                    && (this.table == null || cwn.@is(table, this.table)))
                {
                    return this.column == null || cwn.@is(column, this.column);
                }
                return false;
            }
        }

        /// <summary>
        /// Replaces the alias of matching columns with a fixed alias, regardless of the clause
        /// kind.
        /// </summary>
        internal sealed class AliasRule : AliasRuleBase
        {
            private string catalog;
            private string schema;
            private string table;
            private string column;
            private string alias;
            public AliasRule(string catalog, string schema, string table, string column, string alias) { this.catalog = catalog; this.schema = schema; this.table = table; this.column = column; this.alias = alias; }
            protected internal override bool Matches(int kind, string catalog, string schema, string table, string column)
            {
                // Any non-null rule part that fails cwn.@is makes the rule mismatch; the column
                // part is compared even when it is null.
                bool mismatch = (this.catalog != null && !cwn.@is(catalog, this.catalog)) || (this.schema != null && !cwn.@is(schema, this.schema)) || (this.table != null && !cwn.@is(table, this.table)) || !cwn.@is(column, this.column);
                return !mismatch;
            }
            protected internal override EIJ Apply(EIJ item)
            {
                if (item is Eow && !(item is EqI))
                {
                    // Columns with PT() keep their V() in the rebuilt Eow; others use the shorter
                    // constructor. Both keep PC() and PI() and pass the rule's alias where
                    // NameAliasRule passes K().
                    if (item.PT()) item = new Eow(item.PC(), alias, item.V(), item.PI()); else item = new Eow(item.PC(), alias, item.PI());
                }
                return item;
            }
        }
    }

    /// <summary>
    /// Contract shared by both rule kinds: Matches decides from clause kind and the column's
    /// catalog, schema, table and name, and Apply returns either the same item or a replacement.
    /// </summary>
    internal abstract class AliasRuleBase
    {
        protected internal abstract EIJ Apply(EIJ item);
        protected internal abstract bool Matches(int kind, string catalog, string schema, string table, string column);
        protected AliasRuleBase() { }
    }

    /// <summary>
    /// Runs normalization over a query and remembers its errors; the instance keeps only the
    /// outcome of the latest Normalize, so concurrent calls on one instance would share lastError.
    /// </summary>
    internal sealed class QueryNormalizer
    {
        /// <summary>
        /// Error from the most recent Normalize call, or null when that call gathered no
        /// exceptions.
        /// </summary>
        private cXD lastError;
        /// <summary>
        /// EmS receives the errors list and appends to it while running j; Normalize then reads
        /// that list. The query object passed in is the one returned, and several gathered
        /// exceptions become one cXD through BuildError.
        /// </summary>
        public EnZ Normalize(EnD source, EnZ query, cyb options)
        {
            EDh<System.Exception> errors = new EDh<System.Exception>();
            EmS normalizer = new EmS(source, options, errors);
            normalizer.j(query);
            // lastError is cleared first, so after a clean run GetError returns null.
            lastError = null;
            if (errors.Xb() > 0)
            {
                lastError = BuildError(errors);
            }
            return query;
        }

        /// <summary>
        /// Returns the error recorded by the latest Normalize call; before any call it is null.
        /// </summary>
        public System.Exception GetError()
        {
            System.Exception error = lastError;
            return error;
        }

        /// <summary>
        /// Gives each unaliased function column an alias when no other function in the list shares
        /// its name, replacing the entry in place. Example: for [SUM(a), SUM(b), COUNT(c)] the
        /// first pass collects all three; SUM counts 2 and is left alone, COUNT counts 1 and is
        /// replaced. Functions with PT() are skipped but still counted, so they can block aliasing
        /// of a same-named function.
        /// </summary>
        public static void AssignFunctionAliases(EIT<EIJ> columns)
        {
            EDh<EoX> functions = new EDh<EoX>();
            for (int i = 0; i < columns.M(); i++)
            {
                EIJ column = columns.w(i);
                if (column is EoX) functions.Add((EoX)column);
            }
            for (int i = 0; i < columns.M(); i++)
            {
                EIJ column = columns.w(i);
                if (!(column is EoX)) continue;
                EoX function = (EoX)column;
                if (function.PT()) continue;
                // The count includes the function itself, so it is at least 1 and equals 1 only
                // for a unique name.
                int sameName = 0;
                for (int j = 0; j < functions.Xb(); j++)
                {
                    EoX other = functions.Wb(j);
                    if (cwn.@is(((EIJ)other).K(), ((EIJ)function).K()))
                    {
                        sameName++;
                    }
                }
                if (sameName == 1)
                {
                    // For a function whose f() is UDF the alias comes from V(); otherwise it is
                    // the function's name.
                    bool isUdf = function.f() != null && cwn.@is("UDF", function.f());
                    string alias = isUdf ? function.V() : ((EIJ)function).K();
                    EoX aliased = new EoX(((EIJ)function).K(), alias, function.Y(), function.K());
                    // Replacing the entry at i does not disturb the counting, which uses the
                    // functions list collected beforehand.
                    columns.K(i, (EIJ)aliased);
                }
            }
        }

        /// <summary>
        /// Rewrites column references against selectList: functions and expression columns are
        /// walked recursively, and a plain Eow reference is swapped for the first list entry that
        /// EVq.ll matches. Other column kinds, and references with no match, come back unchanged.
        /// </summary>
        public static EIJ ResolveReferences(EIJ column, EIT<EIJ> selectList)
        {
            EIJ result = column;
            if (column is EoX)
            {
                EoX function = (EoX)column;
                EIT<EID> arguments = new EIT<EID>();
                bool changed = false;
                // Each argument is resolved by its kind; arguments that are neither columns nor
                // conditions are copied as they are. The enumerator is disposed in finally even if
                // resolving throws.
                EIS<EID> items = function.Y().Q();
                try
                {
                    while (items.MoveNext())
                    {
                        EID item = items.get_Current();
                        if (item is EIJ)
                        {
                            EIJ resolved = ResolveReferences((EIJ)item, selectList);
                            arguments.Add(resolved);
                            if (resolved != item) changed = true;
                        }
                        else if (item is EIq)
                        {
                            EIq resolved = ResolveCondition((EIq)item, selectList);
                            arguments.Add(resolved);
                            if (resolved != item) changed = true;
                        }
                        else
                        {
                            arguments.Add(item);
                        }
                    }
                }
                finally
                {
                    if (items != null) ((System.IDisposable)items).Dispose();
                }
                // Reference comparison on each argument decides whether a new EoX is needed.
                if (!changed)
                {
                    return function;
                }
                result = new EoX(((EIJ)function).K(), function.V(), arguments, function.K());
            }
            else if (column is ERf)
            {
                ERf expressionColumn = (ERf)column;
                ERX expression = (ERX)expressionColumn.Pm();
                EID left = expression.x();
                EID right = expression.U();
                if (left is EIJ) left = ResolveReferences((EIJ)left, selectList);
                if (right is EIJ) right = ResolveReferences((EIJ)right, selectList);
                // An expression column is always rebuilt, keeping its V() and the expression's
                // K(), with its left and right operands resolved when they are columns.
                result = new ERf(expressionColumn.V(), new ERX(expression.K(), left, right));
            }
            else if (column is Eow && !(column is EqI))
            {
                Eow reference = (Eow)column;
                if (reference.PT())
                {
                    // A reference whose PT() is true is not looked up; it is rebuilt from its
                    // qualifier and name alone.
                    result = new Eow(reference.PC(), reference.K());
                }
                else
                {
                    // The search stops at the first candidate the matcher accepts, so list order
                    // decides which of several candidates wins.
                    EVq matcher = new EVq();
                    EIJ match = null;
                    EIS<EIJ> candidates = selectList.Q();
                    try
                    {
                        while (candidates.MoveNext())
                        {
                            EIJ candidate = candidates.get_Current();
                            if (matcher.ll(reference, candidate))
                            {
                                match = candidate;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (candidates != null) ((System.IDisposable)candidates).Dispose();
                    }
                    // A matching reference supplies K(); a qualified reference keeps its own PC(),
                    // while an unqualified one takes the match's PC() as well.
                    if (match is Eow)
                    {
                        if (reference.PC() != null) result = new Eow(reference.PC(), match.K());
                        else result = new Eow(match.PC(), match.K());
                    }
                    else if (match is EoX && match.PT())
                    {
                        // A matched function with PT() is rebuilt with false in the fourth
                        // position, keeping its name, V(), arguments and last component.
                        result = new EoX(match.K(), match.V(), ((EoX)match).Y(), false, ((EoX)match).K());
                    }
                    else if (match != null)
                    {
                        // Any other matched entry replaces the reference itself.
                        result = match;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks logical, NOT and comparison conditions, resolving the column operands of
        /// comparisons through ResolveReferences; other condition kinds are returned unchanged.
        /// </summary>
        private static EIq ResolveCondition(EIq condition, EIT<EIJ> selectList)
        {
            EIq result = condition;
            if (condition is EIl)
            {
                EIl logical = (EIl)condition;
                EID left = logical.N();
                EID right = logical.Y();
                if (left is EIq) left = ResolveCondition((EIq)left, selectList);
                if (right is EIq) right = ResolveCondition((EIq)right, selectList);
                // Logical conditions are always rebuilt with their connective c(), even when
                // neither side changed, so callers comparing by reference see a change.
                result = new EIl(left, logical.c(), right);
            }
            else if (condition is EIy)
            {
                EIy negation = (EIy)condition;
                EID inner = negation.V();
                // A NOT over a non-condition operand is left as it is.
                if (inner is EIq)
                {
                    EIq resolved = ResolveCondition((EIq)inner, selectList);
                    result = new EIy(resolved);
                }
            }
            else if (condition is EIu)
            {
                EIu comparison = (EIu)condition;
                EID left = comparison.e();
                EID right = comparison.s();
                if (left is EIJ) left = ResolveReferences((EIJ)left, selectList);
                if (right is EIJ) right = ResolveReferences((EIJ)right, selectList);
                // Both comparison operands are resolved only when they are columns; the comparison
                // is rebuilt from j(), g() and the resolved sides.
                result = new EIu(left, comparison.j(), comparison.g(), right);
            }
            return result;
        }

        /// <summary>
        /// Joins the messages of all exceptions, separated by cwn.drt, into one cXD from EVb.j,
        /// whose title says fatal when any exception or its direct inner exception counts as fatal
        /// under IsFatalError.
        /// </summary>
        private static cXD BuildError(System.Collections.Generic.IList<System.Exception> errors)
        {
            aKa message = new aKa();
            bool fatal = false;
            foreach (System.Exception error in errors)
            {
                // The separator is appended only once the builder already holds text, so none
                // precedes the first message.
                if (message.e() > 0) message.Ey(cwn.drt);
                message.Ey(cwn.aF(error));
                // When InnerException is null, IsFatalError returns false for it because the is
                // test fails on null.
                if (IsFatalError(error) || IsFatalError(error.InnerException)) fatal = true;
            }
            if (fatal)
            {
                return EVb.j("Fatal error on normalization", message.ToString());
            }
            return EVb.j("Common error on normalization", message.ToString());
        }
        /// <summary>
        /// Taken together, the three tests give true for any cXD whose f() is not the no-support
        /// text, the two ambiguity texts included; non-cXD exceptions and null give false.
        /// </summary>
        public static bool IsFatalError(System.Exception a) { bool d = a is cXD && cwn.@is("Column Ambiguous Exception", ((cXD)a).f()) || (a is cXD && cwn.@is("Table Ambiguous Exception", ((cXD)a).f())) || (a is cXD && !cwn.@is("Normalization No Support Exception", ((cXD)a).f())); return d; }
        public QueryNormalizer() { }
        public static bool IsEnabled = false;
    }

    /// <summary>
    /// Holds two rule lists, each filled in the static constructor with fresh instances of the same
    /// five EmT types in the same order; RuleApplyingVisitor evaluates a list in that order.
    /// </summary>
    internal sealed class NormalizationRuleSets
    {
        public static EDh<EmT> Primary;
        public static EDh<EmT> Secondary;
        static NormalizationRuleSets()
        {
            Primary = new EDh<EmT>();
            Secondary = new EDh<EmT>();
            Primary.Add(new EVm()); Primary.Add(new EVV()); Primary.Add(new EVy()); Primary.Add(new EVu()); Primary.Add(new EVG());
            // Secondary gets its own instances rather than Primary's objects, so any state a rule
            // instance keeps stays with its own list.
            Secondary.Add(new EVm()); Secondary.Add(new EVV()); Secondary.Add(new EVy()); Secondary.Add(new EVu()); Secondary.Add(new EVG());
        }
        private NormalizationRuleSets() { }
    }

    /// <summary>
    /// Applies a list of EmT rules to visited nodes; EVo rules replace an accepted node outright,
    /// while other rules are chained on columns.
    /// </summary>
    internal sealed class RuleApplyingVisitor : chX
    {
        private readonly System.Collections.Generic.IList<EmT> rules;
        public RuleApplyingVisitor(System.Collections.Generic.IList<EmT> rules) { this.rules = rules; }
        /// <summary>
        /// For function items only EVo rules are consulted, and the first whose H accepts returns
        /// its j result without visiting the function's children. Each check gets a new EVR whose S
        /// is the current clause in dup.
        /// </summary>
        protected override EID JI(EID item)
        {
            if (item is EoX)
            {
                foreach (EmT rule in rules)
                {
                    if (rule is EVo)
                    {
                        EVo functionRule = (EVo)rule;
                        EVR context = new EVR();
                        context.S = dup;
                        if (functionRule.H((EIJ)item, context))
                        {
                            return functionRule.j((EIJ)item, context);
                        }
                    }
                }
            }
            return base.JI(item);
        }

        /// <summary>
        /// Rules run in list order. An EVo whose H accepts ends processing, and its result skips
        /// both the remaining rules and the base traversal; any other rule whose vW accepts
        /// rewrites the column, and later rules see that rewritten column. Example: with rules [R1,
        /// V, R2] where R1 rewrites and EVo V accepts, V receives R1's output and R2 never runs.
        /// </summary>
        protected override EIJ JI(EIJ column)
        {
            foreach (EmT rule in rules)
            {
                if (rule is EVo)
                {
                    EVo functionRule = (EVo)rule;
                    EVR context = new EVR();
                    context.S = dup;
                    if (functionRule.H(column, context))
                    {
                        return (EIJ)functionRule.j(column, context);
                    }
                }
                else if (rule.vW(column))
                {
                    column = (EIJ)rule.vA(column);
                }
            }
            return base.JI(column);
        }
    }

    /// <summary>
    /// Turns binary expressions into EXPR function calls, recursing into nested statements,
    /// sources, joined tables and join conditions, and moves NEGATE out of single-argument
    /// aggregates.
    /// </summary>
    internal sealed class ExpressionFlatteningVisitor : chX
    {
        /// <summary>
        /// True for expression columns and bare expressions, for functions with such a node among
        /// their non-null arguments at any depth, and for conditions that
        /// ConditionContainsExpression accepts; false for anything else.
        /// </summary>
        private static bool ContainsExpression(EID item)
        {
            bool found = false;
            if (item is ERf)
            {
                found = true;
            }
            else if (item is ERX)
            {
                found = true;
            }
            else if (item is EoX)
            {
                EoX function = (EoX)item;
                EIS<EID> arguments = function.Y().Q();
                try
                {
                    while (arguments.MoveNext())
                    {
                        EID argument = arguments.get_Current();
                        if (argument == null) continue;
                        // Arguments are scanned only until the first one that contains an
                        // expression.
                        found = ContainsExpression(argument);
                        if (found) break;
                    }
                }
                finally
                {
                    if (arguments != null) ((System.IDisposable)arguments).Dispose();
                }
            }
            else if (item is EIq)
            {
                found = ConditionContainsExpression((EIq)item);
            }
            return found;
        }

        /// <summary>
        /// Comparisons are checked on both sides; logical conditions only look at sides that are
        /// conditions or functions, so an expression placed directly on a logical side is not
        /// found. Other condition kinds give false.
        /// </summary>
        private static bool ConditionContainsExpression(EIq condition)
        {
            bool found = false;
            if (condition is EIu)
            {
                EIu comparison = (EIu)condition;
                EID left = comparison.e();
                EID right = comparison.s();
                if (ContainsExpression(left) || ContainsExpression(right)) found = true;
            }
            else if (condition is EIl)
            {
                EIl logical = (EIl)condition;
                if (logical.N() is EIq) found = ConditionContainsExpression((EIq)logical.N());
                if (!found && logical.N() is EoX) found = ContainsExpression(logical.N());
                if (!found && logical.Y() is EIq) found = ConditionContainsExpression((EIq)logical.Y());
                if (!found && logical.Y() is EoX) found = ContainsExpression(logical.Y());
            }
            return found;
        }

        /// <summary>
        /// Rebuilds a query node when its nested statement, source or join changes. The statement
        /// is visited by a new instance of this visitor wrapped in ERD, and the JJ result only sets
        /// the change flag; the rebuilt ERZ receives the original statement object.
        /// </summary>
        protected override ERZ JI(ERZ query)
        {
            ERR statement = query.t();
            ERZ source = query.j();
            Eoo join = query.L();
            bool changed = false;
            if (statement != null)
            {
                chX visitor = new ExpressionFlatteningVisitor();
                changed = visitor.JJ(new ERD((EnZ)statement));
            }
            if (source != null)
            {
                // The source is visited recursively through this overload; a different returned
                // node counts as a change.
                ERZ rewritten = this.JI(source);
                if (rewritten != source)
                {
                    source = rewritten;
                    changed = true;
                }
            }
            if (join != null)
            {
                ERZ joinedTable = this.JI(join.R());
                // The join's table and condition are visited separately, and the join is rebuilt,
                // keeping g(), x() and U(), only when either comes back as a different object.
                EIq joinCondition = this.JI(join.s());
                if (joinedTable != join.R() || joinCondition != join.s())
                {
                    join = new Eoo(join.g(), joinedTable, joinCondition, join.x(), join.U());
                    changed = true;
                }
            }
            if (changed)
            {
                // All other parts of the query are carried over from the original.
                query = new ERZ(query.e(), query.V(), query.x(), query.i(), join, source, statement, query.O(), query.f(), query.Y());
            }
            return query;
        }

        /// <summary>
        /// Tries three rewrites in order: a column holding an expression is rewritten whole, a
        /// column whose PI() holds one is rebuilt from its K() and the rewritten PI(), and a
        /// one-argument aggregate over NEGATE has the negation lifted out.
        /// </summary>
        protected override EIJ JI(EIJ column)
        {
            if (ContainsExpression(column))
            {
                ExpressionFunctionRewriter rewriter = new ExpressionFunctionRewriter();
                rewriter.Process(column);
                return (EIJ)rewriter.GetResult();
            }
            if (column.PI() != null && ContainsExpression(column.PI()))
            {
                ExpressionFunctionRewriter rewriter = new ExpressionFunctionRewriter();
                rewriter.Process(column.PI());
                return new Eow(column.K(), rewriter.GetResult());
            }
            // EVJ.x accepts the column, which is then used as an EoX.
            if (EVJ.x(column))
            {
                EoX aggregate = (EoX)column;
                if (1 == aggregate.Y().M() && aggregate.Y().w(0) is EoX)
                {
                    EoX negation = (EoX)aggregate.Y().w(0);
                    if (cwn.@is("NEGATE", ((EIJ)negation).K()))
                    {
                        // The operand is read before the negation's argument list is overwritten
                        // below. Example: MIN(NEGATE(x)) becomes NEGATE(MAX(x)), since the minimum
                        // of negated values is the negated maximum; MAX swaps to MIN the same way,
                        // and any other aggregate, such as SUM(NEGATE(x)), keeps its name and
                        // becomes NEGATE(SUM(x)).
                        EID operand = negation.Y().w(0);
                        if (cwn.@is("MIN", ((EIJ)aggregate).K()))
                        {
                            aggregate = new EoX("MAX", aggregate.V(), aggregate.Y());
                            aggregate.Y().K(0, operand);
                        }
                        else if (cwn.@is("MAX", ((EIJ)aggregate).K()))
                        {
                            aggregate = new EoX("MIN", aggregate.V(), aggregate.Y());
                            aggregate.Y().K(0, operand);
                        }
                        else
                        {
                            aggregate.Y().K(0, operand);
                        }
                        // The aggregate takes the operand's former place in the negation, and the
                        // new NEGATE carries the aggregate's V().
                        negation.Y().K(0, (EID)aggregate);
                        negation = new EoX("NEGATE", aggregate.V(), negation.Y());
                        return negation;
                    }
                    return base.JI(column);
                }
            }
            // Columns that hold no expression and are not a single-argument aggregate still have
            // their children visited.
            return base.JI(column);
        }

        /// <summary>
        /// A bare expression reached as a generic node is converted into the EXPR function form;
        /// any other node follows the base traversal.
        /// </summary>
        protected override EID JI(EID item)
        {
            EID result;
            if (item is ERX)
            {
                ExpressionFunctionRewriter rewriter = new ExpressionFunctionRewriter();
                rewriter.Process(item);
                result = rewriter.GetResult();
            }
            else
            {
                result = base.JI(item);
            }
            return result;
        }

        public ExpressionFlatteningVisitor() { }
    }

    internal abstract partial class ExpressionRewriter
    {
        protected internal EID source;
        /// <summary>
        /// Kind of top-level item being rewritten; set once from None by Rewrite(EID) and switched
        /// to FunctionArgument only while a function's arguments are rewritten.
        /// </summary>
        protected internal ExpressionRewriter.oB position;
        private EID result;
        protected internal ExpressionRewriter() { position = ExpressionRewriter.oB.None; }
        /// <summary>
        /// Stores the input and its rewrite and reports a change by reference comparison, so a
        /// rewrite that returns a new but equal node still counts as changed.
        /// </summary>
        protected internal bool Process(EID item)
        {
            source = item;
            result = Rewrite(source);
            bool changed = result != source;
            return changed;
        }

        /// <summary>
        /// Returns the output of the latest Process, or null before the first call.
        /// </summary>
        protected internal EID GetResult() { return result; }
        /// <summary>
        /// Dispatches columns and conditions to their overloads; any other node is returned
        /// unchanged. Because these calls are virtual, subclass overrides apply at every level of
        /// the recursion.
        /// </summary>
        protected internal virtual EID Rewrite(EID item)
        {
            EID rewritten = item;
            if (item is EIJ)
            {
                // Only the first classification sticks: once position is not None, nested items
                // leave it alone.
                if (position == ExpressionRewriter.oB.None) { position = ExpressionRewriter.oB.Column; }
                rewritten = Rewrite((EIJ)item);
            }
            else if (item is EIq)
            {
                if (position == ExpressionRewriter.oB.None) { position = ExpressionRewriter.oB.Condition; }
                rewritten = Rewrite((EIq)item);
            }
            return rewritten;
        }

        /// <summary>
        /// The type tests run in the order shown, and since a type test also matches subclasses,
        /// the first matching type decides the overload; unlisted column kinds are returned
        /// unchanged.
        /// </summary>
        protected internal virtual EIJ Rewrite(EIJ column)
        {
            EIJ rewritten = column;
            if (column is Eow) { rewritten = Rewrite((Eow)column); }
            else if (column is EoX) { rewritten = Rewrite((EoX)column); }
            else if (column is ERf) { rewritten = Rewrite((ERf)column); }
            else if (column is EIG) { rewritten = Rewrite((EIG)column); }
            else if (column is ERy) { rewritten = Rewrite((ERy)column); }
            return rewritten;
        }

        protected internal virtual EIJ Rewrite(Eow reference) { return reference; }

        protected internal virtual EIJ Rewrite(EoX function)
        {
            EIT<EID> arguments = new EIT<EID>();
            // The previous position is restored after the arguments, so code reading position
            // after this call sees the caller's value.
            ExpressionRewriter.oB previous = position;
            position = ExpressionRewriter.oB.FunctionArgument;
            bool changed = false;
            EIS<EID> items = function.Y().Q();
            try
            {
                while (items.MoveNext())
                {
                    EID argument = items.get_Current();
                    EID rewritten = Rewrite(argument);
                    if (rewritten != argument) changed = true;
                    arguments.Add(rewritten);
                }
            }
            finally
            {
                if (items != null) ((System.IDisposable)items).Dispose();
            }
            position = previous;
            // Functions are rebuilt only when an argument changed, and the original's last
            // component (its window clause) is carried over.
            if (!changed) return function;
            return new EoX(((EIJ)function).K(), function.V(), arguments, function.PT(), function.K());
        }

        /// <summary>
        /// Rewrites both operands; a new ERX and then a new ERf keeping V() are built only when an
        /// operand changed, otherwise the original column is returned.
        /// </summary>
        protected internal virtual EIJ Rewrite(ERf expressionColumn)
        {
            ERX expression = (ERX)expressionColumn.Pm();
            ERX rewritten = expression;
            EID left = expression.x(), right = expression.U();
            EID newLeft = Rewrite(left), newRight = Rewrite(right);
            if (newLeft != left || newRight != right)
            {
                rewritten = new ERX(expression.K(), newLeft, newRight);
            }
            if (rewritten != expression)
            {
                return new ERf(expressionColumn.V(), rewritten);
            }
            return expressionColumn;
        }

        protected internal virtual EIJ Rewrite(ERy column) { return column; }
        protected internal virtual EIJ Rewrite(EIG column) { return column; }
        /// <summary>
        /// Rewrites the operands of logical, comparison and NOT conditions through Rewrite(EID),
        /// rebuilding only when an operand changed; the comparison rebuild keeps j(), g() and x().
        /// </summary>
        protected internal virtual EIq Rewrite(EIq condition)
        {
            if (condition is EIl)
            {
                EIl logical = (EIl)condition;
                EID left = logical.N(), newLeft = Rewrite(left);
                EID right = logical.Y(), newRight = Rewrite(right);
                if (newLeft != left || newRight != right)
                {
                    return new EIl(newLeft, logical.c(), newRight);
                }
            }
            else if (condition is EIu)
            {
                EIu comparison = (EIu)condition;
                EID left = comparison.e(), newLeft = Rewrite(left);
                EID right = comparison.s(), newRight = Rewrite(right);
                if (newLeft != left || newRight != right)
                {
                    return new EIu(newLeft, comparison.j(), comparison.g(), newRight, comparison.x());
                }
            }
            else if (condition is EIy)
            {
                EIy negation = (EIy)condition;
                EID inner = Rewrite(negation.V());
                if (inner != negation.V()) { return new EIy(inner); }
            }
            return condition;
        }
    }

    /// <summary>
    /// Turns each non-condition operand of a logical condition or of a NOT into an explicit
    /// comparison with the custom operator text PREDICT TRUE, recursing through nested logical and
    /// NOT conditions.
    /// </summary>
    internal sealed class PredictTrueRewriter : ExpressionRewriter
    {
        protected internal override EIq Rewrite(EIq condition)
        {
            if (condition is EIl)
            {
                EIl logical = (EIl)condition;
                EID left = logical.N();
                if (left is EIq) { left = Rewrite((EIq)left); }
                else
                {
                    // Example: for a logical condition whose left side is a bare column a and
                    // whose right side is a comparison, the left becomes the comparison a PREDICT
                    // TRUE with an EqD.i() value and the right goes through the base rewrite.
                    left = new EIu(left, Enc.Custom, "PREDICT TRUE", (EID)new EqJ(EqD.i()));
                }

                EID right = logical.Y();
                if (right is EIq) { right = Rewrite((EIq)right); }
                else
                {
                    right = new EIu(right, Enc.Custom, "PREDICT TRUE", (EID)new EqJ(EqD.i()));
                }

                // A wrapped operand is always a new object, so a logical condition with any
                // non-condition side is always rebuilt.
                if (left != logical.N() || right != logical.Y())
                {
                    return new EIl(left, logical.c(), right);
                }
            }
            else if (condition is EIy)
            {
                EIy negation = (EIy)condition;
                EID inner = negation.V();
                // A NOT over a bare operand is wrapped the same way, but with an explicitly built
                // Boolean TRUE value.
                if (!(inner is EIq))
                {
                    EqD trueValue = new EqD(Eqn.Boolean, "TRUE");
                    return new EIy(new EIu(inner, Enc.Custom, "PREDICT TRUE", (EID)new EqJ(trueValue)));
                }
                EIq rewritten = Rewrite((EIq)inner);
                if (rewritten != inner)
                {
                    return new EIy(rewritten);
                }
            }
            else
            {
                // Comparisons and other conditions use the base rewrite; NOT over an existing
                // condition has that condition rewritten.
                return base.Rewrite(condition);
            }
            return condition;
        }

        public PredictTrueRewriter() { }
    }

    /// <summary>
    /// Replaces each binary expression ERX with an EXPR function whose arguments are the
    /// expression's j() as a string literal followed by the rewritten left and right operands.
    /// </summary>
    internal sealed class ExpressionFunctionRewriter : ExpressionRewriter
    {
        protected internal override EID Rewrite(EID item)
        {
            EID rewritten;
            if (item is ERX)
            {
                ERX expression = (ERX)item;
                EID left = expression.x(), right = expression.U();
                EIT<EID> arguments = new EIT<EID>();
                // Example: an expression with j() value op over columns a and b becomes EXPR('op',
                // a, b); when a is itself an expression, the first operand becomes a nested EXPR
                // call, because both operands go through this override.
                arguments.Add(new EqJ(Eqn.String, expression.j()));
                arguments.Add(Rewrite(left));
                arguments.Add(Rewrite(right));
                EoX function = new EoX("EXPR", arguments);
                rewritten = function;
            }
            else { rewritten = base.Rewrite(item); }
            return rewritten;
        }

        protected internal override EIJ Rewrite(ERf expressionColumn)
        {
            ERX expression = (ERX)expressionColumn.Pm();
            EoX function = (EoX)Rewrite((EID)expression);
            EIJ rewritten;
            // The expression column is replaced by the EXPR function directly; V() is carried over
            // only when PT() is true.
            if (expressionColumn.PT())
            {
                rewritten = new EoX(((EIJ)function).K(), expressionColumn.V(), function.Y(), function.K());
            }
            else
            {
                rewritten = new EoX(((EIJ)function).K(), function.Y(), function.K());
            }
            return rewritten;
        }

        protected internal override EIJ Rewrite(EoX function)
        {
            // An EXPR whose only argument is a raw expression is expanded in place: it keeps its
            // name, V() and last component but takes the three arguments of the converted
            // expression instead of wrapping a second EXPR. Other functions fall back to the base,
            // which converts expressions among their arguments.
            if (cwn.@is("EXPR", ((EIJ)function).K()) && function.Y().M() == 1 && function.Y().w(0) is ERX)
            {
                EoX inner = (EoX)Rewrite(function.Y().w(0));
                return new EoX(((EIJ)function).K(), function.V(), inner.Y(), function.K());
            }
            return base.Rewrite(function);
        }

        public ExpressionFunctionRewriter() { }
    }
}
