/*
 * Rewrites query expression trees during normalization. LEp applies column rename and alias rules
 * that are registered up front, choosing them per node by a scope number and the node's table
 * names. LEK runs an LQr pass over a statement and keeps the combined error from the last run. It
 * also holds static helpers that make select-list function items carry an alias and that replace
 * column references with matching select-list items. LEx turns arithmetic nodes into "EXPR"
 * function calls through the LEA visitor, and moves NEGATE outside MIN/MAX aggregates. LEF is the
 * shared visitor that LEA and LEy specialise; LEy wraps non-predicate AND/OR/NOT operands into
 * "PREDICT TRUE" comparisons.
 */
using System;
using System.Collections.Generic;
namespace rho230R
{
    internal sealed class LEp : FM
    {
        /// <summary>
        /// Rules in the order they were registered; pn applies every match in this order, so a
        /// later rule sees the node an earlier rule produced.
        /// </summary>
        private LAQ<LEr> rules;
        public LEp()
        {
            rules = new LAQ<LEr>();
        }
        /// <summary>
        /// Registers a rule that renames matching columns to newName. A null catalog, schema or
        /// table matches any value; the column is always compared.
        /// </summary>
        public void B(string catalog, string schema, string table, string column, string newName)
        {
            LEp.RenameRule rule = new LEp.RenameRule(catalog, schema, table, column, newName);
            rules.Add(rule);
        }
        /// <summary>
        /// Registers a rule that only matches in scope 1 and rebuilds a matching column node with
        /// its own name repeated. A null column matches any column.
        /// </summary>
        public void K(string catalog, string schema, string table, string column)
        {
            LEp.AliasRule rule = new LEp.AliasRule(catalog, schema, table, column);
            rules.Add(rule);
        }
        /// <summary>
        /// Rules rewrite the node before base.pn runs, so the base traversal works on the rewritten
        /// node and not on the original.
        /// </summary>
        protected override LBt pn(LBt node)
        {
            int scope = GetScope(node);
            LEr[] matches = FindRules(scope, node);
            // Each rule gets the output of the previous one. This can turn a column into a non-LHL
            // node, which later rules then leave as it is, because both XY implementations only
            // touch LHL nodes.
            foreach (LEr rule in matches) {
                node = rule.XY(node);
            }
            LBt result = base.pn(node);
            return result;
        }
        /// <summary>
        /// Collects the rules whose d accepts the node. When a table can be resolved, each rule is
        /// tested once with that table's three names; when none can be resolved, it is tested once
        /// with null names.
        /// </summary>
        private LEr[] FindRules(int scope, LBt node)
        {
            LAQ<LEr> matches = new LAQ<LEr>();
            int count = rules.Wa();
            // A node with no aF(), or whose aF().r() does not resolve through ayu.US, gives a null
            // table.
            LGB table = ayu.US(node.aF() == null ? null : node.aF().r());
            for (int j = 0; j < count; j++)
            {
                LEr rule = rules.UO(j);
                // When table is non-null, the short-circuit skips the null-name test and only the
                // inner test with the table's names decides. When table is null, a rule passing
                // the null-name test skips the inner block and is added; a rule failing it reaches
                // continue.
                if ((table != null) || (!rule.d(scope, null, null, null, node.N())))
                {
                    if ((table == null) || (!rule.d(scope, table.N(), table.K(), table.r(), node.N()))) {
                        continue;
                    }
                }
                matches.Add(rule);
            }
            LEr[] result = matches.c(typeof(LEr));
            return result;
        }
        /// <summary>
        /// Maps the node's position to a scope number. Membership in ayu.Wq() wins over the ayt
        /// state; if neither applies the scope is 0, which AliasRule never accepts.
        /// </summary>
        private int GetScope(LBt node)
        {
            int scope = 0;
            // IndexOf compares against the list's entries, so only a node found in ayu.Wq() gets
            // scope 1, before ayt is checked.
            if (ayu.Wq().IndexOf(node) > -1) {
                scope = 1;
            } else if (ayt == LiM.x) {
                scope = 3;
            } else if (ayt == LiM.X) {
                scope = 6;
            } else if (ayt == LiM.D) {
                scope = 5;
            } else if (ayt == LiM.N) {
                scope = 4;
            }
            return scope;
        }
        /// <summary>
        /// Matches only at scope 1. Each null field acts as a wildcard, so an AliasRule with all
        /// four fields null matches every column name in that scope.
        /// </summary>
        internal sealed class AliasRule : LEr
        {
            private string catalog;
            private string schema;
            private string table;
            private string column;
            public AliasRule(string catalog, string schema, string table, string column)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
            }
            /// <summary>
            /// Only plain LHL columns with aG() false are rebuilt; LUp nodes and columns where aG()
            /// holds pass through as the same reference.
            /// </summary>
            protected internal override LBt XY(LBt node)
            {
                if (((node is LHL)) && ((!(node is LUp)) && (!node.aG()))) {
                    node = new LHL(node.aF(), node.N(), node.N(), node.aC());
                }
                return node;
            }
            /// <summary>
            /// mismatch starts true and only the nested checks can clear it. Example: scope 3
            /// leaves it true, so the result is false whatever the names are.
            /// </summary>
            protected internal override bool d(int scope, string catalogName, string schemaName, string tableName, string columnName)
            {
                bool mismatch = true;
                // Inside scope 1, the first of catalog, schema or table that is set but fails
                // KO.RE stops the descent, so mismatch stays true; only the column test can set it
                // to false.
                if (scope == 1) {
                    if ((catalog == null) || (KO.RE(catalogName, catalog)))
                    {
                        if ((schema == null) || (KO.RE(schemaName, schema)))
                        {
                            if ((table == null) || (KO.RE(tableName, table)))
                            {
                                mismatch = (column != null) && (!KO.RE(columnName, column));
                            }
                        }
                    }
                }
                bool matched;
                if (!mismatch)
                {
                    matched = true;
                }
                else
                {
                    matched = false;
                }
                return matched;
            }
        }
        /// <summary>
        /// Matches at any scope; unlike AliasRule, d ignores its scope argument, so a RenameRule
        /// applies wherever its names fit.
        /// </summary>
        internal sealed class RenameRule : LEr
        {
            private string catalog;
            private string schema;
            private string table;
            private string column;
            private string newName;
            public RenameRule(string catalog, string schema, string table, string column, string newName)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
                this.newName = newName;
            }
            /// <summary>
            /// Returns false as soon as any set catalog, schema or table fails KO.RE against the
            /// given name, or the column fails. The column test has no null guard, so the stored
            /// column is always passed to KO.RE.
            /// </summary>
            protected internal override bool d(int scope, string catalogName, string schemaName, string tableName, string columnName)
            {
                bool matched;
                if (((catalog != null) && (!KO.RE(catalogName, catalog))) || (schema != null) && (!KO.RE(schemaName, schema)) || (table != null) && (!KO.RE(tableName, table)) || (!KO.RE(columnName, column)))
                {
                    matched = false;
                }
                else
                {
                    matched = true;
                }
                return matched;
            }
            /// <summary>
            /// Gives a plain LHL column newName and keeps aF() and aC(). When aG() holds, the
            /// node's K() is also passed on through the four-argument constructor; otherwise the
            /// three-argument constructor is used. LUp nodes and non-LHL nodes come back unchanged.
            /// </summary>
            protected internal override LBt XY(LBt node)
            {
                if ((node is LHL))
                {
                    if (!(node is LUp)) {
                        if (node.aG()) {
                            node = new LHL(node.aF(), newName, node.K(), node.aC());
                        } else {
                            node = new LHL(node.aF(), newName, node.aC());
                        }
                    }
                }
                return node;
            }
        }
    }
    /// <summary>
    /// Base for the LEp rules: d decides from the scope and the four names whether a rule applies,
    /// and XY returns the rewritten node, or the same node.
    /// </summary>
    internal abstract class LEr
    {
        protected internal abstract LBt XY(LBt node);
        protected internal abstract bool d(int scope, string catalogName, string schemaName, string tableName, string columnName);
        protected LEr() {
        }
    }
    /// <summary>
    /// Runs one normalization pass and remembers its error. The static members need no instance and
    /// carry no state between calls.
    /// </summary>
    internal sealed class LEK
    {
        private pA error;
        /// <summary>
        /// The listener is optional; without one, no tracker is created and LQr gets null.
        /// tracker.c() runs only after f has finished with the whole statement.
        /// </summary>
        public LOA K(LOC context, LOA statement, ir listener)
        {
            LAQ<Exception> errors = new LAQ<Exception>();
            LzC tracker = null;
            if (listener != null) {
                tracker = new LzC(listener);
            }
            // LQr adds problems to errors rather than stopping at them, so one pass can report
            // several, and BuildError merges them afterwards.
            LQr normalizer = new LQr(context, tracker, errors);
            normalizer.f(statement);
            if (tracker != null) {
                tracker.c();
            }
            LOA result = statement;
            // The statement is returned even when errors were collected; callers read the combined
            // error through x(). A clean run clears it.
            error = null;
            if (errors.Wa() > 0) {
                error = BuildError(errors);
            }
            return result;
        }
        /// <summary>
        /// Returns the combined error from the most recent K call, or null if that call collected
        /// none or K has not run yet.
        /// </summary>
        public Exception x()
        {
            Exception result = error;
            return result;
        }
        /// <summary>
        /// Gives single-occurrence function items an alias in place. The matching set is gathered
        /// before any replacement. Since a replacement keeps N(), the counts for later items do not
        /// change.
        /// </summary>
        public static void H(LOj<LBt> items)
        {
            LAQ<LBz> functions = new LAQ<LBz>();
            for (int i = 0; i < items.x(); i++)
            {
                LBt item = items.L(i);
                if ((item is LBz)) {
                    functions.Add((LBz)item);
                }
            }
            // Only LBz items for which aG() is false are considered; the others stay in place.
            for (int i = 0; i < items.x(); i++)
            {
                LBt item = items.L(i);
                if (!(item is LBz)) {
                    continue;
                }
                LBz function = (LBz)item;
                if (function.aG()) {
                    continue;
                }
                // Counts every LBz in the whole list whose N() passes KO.RE against this item's
                // name, entries both before and after it included.
                int count = 0;
                for (int k = 0; k < functions.Wa(); k++)
                {
                    LBz other = functions.UO(k);
                    if (!KO.RE(other.N(), function.N())) {
                        continue;
                    }
                    count++;
                }
                // Example: a list with two function items of the same name gives a count of 2 for
                // each, so both are left unchanged.
                if (1 != count) {
                    continue;
                }
                // For a "UDF" item the alias is its own K(); for any other item the alias is its
                // function name N(). The new LBz keeps N(), Q() and function.K().
                bool isUdf = (function.x() != null) && (KO.RE("UDF", function.x()));
                string alias = isUdf ? ((LBt)function).K() : function.N();
                LBz renamed = new LBz(function.N(), alias, function.Q(), function.K());
                items.H(i, renamed);
            }
        }
        /// <summary>
        /// Recursively replaces column references with the select-list items they match. It returns
        /// the same reference when nothing applies, and callers can detect a change through
        /// reference inequality. LUp nodes and node types not listed are returned untouched.
        /// </summary>
        public static LBt u(LBt node, LOj<LBt> selectList)
        {
            LBt result = node;
            if ((node is LBz))
            {
                LBz function = (LBz)node;
                LOj<LBL> arguments = new LOj<LBL>();
                bool changed = false;
                // Each argument is dispatched by type: value nodes recurse through u, predicates
                // through RewritePredicate, and anything else is copied as it is.
                using (LOz<LBL> iterator = function.Q().P())
                {
                    while (iterator.MoveNext())
                    {
                        LBL argument = iterator.get_Current();
                        if ((argument is LBt))
                        {
                            LBt rewrittenNode = u((LBt)argument, selectList);
                            arguments.Add(rewrittenNode);
                            if (rewrittenNode != argument) {
                                changed = true;
                            }
                        }
                        else if ((argument is LBr))
                        {
                            LBr rewrittenPredicate = RewritePredicate((LBr)argument, selectList);
                            arguments.Add(rewrittenPredicate);
                            if (rewrittenPredicate != argument) {
                                changed = true;
                            }
                        }
                        else
                        {
                            arguments.Add(argument);
                        }
                    }
                }
                // A new LBz is built only if some argument came back as a different reference, so
                // an unchanged function keeps its identity.
                if (changed) {
                    result = new LBz(function.N(), ((LBt)function).K(), arguments, function.K());
                } else {
                    result = function;
                }
            }
            else if ((node is LHE))
            {
                // LHE is always rebuilt, even when neither side changed, so the result is never
                // the input reference. Only sides that are LBt are rewritten.
                LHE expression = (LHE)node;
                LHz operation = (LHz)expression.ab();
                LBL left = operation.y();
                LBL right = operation.r();
                if ((left is LBt)) {
                    left = u((LBt)left, selectList);
                }
                if ((right is LBt)) {
                    right = u((LBt)right, selectList);
                }
                result = new LHE(expression.K(), new LHz(operation.g(), left, right));
            }
            else if (!(node is LUp))
            {
                // A column where aG() holds is rebuilt from aF() and N() through the two-argument
                // constructor, without a select-list search.
                if ((node is LHL))
                {
                    LHL column = (LHL)node;
                    if (column.aG())
                    {
                        result = new LHL(column.aF(), column.N());
                    }
                    else
                    {
                        // The select list is searched in order and the first candidate accepted by
                        // LEB.GU wins, so duplicates later in the list are ignored.
                        LEB matcher = new LEB();
                        LBt match = null;
                        using (LOz<LBt> iterator = selectList.P())
                        {
                            while (iterator.MoveNext())
                            {
                                LBt candidate = iterator.get_Current();
                                if (matcher.GU(column, candidate))
                                {
                                    match = candidate;
                                    break;
                                }
                            }
                        }
                        // A matching column takes the matched name. It keeps its own aF() when it
                        // has one, and otherwise borrows the match's aF().
                        if ((match is LHL))
                        {
                            if (column.aF() != null) {
                                result = new LHL(column.aF(), match.N());
                            } else {
                                result = new LHL(match.aF(), match.N());
                            }
                        }
                        else if (((match is LBz)) && (match.aG()))
                        {
                            result = new LBz(match.N(), match.K(), ((LBz)match).Q(), false, ((LBz)match).K());
                        }
                        else if (match != null) {
                            result = match;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Walks predicate trees and sends their value operands through u. Logical and NOT nodes
        /// are rebuilt so that rewritten children are carried up; LBx and LBy nodes pass through
        /// unchanged.
        /// </summary>
        private static LBr RewritePredicate(LBr predicate, LOj<LBt> selectList)
        {
            LBr result = predicate;
            if ((predicate is LBK))
            {
                LBK logical = (LBK)predicate;
                LBL left = logical.g();
                LBL right = logical.J();
                if ((left is LBr)) {
                    left = RewritePredicate((LBr)left, selectList);
                }
                if ((right is LBr)) {
                    right = RewritePredicate((LBr)right, selectList);
                }
                // Always rebuilt with the same y() connector. Operands that are not LBr are kept,
                // not sent through u.
                result = new LBK(left, logical.y(), right);
            }
            else if ((predicate is LBx))
            {
                // left unchanged
            }
            else if ((predicate is LBA))
            {
                LBA negation = (LBA)predicate;
                LBL operand = negation.J();
                // A NOT whose operand is not a predicate is returned as the same reference.
                if ((operand is LBr))
                {
                    LBr rewritten = RewritePredicate((LBr)operand, selectList);
                    result = new LBA(rewritten);
                }
            }
            else if ((predicate is LBy))
            {
                // left unchanged
            }
            else if ((predicate is LBF))
            {
                LBF comparison = (LBF)predicate;
                LBL left = comparison.H();
                LBL right = comparison.I();
                if ((left is LBt)) {
                    left = u((LBt)left, selectList);
                }
                if ((right is LBt)) {
                    right = u((LBt)right, selectList);
                }
                // The comparison is always rebuilt from its K() and Q() parts, whether or not u
                // changed either side.
                result = new LBF(left, comparison.K(), comparison.Q(), right);
            }
            return result;
        }
        /// <summary>
        /// Joins all messages into one text and picks the title from whether any entry is fatal.
        /// </summary>
        private static pA BuildError(IList<Exception> errors)
        {
            WWM message = new WWM();
            bool fatal = false;
            foreach (Exception item in errors)
            {
                // The separator is added only once message.K() is above zero, so it appears
                // between entries and not before the first.
                if (message.K() > 0) {
                    message.kW(KO.ato);
                }
                message.kW(KO.EF(item));
                // An entry counts as fatal if it, or failing that its InnerException, passes Q; Q
                // returns false for a null inner exception.
                if (Q(item)) {
                    fatal = true;
                } else if (Q(item.InnerException)) {
                    fatal = true;
                }
            }
            pA result;
            if (fatal) {
                result = LEV.H("Fatal error on normalization", message.ToString(), new object[0]);
            } else {
                result = LEV.H("Common error on normalization", message.ToString(), new object[0]);
            }
            return result;
        }
        /// <summary>
        /// In effect, every pA whose T() does not match "Normalization No Support Exception" is
        /// fatal, the two ambiguity checks included. Exceptions that are not pA, and null, are not
        /// fatal.
        /// </summary>
        public static bool Q(Exception exception)
        {
            bool fatal;
            if (((exception is pA)) && (KO.RE("Column Ambiguous Exception", ((pA)exception).T()))) {
                fatal = true;
            } else if (((exception is pA)) && (KO.RE("Table Ambiguous Exception", ((pA)exception).T()))) {
                fatal = true;
            } else if (((exception is pA)) && (!KO.RE("Normalization No Support Exception", ((pA)exception).T()))) {
                fatal = true;
            } else {
                fatal = false;
            }
            return fatal;
        }
        public static bool a = false;
    }
    /// <summary>
    /// Normalizes arithmetic into function form. Value nodes or their aC() parts that contain
    /// arithmetic are handed to LEA, and a single-argument NEGATE inside an outer function is
    /// pulled outside it.
    /// </summary>
    internal sealed class LEx : FM
    {
        /// <summary>
        /// Reports whether arithmetic appears anywhere in the node, either directly or inside
        /// function arguments or predicates. The argument scan stops at the first hit and skips
        /// null arguments.
        /// </summary>
        private static bool ContainsExpression(LBL node)
        {
            bool found = false;
            if ((node is LHE)) {
                found = true;
            } else if ((node is LHz)) {
                found = true;
            } else if ((node is LBz))
            {
                LBz function = (LBz)node;
                using (LOz<LBL> iterator = function.Q().P())
                {
                    while (iterator.MoveNext())
                    {
                        LBL argument = iterator.get_Current();
                        if (argument != null)
                        {
                            found = ContainsExpression(argument);
                            if (found) {
                                break;
                            }
                        }
                    }
                }
            }
            else if ((node is LBr))
            {
                found = PredicateContainsExpression((LBr)node);
            }
            return found;
        }
        /// <summary>
        /// Only comparisons and AND/OR nodes are inspected; any other predicate, such as an LBA
        /// negation, reports false.
        /// </summary>
        private static bool PredicateContainsExpression(LBr predicate)
        {
            bool found = false;
            if ((predicate is LBF))
            {
                LBF comparison = (LBF)predicate;
                LBL left = comparison.H();
                LBL right = comparison.I();
                if ((ContainsExpression(left)) || (ContainsExpression(right))) {
                    found = true;
                }
            }
            else if ((predicate is LBK))
            {
                LBK logical = (LBK)predicate;
                // Each side is first tested as a predicate and then as a function. A side that is
                // a bare LHE is not tested at this level.
                if ((logical.g() is LBr)) {
                    found = PredicateContainsExpression((LBr)logical.g());
                }
                if ((!found) && ((logical.g() is LBz))) {
                    found = ContainsExpression(logical.g());
                }
                if ((!found) && ((logical.J() is LBr))) {
                    found = PredicateContainsExpression((LBr)logical.J());
                }
                if ((!found) && ((logical.J() is LBz))) {
                    found = ContainsExpression(logical.J());
                }
            }
            return found;
        }
        /// <summary>
        /// Normalizes the compound part, the inner query and the join, and rebuilds the query only
        /// when one of them reports a change. Otherwise the same LGB reference is returned.
        /// </summary>
        protected override LGB pn(LGB query)
        {
            LGK compound = query.w();
            LGB inner = query.A();
            LHr join = query.V();
            bool changed = false;
            if (compound != null)
            {
                // A fresh LEx handles the compound part. Its pz result only sets the rebuild flag,
                // and compound itself is passed on as the same reference.
                FM normalizer = new LEx();
                changed = normalizer.pz(new LGD((LOA)compound));
            }
            if (inner != null)
            {
                LGB rewritten = pn(inner);
                if (rewritten != inner)
                {
                    inner = rewritten;
                    changed = true;
                }
            }
            // A new LHr is created only when the source or the condition comes back as a different
            // reference; the other join parts are copied over.
            if (join != null)
            {
                LGB source = pn(join.B());
                LBr condition = pn(join.P());
                if ((source != join.B()) || (condition != join.P()))
                {
                    join = new LHr(join.f(), source, condition, join.A(), join.e());
                    changed = true;
                }
            }
            if (changed) {
                query = new LGB(query.N(), query.K(), query.r(), query.u(), join, inner, compound, query.D(), query.H(), query.Z());
            }
            LGB result = query;
            return result;
        }
        /// <summary>
        /// Three cases in priority order: the whole node contains arithmetic; only its aC() part
        /// contains arithmetic; or the node is a function wrapping a NEGATE call.
        /// </summary>
        protected override LBt pn(LBt node)
        {
            LEA rewriter;
            LBt result;
            // LEA converts the node's arithmetic into EXPR calls, and Q() returns the converted
            // tree.
            if (ContainsExpression(node))
            {
                rewriter = new LEA();
                rewriter.D(node);
                result = (LBt)rewriter.Q();
            }
            else if ((node.aC() != null) && (ContainsExpression(node.aC())))
            {
                // Only aC() is converted, and the result is wrapped in a new LHL built from the
                // node's N().
                rewriter = new LEA();
                rewriter.D(node.aC());
                result = new LHL(node.N(), rewriter.Q());
            }
            else
            {
                LBz outer;
                // Applies when LEM.J accepts the node and the outer function has exactly one
                // argument, which is itself a function; the name test follows.
                if ((LEM.J(node)) && (1 == (outer = (LBz)node).Q().x()) && ((outer.Q().L(0) is LBz)))
                {
                    LBz negate = (LBz)outer.Q().L(0);
                    if (KO.RE("NEGATE", negate.N()))
                    {
                        // The NEGATE argument is read before any write, because negate.Q().H(0,
                        // outer) later overwrites that slot. Example: MIN(NEGATE(x)) becomes
                        // NEGATE(MAX(x)).
                        LBL argument = negate.Q().L(0);
                        // MIN and MAX swap when the negation moves outward; any other outer
                        // function keeps its name and just takes x as its argument.
                        if (KO.RE("MIN", outer.N()))
                        {
                            outer = new LBz("MAX", ((LBt)outer).K(), outer.Q());
                            outer.Q().H(0, argument);
                        }
                        else if (KO.RE("MAX", outer.N()))
                        {
                            outer = new LBz("MIN", ((LBt)outer).K(), outer.Q());
                            outer.Q().H(0, argument);
                        }
                        else
                        {
                            outer.Q().H(0, argument);
                        }
                        // The returned NEGATE carries the outer function's K() and is not passed
                        // through base.pn.
                        negate.Q().H(0, outer);
                        LBz negated = new LBz("NEGATE", ((LBt)outer).K(), negate.Q());
                        return negated;
                    }
                    result = base.pn(node);
                }
                else
                {
                    return base.pn(node);
                }
            }
            return result;
        }
        /// <summary>
        /// Bare LHz operations are converted to EXPR form; every other node goes to the base
        /// traversal.
        /// </summary>
        protected override LBL pn(LBL node)
        {
            LBL result;
            if ((node is LHz))
            {
                LEA rewriter = new LEA();
                rewriter.D(node);
                result = rewriter.Q();
            }
            else
            {
                result = base.pn(node);
            }
            return result;
        }
        public LEx() {}
    }
    internal abstract partial class LEF
    {
        /// <summary>
        /// The node last passed to D; XU starts from it.
        /// </summary>
        protected internal LBL X;
        /// <summary>
        /// Records the context: P before any dispatch, X or lO once the first value or predicate is
        /// seen, and S while function arguments are being visited.
        /// </summary>
        protected internal qA ccj;
        private LBL rewritten;
        /// <summary>
        /// Starting at P lets the first XU(LBL) call note whether the root is a value or a
        /// predicate.
        /// </summary>
        protected internal LEF()
        {
            this.ccj = LEF.qA.P;
        }
        /// <summary>
        /// Runs the rewrite and stores its result for Q. It returns true only when the result is a
        /// different reference from the input.
        /// </summary>
        protected internal bool D(LBL node)
        {
            this.X = node;
            this.rewritten = XU(this.X);
            return this.rewritten != this.X;
        }
        protected internal LBL Q()
        {
            return this.rewritten;
        }
        /// <summary>
        /// Dispatches by node kind. ccj is set only while still P, so it keeps the kind of the
        /// first node visited; nodes that are neither LBt nor LBr come back unchanged.
        /// </summary>
        protected internal virtual LBL XU(LBL node)
        {
            LBL result = node;
            if ((node is LBt))
            {
                // Later visits see X already set and leave it alone.
                if (this.ccj == LEF.qA.P) {
                    this.ccj = LEF.qA.X;
                }
                result = XU((LBt)node);
            }
            else if ((node is LBr))
            {
                if (this.ccj == LEF.qA.P) {
                    this.ccj = LEF.qA.lO;
                }
                result = XU((LBr)node);
            }
            return result;
        }
        protected internal virtual LBt XU(LBt node)
        {
            LBt result = node;
            if ((node is LHL)) {
                result = XU((LHL)node);
            } else if ((node is LBz)) {
                result = XU((LBz)node);
            } else if ((node is LHE)) {
                result = XU((LHE)node);
            } else if ((node is LBM)) {
                result = XU((LBM)node);
            } else if ((node is LGi)) {
                result = XU((LGi)node);
            }
            return result;
        }
        protected internal virtual LBt XU(LHL column)
        {
            return column;
        }
        /// <summary>
        /// Every argument goes back through the overridable XU(LBL), so subclasses can rewrite
        /// nested operations.
        /// </summary>
        protected internal virtual LBt XU(LBz function)
        {
            LOj<LBL> arguments = new LOj<LBL>();
            LEF.qA previous = this.ccj;
            // The previous value is saved and restored after the loop, so S holds only while this
            // function's arguments are visited, nested functions included.
            this.ccj = LEF.qA.S;
            using (LOz<LBL> iterator = function.Q().P())
            {
                while (iterator.MoveNext())
                {
                    LBL argument = iterator.get_Current();
                    LBL rewrittenArgument = XU(argument);
                    arguments.Add(rewrittenArgument);
                }
            }
            this.ccj = previous;
            // The rebuilt function keeps its last component, and it is rebuilt even when no
            // argument changed.
            LBz result = new LBz(function.N(), ((LBt)function).K(), arguments, function.aG(), function.K());
            return result;
        }
        /// <summary>
        /// A new LHE is built only when a side comes back as a different reference; otherwise the
        /// input expression is returned.
        /// </summary>
        protected internal virtual LBt XU(LHE expression)
        {
            LHz operation = (LHz)expression.ab();
            LHz rewrittenOperation = operation;
            LBL left = operation.y();
            LBL right = operation.r();
            LBL newLeft = XU(left);
            LBL newRight = XU(right);
            if ((newLeft != left) || (newRight != right)) {
                rewrittenOperation = new LHz(operation.g(), newLeft, newRight);
            }
            if (rewrittenOperation != operation) {
                return new LHE(expression.K(), rewrittenOperation);
            }
            return expression;
        }
        protected internal virtual LBt XU(LGi node)
        {
            return node;
        }
        protected internal virtual LBt XU(LBM node)
        {
            return node;
        }
        /// <summary>
        /// AND/OR, comparison and NOT nodes are rebuilt only when a child reference changed; any
        /// other predicate type is returned as it is.
        /// </summary>
        protected internal virtual LBr XU(LBr predicate)
        {
            if ((predicate is LBK))
            {
                LBK logical = (LBK)predicate;
                LBL left = logical.g();
                LBL newLeft = XU(left);
                LBL right = logical.J();
                LBL newRight = XU(right);
                if ((newLeft != left) || (newRight != right))
                {
                    predicate = new LBK(newLeft, logical.y(), newRight);
                    return predicate;
                }
            }
            else if ((predicate is LBF))
            {
                LBF comparison = (LBF)predicate;
                LBL left = comparison.H();
                LBL newLeft = XU(left);
                LBL right = comparison.I();
                LBL newRight = XU(right);
                if ((newLeft != left) || (newRight != right))
                {
                    predicate = new LBF(newLeft, comparison.K(), comparison.Q(), newRight, comparison.L());
                    return predicate;
                }
            }
            else if ((predicate is LBA))
            {
                LBA negation = (LBA)predicate;
                LBL operand = XU(negation.J());
                if (operand != negation.J()) {
                    return new LBA(operand);
                }
            }
            return predicate;
        }
    }
    /// <summary>
    /// Makes every AND/OR and NOT operand a predicate by wrapping values in a "PREDICT TRUE"
    /// comparison. Other predicate kinds use the base visitor.
    /// </summary>
    internal sealed class LEy : LEF
    {
        protected internal override LBr XU(LBr predicate)
        {
            if ((predicate is LBK))
            {
                LBK logical = (LBK)predicate;
                LBL left = logical.g();
                if ((left is LBr)) {
                    left = XU((LBr)left);
                } else {
                    // Example: for "a AND b > 1" with a as a column, the left side becomes a
                    // comparison of a under Lii.N, "PREDICT TRUE" and an LUS literal from LUD.A().
                    left = new LBF(left, Lii.N, "PREDICT TRUE", (LBL)new LUS(LUD.A()));
                }
                LBL right = logical.J();
                if ((right is LBr)) {
                    right = XU((LBr)right);
                } else {
                    right = new LBF(right, Lii.N, "PREDICT TRUE", (LBL)new LUS(LUD.A()));
                }
                // Any wrapped operand is a new object, so an AND/OR with a non-predicate side is
                // always rebuilt.
                if ((left != logical.g()) || (right != logical.J()))
                {
                    predicate = new LBK(left, logical.y(), right);
                    return predicate;
                }
            }
            else if ((predicate is LBA))
            {
                LBA negation = (LBA)predicate;
                LBL operand = negation.J();
                // NOT applied to a non-predicate is wrapped the same way; an operand that is
                // already a predicate is visited like the AND/OR operands.
                if (!(operand is LBr))
                {
                    // The NOT case builds its literal from LUV.Boolean and "TRUE" rather than from
                    // LUD.A(), and returns at once without visiting the operand further.
                    LUD literal = new LUD(LUV.Boolean, "TRUE");
                    predicate = new LBA(new LBF(operand, Lii.N, "PREDICT TRUE", (LBL)new LUS(literal)));
                    return predicate;
                }
                LBr inner = XU((LBr)operand);
                if (inner != operand)
                {
                    return new LBA(inner);
                }
            }
            else
            {
                return base.XU(predicate);
            }
            return predicate;
        }
        public LEy() {}
    }
    /// <summary>
    /// Converts arithmetic into nested "EXPR" function calls; every other node kind goes through
    /// the base visitor.
    /// </summary>
    internal sealed class LEA : LEF
    {
        protected internal override LBL XU(LBL node)
        {
            if ((node is LHz))
            {
                LHz operation = (LHz)node;
                LBL left = operation.y();
                LBL right = operation.r();
                LOj<LBL> arguments = new LOj<LBL>();
                // The first argument is the operation's J() string as a string literal. Both
                // operands go through this override, so nested operations become nested EXPR
                // calls.
                arguments.Add(new LUS(LUV.String, operation.J()));
                arguments.Add(XU(left));
                arguments.Add(XU(right));
                LBz function = new LBz("EXPR", arguments);
                return function;
            }
            return base.XU(node);
        }
        /// <summary>
        /// The converted function takes the expression's K() only when aG() holds; otherwise the
        /// three-argument constructor is used.
        /// </summary>
        protected internal override LBt XU(LHE expression)
        {
            LHz operation = (LHz)expression.ab();
            LBz function = (LBz)XU((LBL)operation);
            LBt result;
            if (expression.aG()) {
                result = new LBz(function.N(), expression.K(), function.Q(), function.K());
            } else {
                result = new LBz(function.N(), function.Q(), function.K());
            }
            return result;
        }
        /// <summary>
        /// An EXPR call whose single argument is still a raw operation is flattened, so that its
        /// arguments become the converted operation's three arguments instead of a nested EXPR.
        /// </summary>
        protected internal override LBt XU(LBz function)
        {
            // Example: EXPR(op) where op has sides a and b becomes EXPR(string literal of op.J(),
            // a', b'), keeping the outer call's K() values.
            if ((KO.RE("EXPR", function.N())) && (function.Q().x() == 1) && ((function.Q().L(0) is LHz)))
            {
                LBz inner = (LBz)XU(function.Q().L(0));
                return new LBz(function.N(), ((LBt)function).K(), inner.Q(), function.K());
            }
            return base.XU(function);
        }
        public LEA() {}
    }
}
