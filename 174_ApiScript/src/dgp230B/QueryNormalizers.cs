/*
 * Rewrites parsed query trees in several passes. PFF is a visitor that picks, for each column it
 * visits, the registered filters whose catalog, schema, table and column patterns and context code
 * match. It applies them in the order they were added, then hands the column on to the base visit.
 * PZW runs a PQF walk over a statement and folds the collected exceptions into one error; its
 * static helpers give unique functions a second argument and resolve references against a column
 * list. PZP, with the PZj transformers PZk and PZv, turns operation nodes into EXPR calls, moves
 * NEGATE outside single-argument functions, and wraps plain operands of logical and NOT nodes as
 * comparisons.
 */
using System;
using System.Collections.Generic;

namespace dgp230B
{
    sealed class PFF : uQ
    {
        /// <summary>
        /// Filters kept in the order they were added; wB consults them for every column the visitor
        /// reaches.
        /// </summary>
        private Psk<PFZ> filters;

        public PFF()
        {
            this.filters = new Psk<PFZ>();
        }

        /// <summary>
        /// Registers a filter that puts newName on matching PLX columns. Catalog, schema or table
        /// of null match any value, while column is always compared through Ga.uQ.
        /// </summary>
        public void f(string catalog, string schema, string table, string column, string newName)
        {
            ColumnRenameFilter filter = new ColumnRenameFilter(catalog, schema, table, column, newName);
            this.filters.Add(filter);
        }

        /// <summary>
        /// Registers a filter that matches only in context 1 and, unlike the rename filter, also
        /// treats a null column as matching any column name.
        /// </summary>
        public void L(string catalog, string schema, string table, string column)
        {
            ColumnAliasFilter filter = new ColumnAliasFilter(catalog, schema, table, column);
            this.filters.Add(filter);
        }

        /// <summary>
        /// Filters are chosen once from the incoming column before any of them runs, so a name set
        /// by one filter does not change which filters were chosen. Each chosen filter receives the
        /// previous filter's output.
        /// </summary>
        protected override PTG wB(PTG column)
        {
            int context = this.GetContext(column);
            PFZ[] applicable = this.SelectFilters(context, column);
            for (int index = 0; index < applicable.Length; index++)
            {
                column = applicable[index].TY(column);
            }
            // The base visit continues with the column as the last filter left it.
            PTG result = base.wB(column);
            return result;
        }

        private PFZ[] SelectFilters(int context, PTG column)
        {
            Psk<PFZ> selected = new Psk<PFZ>();
            int count = this.filters.Ar();
            // The column's sw() is resolved through bar.Tx to a source. With no sw(), null is
            // passed on, and the test below then supplies null catalog, schema and table names.
            PcF source = bar.Tx((column.sw() == null) ? null : column.sw().D());
            for (int index = 0; index < count; index++)
            {
                PFZ filter = this.filters.xg(index);
                // With no source, a filter holding a non-null catalog, schema or table pattern is
                // compared against null for that part.
                if ((source == null && filter.Y(context, null, null, null, column.U())) || (source != null && filter.Y(context, source.k(), source.c(), source.D(), column.U())))
                {
                    selected.Add(filter);
                }
            }
            PFZ[] result = selected.a(typeof(PFZ));
            return result;
        }

        /// <summary>
        /// Maps the visitor's position to a code. It returns 1 when the column is in bar.Al(),
        /// tested first so it wins over baq. Otherwise it returns 3, 6, 5 or 4 for the listed PMQ
        /// values of baq, and 0 for any other. Only ColumnAliasFilter reads the code, and only the
        /// value 1.
        /// </summary>
        private int GetContext(PTG column)
        {
            int context = 0;
            if (bar.Al().IndexOf(column) > -1)
            {
                context = 1;
            }
            else if (baq == PMQ.Ar)
            {
                context = 3;
            }
            else if (baq == PMQ.pS)
            {
                context = 6;
            }
            else if (baq == PMQ.Y)
            {
                context = 5;
            }
            else if (baq == PMQ.p5)
            {
                context = 4;
            }
            return context;
        }

        sealed class ColumnAliasFilter : PFZ
        {
            private string catalog;
            private string schema;
            private string table;
            private string column;

            public ColumnAliasFilter(string catalog, string schema, string table, string column)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
            }

            /// <summary>
            /// PNs nodes and nodes whose sj() is already true are left as they are. Other PLX nodes
            /// are rebuilt with U() passed as both the name and the second argument, keeping sw()
            /// and sN().
            /// </summary>
            protected internal override PTG TY(PTG node)
            {
                if ((node is PLX) && (!(node is PNs)) && (!node.sj()))
                {
                    node = new PLX(node.sw(), node.U(), node.U(), node.sN());
                }
                return node;
            }

            /// <summary>
            /// Returns false outside context 1. Each non-null pattern part must equal the matching
            /// name by Ga.uQ; for example, schema S with table and column null matches every column
            /// of every table in S.
            /// </summary>
            protected internal override bool Y(int context, string catalogName, string schemaName, string tableName, string columnName)
            {
                if ((context != 1) || ((this.catalog != null) && !Ga.uQ(catalogName, this.catalog)) || ((this.schema != null) && !Ga.uQ(schemaName, this.schema)) || ((this.table != null) && !Ga.uQ(tableName, this.table)))
                {
                    return false;
                }
                return (this.column == null) || Ga.uQ(columnName, this.column);
            }
        }

        sealed class ColumnRenameFilter : PFZ
        {
            private string catalog;
            private string schema;
            private string table;
            private string column;
            private string newName;

            public ColumnRenameFilter(string catalog, string schema, string table, string column, string newName)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
                this.newName = newName;
            }

            /// <summary>
            /// Ignores the context code, so it applies wherever the visitor meets a matching
            /// column.
            /// </summary>
            protected internal override bool Y(int context, string catalogName, string schemaName, string tableName, string columnName)
            {
                return (((((this.catalog == null) || Ga.uQ(catalogName, this.catalog)) && ((this.schema == null) || Ga.uQ(schemaName, this.schema))) && ((this.table == null) || Ga.uQ(tableName, this.table))) && Ga.uQ(columnName, this.column));
            }

            /// <summary>
            /// When sj() is true the existing X() is carried into the four-argument constructor;
            /// otherwise the three-argument form is used. Both keep sw() and sN().
            /// </summary>
            protected internal override PTG TY(PTG node)
            {
                if ((node is PLX) && (!(node is PNs)))
                {
                    if (node.sj())
                    {
                        node = new PLX(node.sw(), this.newName, node.X(), node.sN());
                    }
                    else
                    {
                        node = new PLX(node.sw(), this.newName, node.sN());
                    }
                }
                return node;
            }
        }
    }

    /// <summary>
    /// Contract for column filters: Y decides from the context code, the source's catalog, schema
    /// and table names and the column name whether the filter applies. TY returns the transformed
    /// node, or the same node when its type does not qualify.
    /// </summary>
    abstract class PFZ
    {
        protected internal abstract PTG TY(PTG p0);
        protected internal abstract bool Y(int p0, string p1, string p2, string p3, string p4);
    }

    sealed class PZW
    {
        public static bool u = false;
        private yR error;

        /// <summary>
        /// Walks the statement with a PQF that gathers problems into the errors list. The listener
        /// is wrapped in a PZH only when given, and k() is called on that handler after the walk.
        /// The statement object passed in is what comes back.
        /// </summary>
        public PHR wT(PHX context, PHR statement, MH listener)
        {
            Psk<Exception> errors = new Psk<Exception>();
            PZH handler = null;
            if (listener != null)
            {
                handler = new PZH(listener);
            }
            PQF walker = new PQF(context, handler, errors);
            walker.G(statement);
            if (handler != null)
            {
                handler.k();
            }
            PHR result = statement;
            // The error is cleared on every call, so y() returns null after a run that collected
            // nothing and never reports an earlier run's error.
            this.error = null;
            if (errors.Ar() > 0)
            {
                this.error = PZW.CreateException(errors);
            }
            return result;
        }

        public Exception y()
        {
            Exception result = this.error;
            return result;
        }

        /// <summary>
        /// Replaces, in place in the list, each PLb with sj() false whose U() occurs exactly once
        /// among all PLb entries. The count includes the function itself, so 1 means unique.
        /// Example: [COUNT(a), COUNT(b), SUM(c)] leaves both COUNT entries as they are and replaces
        /// SUM with a PLb whose second argument is its own U().
        /// </summary>
        public static void y(PTk<PTG> columns)
        {
            // Functions are gathered first so the count below also sees entries that come later in
            // the list.
            Psk<PLb> functions = new Psk<PLb>();
            for (int index = 0; index < columns.m(); index++)
            {
                PTG column = columns.f(index);
                if (column is PLb)
                {
                    functions.Add((PLb)column);
                }
            }
            for (int index = 0; index < columns.m(); index++)
            {
                PTG column = columns.f(index);
                if (column is PLb)
                {
                    PLb function = (PLb)column;
                    if (!function.sj())
                    {
                        int sameNameCount = 0;
                        for (int other = 0; other < functions.Ar(); other++)
                        {
                            PLb candidate = functions.xg(other);
                            if (Ga.uQ(candidate.U(), function.U()))
                            {
                                sameNameCount++;
                            }
                        }
                        if (1 == sameNameCount)
                        {
                            // When R() equals UDF, the second argument comes from X() instead of
                            // U().
                            bool isUserFunction = (function.R() != null) && Ga.uQ("UDF", function.R());
                            string alias = isUserFunction ? function.X() : function.U();
                            PLb aliased = new PLb(function.U(), alias, function.y(), function.E());
                            columns.c(index, aliased);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves an expression against the column list recursively. A PLb is rebuilt only when
        /// some argument came back as a different reference, while a PcI is always rebuilt. A PLX
        /// that is not PNs either keeps just sw() and U() when sj() is true, or is replaced
        /// according to the first candidate that PZX.Hx accepts.
        /// </summary>
        public static PTG f(PTG expression, PTk<PTG> columns)
        {
            PTG result = expression;
            if (expression is PLb)
            {
                PLb function = (PLb)expression;
                PTk<PTX> arguments = new PTk<PTX>();
                bool changed = false;
                foreach (PTX argument in function.y().o())
                {
                    if (argument is PTG)
                    {
                        PTG normalized = PZW.f((PTG)argument, columns);
                        arguments.Add(normalized);
                        if (normalized != argument)
                        {
                            changed = true;
                        }
                        continue;
                    }
                    if (argument is PTM)
                    {
                        PTM normalized = PZW.NormalizeCondition((PTM)argument, columns);
                        arguments.Add(normalized);
                        if (normalized != argument)
                        {
                            changed = true;
                        }
                        continue;
                    }
                    // Arguments that are neither PTG nor PTM are carried over unchanged.
                    arguments.Add(argument);
                }
                if (!changed)
                {
                    return function;
                }
                result = new PLb(function.U(), function.X(), arguments, function.E());
            }
            else if (expression is PcI)
            {
                PcI operationColumn = (PcI)expression;
                Pcb operation = (Pcb)operationColumn.sM();
                PTX left = operation.b();
                PTX right = operation.U();
                if (left is PTG)
                {
                    left = PZW.f((PTG)left, columns);
                }
                if (right is PTG)
                {
                    right = PZW.f((PTG)right, columns);
                }
                result = new PcI(operationColumn.X(), new Pcb(operation.L(), left, right));
            }
            else if (!(expression is PNs) && (expression is PLX))
            {
                PLX column = (PLX)expression;
                if (column.sj())
                {
                    result = new PLX(column.sw(), column.U());
                }
                else
                {
                    PZX matcher = new PZX();
                    PTG match = null;
                    // Only the first accepted candidate is used, so list order decides between
                    // several matches.
                    foreach (PTG candidate in columns.o())
                    {
                        if (matcher.Hx(column, candidate))
                        {
                            match = candidate;
                            break;
                        }
                    }
                    if (match is PLX)
                    {
                        // The reference's own sw() wins when present. Otherwise the match's sw()
                        // is taken, so a reference without one gains the candidate's.
                        if (column.sw() != null)
                        {
                            result = new PLX(column.sw(), match.U());
                        }
                        else
                        {
                            result = new PLX(match.sw(), match.U());
                        }
                    }
                    else if ((match is PLb) && match.sj())
                    {
                        result = new PLb(match.U(), match.X(), ((PLb)match).y(), false, ((PLb)match).E());
                    }
                    else if (match != null)
                    {
                        result = match;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Always rebuilds a PTH, recursing into sides that are conditions. A PTN that is not PTT
        /// is rebuilt only when its operand is a condition. A PTL that is neither PTT nor PTc is
        /// rebuilt after its PTG sides pass through f. Every other condition, including PTT and
        /// PTc, is returned unchanged.
        /// </summary>
        private static PTM NormalizeCondition(PTM condition, PTk<PTG> columns)
        {
            PTM result = condition;
            if (condition is PTH)
            {
                PTH logical = (PTH)condition;
                PTX left = logical.k();
                PTX right = logical.c();
                if (left is PTM)
                {
                    left = PZW.NormalizeCondition((PTM)left, columns);
                }
                if (right is PTM)
                {
                    right = PZW.NormalizeCondition((PTM)right, columns);
                }
                result = new PTH(left, logical.D(), right);
            }
            else if ((condition is PTN) && !(condition is PTT))
            {
                PTN negation = (PTN)condition;
                PTX operand = negation.k();
                if (operand is PTM)
                {
                    PTM normalized = PZW.NormalizeCondition((PTM)operand, columns);
                    result = new PTN(normalized);
                }
            }
            else if ((condition is PTL) && !(condition is PTT) && !(condition is PTc))
            {
                PTL comparison = (PTL)condition;
                PTX left = comparison.G();
                PTX right = comparison.m();
                if (left is PTG)
                {
                    left = PZW.f((PTG)left, columns);
                }
                if (right is PTG)
                {
                    right = PZW.f((PTG)right, columns);
                }
                // The rebuilt comparison is built from left, a(), i() and right only.
                result = new PTL(left, comparison.a(), comparison.i(), right);
            }
            return result;
        }

        /// <summary>
        /// Joins every error's Ga.Ld text, putting Ga.avb before each text once the builder is
        /// non-empty. The result is titled fatal when any error, or its inner exception, passes D.
        /// </summary>
        private static yR CreateException(IList<Exception> errors)
        {
            vkk message = new vkk();
            bool fatal = false;
            foreach (Exception exception in errors)
            {
                if (message.f() > 0)
                {
                    message.PV(Ga.avb);
                }
                message.PV(Ga.Ld(exception));
                if (PZW.D(exception))
                {
                    fatal = true;
                }
                else if (PZW.D(exception.InnerException))
                {
                    fatal = true;
                }
            }
            if (fatal)
            {
                yR fatalError = PFa.q("Fatal error on normalization", message.ToString(), new object[0]);
                return fatalError;
            }
            yR commonError = PFa.q("Common error on normalization", message.ToString(), new object[0]);
            return commonError;
        }

        /// <summary>
        /// Only yR instances count, so null or any other exception, such as a missing
        /// InnerException, gives false. The last test alone already returns true for the two
        /// ambiguity codes, so any yR whose E() is not the no-support code counts as fatal.
        /// </summary>
        public static bool D(Exception exception)
        {
            if ((exception is yR) && Ga.uQ("Column Ambiguous Exception", ((yR)exception).E()))
            {
                return true;
            }
            if ((exception is yR) && Ga.uQ("Table Ambiguous Exception", ((yR)exception).E()))
            {
                return true;
            }
            return (exception is yR) && !Ga.uQ("Normalization No Support Exception", ((yR)exception).E());
        }
    }

    sealed class PZP : uQ
    {
        /// <summary>
        /// Returns true for PcI and Pcb nodes, and for a PLb with any non-null argument that
        /// contains one at any depth. Conditions are decided by ConditionContainsExpression. All
        /// other nodes, PLX included, give false.
        /// </summary>
        private static bool ContainsExpression(PTX node)
        {
            bool found = false;
            if (node is PcI)
            {
                found = true;
            }
            else if (node is Pcb)
            {
                found = true;
            }
            else if (node is PLb)
            {
                PLb function = (PLb)node;
                foreach (PTX argument in function.y().o())
                {
                    if (argument == null)
                    {
                        continue;
                    }
                    found = PZP.ContainsExpression(argument);
                    if (found)
                    {
                        break;
                    }
                }
            }
            else if (node is PTM)
            {
                found = PZP.ConditionContainsExpression((PTM)node);
            }
            return found;
        }

        /// <summary>
        /// Checks both sides of a PTL. For a PTH only sides that are conditions or PLb nodes are
        /// examined, left first, stopping at the first hit. Other condition kinds, PTN included,
        /// give false.
        /// </summary>
        private static bool ConditionContainsExpression(PTM condition)
        {
            bool found = false;
            if (condition is PTL)
            {
                PTL comparison = (PTL)condition;
                PTX left = comparison.G();
                PTX right = comparison.m();
                if (PZP.ContainsExpression(left) || PZP.ContainsExpression(right))
                {
                    found = true;
                }
            }
            else if (condition is PTH)
            {
                PTH logical = (PTH)condition;
                if (logical.k() is PTM)
                {
                    found = PZP.ConditionContainsExpression((PTM)logical.k());
                }
                if (!found && (logical.k() is PLb))
                {
                    found = PZP.ContainsExpression(logical.k());
                }
                if (!found && (logical.c() is PTM))
                {
                    found = PZP.ConditionContainsExpression((PTM)logical.c());
                }
                if (!found && (logical.c() is PLb))
                {
                    found = PZP.ContainsExpression(logical.c());
                }
            }
            return found;
        }

        /// <summary>
        /// Visits the subquery with a fresh PZP, then the nested source and the join's table and
        /// condition through this visitor. The PcF is rebuilt only when something reported a
        /// change, with the same subquery reference and all other parts copied over.
        /// </summary>
        protected override PcF wB(PcF query)
        {
            PcH subquery = query.X();
            PcF source = query.i();
            PLM join = query.h();
            bool changed = false;
            if (subquery != null)
            {
                uQ visitor = new PZP();
                // For the subquery only the boolean from wZ feeds changed; the subquery object
                // itself is reused in any rebuilt query.
                changed = visitor.wZ(new Pcu((PHR)subquery));
            }
            if (source != null)
            {
                PcF normalizedSource = this.wB(source);
                if (normalizedSource != source)
                {
                    source = normalizedSource;
                    changed = true;
                }
            }
            if (join != null)
            {
                PcF joinedTable = this.wB(join.R());
                PTM joinCondition = this.wB(join.q());
                // Change is detected by reference, so a visit that returns the same objects leaves
                // the join as it was.
                if ((joinedTable != join.R()) || (joinCondition != join.q()))
                {
                    join = new PLM(join.f(), joinedTable, joinCondition, join.b(), join.W());
                    changed = true;
                }
            }
            if (changed)
            {
                query = new PcF(query.k(), query.c(), query.D(), query.o(), join, source, subquery, query.L(), query.m(), query.b());
            }
            PcF result = query;
            return result;
        }

        /// <summary>
        /// Three cases are tried in order. A column that itself contains an operation is converted
        /// whole by PZk. Otherwise, a column whose sN() contains one becomes a PLX of U() and the
        /// converted sN(). Otherwise, NEGATE is moved outside a single-argument function that PZI.q
        /// accepts.
        /// </summary>
        protected override PTG wB(PTG column)
        {
            if (PZP.ContainsExpression(column))
            {
                PZk transformer = new PZk();
                transformer.S(column);
                return (PTG)transformer.q();
            }
            if ((column.sN() != null) && PZP.ContainsExpression(column.sN()))
            {
                PZk transformer = new PZk();
                transformer.S(column.sN());
                return new PLX(column.U(), transformer.q());
            }
            // Example: MIN(NEGATE(x)) becomes NEGATE(MAX(x)), and MAX swaps to MIN the same way.
            // Any other name keeps its name, so SUM(NEGATE(x)) becomes NEGATE(SUM(x)).
            if (PZI.q(column))
            {
                PLb aggregate = (PLb)column;
                if ((1 == aggregate.y().m()) && (aggregate.y().f(0) is PLb))
                {
                    PLb negation = (PLb)aggregate.y().f(0);
                    if (Ga.uQ("NEGATE", negation.U()))
                    {
                        PTX operand = negation.y().f(0);
                        if (Ga.uQ("MIN", aggregate.U()))
                        {
                            aggregate = new PLb("MAX", aggregate.X(), aggregate.y());
                            aggregate.y().c(0, operand);
                        }
                        else if (Ga.uQ("MAX", aggregate.U()))
                        {
                            aggregate = new PLb("MIN", aggregate.X(), aggregate.y());
                            aggregate.y().c(0, operand);
                        }
                        else
                        {
                            // This branch writes the operand into the existing function's own
                            // argument list.
                            aggregate.y().c(0, operand);
                        }
                        // The NEGATE node's argument list is updated in place before a new NEGATE
                        // is built on it, taking its X() from the function.
                        negation.y().c(0, aggregate);
                        negation = new PLb("NEGATE", aggregate.X(), negation.y());
                        return negation;
                    }
                    // A single argument that is a function other than NEGATE falls through to the
                    // base visit.
                    return base.wB(column);
                }
            }
            return base.wB(column);
        }

        /// <summary>
        /// Bare Pcb nodes that reach the generic visit are also converted by PZk.
        /// </summary>
        protected override PTX wB(PTX node)
        {
            PTX result;
            if (node is Pcb)
            {
                PZk transformer = new PZk();
                transformer.S(node);
                result = transformer.q();
            }
            else
            {
                result = base.wB(node);
            }
            return result;
        }
    }

    abstract partial class PZj
    {
        /// <summary>
        /// b holds the node last given to S.
        /// </summary>
        protected internal PTX b;
        /// <summary>
        /// ckl starts at qQ. The first Tl(PTX) call sets it to Tl for a column or YM for a
        /// condition, and later calls leave it alone because it is no longer qQ. S does not reset
        /// it, so a reused instance keeps the kind from its first run.
        /// </summary>
        protected internal YM ckl;
        private PTX result;

        protected internal PZj()
        {
            this.ckl = YM.qQ;
        }

        /// <summary>
        /// Runs the transform and reports whether a different object came back. The test is by
        /// reference, so a rebuilt but equal tree counts as changed.
        /// </summary>
        protected internal bool S(PTX node)
        {
            this.b = node;
            this.result = this.Tl(this.b);
            return (this.result != this.b);
        }

        /// <summary>
        /// Returns the result of the last S call, or null before any call.
        /// </summary>
        protected internal PTX q()
        {
            PTX transformed = this.result;
            return transformed;
        }

        /// <summary>
        /// PTG is tested before PTM. Nodes of neither kind are returned unchanged.
        /// </summary>
        protected internal virtual PTX Tl(PTX node)
        {
            PTX transformed = node;
            if (node is PTG)
            {
                if (this.ckl == YM.qQ)
                {
                    this.ckl = YM.Tl;
                }
                transformed = this.Tl((PTG)node);
            }
            else if (node is PTM)
            {
                if (this.ckl == YM.qQ)
                {
                    this.ckl = YM.YM;
                }
                transformed = this.Tl((PTM)node);
            }
            return transformed;
        }

        /// <summary>
        /// Dispatches on the column subtype. PLX, PcQ and PTR default to identity here, and any
        /// other column type comes back unchanged.
        /// </summary>
        protected internal virtual PTG Tl(PTG node)
        {
            PTG transformed = node;
            if (node is PLX)
            {
                transformed = this.Tl((PLX)node);
            }
            else if (node is PLb)
            {
                transformed = this.Tl((PLb)node);
            }
            else if (node is PcI)
            {
                transformed = this.Tl((PcI)node);
            }
            else if (node is PTR)
            {
                transformed = this.Tl((PTR)node);
            }
            else if (node is PcQ)
            {
                transformed = this.Tl((PcQ)node);
            }
            return transformed;
        }

        protected internal virtual PTG Tl(PLX node)
        {
            PTG transformed = node;
            return transformed;
        }

        /// <summary>
        /// While arguments are transformed ckl reads Ar, and the caller's value is restored
        /// afterwards.
        /// </summary>
        protected internal virtual PTG Tl(PLb node)
        {
            PTk<PTX> arguments = new PTk<PTX>();
            YM previousContext = this.ckl;
            this.ckl = YM.Ar;
            bool changed = false;
            foreach (PTX argument in node.y().o())
            {
                PTX transformedArgument = this.Tl(argument);
                if (transformedArgument != argument)
                {
                    changed = true;
                }
                arguments.Add(transformedArgument);
            }
            this.ckl = previousContext;
            // The function is rebuilt only when an argument changed, and the rebuilt node passes
            // null for the last constructor argument.
            if (!changed)
            {
                return node;
            }
            PLb function = new PLb(node.U(), node.X(), arguments, node.sj(), (MeldaNix)null);
            return function;
        }

        /// <summary>
        /// Transforms both operands, then rebuilds the operation and the PcI only when an operand
        /// changed by reference.
        /// </summary>
        protected internal virtual PTG Tl(PcI node)
        {
            Pcb operation = (Pcb)node.sM();
            Pcb transformedOperation = operation;
            PTX left = operation.b();
            PTX right = operation.U();
            PTX newLeft = this.Tl(left);
            PTX newRight = this.Tl(right);
            if ((newLeft != left) || (newRight != right))
            {
                transformedOperation = new Pcb(operation.L(), newLeft, newRight);
            }
            PTG transformed;
            if (transformedOperation != operation)
            {
                transformed = new PcI(node.X(), transformedOperation);
            }
            else
            {
                transformed = node;
            }
            return transformed;
        }

        protected internal virtual PTG Tl(PcQ node)
        {
            PTG transformed = node;
            return transformed;
        }

        protected internal virtual PTG Tl(PTR node)
        {
            PTG transformed = node;
            return transformed;
        }

        /// <summary>
        /// PTH, PTL and PTN are rebuilt only when a child changed by reference, and a rebuilt PTL
        /// also keeps n(). Any other condition, or one with no changed child, is returned as is.
        /// </summary>
        protected internal virtual PTM Tl(PTM node)
        {
            if (node is PTH)
            {
                PTH logical = (PTH)node;
                PTX left = logical.k();
                PTX newLeft = this.Tl(left);
                PTX right = logical.c();
                PTX newRight = this.Tl(right);
                if ((newLeft != left) || (newRight != right))
                {
                    return new PTH(newLeft, logical.D(), newRight);
                }
            }
            else if (node is PTL)
            {
                PTL comparison = (PTL)node;
                PTX left = comparison.G();
                PTX newLeft = this.Tl(left);
                PTX right = comparison.m();
                PTX newRight = this.Tl(right);
                if ((newLeft != left) || (newRight != right))
                {
                    return new PTL(newLeft, comparison.a(), comparison.i(), newRight, comparison.n());
                }
            }
            else if (node is PTN)
            {
                PTN negation = (PTN)node;
                PTX operand = negation.k();
                PTX newOperand = this.Tl(operand);
                if (newOperand != operand)
                {
                    return new PTN(newOperand);
                }
            }
            return node;
        }
    }

    /// <summary>
    /// Turns non-condition operands of logical and NOT nodes into PTL comparisons using PMa.pM and
    /// PREDICT TRUE against a literal, so such nodes end up with only conditions as operands.
    /// </summary>
    sealed class PZv : PZj
    {
        protected internal override PTM Tl(PTM node)
        {
            if (node is PTH)
            {
                PTH logical = (PTH)node;
                PTX left = logical.k();
                if (left is PTM)
                {
                    left = this.Tl((PTM)left);
                }
                else
                {
                    // A non-condition side is always wrapped, so a PTH with such a side is always
                    // rebuilt.
                    left = new PTL(left, PMa.pM, "PREDICT TRUE", new PNe(PNu.E()));
                }
                PTX right = logical.c();
                if (right is PTM)
                {
                    right = this.Tl((PTM)right);
                }
                else
                {
                    right = new PTL(right, PMa.pM, "PREDICT TRUE", new PNe(PNu.E()));
                }
                // When both sides are conditions that came back unchanged, the original PTH falls
                // through to the final return.
                if ((left != logical.k()) || (right != logical.c()))
                {
                    return new PTH(left, logical.D(), right);
                }
            }
            else if (node is PTN)
            {
                PTN negation = (PTN)node;
                PTX operand = negation.k();
                // A NOT over a plain operand is wrapped directly; a NOT over a condition is
                // transformed recursively.
                if (!(operand is PTM))
                {
                    PNu trueValue = new PNu(PNO.Boolean, "TRUE");
                    return new PTN(new PTL(operand, PMa.pM, "PREDICT TRUE", new PNe(trueValue)));
                }
                PTM inner = this.Tl((PTM)operand);
                if (inner != operand)
                {
                    return new PTN(inner);
                }
            }
            else
            {
                // PTL and other conditions keep the base behaviour, so their operands go through
                // the generic transform.
                return base.Tl(node);
            }
            // A NOT whose operand is a condition that did not change is returned as is.
            return node;
        }
    }

    /// <summary>
    /// Converts operation nodes into PLb calls named EXPR, so the transformed tree holds functions
    /// where it held Pcb nodes.
    /// </summary>
    sealed class PZk : PZj
    {
        protected internal override PTX Tl(PTX node)
        {
            PTX transformed;
            // Example: a Pcb with operands a and b becomes EXPR(E() as a string literal, a', b').
            // Here a' and b' are the operands after this same conversion, so nested operations
            // become nested EXPR calls.
            if (node is Pcb)
            {
                Pcb operation = (Pcb)node;
                PTX left = operation.b();
                PTX right = operation.U();
                PTk<PTX> arguments = new PTk<PTX>();
                arguments.Add(new PNe(PNO.String, operation.E()));
                arguments.Add(this.Tl(left));
                arguments.Add(this.Tl(right));
                PLb function = new PLb("EXPR", arguments);
                transformed = function;
            }
            else
            {
                transformed = base.Tl(node);
            }
            return transformed;
        }

        /// <summary>
        /// The converted operation is always an EXPR PLb. X() is carried over only when sj() is
        /// true, and a new node is returned even when nothing inside needed converting.
        /// </summary>
        protected internal override PTG Tl(PcI node)
        {
            Pcb operation = (Pcb)node.sM();
            PLb function = (PLb)this.Tl((PTX)operation);
            PTG transformed;
            if (node.sj())
            {
                transformed = new PLb(function.U(), node.X(), function.y(), function.E());
            }
            else
            {
                transformed = new PLb(function.U(), function.y(), function.E());
            }
            return transformed;
        }

        /// <summary>
        /// An EXPR whose single argument is still a raw Pcb is flattened into EXPR(operator string,
        /// left, right), keeping this node's X() and E(). Every other function goes through the
        /// base argument walk, which reaches this class's Tl(PTX) for each argument.
        /// </summary>
        protected internal override PTG Tl(PLb node)
        {
            if (Ga.uQ("EXPR", node.U()))
            {
                if ((1 == node.y().m()) && (node.y().f(0) is Pcb))
                {
                    PLb function = (PLb)this.Tl(node.y().f(0));
                    return new PLb(node.U(), node.X(), function.y(), node.E());
                }
            }
            return base.Tl(node);
        }
    }
}
